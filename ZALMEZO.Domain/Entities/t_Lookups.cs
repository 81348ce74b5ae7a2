/*
 * Stored lookup row with nullable parent and group ids, a required name, description and 0/1
 * IsEnabled flag, and an optional numeric, text or GUID value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Entities.Base;

namespace ZALMEZO.Domain.Entities;

public class t_Lookups : EntityBase
{
    public long? ParentId { get; set; }

    public long? GroupId { get; set; }

    [RequiredGuid]
    public Guid ObjectGUID { get; set; }

    [Required]
    [MaxLength(90)]
    public string Name { get; set; }

    [Required]
    [MaxLength(250)]
    public string Description { get; set; }

    /// <summary>
    /// Nullable, so a row may have no order number.
    /// </summary>
    public int? OrderNum { get; set; }

    public long? NumericValue { get; set; }

    /// <summary>
    /// TextValue allows at most 50 characters.
    /// </summary>
    [MaxLength(50)]
    public string TextValue { get; set; }

    public Guid? GuidValue { get; set; }

    [Required]
    [Range(0, 1)]
    public int IsEnabled { get; set; }
}
