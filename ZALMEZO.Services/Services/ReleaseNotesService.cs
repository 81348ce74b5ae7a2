/*
 * Returns release notes that are enabled, not deleted and match a culture, either for every
 * version or for one, as a ResultItem holding a list. Both branches filter through the
 * repository's GetAllAsync predicate and sort by Id descending, so the highest Id comes first.
 * Exceptions are logged through the LogHelper singleton and yield a false result with no data.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Interfaces;
using ZALMEZO.Domain.Interfaces.Base;
using ZALMEZO.Infrustructure.AutoMapper;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Services.Services.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Enums;
using ZALMEZO.Data.Helpers;



namespace ZALMEZO.Services.Services
{
    public class ReleaseNotesService : ServiceBase, IReleaseNotesService<ResultItem>
    {
        public ReleaseNotesService(IUnitOfWork unitOfWork, IEDMMapper mapper) : base(unitOfWork, mapper)
        {

        }
        public async Task<ResultItem> GetReleaseNotes(string version, string cultureName,bool useAllVersion)
        {
            try
            {
                // When useAllVersion is true the version argument is ignored; otherwise only rows
                // whose ReleasedVersion equals it exactly are kept.
                if (useAllVersion)
                {
                    // Culture names are compared after upper-casing both sides, so a request for
                    // "en-us" matches a stored "EN-US".
                    var allNotes = await _unitofwork.ReleaseNotesRepository.GetAllAsync(t =>
                       t.IsDeleted == 0 && t.IsEnabled == 1 &&
                       t.CultureName.ToUpper() == cultureName.ToUpper());

                    // ToList never yields null, so when nothing matches the caller still gets a
                    // true result with an empty list.
                    List<t_ReleaseNotes> items = allNotes.OrderByDescending(t => t.Id).ToList();

                    return new ResultItem(true, items, "", HttpStatusCode.OK, "");
                }
                else
                {
                    // Same filters as the branch above plus the version match; the two branches
                    // differ only in that condition.
                    var versionNotes = await _unitofwork.ReleaseNotesRepository.GetAllAsync(t =>
                       t.IsDeleted == 0 && t.IsEnabled == 1 &&
                       t.ReleasedVersion == version &&
                       t.CultureName.ToUpper() == cultureName.ToUpper());

                    List<t_ReleaseNotes> items = versionNotes.OrderByDescending(t => t.Id).ToList();

                    return new ResultItem(true, items, "", HttpStatusCode.OK, "");

                }

            }
            catch (Exception ex)
            {
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.GeneralExceptionMessage, $"GetReleaseNotes {ex.ToString() }");
                return new ResultItem(false, null, "", HttpStatusCode.OK, "");
            }
        }
    }
}
