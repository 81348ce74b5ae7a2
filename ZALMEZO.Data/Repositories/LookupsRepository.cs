/*
 * Reads lookup entries and event logs through the shared context without change tracking, and
 * wraps each result in a ResultItem. The queries run synchronously, and Task.FromResult only wraps
 * the finished list, so the async signatures do not free the thread. On any exception, both
 * methods write the message to LogHelper under the lookups exception type. They then return a
 * failed item with status 500 and error code "-1".
 */
using System.Diagnostics;
using System.Linq.Expressions;
using System.Net;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Helpers;
using ZALMEZO.Common.Items;
using ZALMEZO.Common.Items.Settings;
using ZALMEZO.Data.Context;
using ZALMEZO.Data.Generics;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Data.Repositories.Base;
using Microsoft.EntityFrameworkCore;

namespace ZALMEZO.Data.Repositories
{
    public class LookupsRepository : GenericRepository<t_Lookups>, ILookupsRepository
    {
        public LookupsRepository(AppDbContext context) : base(context)
        {
        }

        public async Task<ResultItem> GetLogLookups()
        {
            try
            {
                // Keeps enabled, not deleted entries of group 1, sorted by OrderNum, as
                // ObjectGUID-to-Description pairs.
                return await Task.FromResult(new ResultItem { Success = true, ResultObject = _context.t_Lookups.AsNoTracking().Where(x => x.GroupId == 1 && x.IsEnabled == 1 && x.IsDeleted == 0).OrderBy(x => x.OrderNum).Select(x => new KeyValuePair<Guid, string>(x.ObjectGUID, x.Description)).ToList() });
            }
            catch (Exception ex)
            {
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.LookupsRepositoryException, "GetLogLookups " + ex.Message);
                // ResultMessage stays null, so the exception text reaches only the log.
                return new ResultItem { Success = false, ResultMessage = null, ResultHttpStatusCode = HttpStatusCode.InternalServerError, ErrorCode = "-1" };
            }
        }

        public async Task<ResultItem> SearchLogManagement(SearchLogManagementDto searchDto)
        {
            try
            {
                var query = _context.t_EventLogs.AsNoTracking();
                // Only the date part of CreatedAt is compared, so both bounds include their whole
                // day when they carry no time.
                query = query.Where(x => x.CreatedAt.Date >= searchDto.StartDate && x.CreatedAt.Date <= searchDto.EndDate);

                // This fixed GUID returns logs of every lookup; any other value keeps only the
                // logs with that LookupGuid.
                if (searchDto.LookupGuid == Guid.Parse("10000000-0000-0000-0000-000000000000"))
                {
                    // Highest Id comes first and at most 1000 rows are returned, so older matches
                    // in a wide date range are cut off.
                    List<t_EventLogs> allResult = query.OrderByDescending(x => x.Id).Take(1000).ToList();
                    return await Task.FromResult(new ResultItem { Success = true, ResultObject = allResult });
                }
                else
                {
                    List<t_EventLogs> allResult = query.Where(x => x.LookupGuid == searchDto.LookupGuid).OrderByDescending(x => x.Id).Take(1000).ToList();
                    return await Task.FromResult(new ResultItem { Success = true, ResultObject = allResult });
                }
            }
            catch (Exception ex)
            {
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.LookupsRepositoryException, "SearchLogManagement " + ex.Message);
                return new ResultItem { Success = false, ResultMessage = null, ResultHttpStatusCode = HttpStatusCode.InternalServerError, ErrorCode = "-1" };
            }
        }

    }
}
