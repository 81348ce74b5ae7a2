/*
 * Repository over t_Logs that adds report storage, filtered and optionally limited report lookup
 * queries, report file retrieval by Guid, and process search items.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Interfaces.Base;

namespace ZALMEZO.Data.Interfaces;

public interface IFastReportReportsitory : IGenericRepository<t_Logs>
{
    Task<ResultItem> AddReport(t_FReportDto report);
    Task<ResultItem> GetAllReportLookup(Func<t_ReportLookup, bool> filter = null, int? taken = null);
    Task<ResultItem> GetReportFileByGuid(Guid guid);
    Task<ResultItem> GetProccessSearchItem();
}
