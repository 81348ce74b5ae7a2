using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using ZALMEZO.Common.Items;
using ZALMEZO.Exchange.Generic;

namespace ZALMEZO.Exchange.License
{
    /// <summary>
    /// Talks to the licence server at ServerAddress (the setting LicenseServer:Address): a
    /// customer logs in for a token, then asks for the licence of this machine.
    /// </summary>
    public class LicenseHelper : Singleton<LicenseHelper>
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public string ServerAddress { get; set; } = "http://127.0.0.1:5081/";

        /// <summary>
        /// Data is the customer's token when the server accepts the login.
        /// </summary>
        public Task<ResultItem> IsLoginSuccess(OnlineLicenseLoginCustomerRequestItemDto item)
        {
            return PostAsync("api/customer/login", item);
        }

        /// <summary>
        /// Data is the licence (JSON text) and ProcessCode the server's verdict, "ValidData-0" for
        /// a valid licence.
        /// </summary>
        public Task<ResultItem> GetLicenseInformation(OnlineLicenseCheckLicenseRequestItem item)
        {
            return PostAsync("api/license/check", item);
        }

        /// <summary>
        /// The server answers {"data", "message", "processCode"}; any status but 200 is a refusal.
        /// </summary>
        private async Task<ResultItem> PostAsync(string path, object body)
        {
            try
            {
                using var response = await _client.PostAsJsonAsync(new Uri(new Uri(ServerAddress), path), body);
                var text = await response.Content.ReadAsStringAsync();
                string data = null, message = null, processCode = null;
                try
                {
                    using var json = JsonDocument.Parse(text);
                    foreach (var property in json.RootElement.EnumerateObject())
                    {
                        var value = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
                        switch (property.Name.ToLowerInvariant())
                        {
                            case "data": data = value; break;
                            case "message": message = value; break;
                            case "processcode": processCode = value; break;
                        }
                    }
                }
                catch (JsonException)
                {
                    message = text;
                }

                return new ResultItem(response.IsSuccessStatusCode, response.IsSuccessStatusCode ? data : null, message ?? response.ReasonPhrase, response.StatusCode, processCode ?? (response.IsSuccessStatusCode ? "" : "-1"));
            }
            catch (Exception ex)
            {
                return new ResultItem(false, null, ex.Message, HttpStatusCode.ServiceUnavailable, "-1");
            }
        }
    }
}
