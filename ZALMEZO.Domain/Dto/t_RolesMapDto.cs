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

    /// <summary>
    /// The member's account name (or mail) and display name, filled when role maps are listed.
    /// </summary>
    public string MemberGUID { get; set; }

    public string MemberName { get; set; }
}
