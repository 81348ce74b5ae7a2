namespace ZENRILIO.Entities.SSPR {
  public class Users {
    [System.ComponentModel.DataAnnotations.Key]
    public long Id { get; set; }
  }
}
