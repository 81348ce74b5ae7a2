/*
 * Plain data holder for one device and its owner: GUID, user name, device ID, display name, device
 * name, access state and distinguished name. The constructor sets every string to empty and the
 * state to None, so no property starts null.
 */
namespace ZALMEZO.Exchange
{
    public class ExchangeDeviceItem
    {
        public string ObjectGUID { get; set; }
        public string UserName { get; set; }
        public string DeviceId { get; set; }
        public string NameSurname { get; set; }
        public string DeviceName { get; set; }
        public ExchangeDeviceAccessState DeviceState { get; set; }
        public string DistinguishedName { get; set; }
        public ExchangeDeviceItem()
        {
            ObjectGUID = string.Empty;
            UserName = string.Empty;
            DeviceId = string.Empty;
            DeviceName = string.Empty;
            NameSurname = string.Empty;
            DeviceState = ExchangeDeviceAccessState.None;
            DistinguishedName = string.Empty;
        }
    }
}
