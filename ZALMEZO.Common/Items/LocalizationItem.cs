namespace ZALMEZO.Common.Items
{
    /// <summary>
    /// The "Localization" settings: the language used when a request names none we know, and the
    /// folder (relative to the working directory) that holds the language files.
    /// </summary>
    public class LocalizationItem
    {
        public string DefaultLanguage { get; set; }
        public string DefaultLanguagesPath { get; set; }
    }
}
