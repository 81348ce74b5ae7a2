/*
 * Persists one event-log entity per call through the unit of work and reports the outcome as a
 * ResultItem that always carries HTTP 200, whether the entry was saved, rejected or failed.
 */
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Infrustructure.AutoMapper;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Services.Services.Base;
using System;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Services
{
    public class EventLogsService : ServiceBase, IEventLogsService<ResultItem>
    {
        public EventLogsService(Data.Interfaces.IUnitOfWork unitOfWork, IEDMMapper mapper) : base(unitOfWork, mapper)
        {

        }

        public async Task<ResultItem> Add(t_EventLogs obj)
        {
            try
            {
                // A null entry returns failure without touching the repository.
                if (obj is null)
                {
                    return new ResultItem(false, null, string.Empty, HttpStatusCode.OK, string.Empty);
                }

                var answer_ = await _unitofwork.EventLogsRepository.AddAsync(obj);

                var result = await _unitofwork.CommitChangesAsync();


                // Any positive commit count counts as success.
                if (result > 0)
                {
                    return new ResultItem(true, null, string.Empty, HttpStatusCode.OK, string.Empty);
                }
                else
                {
                    return new ResultItem(false, null, string.Empty, HttpStatusCode.OK, string.Empty);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged through LogHelper, and the full exception text is returned
                // as the message.
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, Common.Enums.EventLogCustomType.ExceptionError, e.ToString());
                return new ResultItem(false, null, e.ToString(), HttpStatusCode.OK, string.Empty);
            }

        }
    }
}
