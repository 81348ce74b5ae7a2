using System;

namespace ZALMEZO.Common.Constants
{
    /// <summary>
    /// The log categories (t_Lookups.ObjectGUID) the event logs are filed under.
    /// </summary>
    public static class LookupConstants
    {
        public static readonly Guid DeviceLogs = new Guid("A1B2C3D4-0001-4000-8000-000000000001");
        public static readonly Guid LoginLogs = new Guid("A1B2C3D4-0001-4000-8000-000000000002");
        public static readonly Guid EventLogs = new Guid("A1B2C3D4-0001-4000-8000-000000000003");
        public static readonly Guid SystemGuid = new Guid("A1B2C3D4-0001-4000-8000-000000000004");
    }

    public static class LogConstants
    {
        public const string ScreenPersonalization = "Screen personalization";
        public const string Success = "Success";
        public const string Fail = "Fail";
    }

    /// <summary>
    /// The key the tokens are signed with, and how long they live.
    /// </summary>
    public static class JwtSettingsConstants
    {
        public const string Secret = "ZALMEZO-JWT-Signing-Key-7f3c9b2e41d84a6f9e0c5b7a2d1e8f36";
        public const double ExpireTimeMinute = 60;
    }

    public static class FastReportConstants
    {
        /// <summary>
        /// The built-in process report.
        /// </summary>
        public static readonly Guid ProccessList = new Guid("F0E1D2C3-B4A5-4968-8776-655443322110");
    }

    /// <summary>
    /// Directory attribute names.
    /// </summary>
    public static class CommonLdapProperties
    {
        public const string ObjectGUID = "objectGUID";
        public const string ObjectSid = "objectSid";
        public const string ObjectCategory = "objectCategory";
        public const string ObjectClass = "objectClass";
        public const string SamAccountName = "sAMAccountName";
        public const string DisplayName = "displayName";
        public const string UserPrincipalName = "userPrincipalName";
        public const string DistinguishedName = "distinguishedName";
        public const string Department = "department";
        public const string Mail = "mail";
        public const string Mobile = "mobile";
        public const string TelephoneNumber = "telephoneNumber";
        public const string Name = "name";
        public const int Zero = 0;
    }
}
