using System;
using System.Text.Json;
using ZALMEZO.Exchange.Extensions;
using ZALMEZO.Exchange.Helpers;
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
            var response = await HttpHelper.Instance.Post(new Uri(new Uri(ServerAddress), path).ToString(), body.Serialize());
            string data = null, message = response.Message, processCode = response.IsOk ? "" : "-1";
            try
            {
                using var json = JsonDocument.Parse((string)response.Data ?? "");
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
            }

            return new ResultItem(response.IsOk, response.IsOk ? data : null, message, response.StatusCode, processCode);
        }
    }
}
