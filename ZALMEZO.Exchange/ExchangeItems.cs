using System;
using System.Collections.Generic;

namespace ZALMEZO.Exchange
{
    /// <summary>
    /// How to reach the Exchange management endpoint; Password is stored encrypted with the
    /// product key. AuthenticationType: 1 Kerberos, 2 Negotiate, anything else the default.
    /// </summary>
    public class ExchangeLoginItem
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ExchangeUrl { get; set; }
        public int AuthenticationType { get; set; }
    }

    public class RemoveDeviceRequestItem
    {
        public ExchangeDeviceItem DeviceItem { get; set; }
        public ExchangeLoginItem LoginItem { get; set; }
    }

    /// <summary>
    /// One device as Get-MobileDevice lists it.
    /// </summary>
    public class ExchangeMobileDeviceItem
    {
        public string DeviceId { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceAccessState { get; set; }
        public DateTime? FirstSyncTime { get; set; }
        public string DeviceType { get; set; }
        public string UserDisplayName { get; set; }
        public string DeviceAccessStateReason { get; set; }
        public string DeviceAccessControlRule { get; set; }
        public string Identity { get; set; }
    }

    /// <summary>
    /// Get-MobileDevice filters; empty fields are left out, ResultSize 0 keeps the cmdlet's limit.
    /// </summary>
    public class ExchangeMobileDevicesSearchItem
    {
        public string DeviceId { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceAccessState { get; set; }
        public string DeviceType { get; set; }
        public int ResultSize { get; set; }
    }

    /// <summary>
    /// One device as Get-MobileDeviceStatistics reports it.
    /// </summary>
    public class ExchangeMobileDeviceStatisticItem
    {
        public DateTime? FirstSyncTime { get; set; }
        public DateTime? LastPolicyUpdateTime { get; set; }
        public DateTime? LastSyncAttemptTime { get; set; }
        public DateTime? LastSuccessSync { get; set; }
        public string DeviceType { get; set; }
        public string DeviceID { get; set; }
        public string DeviceUserAgent { get; set; }
        public string DeviceModel { get; set; }
        public string Status { get; set; }
        public string DeviceAccessState { get; set; }
        public string DeviceAccessStateReason { get; set; }
        public string DevicePolicyApplied { get; set; }
        public string DevicePolicyApplicationStatus { get; set; }
        public string ClientType { get; set; }
    }

    /// <summary>
    /// The organisation's ActiveSync defaults; AdminMailRecipients holds addresses separated by
    /// ';', ',' or spaces.
    /// </summary>
    public class ExchangeActiveSyncOrganizationSettingsItem
    {
        public string DefaultAccessLevel { get; set; }
        public string UserMailInsert { get; set; }
        public string AdminMailRecipients { get; set; }
    }

    /// <summary>
    /// Exchange's device access states.
    /// </summary>
    public enum ExchangeDeviceAccessState
    {
        None = 0,
        Allowed,
        Blocked,
        Quarantined,
        DeviceDiscovery
    }
}
