using ZENRILIO.Generics;
using ZENRILIO.Helpers;

namespace ZALMEZO.Exchange.Extensions
{
    /// <summary>
    /// JSON in and out for the Exchange settings and the pipe messages; names match regardless of
    /// case.
    /// </summary>
    public static class JsonExtensions
    {
        public static T Deserialize<T>(this string json)
        {
            return string.IsNullOrEmpty(json) ? default : Singleton<JsonHelper>.Instance.DeserializeObject<T>(json);
        }

        /// <summary>
        /// The value as T: JSON text is read, anything else (such as a JSON object already read
        /// into a ResultItem's Data) is converted.
        /// </summary>
        public static T Deserialize<T>(this object value)
        {
            return Singleton<JsonHelper>.Instance.DeserializeObject<T>(value);
        }

        public static string Serialize(this object value)
        {
            return Singleton<JsonHelper>.Instance.SerializeObject(value);
        }
    }
}
