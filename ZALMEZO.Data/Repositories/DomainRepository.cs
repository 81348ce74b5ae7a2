/*
 * Fetches a single domain by GUID, ignoring rows whose IsDeleted is nonzero, maps it to
 * t_DomainsDto and wraps the outcome in a ResultItem instead of throwing.
 */
using ZALMEZO.Data.Context;
using ZALMEZO.Data.Generics;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Dto;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Linq;

namespace ZALMEZO.Data.Repositories
{
    public class DomainRepository : GenericRepository<t_Domains>, IDomainRepository
    {

        public DomainRepository(AppDbContext context) : base(context) { }

        /// <summary>
        /// Get Aktif Domain By Guid
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public async Task<ResultItem> GetByGuid(Guid guid)
        {
            try
            {
                t_Domains result = _context.t_Domains.FirstOrDefault(x => x.ObjectGUID.Equals(guid) && x.IsDeleted == 0);
                if (result != null)
                {

                    t_DomainsDto Dto = result.ToMap<t_DomainsDto>();
                    return await Task.FromResult(new ResultItem(true, Dto, "", HttpStatusCode.OK, ""));
                }
                // A missing or deleted row still returns success with OK and null data, so callers
                // must test the data rather than the success flag.
                return await Task.FromResult(new ResultItem(true, null, "", HttpStatusCode.OK, ""));
            }
            catch (Exception ex)
            {
                // Any exception becomes an unsuccessful result with BadRequest, the exception text
                // and code "-1".
                return await Task.FromResult(new ResultItem(false, null, ex.ToString() + " " + ex.StackTrace, HttpStatusCode.BadRequest, "-1"));
            }
        }
    }
}
