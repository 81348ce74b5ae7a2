using System.Text.Json;
using SMS.Provider.Helpers;
using SMS.Provider.Item;
using SMS.Provider.Providers.Base;

namespace SMS.Provider.Providers;

/// <summary>
/// The token request of a provider that wants one first.
/// </summary>
public class SmsTokenRequestItem
{
    public string? MethodType { get; set; }
    public string? ApiUrl { get; set; }
    public string? HttpAccept { get; set; }
    public string? ContentType { get; set; }
    public string? Header { get; set; }
    public string? RequestBody { get; set; }
}

/// <summary>
/// Any HTTP gateway, described by its settings: one request for each phone number, whose body
/// and headers may hold the placeholders of SmsPlaceholderHelper. With UseAuthorizeRequest, the
/// token request goes first and its answer (its "access_token" or "token" field, else the whole
/// text) fills &lt;@Token&gt;.
/// </summary>
public class GenericSmsProvider : SmsProviderBase
{
    public string? ApiUrl { get; set; }
    public string? ContentType { get; set; }
    public string? HttpAccept { get; set; }
    public string? MethodType { get; set; }
    public string? RequestBody { get; set; }
    public string? Header { get; set; }
    public bool? UseAuthorizeRequest { get; set; }
    public SmsTokenRequestItem? TokenRequestItem { get; set; }

    public override async Task<SmsProviderResultItem> SendMessage()
    {
        var result = new SmsProviderResultItem();
        try
        {
            string token = null;
            if (UseAuthorizeRequest == true && TokenRequestItem != null)
            {
                var (tokenOk, tokenResponse) = await SmsHttpHelper.SendAsync(TokenRequestItem.MethodType, TokenRequestItem.ApiUrl, TokenRequestItem.ContentType, TokenRequestItem.HttpAccept, TokenRequestItem.Header, TokenRequestItem.RequestBody);
                if (!tokenOk)
                    return new SmsProviderResultItem { IsSend = false, Result = tokenResponse };
                token = ReadToken(tokenResponse);
            }

            result.IsSend = Phones != null && Phones.Count > 0;
            foreach (var phone in Phones ?? new List<string>())
            {
                var (ok, response) = await SmsHttpHelper.SendAsync(MethodType,
                    SmsPlaceholderHelper.FillPlaceholders(ApiUrl, Uri.EscapeDataString(Message ?? ""), Uri.EscapeDataString(phone ?? ""), token),
                    ContentType, HttpAccept,
                    SmsPlaceholderHelper.FillPlaceholders(Header, Message, phone, token),
                    SmsPlaceholderHelper.FillPlaceholders(RequestBody, Message, phone, token));
                result.IsSend &= ok;
                result.Result = response;
            }
        }
        catch (Exception ex)
        {
            result.IsSend = false;
            result.Result = ex.Message;
        }
        return result;
    }

    static string ReadToken(string response)
    {
        try
        {
            using var json = JsonDocument.Parse(response);
            foreach (var name in new[] { "access_token", "token" })
                if (json.RootElement.ValueKind == JsonValueKind.Object && json.RootElement.TryGetProperty(name, out var value))
                    return value.GetString();
        }
        catch (JsonException)
        {
        }
        return response.Trim();
    }
}
