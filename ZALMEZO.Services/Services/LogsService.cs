/*
 * Wraps log persistence in ResultItem responses. Add stores a t_Logs row through the shared unit
 * of work and commits it. It turns a null input, a non-positive commit result or any exception
 * into a false result. AddEventLogDb stamps an event with a hash and hands it to an
 * EventLogsService built on the same unit of work and mapper.
 */
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Interfaces;
using ZALMEZO.Domain.Interfaces.Base;
using ZALMEZO.Infrustructure.AutoMapper;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Services.Services.Base;
using Microsoft.AspNetCore.Http;
using System;
using System.Net;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Services
{
    public class LogsService : ServiceBase, ILogsService<ResultItem>
    {

        public LogsService(IUnitOfWork unitOfWork, IEDMMapper mapper) : base(unitOfWork, mapper)
        {

        }

        public async Task<ResultItem> Add(t_Logs obj)
        {
            try
            {
                // A null entry is reported as failure without touching the repository; the status
                // stays OK on every path here, so callers must read the success flag.
                if (obj == null)
                {
                    return new ResultItem(false, null, "", HttpStatusCode.OK, "");
                }

                await _unitofwork.LogsRepository.AddAsync(obj);

                int retVal = await _unitofwork.CommitChangesAsync();

                // Only a positive commit count counts as success; zero saved rows fall through to
                // the false result.
                if (retVal > 0)
                {
                    return new ResultItem(true, null, "", HttpStatusCode.OK, "");
                }

                return new ResultItem(false, null, "", HttpStatusCode.OK, "");
            }
            catch
            {
                return new ResultItem(false, null, "", HttpStatusCode.OK, "");
            }
        }

        public async Task<ResultItem> AddEventLogDb(t_EventLogs oEvent)
        {
            // The hash is set before delegating, so the record passed on already carries it.
            oEvent.EventHash = oEvent.ToEventHash("");

           return await new EventLogsService(_unitofwork,_mapper).Add(oEvent);
        }
    }
}
