namespace ZALMEZO.Common.Constants
{
    public static class ZALMEZOConstants
    {
        /// <summary>
        /// The most entries a directory search returns.
        /// </summary>
        public const int Limit = 100;

        /// <summary>
        /// Active Directory attribute names and filters of users and their ActiveSync devices.
        /// </summary>
        public static class Ldap
        {
            public const string AccountName = "sAMAccountName";
            public const string AdminDescription = "adminDescription";
            public const string AllowList = "msExchMobileAllowedDeviceIDs";
            public const string BlockList = "msExchMobileBlockedDeviceIDs";
            public const string ChangedDate = "whenChanged";
            public const string DeviceFriendlyName = "msExchDeviceFriendlyName";
            public const string DeviceIdentity = "msExchDeviceID";
            public const string DeviceModel = "msExchDeviceModel";
            public const string DeviceState = "msExchDeviceAccessState";
            public const string DeviceStateReason = "msExchDeviceAccessStateReason";
            public const string DisplayName = "displayName";
            public const string DistName = "distinguishedName";
            public const string Email = "mail";
            public const string Name = "name";
            public const string ObjectCategory = "objectCategory";
            public const string ObjectClass = "objectClass";
            public const string ObjectGuid = "objectGUID";
            public const string UserFilter = "(&(objectCategory=person)(objectClass=user))";
            public const string DeviceFilter2 = "(objectClass=msExchActiveSyncDevice)";
            public const string ExchangeActiveSyncDevicesFilter = "(objectClass=msExchActiveSyncDevices)";
        }
    }
}
