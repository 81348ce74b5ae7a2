namespace ZENRILIO.Constants
{
    public static class FileConstants
    {
        /// <summary>
        /// File names only; callers join them to AppPath.
        /// </summary>
        public static string SettingsFileName = "ftwsettings.json";
        public static string BaseSettingsFileName = "basesettings.json";
    }

}
