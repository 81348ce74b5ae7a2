/*
 * HTTP settings for an SMS provider, covering URL, content type, accept header, method, body and
 * header, plus a nullable authorization flag and an optional nested token request.
 */
namespace ZALMEZO.Domain.Dto.SMS
{
    public class SMSSettingsDTO:SettingsBaseDto
    {
        public string? ApiUrl { get; set; }
        public string? ContentType { get; set; }
        public string? HttpAccept { get; set; }
        public string? MethodType { get; set; }
        public string? RequestBody { get; set; }
        public string? Header { get; set; }
        public bool? UseAuthorizeRequest { get; set; }
        public TokenRequestItem? TokenRequestItem { get; set; }
    }
}
