/*
 * Stored directory account or group as built by ConvertToUser from an LDAP search result: GUID and
 * SID, the owning domain's GUID, names, distinguished name and mail.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Entities.Base;

namespace ZALMEZO.Domain.Entities;

public class t_Users : EntityBase
{
    [RequiredGuid]
    public Guid ObjectGUID { get; set; }

    /// <summary>
    /// ConvertToUser sets 2 when objectCategory contains Group, otherwise 1.
    /// </summary>
    public int? ObjectType { get; set; }

    [Required]
    [MaxLength(256)]
    public string ObjectSid { get; set; }

    /// <summary>
    /// Copied from the domainObjectGuid argument passed to ConvertToUser.
    /// </summary>
    [RequiredGuid]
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
    [EmailAddress]
    public string Mail { get; set; }
}
