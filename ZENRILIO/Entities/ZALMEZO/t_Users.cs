/*
 * Holds one row of ZALMEZODbContext's t_Users set: account and domain identifiers, names, mail, 0
 * or 1 flags and audit stamps.
 */
namespace ZENRILIO.Entities.ZALMEZO {
  public class t_Users {
    [System.ComponentModel.DataAnnotations.Key]
    public long Id { get; set; }

    [ZENRILIO.Attributes.RequiredGuid.RequiredGuidAttribute]
    public System.Guid ObjectGUID { get; set; }

    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength ( 256 ) ] 
    public string ObjectSid { get; set; }

    /// <summary>
    /// Refers to a domain only by value; no navigation property or foreign key ties it to
    /// t_Domains, so nothing here checks that the domain exists.
    /// </summary>
    [ZENRILIO.Attributes.RequiredGuid.RequiredGuidAttribute]
    public System.Guid DomainObjectGUID { get; set; }

    /// <summary>
    /// Required rejects null and, by default, empty strings, so both names must be set before
    /// saving.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength ( 256 ) ]
    public string SamAccountName { get; set; }

    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength ( 256 ) ]
    public string PrincipalName { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength ( 256 ) ]
    public string DisplayName { get; set; }

    /// <summary>
    /// Allows 1024 characters, four times the other string columns.
    /// </summary>
    [System.ComponentModel.DataAnnotations.MaxLength ( 1024 ) ]
    public string DistinguishedName { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength ( 256 ) ]
    public string Mail { get; set; }

    /// <summary>
    /// Range(0, 1) restricts this and IsEnabled to 0 or 1.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.Range ( 0, 1 ) ]
    public int IsDeleted { get; set; }

    [System.ComponentModel.DataAnnotations.Required] 
    [System.ComponentModel.DataAnnotations.Range ( 0, 1 ) ]
    public int IsEnabled { get; set; }

    [System.ComponentModel.DataAnnotations.Required]
    public System.DateTime CreatedAt { get; set; }

    [ZENRILIO.Attributes.RequiredGuid.RequiredGuidAttribute]
    public System.Guid CreatedBy { get; set; } 

    public System.Nullable<System.DateTime> ModifiedAt { get; set; }

    public System.Nullable<System.Guid> ModifiedBy { get; set; }
  }
}
