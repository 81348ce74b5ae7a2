/*
 * Supplies lookup pairs for logs and runs log searches through the repository, wrapping each
 * outcome in a ResultItem. GetLogLookups puts a fixed entry ahead of the repository's Guid/label
 * pairs, and SearchLogManagement passes the repository's own result back unchanged. Both methods
 * log exceptions through the LogHelper singleton and return a false result instead of throwing.
 */
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Interfaces;
using ZALMEZO.Domain.Interfaces.Base;
using ZALMEZO.Infrustructure.AutoMapper;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Services.Services.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Services
{
    public class LookupService : ServiceBase, ILookupService<ResultItem>
    {
        public LookupService(IUnitOfWork unitOfWork, IEDMMapper mapper) : base(unitOfWork, mapper)
        {

        }

        public async Task<ResultItem> GetLogLookups()
        {
            try
            {
                var list = await _unitofwork.LookupsRepository.GetLogLookups();

                // This fixed pair always sits at index 0 of the returned list, ahead of every
                // repository pair; with two pairs from the repository, the caller gets three.
                KeyValuePair<Guid, string> oAll = new KeyValuePair<Guid, string>(new Guid("10000000-0000-0000-0000-000000000000"), "Hepsi");

                List<KeyValuePair<Guid, string>> lstData = new List<KeyValuePair<Guid, string>>();
                lstData.Add(oAll);
                // When Data is null, the list returned holds only the fixed entry.
                if (list.Data != null)
                {
                    // Data must be a List<KeyValuePair<Guid, string>>; any other type makes the
                    // as-cast yield null, the foreach throws, and the catch returns a false
                    // result.
                    foreach (KeyValuePair<Guid, string> couple in list.Data as List<KeyValuePair<Guid, string>>)
                    {
                        lstData.Add(couple);
                    }
                }
                return new ResultItem(true, lstData, "", HttpStatusCode.OK, "");


            }
            catch (Exception ex)
            {
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.GeneralExceptionMessage, $"GetLogLookups {ex.ToString() }");
                return new ResultItem(false, null, "", HttpStatusCode.OK, "");
            }
        }

        public async Task<ResultItem> SearchLogManagement(SearchLogManagementDto searchDto)
        {
            try
            {
                return await _unitofwork.LookupsRepository.SearchLogManagement(searchDto);
            }
            catch (Exception ex)
            {
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.GeneralExceptionMessage, $"SearchLogManagement {ex.ToString() }");

                // Unlike GetLogLookups, this failure result carries the exception text in its
                // third argument.
                return new ResultItem(false, null, ex.ToString(), HttpStatusCode.OK, "");
            }
        }
    }
}
