namespace ZALMEZO.Common.Items
{
    /// <summary>
    /// The "GeneralSettings" settings.
    /// </summary>
    public class GeneralSettingsOptionsItem
    {
        public bool IsDumyDataEnabled { get; set; }
        public string WindowsServiceName { get; set; }
    }
}
