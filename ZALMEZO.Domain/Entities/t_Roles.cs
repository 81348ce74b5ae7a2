/*
 * Stored role with a GUID checked by RequiredGuid, a required name of up to 64 characters and an
 * optional description.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Entities.Base;

namespace ZALMEZO.Domain.Entities;

public class t_Roles : EntityBase
{
    [RequiredGuid]
    public Guid ObjectGUID { get; set; }

    [Required]
    [MaxLength(64)]
    public string Name { get; set; }

    [MaxLength(256)]
    public string Description { get; set; }
}
