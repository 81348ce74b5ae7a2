using System;

namespace ZALMEZO.Common.Items
{
    /// <summary>
    /// A report file to store, with its name and place in the report list.
    /// </summary>
    public class t_FReportDto
    {
        public int? OrderNum { get; set; }
        public string ReportName { get; set; }
        public Guid? ReportGuid { get; set; }
        public byte[] ReportByte { get; set; }
    }
}
