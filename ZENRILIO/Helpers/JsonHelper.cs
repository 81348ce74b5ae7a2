using Newtonsoft.Json;
using ZENRILIO.Generics;

namespace ZENRILIO.Helpers
{
    public class JsonHelper : Singleton<JsonHelper>
    {
        /// <summary>
        /// Turns JSON text into T; invalid JSON throws JsonException.
        /// </summary>
        public T DeserizalizeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// The value as T: JSON text is read, anything else (such as a JSON object already read
        /// into another object) is converted. Names match regardless of case.
        /// </summary>
        public T DeserializeObject<T>(object value)
        {
            return value switch
            {
                null => default,
                string json => JsonConvert.DeserializeObject<T>(json),
                _ => Newtonsoft.Json.Linq.JToken.FromObject(value).ToObject<T>()
            };
        }

        /// <summary>
        /// The object as JSON text, indented on request.
        /// </summary>
        public string SerializeObject(object value, bool isIndented = false)
        {
            return JsonConvert.SerializeObject(value, isIndented ? Formatting.Indented : Formatting.None);
        }
    }
}
