namespace ZENRILIO.Entities.SSPR {
  public class Domains {
    [System.ComponentModel.DataAnnotations.Key]
    public long Id { get; set; }
  }
}
