/*
 * Transfer form of a named setting whose value is JSON text, grouped by SettingGroupTypeEnum.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Domain.Dto.Base;

namespace ZALMEZO.Domain.Dto;

public class t_SettingsDto : DtoBase
{
    public Guid SettingsGUID { get; set; }

    [Required]
    [MaxLength(50)]
    public string SettingsName { get; set; }

    /// <summary>
    /// Range(1, 9) limits the accepted group values to 1 through 9.
    /// </summary>
    [Required]
    [Range(1, 9)]
    public SettingGroupTypeEnum GroupType { get; set; }

    [Required]
    [MaxLength(1073741823)]
    public string JSON { get; set; }
}
