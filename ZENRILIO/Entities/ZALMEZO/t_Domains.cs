/*
 * Holds one row of ZALMEZODbContext's t_Domains set; Entity Framework applies the annotations
 * below when building columns and when validating on SaveChanges, so a bad value is caught there,
 * not on assignment.
 */
namespace ZENRILIO.Entities.ZALMEZO {
  public class t_Domains {
    /// <summary>
    /// An integer key is database generated by Entity Framework convention, so a new entity's Id is
    /// set after SaveChanges.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Key]
    public long Id { get; set; }

    [ZENRILIO.Attributes.RequiredGuid.RequiredGuidAttribute]
    public System.Guid ObjectGUID { get; set; }

    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength ( 256 ) ]  
    public string ObjectSID { get; set; }

    /// <summary>
    /// Capped at 15 characters, tighter than the 256 on the other strings; a longer value fails
    /// validation.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength ( 15 ) ]
    public string NetBIOS { get; set; }

    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength ( 256 ) ]
    public string FQDN { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength ( 256 ) ]  
    public string UserName { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength ( 256 ) ]
    public string Password { get; set; }

    [System.ComponentModel.DataAnnotations.Required]
    public int Port { get; set; }

    [System.ComponentModel.DataAnnotations.Required]
    public int TLS { get; set; }

    [System.ComponentModel.DataAnnotations.Required]  
    public int AdAuthentication { get; set; }

    /// <summary>
    /// Range(0, 1) holds this and IsEnabled to 0 or 1; a value of 2 would fail on save.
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
