/*
 * Stored release note keyed by RowGuid, tied to a released version and a culture name of up to 10
 * characters each, with a description limited to 1024 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Entities.Base;

namespace ZALMEZO.Domain.Entities;

public class t_ReleaseNotes : EntityBase
{
    [RequiredGuid]
    public Guid RowGuid { get; set; }

    [Required]
    [MaxLength(10)]
    public string ReleasedVersion { get; set; }

    [Required]
    [MaxLength(10)]
    public string CultureName { get; set; }

    [Required]
    [MaxLength(1024)]
    public string Description { get; set; }
}
