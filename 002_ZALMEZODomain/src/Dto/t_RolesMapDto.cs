using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Dto.Base;

namespace ZALMEZO.Domain.Dto;

/// <summary>
/// Transfer form of t_RolesMap.
/// </summary>
public class t_RolesMapDto : DtoBase
{
    [RequiredGuid]
    public Guid MemberObjectGUID { get; set; }

    [RequiredGuid]
    public Guid RoleObjectGUID { get; set; }

    [Required]
    public int MemberType { get; set; }

    [MaxLength(1024)]
    public string SearchBase { get; set; }
}
