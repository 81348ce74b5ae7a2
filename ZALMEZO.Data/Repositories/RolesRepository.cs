/*
 * Looks up role names by GUID in t_Roles and returns them as a GUID-to-name dictionary inside a
 * ResultItem.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Common.Enums;
using System.Diagnostics;
using ZALMEZO.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using static System.Collections.Specialized.BitVector32;
using ZALMEZO.Data.Context;
using ZALMEZO.Data.Generics;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Data.Repositories.Base;
using ZALMEZO.Common.Generics;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Domain.Dto;
using System.Linq.Expressions;
using System.ComponentModel.Design;
using System.DirectoryServices;
using ZALMEZO.Common.Items.Settings;

namespace ZALMEZO.Data.Repositories
{
    public class RolesRepository : GenericRepository<t_Roles>, IRolesRepository
    {
        private readonly AppDbContext appDbContext;

        public RolesRepository(AppDbContext context) : base(context)
        {
            appDbContext = context;
        }

        /// <summary>
        /// Unknown GUIDs are skipped and a GUID given twice is named once. An error is logged and
        /// ends in a failed result.
        /// </summary>
        public async Task<ResultItem> GetByRolesName(List<Guid> guids)
        {
            try
            {
                Dictionary<Guid, string> dicObj = new Dictionary<Guid, string>();
                foreach (Guid guid in guids)
                {
                    // Runs one synchronous query per GUID, so a list of n GUIDs costs n round
                    // trips even when GUIDs repeat; Task.FromResult below only wraps the finished
                    // dictionary.
                    t_Roles result = _context.t_Roles.Where(x => x.ObjectGUID == guid).FirstOrDefault();
                    if (result != null)
                    {
                        // The indexer overwrites on a repeated GUID, where Dictionary.Add would
                        // throw.
                        dicObj[result.ObjectGUID] = result.Name;
                    }
                }
                return await Task.FromResult(new ResultItem { Success = true, ResultObject = dicObj });
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, under the LoginController event type; the
                // stack trace is dropped.
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.LoginController, ex.Message);
            }
            // Reached only after an exception.
            return new ResultItem { Success = false };
        }
    }
}
