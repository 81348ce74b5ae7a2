namespace ZALMEZO.Common.Items
{
    /// <summary>
    /// The device an allow or block job changed, and its owner.
    /// </summary>
    public class ProcessedDeviceItem
    {
        public string DeviceGuid { get; set; }
        public string DeviceName { get; set; }
        public string DeviceOwnerGuid { get; set; }
        public string DeviceOwnerPN { get; set; }
    }
}
