using System.Net;
using Newtonsoft.Json;

namespace ZALMEZO.Common.Items
{
    /// <summary>
    /// The answer of every service and repository call. The repositories fill it through Success,
    /// ResultObject, ResultMessage, ResultHttpStatusCode and ErrorCode; the services and the API
    /// read IsOk, Data, Message, StatusCode and ProcessCode: the two names of each pair are one
    /// value, and only the second set is serialised.
    /// </summary>
    public class ResultItem
    {
        public ResultItem()
        {
        }

        public ResultItem(bool resultStatus, object data = null, string message = "", HttpStatusCode httpStatusCode = HttpStatusCode.OK, string customCode = "")
        {
            IsOk = resultStatus;
            Data = data;
            Message = message;
            StatusCode = httpStatusCode;
            ProcessCode = customCode;
        }

        public ResultItem(bool isok, object data, string message, HttpStatusCode errorcode)
            : this(isok, data, message, errorcode, "")
        {
        }

        public bool IsOk { get; set; }

        public dynamic Data { get; set; }

        public string Message { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public string ProcessCode { get; set; }

        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public bool Success { get => IsOk; set => IsOk = value; }

        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public object ResultObject { get => Data; set => Data = value; }

        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public string ResultMessage { get => Message; set => Message = value; }

        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public HttpStatusCode ResultHttpStatusCode { get => StatusCode; set => StatusCode = value; }

        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public string ErrorCode { get => ProcessCode; set => ProcessCode = value; }
    }
}
