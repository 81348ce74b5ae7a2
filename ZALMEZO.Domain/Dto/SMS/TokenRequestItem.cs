/*
 * Describes a token HTTP request with method, URL, accept, content type, header and body, each of
 * which may be null.
 */
namespace ZALMEZO.Domain.Dto.SMS
{
    public class TokenRequestItem
    {
        public string? MethodType { get; set; }
        public string? ApiUrl { get; set; }
        public string? HttpAccept { get; set; }
        public string? ContentType { get; set; }
        public string? Header { get; set; }
        public string? RequestBody { get; set; }
    }

}
