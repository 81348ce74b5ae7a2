using System.Collections.Generic;

namespace ZALMEZO.Exchange.Items
{
    /// <summary>
    /// All Exchange settings together, as the Windows service asks for them.
    /// </summary>
    public class ExchangeSettingsDto
    {
        public ExchangeConnectionSettingsDto ExchangeConnectionSettingsItem { get; set; }
        public ExcahngeDeviceDeleteSettingsDto ExcahngeDeviceDeleteSettingsItem { get; set; }
        public ExcahngeOldDeviceDeleteSettingsDto ExcahngeOldDeviceDeleteSettingsItem { get; set; }
        public ExchangeScheduleJobSettingsDto ExchangeScheduleJobSettingsItem { get; set; }
        public ExchangeBlackListSettingsDto ExchangeBlackListSettingsItem { get; set; }
    }

    /// <summary>
    /// The stored Exchange connection: an ExchangeLoginItem under the settings' name.
    /// </summary>
    public class ExchangeConnectionSettingsDto : ExchangeLoginItem
    {
    }

    /// <summary>
    /// Whether devices may be deleted from the device list.
    /// </summary>
    public class ExcahngeDeviceDeleteSettingsDto
    {
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// Devices not synced for this many months are removed by the scheduled job.
    /// </summary>
    public class ExcahngeOldDeviceDeleteSettingsDto
    {
        public int Month { get; set; }
    }

    /// <summary>
    /// When the old-device job runs: Hour on a 12-hour clock, Zone 1 for the afternoon.
    /// </summary>
    public class ExchangeScheduleJobSettingsDto
    {
        public bool IsActive { get; set; }
        public int Hour { get; set; }
        public int Zone { get; set; }
    }

    /// <summary>
    /// Device models that are blocked.
    /// </summary>
    public class ExchangeBlackListSettingsDto
    {
        public List<string> Models { get; set; }
    }

    /// <summary>
    /// The organisation's ActiveSync defaults as the settings screen sends them.
    /// </summary>
    public class ExchangeActiveSyncOrganizationSettingsDto
    {
        public string DeviceAccessLevel { get; set; }
        public string Message { get; set; }
        public string AdminMailRecipients { get; set; }
    }
}
