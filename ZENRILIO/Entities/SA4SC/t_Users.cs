/*
 * Holds one row of SA4SCDbContext's t_Users set: identifiers for an account and its domain, name,
 * contact and timestamp columns, status flags, ten extension columns and audit stamps.
 */
namespace ZENRILIO.Entities.SA4SC {
  public class t_Users {
    /// <summary>
    /// Database generated by Entity Framework convention for an integer key, so it is 0 on a new
    /// entity until SaveChanges.
    /// </summary>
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

    [System.ComponentModel.DataAnnotations.Required] 
    [System.ComponentModel.DataAnnotations.MaxLength ( 256 ) ]
    public string DomainSID { get; set; }

    /// <summary>
    /// Both names are required and capped at 256 characters; a null or empty value fails validation
    /// on save.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength ( 256 ) ]
    public string SamAccountName { get; set; }

    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength ( 256 ) ]
    public string PrincipalName { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength ( 256 ) ]
    public string DisplayName { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength ( 256 ) ] 
    public string Department { get; set; }

    /// <summary>
    /// Allowed up to 1024 characters, four times the 256 used for the name columns.
    /// </summary>
    [System.ComponentModel.DataAnnotations.MaxLength ( 1024 ) ]
    public string DistinguishedName { get; set; }

    /// <summary>
    /// These are plain nullable 64-bit numbers; nothing in this class converts them to dates.
    /// </summary>
    public System.Nullable<long> LastLogonTimestamp { get; set; }

    public System.Nullable<long> LastLogon { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength ( 256 ) ]
    public string Mail { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength ( 20 ) ]
    public string Mobile { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength ( 20 ) ]
    public string TelephoneNumber { get; set; }

    public System.Nullable<long> PwdLastSet { get; set; }

    /// <summary>
    /// Range(0, 1) keeps these AD flags at 0 or 1, separate from IsDeleted and IsEnabled further
    /// down.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.Range ( 0, 1 ) ]
    public int IsADEnabled { get; set; }

    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.Range ( 0, 1 ) ] 
    public int IsADDeleted { get; set; }

    [System.ComponentModel.DataAnnotations.Required]
    public int ObjectType { get; set; }
    
    /// <summary>
    /// The first five extensions are strings of up to 1000 characters; the MaxLength above the
    /// blank line still applies to ExtensionAttribute1.
    /// </summary>
    [System.ComponentModel.DataAnnotations.MaxLength ( 1000 ) ]

    public string ExtensionAttribute1 { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength ( 1000 ) ]  
    public string ExtensionAttribute2 { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength ( 1000 ) ] 
    public string ExtensionAttribute3 { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength ( 1000 ) ]
    public string ExtensionAttribute4 { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength ( 1000 ) ]
    public string ExtensionAttribute5 { get; set; }

    /// <summary>
    /// The last five extensions are nullable ints, so they carry no length limit and may be null.
    /// </summary>
    public System.Nullable<int> ExtensionAttribute6 { get; set; }

    public System.Nullable<int> ExtensionAttribute7 { get; set; }

    public System.Nullable<int> ExtensionAttribute8 { get; set; }

    public System.Nullable<int> ExtensionAttribute9 { get; set; }

    public System.Nullable<int> ExtensionAttribute10 { get; set; }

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
