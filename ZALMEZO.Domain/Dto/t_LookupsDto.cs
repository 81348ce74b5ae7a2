/*
 * Transfer form of a lookup row: optional parent and group ids, a GUID, a name and a description,
 * plus optional order, numeric, text or GUID values and a 0/1 enabled flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Dto.Base;

namespace ZALMEZO.Domain.Dto;

public class t_LookupsDto : DtoBase
{
    /// <summary>
    /// Nullable, so a row may have no ParentId or GroupId.
    /// </summary>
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

    public int? OrderNum { get; set; }

    public long? NumericValue { get; set; }

    [MaxLength(50)]
    public string TextValue { get; set; }

    public Guid? GuidValue { get; set; }

    [Required]
    [Range(0, 1)]
    public int IsEnabled { get; set; }
}
