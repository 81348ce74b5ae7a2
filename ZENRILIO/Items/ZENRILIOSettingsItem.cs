namespace ZENRILIO.Items
{
    public class ZENRILIOSettingsItem
    {
        public ActiveDirectorySettingsItem ActiveDirectorySettings { get; set; }
    }
}
