/*
 * Stores and reads maps that tie a member to a role; a member of type 1 is resolved as a user and
 * type 2 as a group. Inserts stamp each row with the session user and the current local time, and
 * deletion is soft, setting IsDeleted to 1. Reads take each member's names either from the local
 * t_Users and t_Groups tables or from the Active Directory domain, chosen by the VellalinEntraId
 * setting. Inserts and deletes turn exceptions into a failed item carrying the message and stack
 * trace, while the read lets them reach the caller.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using System.Net;
using static System.Collections.Specialized.BitVector32;
using ZALMEZO.Data.Context;
using ZALMEZO.Data.Generics;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Data.Repositories.Base;
using ZALMEZO.Common.Items.Settings;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Enums;
using ZALMEZO.Domain.Entities.Base;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices;
using ZALMEZO.Domain.Dto;

namespace ZALMEZO.Data.Repositories
{
    public class RolesMapRepository : GenericRepository<t_RolesMap>, IRolesMapRepository
    {
        private readonly AppDbContext appDbContext;

        public RolesMapRepository(AppDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Builds one enabled, not deleted row per DTO, copying member, role and search base, then
        /// adds and saves them all in one SaveChangesAsync call; an empty list saves nothing and
        /// still returns success.
        /// </summary>
        public async Task<ResultItem> AddRolesByList(List<t_RolesMapDto> roleMaps)
        {
            try
            {
                List<t_RolesMap> insertList = new List<t_RolesMap>();
                foreach (var roleMap in roleMaps)
                {
                    t_RolesMap roleMapObj = new t_RolesMap();
                    roleMapObj.CreatedBy = SessionHelper.User.User.ObjectGuid;
                    roleMapObj.CreatedAt = DateTime.Now;
                    roleMapObj.IsDeleted = 0;
                    roleMapObj.MemberType = roleMap.MemberType;
                    roleMapObj.MemberObjectGUID = roleMap.MemberObjectGUID;
                    roleMapObj.RoleObjectGUID = roleMap.RoleObjectGUID;
                    roleMapObj.IsEnabled = 1;
                    roleMapObj.SearchBase = roleMap.SearchBase;
                    insertList.Add(roleMapObj);
                }
                await _context.t_RolesMap.AddRangeAsync(insertList);
                await _context.SaveChangesAsync();
                var resultItem = new ResultItem { Success = true, ResultMessage = "", ResultHttpStatusCode = HttpStatusCode.OK, ErrorCode = "" };
                return resultItem;
            }
            catch (Exception ex)
            {
                var resultItem = new ResultItem { Success = false, ResultMessage = ex.Message + " " + ex.StackTrace, ResultHttpStatusCode = HttpStatusCode.InternalServerError, ErrorCode = "-1" };
                return resultItem;
            }
        }
        /// <summary>
        /// Resolves each not deleted map separately, with one awaited query or directory lookup per
        /// row, so the cost grows with the number of maps. A map whose member cannot be found, or
        /// whose type is neither 1 nor 2, is left out of the result.
        /// </summary>
        public async Task<ResultItem> GetAllRoleMaps()
        {
            List<t_RolesMap> list = await _context.t_RolesMap.AsNoTracking().Where(x => x.IsDeleted == 0).ToListAsync();
            List<t_RolesMapDto> dtos = new List<t_RolesMapDto>();
            foreach (var item in list)
            {
                t_RolesMapDto itemDto = new t_RolesMapDto();
                itemDto = item.ToMap<t_RolesMapDto>();
                // When the setting is true, members come from the local tables; otherwise they
                // come from the domain.
                if (Singleton<VellalinEntraIdSettings>.Instance.VellalinEntraId == true)
                {
                    int memberType = item.MemberType;
                    if(memberType == 1)
                    {
                        // Matches the member GUID against t_Users.ObjectGUID; the user's mail
                        // becomes MemberGUID, and MemberName joins display name and mail with a
                        // hyphen.
                        t_Users users = await _context.t_Users.FirstOrDefaultAsync(x => x.ObjectGUID == item.MemberObjectGUID);
                        if(users != null)
                        {
                            itemDto.MemberGUID = users.Mail;
                            itemDto.MemberName = users.DisplayName + "-" + users.Mail;
                            dtos.Add(itemDto);
                        }
                    }
                    else if(memberType == 2)
                    {
                        // Same as for users, but read from t_Groups.
                        t_Groups groups = await _context.t_Groups.FirstOrDefaultAsync(x => x.ObjectGUID == item.MemberObjectGUID);
                        if (groups != null)
                        {
                            itemDto.MemberGUID = groups.Mail;
                            itemDto.MemberName = groups.DisplayName + "-" + groups.Mail;
                            dtos.Add(itemDto);
                        }
                    }
                }
                else
                {
                    int memberType = item.MemberType;
                    if (memberType == 1)
                    {
                        // A new domain context is opened per user map with ADEntity and the
                        // credentials from ADConnectionHelper, and the using block disposes it
                        // after the lookup.
                        using (PrincipalContext context = new PrincipalContext(ContextType.Domain, Singleton<ZALMEZOAppSettings>.Instance.ADEntity, Singleton<ADConnectionHelper>.Instance.GetUsername(), Singleton<ADConnectionHelper>.Instance.GetPassword()))
                        {
                            // Looks the user up by the GUID's string form; SamAccountName becomes
                            // MemberGUID and the display name becomes MemberName.
                            UserPrincipal userPrincipal = UserPrincipal.FindByIdentity(context, IdentityType.Guid, item.MemberObjectGUID.ToString());
                            if (userPrincipal != null)
                            {
                                itemDto.MemberGUID = userPrincipal.SamAccountName;
                                itemDto.MemberName = userPrincipal.DisplayName;
                                dtos.Add(itemDto);
                            }
                        }
                    }
                    else if (memberType == 2)
                    {
                        // Groups are resolved through UserGroupHelper by GUID, and the group name
                        // fills both MemberGUID and MemberName.
                        UserGroupHelper userGroupHelper = new UserGroupHelper();
                        var getUserGroupObj = await userGroupHelper.GetGroupByGuid(item.MemberObjectGUID);
                        if (getUserGroupObj != null)
                        {
                            itemDto.MemberGUID = getUserGroupObj.Name;
                            itemDto.MemberName = getUserGroupObj.Name;
                            dtos.Add(itemDto);
                        }
                    }
                }
            }

            // Exceptions here are not caught and reach the caller. The callers read the maps as
            // UI_Res_RoleMapDto, the member's account name and display name as UserName and
            // DisplayName.
            return new ResultItem { Success = true, ResultObject = dtos.Select(d => new UI_Res_RoleMapDto { Id = d.Id, MemberObjectGuid = d.MemberObjectGUID, RoleObjectGuid = d.RoleObjectGUID, MemberType = d.MemberType, UserName = d.MemberGUID, DisplayName = d.MemberName, SearchBase = d.SearchBase }).ToList() };
        }
        /// <summary>
        /// Soft-deletes the maps whose Id is in arr, stamping each with the modified time and the
        /// session user, and saves once. Ids that match nothing are ignored; rows already deleted
        /// still match and get a new stamp.
        /// </summary>
        public async Task<ResultItem> DeleteRolesByList(long[] arr)
        {
            try
            {
                List<t_RolesMap> result = await _context.t_RolesMap.Where(x => arr.Any(m => m == x.Id)).ToListAsync();
                // With no match nothing is saved, and the caller gets the same success item as
                // after a save.
                if (result == null || result.Count == 0)
                {
                    return new ResultItem { Success = true, ResultMessage = "", ResultHttpStatusCode = HttpStatusCode.OK, ErrorCode = "" };
                }
                else
                {
                    foreach (t_RolesMap obj in result)
                    {
                        obj.IsDeleted = 1;
                        obj.ModifiedAt = DateTime.Now;
                        obj.ModifiedBy = SessionHelper.User.User.ObjectGuid;
                        _context.t_RolesMap.Update(obj);
                    }
                    await _context.SaveChangesAsync();
                }
                return new ResultItem { Success = true, ResultMessage = "", ResultHttpStatusCode = HttpStatusCode.OK, ErrorCode = "" };
            }
            catch (Exception ex)
            {
                var resultItem = new ResultItem { Success = false, ResultMessage = ex.Message + " " + ex.StackTrace, ResultHttpStatusCode = HttpStatusCode.InternalServerError, ErrorCode = "-1" };
                return resultItem;
            }
        }
    }
}
