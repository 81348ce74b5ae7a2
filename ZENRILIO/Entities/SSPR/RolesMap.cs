namespace ZENRILIO.Entities.SSPR {
  public class RolesMap {
    [System.ComponentModel.DataAnnotations.Key]
    public long Id { get; set; }
  }
}
