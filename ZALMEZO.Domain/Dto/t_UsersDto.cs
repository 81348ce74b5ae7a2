using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Dto.Base;

namespace ZALMEZO.Domain.Dto;

/// <summary>
/// Transfer form of t_Users; adds MobilePhone, and a 50-character sid limit tighter than the
/// entity's 256.
/// </summary>
public class t_UsersDto : DtoBase
{
    public t_UsersDto()
    {
        // New instances start enabled.
        base.IsEnabled = 1;
    }
    /// <summary>
    /// guid value reference from active directory
    /// </summary>
    [RequiredGuid]
    public Guid ObjectGUID { get; set; }

    /// <summary>
    /// sid value reference from active directory
    /// </summary>
    [Required]
    [MaxLength(50)]
    public string ObjectSid { get; set; }

    /// <summary>
    /// domain guid for reference
    /// </summary>
    public Guid DomainObjectGUID { get; set; }

    [Required]
    [MaxLength(256)]
    public string SamAccountName { get; set; }

    [Required]
    [MaxLength(256)]
    public string PrincipalName { get; set; }

    [MaxLength(256)]
    public string DisplayName { get; set; }

    [MaxLength(1024)]
    public string DistinguishedName { get; set; }

    [MaxLength(256)]
    public string Mail { get; set; }

    /// <summary>
    /// Not present on the t_Users entity.
    /// </summary>
    public string MobilePhone { get; set; }

    public int? ObjectType { get; set; }
}
