/*
 * Authenticates a login against Active Directory and builds the user's session item with roles.
 * CheckCredentials takes the directory lookup result and applies SMS phone rules when asked. It
 * then inserts or updates the user row and collects role maps naming the user directly or any
 * group from the user's tokenGroups. GetGroupInfoByUserGuid resolves those groups to GUIDs through
 * one GetGroupEntry search per SID, and role search bases are then turned into distinguished
 * names. These methods report failure through a ResultItem or a shorter list rather than by
 * throwing.
 */
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Helpers;
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Constants;
using ZALMEZO.Data.Extensions;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Infrustructure.AutoMapper;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Services.Services.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Services
{
    public class UsersService : ServiceBase, IUsersService
    {
        public UsersService(IUnitOfWork unitOfWork, IEDMMapper mapper,
            IDomainService<t_DomainsDto> domainService,
            IRolesMapService<t_RolesMapDto> rolesMapService,
            IRolesService<t_RolesDto> rolesService,
            ITokenService tokenService,
            ISettingsService<t_SettingsDto> settingsService)
            : base(unitOfWork, mapper)
        {
            this.domainService = domainService;
            this.rolesMapService = rolesMapService;
            this.rolesService = rolesService;
            this.tokenService = tokenService;
            this.settingsService = settingsService;
        }

        private readonly IDomainService<t_DomainsDto> domainService;
        private readonly IRolesMapService<t_RolesMapDto> rolesMapService;
        private readonly IRolesService<t_RolesDto> rolesService;
        private readonly ISettingsService<t_SettingsDto> settingsService;
        private readonly ITokenService tokenService;

        /// <summary>
        /// Data is a LoginUserGroupItem only on success. Failed checks return status false with
        /// HTTP 400 and custom code -1, and exceptions give HTTP 500.
        /// </summary>
        public async Task<ResultItem> CheckCredentials(LoginRequestItem loginRequestItem, t_DomainsDto domainsDto, bool isSmsEnabled)
        {

            LoginUserGroupItem loginUserGroupItem = new LoginUserGroupItem();
            string resultMessage = string.Empty;

            try
            {
                var searchUserResult = await Singleton<ActiveDirectoryHelper>.Instance.GetUserInfo(loginRequestItem, domainsDto, isSmsEnabled);
                t_UsersDto userDto = searchUserResult;
                // An empty user or domain GUID from the lookup is treated as failed credentials,
                // so no user row is written for it.
                if (userDto.ObjectGUID == Guid.Empty || userDto.DomainObjectGUID == Guid.Empty)
                {
                    Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Warning, EventLogCustomType.DomainUserGuidEmpty, $"userDto.ObjectGUID {userDto.ObjectGUID} or userDto.DomainObjectGUID {userDto.DomainObjectGUID} is empty");
                    return await Task.FromResult(new ResultItem(resultStatus: false,
                          data: null,
                          message: MessageConstants.InvalidCredentialsMessage,
                          httpStatusCode: HttpStatusCode.BadRequest,
                          customCode: "-1"));
                }
                if (isSmsEnabled)
                {
                    // With SMS enabled, a missing mobile attribute rejects the login before
                    // anything is saved.
                    if (userDto.MobilePhone.IsNullOrEmpty())
                    {
                        Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Warning, EventLogCustomType.DomainEmptyUserMobileAttribute, "");
                        return await Task.FromResult(new ResultItem(resultStatus: false,
                     data: null,
                     message: MessageConstants.MobileNotFound + " " + MessageConstants.DomainMobileAttributeNotFound,
                     httpStatusCode: HttpStatusCode.BadRequest,
                     customCode: "-1"));
                    }

                    var phoneResult = userDto.MobilePhone.ToCorrectPhoneNumber();
                    // Both checks apply: the conversion must succeed and the raw attribute must
                    // have at least 10 characters. A 9-character value fails even if it converts.
                    if (!phoneResult.bResult || userDto.MobilePhone.Length < 10)
                    {
                        Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Warning, EventLogCustomType.MobilePhoneNullWithDomain, "MobilePhone is null or less than 10 character");
                        return await Task.FromResult(new ResultItem(resultStatus: false,
                    data: null,
                    message: MessageConstants.MobilePhoneFormatEx,
                    httpStatusCode: HttpStatusCode.BadRequest,
                    customCode: "-1"));
                    }
                    // The converted number is set again further down from the same attribute
                    // whenever one exists, so both paths give the same value.
                    loginUserGroupItem.User.MobileNumber = phoneResult.ConvertedPhone;
                }

                //Save User to t_Users
                var userGuidInDb = await _unitofwork.UserRepository.GetByGuid(userDto.ObjectGUID);

                // Upsert keyed by the directory ObjectGUID. An unknown GUID is inserted as enabled
                // with creation stamps; a known one is overwritten from the fresh directory data
                // with modification stamps.
                if (userGuidInDb == null || userGuidInDb.Data == null)
                {
                    userDto.CreatedAt = DateTime.Now;
                    userDto.CreatedBy = GuidConstants.ZALMEZOProductGuid;
                    userDto.IsEnabled = 1;
                    await _unitofwork.UserRepository.AddAsync(userDto.ToMap<t_Users>());
                }
                else
                {
                    userDto.ModifiedAt = DateTime.Now;
                    userDto.ModifiedBy = GuidConstants.ZALMEZOProductGuid;
                    var entity = userDto.ToMap<t_Users>();
                    await _unitofwork.UserRepository.UpdateAsync(entity);
                }
                // One commit persists whichever of the two writes ran, before the role lookup
                // starts.
                await _unitofwork.CommitChangesAsync();

                loginUserGroupItem.User.DisplayName = userDto.DisplayName;
                loginUserGroupItem.User.ObjectGuid = userDto.ObjectGUID;
                loginUserGroupItem.User.UserPrincipalName = userDto.PrincipalName;
                loginUserGroupItem.User.SamAccountName = userDto.SamAccountName;
                if (!userDto.MobilePhone.IsNullOrEmpty())
                {
                    loginUserGroupItem.User.MobileNumber = userDto.MobilePhone.ToCorrectPhoneNumber().ConvertedPhone;
                }
                // The domain GUID comes from the request, not from the directory lookup. Together
                // with the SAM account name, it forms the key that UserSessionHelper.CacheKey
                // builds.
                loginUserGroupItem.DomainObjectGuid = loginRequestItem.Domain;

                loginUserGroupItem.User.DistinguishedName = userDto.DistinguishedName;
                var dataResult = new ResultItem(resultStatus: true,
                    data: null,
                    message: "",
                    httpStatusCode: HttpStatusCode.OK,
                    customCode: "");
                // The status stays true either way; only the message changes when the GUID fails
                // IsValidGuid.
                dataResult.Message = userDto.ObjectGUID.IsValidGuid() ? string.Empty : MessageConstants.InvalidCredentialsMessage;

                // get user role details
                var roleMapListResultItem = await _unitofwork.RolesMapRepository.GetAllRoleMaps();
                // The as cast yields null when Data is not a list of this DTO type, which the next
                // check treats the same as no roles defined.
                var roleMaps = roleMapListResultItem.Data as List<UI_Res_RoleMapDto>;


                //if there are no roles defined, skip this section, and return the result.
                if (roleMaps == null || roleMaps.Count == 0)
                {
                    // With no role maps at all, the login still succeeds and no roles are assigned
                    // here.
                    dataResult.Data = loginUserGroupItem;
                    return dataResult;
                }

                //Select all role maps if the user is included in the list
                List<UI_Res_RoleMapDto> userRoleMaps = roleMaps.Where(x => x.MemberObjectGuid == userDto.ObjectGUID).ToList();
                if (userRoleMaps == null)
                {
                    userRoleMaps = new List<UI_Res_RoleMapDto>();
                }

                //Get the groups the user belongs to.
                var userRoleGroupsList = await GetGroupInfoByUserGuid(userDto.ObjectGUID, domainsDto);
                foreach (var item in userRoleGroupsList)
                {
                    //Get user's subgroups' roles, append them to the user's main role.
                    var mapList = roleMaps.Where(x => x.MemberObjectGuid == item).ToList();
                    // Maps for every group are appended after the user's direct maps.
                    if (mapList != null && mapList.Count > 0) userRoleMaps.AddRange(mapList);
                }

                //if none are found, return
                if (userRoleMaps == null || userRoleMaps.Count == 0)
                {
                    dataResult.Data = loginUserGroupItem;
                    return dataResult;
                }

                // remove duplicates
                userRoleMaps = userRoleMaps.Distinct().ToList();


                // The process for populating SearchBaseDistinguishedName
                using var entry = domainsDto.ToDirectoryEntry();

                // When no directory entry can be built from the domain settings, search-base names
                // stay unresolved but the login still succeeds.
                if (entry is not null)
                {
                    foreach (var item in userRoleMaps)
                    {
                        if (!item.SearchBase.IsNullOrEmpty())
                        {
                            // DN
                            var roleUserMap = item;

                            // SearchBase holds an object GUID, converted by ToOctetString for the
                            // objectGUID filter. A search base that is not found keeps an
                            // unresolved name.
                            using var resultEntry = entry.ToFindOne("objectGUID", item.SearchBase.ToOctetString());

                            if (resultEntry is not null)
                            {
                                // The empty-string default is used when the found object has no
                                // distinguishedName value.
                                var searchBaseDistinguishedName = Convert.ToString(resultEntry.GetPropertyValueOrDefault("distinguishedName", string.Empty));
                                roleUserMap.SearchBaseDistinguishedName = searchBaseDistinguishedName;
                            }
                        }
                    }
                }


                // Each role map becomes a RoleGuidItem for the session, and Distinct removes
                // repeats by RoleGuidItem's own equality.
                loginUserGroupItem.Roles = userRoleMaps.Select(x => new RoleGuidItem()
                {
                    RoleGuid = x.RoleObjectGuid,
                    DisplayName = x.RoleName,
                    SearchBase = x.SearchBase,
                    SearchBaseDistinguishedName = x.SearchBaseDistinguishedName
                }).Distinct().ToList();

                dataResult.Data = loginUserGroupItem;
                return dataResult;
            }
            catch (Exception ex)
            {
                // Any exception, directory or database alike, is logged and reported as HTTP 500
                // with null data.
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.Login, ex.ToString());
                return await Task.FromResult(new ResultItem(resultStatus: false,
                       data: null,
                       message: MessageConstants.InternalServerError,
                       httpStatusCode: HttpStatusCode.InternalServerError,
                       customCode: ""));
            }
        }

        /// <summary>
        /// Returns the GUIDs of the groups in the user's tokenGroups that a search in the domain
        /// finds. An unknown user gives an empty list.
        /// </summary>
        public async Task<List<Guid>> GetGroupInfoByUserGuid(Guid userObjectGuid, t_DomainsDto domainInfo)
        {
            var groupObjectGuids = new List<Guid>();

            try
            {
                // TLS set to 1 adds SSL to secure binding; any other value binds with Secure only.
                var authenticationType = domainInfo.TLS.Equals(1) ? AuthenticationTypes.Secure | AuthenticationTypes.SecureSocketsLayer : AuthenticationTypes.Secure;

                // With AdAuthentication 1, the stored account binds with its decrypted password.
                // Otherwise both are null, and DirectoryEntry uses the process's own security
                // context.
                string domainUsername = domainInfo.AdAuthentication == 1 ? domainInfo.UserName : null;
                string domainPassword = domainInfo.AdAuthentication == 1 ? domainInfo.Password?.ToDecrypt(GuidConstants.EncryptionKey) : null;

                using var domainEntry = new DirectoryEntry(
                    $"LDAP://{domainInfo.FQDN}:{domainInfo.Port}",
                    domainUsername,
                    domainPassword,
                    authenticationType
                );

                // The user is found by objectGUID anywhere below the bound root, using the
                // octet-string form that LDAP filters need for binary attributes.
                using var searcher = new DirectorySearcher(domainEntry)
                {
                    SearchScope = SearchScope.Subtree,
                    Filter = $"({"objectGUID"}={userObjectGuid.ToOctectString()})"
                };

                SearchResult result = searcher.FindOne();
                if (result is null) return groupObjectGuids;

                using DirectoryEntry userEntry = result.GetDirectoryEntry();
                // tokenGroups is a constructed attribute that the directory returns only when
                // asked for by name, so it must be loaded with RefreshCache before it is read.
                userEntry.RefreshCache(new string[] { "tokenGroups" });

                foreach (byte[] sidBytes in userEntry.Properties["tokenGroups"])
                {
                    // Each binary SID is turned into its S-1-5 string form for the objectSID
                    // filter in GetGroupEntry.
                    var sid = new System.Security.Principal.SecurityIdentifier(sidBytes, 0).ToString();

                    // One directory search runs per group SID, and each returned entry is disposed
                    // once its GUID is read.
                    using var groupEntry = await GetGroupEntry(sid, domainEntry);

                    if (groupEntry is not null && groupEntry.Properties.Contains("objectGUID") && groupEntry.Properties["objectGUID"].Value != null)
                    {
                        // AD stores objectGUID as 16 bytes in the order the Guid byte constructor
                        // expects. SIDs with no matching object or no objectGUID are skipped.
                        Guid objectGuid = new Guid((byte[])groupEntry.Properties["objectGUID"].Value);
                        groupObjectGuids.Add(objectGuid);
                    }
                }

                return groupObjectGuids;
            }
            catch (Exception ex)
            {
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Warning, EventLogCustomType.UserGroupNotFound, ex.ToString());
                // GUIDs gathered before the failure are still returned, so an error partway
                // through the loop gives a partial list.
                return groupObjectGuids;
            }
        }


        /// <summary>
        /// Finds the directory object whose objectSID equals the given string and returns its entry
        /// for the caller to dispose. It returns null when nothing matches or the search fails.
        /// </summary>
        private async Task<DirectoryEntry> GetGroupEntry(string objectSid, DirectoryEntry domainEntry)
        {
            try
            {
                DirectorySearcher searcherGroup = new DirectorySearcher(domainEntry);
                searcherGroup.SearchScope = SearchScope.Subtree;
                searcherGroup.Filter = "(&(objectSID=" + objectSid + "))";

                // The searcher is disposed on both return paths inside this block.
                using (searcherGroup)
                {
                    SearchResult resultGroup = searcherGroup.FindOne();
                    if (resultGroup is null) return null;
                    return await Task.FromResult(resultGroup?.GetDirectoryEntry());
                }
            }
            catch (Exception ex)
            {
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.UserGroupNotFound, ex.ToString());
            }
            // This is reached only after a logged exception, and it returns null like a missed
            // search.
            return await Task.FromResult((DirectoryEntry)null);
        }

    }
}
