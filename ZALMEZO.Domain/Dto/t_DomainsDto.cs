/*
 * Transfer form of a directory domain record that adds to DtoBase the domain's GUID, SID, names,
 * optional bind credentials, port and two flags, each checked by data-annotation rules.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Dto.Base;

namespace ZALMEZO.Domain.Dto;

public class t_DomainsDto : DtoBase
{
    [RequiredGuid]
    public Guid ObjectGUID { get; set; }

    [Required]
    [MaxLength(256)]
    public string ObjectSID { get; set; }

    /// <summary>
    /// Limited to 15 characters, the length of a NetBIOS name.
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
    /// Range(0, 1) keeps this to a 0/1 flag; in the matching t_Domains record only 1 adds SSL to
    /// the LDAP bind.
    /// </summary>
    [Required]
    [Range(0, 1)]
    public int TLS { get; set; }

    [Required]
    [Range(0, 1)]
    public int AdAuthentication { get; set; }

    [MaxLength(50)]
    public string MobileAttribute { get; set; }
}
