using ZALMEZO.Exchange.Enumerations;

namespace ZALMEZO.Exchange.Items
{
    /// <summary>
    /// One pipe message: the job and its payload (JSON); the reply carries the job's result in
    /// AdditionalMessage.
    /// </summary>
    public class CommunicationItem
    {
        public MessageTypesEnum MessageType { get; set; }
        public string AdditionalMessage { get; set; }
    }

    public class SearchDevicesItem
    {
        public ExchangeMobileDevicesSearchItem SearchItem { get; set; }
        public ExchangeLoginItem LoginItem { get; set; }
    }

    public class SetOrganizationRequestItem
    {
        public ExchangeActiveSyncOrganizationSettingsItem SettingsItem { get; set; }
        public ExchangeLoginItem LoginItem { get; set; }
    }

    public class RemoveOldDeviceRequestItem
    {
        public OldDeviceRemoveIntervalItem IntervalItem { get; set; }
        public ExchangeLoginItem LoginItem { get; set; }
    }

    public class GetMobileDeviceStatisticsRequestItem
    {
        public ExchangeMobileDeviceIdentityItem IdentityItem { get; set; }
        public ExchangeLoginItem LoginItem { get; set; }
    }
}
