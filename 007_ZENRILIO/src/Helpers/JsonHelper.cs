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
    }
}
