/*
 * Stored domain record that AdHelper and DomainExtensions read to reach the directory: FQDN and
 * Port form the LDAP path, UserName and Password the bind, and TLS the SSL choice.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Entities.Base;

namespace ZALMEZO.Domain.Entities;

public class t_Domains : EntityBase
{
    [RequiredGuid]
    public Guid ObjectGUID { get; set; }

    [Required]
    [MaxLength(256)]
    public string ObjectSID { get; set; }

    /// <summary>
    /// Filled from the directory by ValidateDomain through GetNetbiosName.
    /// </summary>
    [MaxLength(15)]
    public string NetBIOS { get; set; }

    [Required]
    [MaxLength(256)]
    public string FQDN { get; set; }

    [MaxLength(256)]
    public string UserName { get; set; }

    [MaxLength(256)]
    public string Password { get; set; }

    [Required]
    public int Port { get; set; }

    /// <summary>
    /// Only 1 adds SecureSocketsLayer to the bind; any other value binds with Secure alone.
    /// </summary>
    [Required]
    public int TLS { get; set; }

    [Required]
    public int AdAuthentication { get; set; }

    [MaxLength(50)]
    public string MobileAttribute { get; set; }
}
