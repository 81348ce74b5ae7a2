using System;
using ZENRILIO.Constants;

namespace ZALMEZO.Common.Constants
{
    public static class GuidConstants
    {
        /// <summary>
        /// The product's id.
        /// </summary>
        public static readonly Guid ZALMEZOProductGuid = ProductConstants.ProductZALMEZO;

        /// <summary>
        /// The key of the product's encrypted settings (stored passwords): the setting
        /// ZALMEZO_ENCRYPTION_KEY of the machine, which the web API and the Windows service share.
        /// </summary>
        public static string EncryptionKey => ProductConstants.EncryptionKey;

        /// <summary>
        /// The version of the product that the licence server is asked about.
        /// </summary>
        public static readonly Guid ZALMEZOProductVersionGuid = new Guid("6B1D52C4-7E0A-4F39-9C55-2A8E4F61D301");

        public static readonly Guid SuperAdminRole = ScopeConstants.RoleRoot;

        // The t_Settings rows (SettingsGUID).
        public static readonly Guid LicenseSettingGuid = new Guid("5F415201-56DD-4D0F-B38B-8AF69B9FCE6C");
        public static readonly Guid MachineSettings = new Guid("7A45E58B-3258-473C-A82E-E1448F414EFC");
        public static readonly Guid BuiltInUserSettings = new Guid("4EE13DBB-5770-495A-8172-66F67521BE40");
        public static readonly Guid SmsSettingGuid = new Guid("74B49352-D5C6-4BD3-9F9F-8A577B4D2BC0");
        public static readonly Guid NotificationSettingGuid = new Guid("161929D4-2BAF-45D3-8794-131FBA4B27B1");
        public static readonly Guid ExchangeDeleteSettingsGuid = new Guid("314E8A97-5877-46A5-8CA8-52BD018DB02B");
        public static readonly Guid ExchangeDeleteOldDevicesSettingsGuid = new Guid("CD46D52C-CF45-4BEF-9274-B89B62FED768");
        public static readonly Guid ExchangeScheduleJobSettingsGuid = new Guid("52757B24-3D8A-44B2-B380-6FB9F82AAA2E");
        public static readonly Guid ExchangeConnectionSettingsGuid = new Guid("07B577A7-6EEA-429B-AC3C-8E1C7589D0FA");
        public static readonly Guid ExchangeBlackListGuid = new Guid("DFE0BFBA-BE02-42BA-9CAE-7A065BE29590");
        public static readonly Guid ScreenPersonalization = new Guid("9C3E7A51-2D84-4B6F-A1E9-5F0C3B8D7E22");
    }
}
