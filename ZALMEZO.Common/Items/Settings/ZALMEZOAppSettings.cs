using ZALMEZO.Common.Generics;

namespace ZALMEZO.Common.Items.Settings
{
    /// <summary>
    /// The "ZALMEZOAppSettings" settings: the directory (domain name or server) that role members
    /// are resolved in, and the account that reads it.
    /// </summary>
    public class ZALMEZOAppSettings : Singleton<ZALMEZOAppSettings>
    {
        public string ADEntity { get; set; }
        public string ADUserName { get; set; }
        public string ADPassword { get; set; }
    }
}
