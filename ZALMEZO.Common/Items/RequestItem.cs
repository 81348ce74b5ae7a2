using ZALMEZO.Common.Enums;

namespace ZALMEZO.Common.Items
{
    /// <summary>
    /// The criteria of a device job: the user (ObjectGUID) or device it is about and the search
    /// fields.
    /// </summary>
    public class RequestItem
    {
        public string ObjectGUID { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string UserName { get; set; }
        public string NameSurname { get; set; }
        public string EmailAddress { get; set; }
        public DeviceAccessState DeviceState { get; set; }
    }
}
