using System;
using System.Collections.Generic;

namespace ZALMEZO.Common.Items.FastReport.RequestItem
{
    /// <summary>
    /// A request to show (or, with Email, to mail) a report: the caller's token, the report and
    /// its parameters as JSON.
    /// </summary>
    public class FRRequestItem
    {
        public string Token { get; set; }
        public string Guid { get; set; }
        public string Json { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// The parameters of the process report.
    /// </summary>
    public class FRRequestProccessReportSearchItem
    {
        public List<string> ProccessOwnerUsers { get; set; } = new();
        public List<string> DeviceOwnerList { get; set; } = new();
        public List<string> DeviceList { get; set; } = new();
        public List<string> ProccessList { get; set; } = new();
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
