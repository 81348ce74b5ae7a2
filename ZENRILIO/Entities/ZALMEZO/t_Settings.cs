/*
 * Holds one row of ZALMEZODbContext's t_Settings set: a named entry whose payload is a JSON
 * string, with a GroupType number, flags and audit stamps.
 */
namespace ZENRILIO.Entities.ZALMEZO {
  public class t_Settings {
    [System.ComponentModel.DataAnnotations.Key]
    public long Id { get; set; } 

    [ZENRILIO.Attributes.RequiredGuid.RequiredGuidAttribute]
    public System.Guid SettingsGUID { get; set; }

    /// <summary>
    /// A name over 50 characters fails validation on save.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength ( 50 ) ] 
    public string SettingsName { get; set; }   

    [System.ComponentModel.DataAnnotations.Required]
    public int GroupType { get; set; }  

    /// <summary>
    /// Kept as a plain string; nothing here checks that it is valid JSON, only that it is present
    /// and within the length limit.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength ( 1073741823 ) ]
    public string JSON { get; set; }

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
