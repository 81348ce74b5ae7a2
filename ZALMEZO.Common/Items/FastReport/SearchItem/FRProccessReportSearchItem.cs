using System;
using System.Collections.Generic;

namespace ZALMEZO.Common.Items.FastReport.SearchItem
{
    /// <summary>
    /// The filter lists of the process report, built from the device logs.
    /// </summary>
    public class FRProccessReportSearchItem
    {
        public List<FRDeviceDto> DeviceList { get; set; }
        public List<FRDeviceOwnerDto> DeviceOwnerList { get; set; }
        public List<FRProccessOwnerDto> ProccessOwnerUsers { get; set; }
        public List<FRProccessListDto> ProccessList { get; set; }
    }

    public class FRBaseProccessReportSearchItem
    {
        public string DeviceName { get; set; }
        public Guid DeviceGuid { get; set; }
        public string DeviceOwner { get; set; }
        public Guid DeviceOwnerGuid { get; set; }
        public string ProccessOwner { get; set; }
        public Guid ProccessOwnerGuid { get; set; }
    }

    public class FRProccessListDto
    {
        public int ProccessId { get; set; }
        public string ProccessName { get; set; }
    }

    public class FRDeviceDto
    {
        public string Id { get; set; }
        public string DeviceName { get; set; }
    }

    public class FRDeviceOwnerDto
    {
        public string Id { get; set; }
        public string DeviceOwnerName { get; set; }
    }

    public class FRProccessOwnerDto
    {
        public string Id { get; set; }
        public string ProccessUserName { get; set; }
    }
}
