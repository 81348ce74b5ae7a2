/*
 * Stored named setting whose value is JSON text of up to 1073741823 characters, grouped by
 * SettingGroupTypeEnum and switched on or off by a 0/1 IsEnabled flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities.Base;

namespace ZALMEZO.Domain.Entities;

public class t_Settings : EntityBase
{
    public Guid SettingsGUID { get; set; }

    [Required]
    [MaxLength(50)]
    public string SettingsName { get; set; }

    [Required]
    public SettingGroupTypeEnum GroupType { get; set; }

    [Required]
    [MaxLength(1073741823)]
    public string JSON { get; set; }

    [Required]
    [Range(0, 1)]
    public int IsEnabled { get; set; }
}
