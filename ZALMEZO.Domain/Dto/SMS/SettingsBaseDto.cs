/*
 * Base for settings DTOs, supplying only a numeric Id.
 */
namespace ZALMEZO.Domain.Dto.SMS
{
    public class SettingsBaseDto
    {
        public long Id { get; set; }
        public SettingsBaseDto() { }
    }

}
