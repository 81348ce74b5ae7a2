using System.Collections.Generic;

namespace ZALMEZO.Common.Constants
{
    public static class LocalizationConstants
    {
        /// <summary>
        /// The languages that have a language file.
        /// </summary>
        public static readonly List<string> Languages = new List<string> { "tr-TR", "en-US" };
    }
}
