using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Entities.Base;

namespace ZALMEZO.Domain.Entities;

/// <summary>
/// Directory group record, looked up by ObjectGUID for role members of type group.
/// </summary>
public class t_Groups : EntityBase
{
    [RequiredGuid]
    public Guid ObjectGUID { get; set; }

    [MaxLength(256)]
    public string DisplayName { get; set; }

    [MaxLength(256)]
    public string Mail { get; set; }
}
