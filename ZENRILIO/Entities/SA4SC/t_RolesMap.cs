/*
 * Holds one row of SA4SCDbContext's t_RolesMap set, linking a member GUID to a role GUID with a
 * MemberType number, flags and audit stamps.
 */
namespace ZENRILIO.Entities.SA4SC {
  public class t_RolesMap {
    [System.ComponentModel.DataAnnotations.Key]
    public long Id {  get; set; }

    /// <summary>
    /// A Guid is never null, so plain Required could not reject one; the custom attribute is used
    /// instead.
    /// </summary>
    [ZENRILIO.Attributes.RequiredGuid.RequiredGuidAttribute]
    public System.Guid MemberObjectGUID { get; set; }

    [ZENRILIO.Attributes.RequiredGuid.RequiredGuidAttribute]
    public System.Guid RoleObjectGUID { get; set; }

    [System.ComponentModel.DataAnnotations.Required]
    public int MemberType { get; set; }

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

    /// <summary>
    /// Nullable, unlike CreatedAt and CreatedBy, so a row can be saved with no modification stamp.
    /// </summary>
    public System.Nullable<System.DateTime> ModifiedAt { get; set; }
    
    public System.Nullable<System.Guid> ModifiedBy { get; set; }
  }
}
