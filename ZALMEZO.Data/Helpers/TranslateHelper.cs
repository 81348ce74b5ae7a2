/*
 * Translates keys to text from a JSON dictionary file chosen by the request language. The
 * dictionary and its language code are static and guarded by one lock, so every instance and every
 * request share one loaded file, and a request in another language reloads it. A key with no
 * translation, or any error, yields the key itself.
 */
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Helpers;
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Interfaces.Base;
using Newtonsoft.Json;

namespace ZALMEZO.Data.Helpers
{
    public class TranslateHelper : ITranslateHelper
    {
        /// <summary>
        /// One lock serializes all lookups and reloads across instances, so a reload never overlaps
        /// a read.
        /// </summary>
        private static object _lockObject { get; } = new object();

        private static Dictionary<string, string> LanguageDic { get; set; }

        /// <summary>
        /// Static like the dictionary, so all instances share one language code and its dictionary.
        /// </summary>
        private static string CurrentLanguageCode { get; set; }

        public string this[string key] => Get(key);

        public string Get(string key)
        {
            lock (_lockObject)
            {
                try
                {
                    // On the first call the file of the session language is loaded, and the code
                    // is set to that language.
                    if (CurrentLanguageCode.IsNullOrEmpty())
                    {
                        // This first load has no fallback: if the file is missing, the dictionary
                        // stays null and keys come back unchanged until the language changes.
                        string path = ServiceHelper.GetOptions<LocalizationItem>().DefaultLanguagesPath + $"/{SessionHelper.Language}.json";

                        path = path.ToAttachPath(Directory.GetCurrentDirectory());

                        if (path.IsExists())
                        {
                            string jsonString = Singleton<FileHelper>.Instance.ReadAllText(path);
                            LanguageDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
                        }

                        CurrentLanguageCode = SessionHelper.Language;
                    }
                    else if (!CurrentLanguageCode.Equals(SessionHelper.Language))
                    {
                        // When the language has changed since the last load, its file is read, or
                        // en-US.json if that file is missing. If neither exists, the old
                        // dictionary stays in use under the new code. Requests that alternate
                        // between languages reload the file on each switch.
                        LocalizationItem localization = ServiceHelper.GetOptions<LocalizationItem>();

                        string path = localization.DefaultLanguagesPath + $"/{SessionHelper.Language}.json";

                        path = path.ToAttachPath(Directory.GetCurrentDirectory());

                        if (path.IsExists())
                        {
                            string jsonString = Singleton<FileHelper>.Instance.ReadAllText(path);
                            LanguageDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
                        }
                        else
                        {
                            path = localization.DefaultLanguagesPath + "/en-US.json";

                            path = path.ToAttachPath(Directory.GetCurrentDirectory());

                            if (path.IsExists())
                            {
                                string jsonString = Singleton<FileHelper>.Instance.ReadAllText(path);

                                LanguageDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
                            }
                        }

                        CurrentLanguageCode = SessionHelper.Language;
                    }

                    string message = key;

                    // TryGetValue sets message to null on a miss, so the key is put back; with a
                    // dictionary that lacks "Save", the call returns "Save".
                    if (LanguageDic is null || !LanguageDic.TryGetValue(key, out message))
                    {
                        message = key;
                    }

                    return message;
                }
                catch
                {
                    return key;
                }
            }
        }
    }
}
