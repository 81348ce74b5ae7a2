using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Items.Settings;

namespace ZALMEZO.Data.Helpers
{
    /// <summary>
    /// The account that reads the directory of ZALMEZOAppSettings.ADEntity.
    /// </summary>
    public class ADConnectionHelper : Singleton<ADConnectionHelper>
    {
        public string GetUsername()
        {
            return Singleton<ZALMEZOAppSettings>.Instance.ADUserName;
        }

        public string GetPassword()
        {
            return Singleton<ZALMEZOAppSettings>.Instance.ADPassword;
        }
    }
}
