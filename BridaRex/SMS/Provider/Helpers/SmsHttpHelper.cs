using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace SMS.Provider.Helpers;

/// <summary>
/// Sends one HTTP request of a provider: method, address, body with its content type, the
/// accepted answer type and extra headers, given as a JSON object ({"Name": "value"}) or as
/// "Name: value" lines.
/// </summary>
public static class SmsHttpHelper
{
    static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

    public static async Task<(bool IsOk, string Response)> SendAsync(string methodType, string url, string contentType, string accept, string headers, string body)
    {
        using var request = new HttpRequestMessage(new HttpMethod(string.IsNullOrWhiteSpace(methodType) ? "POST" : methodType.Trim().ToUpperInvariant()), url);
        if (!string.IsNullOrEmpty(body) && request.Method != HttpMethod.Get)
            request.Content = new StringContent(body, Encoding.UTF8, string.IsNullOrWhiteSpace(contentType) ? "application/json" : contentType.Trim());
        if (!string.IsNullOrWhiteSpace(accept))
            request.Headers.Accept.ParseAdd(accept.Trim());
        foreach (var (name, value) in ParseHeaders(headers))
            request.Headers.TryAddWithoutValidation(name, value);

        using var response = await client.SendAsync(request);
        return (response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());
    }

    static IEnumerable<(string Name, string Value)> ParseHeaders(string headers)
    {
        if (string.IsNullOrWhiteSpace(headers))
            return Enumerable.Empty<(string, string)>();
        if (headers.TrimStart().StartsWith("{"))
            return JsonSerializer.Deserialize<Dictionary<string, string>>(headers)!.Select(x => (x.Key, x.Value));
        return headers.Split('\n', StringSplitOptions.RemoveEmptyEntries)
            .Select(line => line.Split(':', 2))
            .Where(parts => parts.Length == 2)
            .Select(parts => (parts[0].Trim(), parts[1].Trim()));
    }
}
