/*
 * Stores and reads report definitions and builds the option lists for a process-report search
 * form. A report is saved as a lookup row and a file row that share one report Guid. The lookup
 * list is read with an optional filter and limit, and a single file is fetched by that Guid. The
 * search options come from enabled, undeleted log rows. Every method catches any exception and
 * returns it as a failed ResultItem with status 500 and code "-1" instead of throwing, so callers
 * must check the result's success flag.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Common.Items.FastReport;
using ZALMEZO.Common.Items.FastReport.SearchItem;
using ZALMEZO.Data.Context;
using ZALMEZO.Data.Generics;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Data.Interfaces;
using Microsoft.EntityFrameworkCore;
using System.Net;
using System.Runtime.CompilerServices;
using System.Transactions;

namespace ZALMEZO.Data.Repositories
{
    public class FastReportRepository(AppDbContext context) : GenericRepository<t_Logs>(context), IFastReportReportsitory
    {
        public async Task<ResultItem> AddReport(t_FReportDto report)
        {
            try
            {
                // The scope flows across the awaits below; if anything throws before Complete,
                // disposing it rolls back, so the lookup row and the file row are committed
                // together or not at all.
                using var tran = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled);

                // OrderNum.Value and ReportGuid.Value throw when the dto leaves them null; the
                // catch turns that into a failed result before anything is saved.
                var reportLookup = new t_ReportLookup()
                {
                    CreatedAt = DateTime.Now,
                    CreatedBy = SessionHelper.User.User.ObjectGuid,
                    OrderNum = report.OrderNum.Value,
                    ReportName = report.ReportName,
                    ReportGuid = report.ReportGuid.Value
                };

                await _context.t_ReportLookup.AddAsync(reportLookup).ConfigureAwait(false);

                var reportFile = new t_ReportFiles()
                {
                    CreatedAt = DateTime.Now,
                    CreatedBy = SessionHelper.User.User.ObjectGuid,
                    ReportGuid = report.ReportGuid.Value,
                    ReportByte = report.ReportByte,
                };

                await _context.t_ReportFiles.AddAsync(reportFile).ConfigureAwait(false);

                await _context.SaveChangesAsync();

                tran.Complete();

                return new ResultItem(true, null, "", HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                return new ResultItem(false, null, $"{ex.Message} {ex.StackTrace}", HttpStatusCode.InternalServerError, "-1");
            }
        }

        public async Task<ResultItem> GetAllReportLookup(Func<t_ReportLookup, bool>? filter = null, int? taken = null)
        {
            try
            {
                List<t_ReportLookup>? items = null;

                // filter is a delegate, not an expression, so Where(filter) enumerates the whole
                // table in memory, and the IsDeleted check and Take after it run in memory too;
                // without a filter the query runs in the database. A taken of 0 gives an empty
                // list.
                if (filter != null)
                {
                    if (taken is not null)
                        items = [.. _context.t_ReportLookup.Where(filter).Where(x => x.IsDeleted == 0).Take(taken.GetValueOrDefault())];
                    else
                        items = [.. _context.t_ReportLookup.Where(filter).Where(x => x.IsDeleted == 0)];
                }
                else if (taken is not null)
                    items = [.. _context.t_ReportLookup.Where(x => x.IsDeleted == 0).Take(taken.GetValueOrDefault())];
                else
                    items = [.. _context.t_ReportLookup.Where(x => x.IsDeleted == 0)];

                return await Task.FromResult(new ResultItem(true, items, string.Empty, HttpStatusCode.OK));
            }
            catch (Exception ex)
            {
                return new ResultItem(false, null, $"{ex.Message} {ex.StackTrace}", HttpStatusCode.InternalServerError, "-1");
            }
        }

        public async Task<ResultItem> GetReportFileByGuid(Guid guid)
        {
            try
            {
                // Returns the first file row for the Guid, or null when none matches; a null item
                // still comes back as a success with status OK.
                var item = _context.t_ReportFiles.Where(a => a.ReportGuid == guid).FirstOrDefault();

                return await Task.FromResult(new ResultItem(true, item, string.Empty, HttpStatusCode.OK));
            }
            catch (Exception ex)
            {
                return new ResultItem(false, null, $"{ex.Message} {ex.StackTrace}", HttpStatusCode.InternalServerError, "-1");
            }
        }

        public async Task<ResultItem> GetProccessSearchItem()
        {
            try
            {
                // logs is an unexecuted query, so each of the three lists below runs it again
                // against the database.
                var logs = _context.t_Logs.Where(logs => logs.IsDeleted == 0 && logs.IsEnabled == 1 && logs.DeviceOwner != null && logs.DeviceFriendlyName != null && logs.TransactionOwner != null).Select(logs => new FRBaseProccessReportSearchItem()
                {
                    DeviceName = logs.DeviceFriendlyName!,
                    DeviceGuid = logs.DeviceObjectGUID,
                    DeviceOwner = logs.DeviceOwner!,
                    DeviceOwnerGuid = logs.UserObjectGUID,
                    ProccessOwner = logs.TransactionOwner!,
                    ProccessOwnerGuid = logs.CreatedBy
                });

                // Fixed choices: id 0 means Allow and id 1 means Block.
                var ProccessList = new List<FRProccessListDto>();

                ProccessList.Add(new()
                {
                    ProccessId = 0,
                    ProccessName = "Allow"
                });

                ProccessList.Add(new()
                {
                    ProccessId = 1,
                    ProccessName = "Block"
                });

                var searchItem = new FRProccessReportSearchItem()
                {
                    DeviceList = logs.Select(a => new FRDeviceDto() { Id = a.DeviceName, DeviceName = a.DeviceName }).GroupBy(x => new { x.Id, x.DeviceName }).Select(g => g.FirstOrDefault()!).ToList()!,
                    DeviceOwnerList = logs.Select(a => new FRDeviceOwnerDto() { Id = a.DeviceOwner, DeviceOwnerName = a.DeviceOwner }).GroupBy(x => new { x.Id, x.DeviceOwnerName }).Select(g => g.FirstOrDefault()!).ToList()!,
                    ProccessOwnerUsers = logs.Select(a => new FRProccessOwnerDto() { Id = a.ProccessOwner, ProccessUserName = a.ProccessOwner }).GroupBy(x => new { x.Id, x.ProccessUserName }).Select(g => g.FirstOrDefault()!).ToList()!,
                    ProccessList = ProccessList
                };

                return await Task.FromResult(new ResultItem(true, searchItem, string.Empty, HttpStatusCode.OK));
            }
            catch (Exception ex)
            {
                return new ResultItem(false, null, $"{ex.Message} {ex.StackTrace}", HttpStatusCode.InternalServerError, "-1");
            }
        }
    }
}
