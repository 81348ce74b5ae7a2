namespace ZENRILIO.Items
{
    /// <summary>
    /// One entry under the Uninstall registry key. Id, OSX and KeyName come from the enumeration;
    /// the other properties are read from the registry value of the same name, VersionCRC is
    /// computed from DisplayVersion.
    /// </summary>
    public class RegUninstallItem
    {
        public int Id { get; set; }
        public string OSX { get; set; }
        public string KeyName { get; set; }
        public string DisplayName { get; set; }
        public string DisplayVersion { get; set; }
        public long VersionCRC { get; set; }
    }
}
