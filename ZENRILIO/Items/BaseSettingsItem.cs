namespace ZENRILIO.Items
{
    /// <summary>
    /// Contents of basesettings.json beside the program.
    /// </summary>
    public class BaseSettingsItem
    {
        public string AppName { get; set; }
        public string SiteName { get; set; }
        public string Company { get; set; }
    }
}
