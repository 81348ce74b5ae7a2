using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ZALMEZO.Common.Items;
using ZALMEZO.Exchange.Generic;

namespace ZALMEZO.Exchange.Helpers
{
    /// <summary>
    /// Calls the API: IsOk tells a success status, Data holds the answer's text.
    /// </summary>
    public class HttpHelper : Singleton<HttpHelper>
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromMinutes(30) };

        public Task<ResultItem> Get(string url)
        {
            return SendAsync(new HttpRequestMessage(HttpMethod.Get, url));
        }

        public Task<ResultItem> Post(string url, string json)
        {
            return SendAsync(new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(json ?? string.Empty, Encoding.UTF8, "application/json") });
        }

        private static async Task<ResultItem> SendAsync(HttpRequestMessage request)
        {
            try
            {
                using (request)
                using (var response = await _client.SendAsync(request))
                {
                    return new ResultItem(response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync(), response.ReasonPhrase, response.StatusCode, "");
                }
            }
            catch (Exception ex)
            {
                return new ResultItem(false, null, ex.Message, HttpStatusCode.ServiceUnavailable, "-1");
            }
        }
    }
}
