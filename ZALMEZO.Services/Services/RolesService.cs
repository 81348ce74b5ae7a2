/*
 * Gives access to role definitions. GetByRolesName hands the GUIDs straight to the roles
 * repository without a role check and logs any exception. UIGetAllRolesName requires the root or
 * administrators role and builds a GUID-and-name list of non-deleted roles for the UI, leaving out
 * the super-admin role.
 */
using System.Diagnostics;
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Constants;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities.Base;
using ZALMEZO.Domain.Extensions;
using ZALMEZO.Infrustructure.AutoMapper;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Services.Services.Base;
using System.Linq;
using System.Net;

namespace ZALMEZO.Services.Services
{
    public class RolesService : ServiceBase, IRolesService<t_RolesDto>
    {
        /// <summary>
        /// RolesService constructor
        /// </summary>
        /// <param name="unitOfWork">IUnitOfWork object</param>
        /// <param name="mapper">IEDMMapper object</param>
        public RolesService(IUnitOfWork unitOfWork, IEDMMapper mapper) : base(unitOfWork, mapper)
        {
        }

        /// <summary>
        /// Get roles with roles name
        /// </summary>
        public async Task<ResultItem> GetByRolesName(List<Guid> guids)
        {
            try
            {
                // No authorization check is made here, unlike UIGetAllRolesName.
                return await _unitofwork.RolesRepository.GetByRolesName(guids);
            }
            catch (Exception e)
            {
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.RolesService_GetByRolesName, e.ToString());
            }
            // Reached only after a logged exception. Callers get null, not a failed ResultItem,
            // and must check for it.
            return null;
        }

        /// <summary>
        /// Get all role name guid for UI
        /// </summary>
        public async Task<ResultItem> UIGetAllRolesName()
        {
            try
            {

                if (!SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators))
                {
                    return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, HttpStatusCode.Unauthorized, "-1");
                }

                var models = await _unitofwork.RolesRepository.GetAllAsync(a => a.IsDeleted == 0);
                // If every non-deleted role is the super-admin role, the count is still above
                // zero, so the call succeeds with an empty list.
                if (models.Count() > 0)
                {
                    var roles = new List<UI_Role_List>();
                    foreach (var model in models)
                    {
                        // The super-admin role is never offered in the UI list, so it cannot be
                        // picked for assignment from it.
                        if (model.ObjectGUID == GuidConstants.SuperAdminRole)
                            continue;
                        roles.Add(new ()
                        {
                            ObjectGUID = model.ObjectGUID,
                            Name = model.Name
                        });
                    }
                    return new ResultItem(true, roles);
                }

                // Having no non-deleted roles gives a bare failure. An exception below gives the
                // same result, and is logged.
                return new ResultItem(false);
            }
            catch (Exception e)
            {
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.RolesService, e.ToString());

                return new ResultItem(false);
            }
            
        }
        
    }
}
