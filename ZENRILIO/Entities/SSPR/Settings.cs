namespace ZENRILIO.Entities.SSPR {
  public class Settings {
    [System.ComponentModel.DataAnnotations.Key]
    public long Id { get; set; }
  }
}
