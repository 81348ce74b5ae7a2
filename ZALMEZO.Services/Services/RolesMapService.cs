/*
 * Manages role-to-member assignments backed by Active Directory. Every public method first
 * requires the session user to hold the root or administrators role, and otherwise returns an
 * Unauthorized result. Stored maps and users are read and written through the unit of work's
 * repositories. Directory lookups bind a DirectoryEntry built from a domain record and run
 * DirectorySearcher queries: the first enabled, non-deleted domain, or the domain the caller picks
 * for the user and group search. Text typed by the user passes through EscapeLdapFilterValue
 * before it goes into an LDAP filter, and outcomes come back as ResultItem objects.
 */
using System.Diagnostics;
using System.DirectoryServices;
using System.Text;
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Items;
using ZALMEZO.Data;
using ZALMEZO.Data.Constants;
using ZALMEZO.Data.Extensions;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Entities.Base;
using ZALMEZO.Domain.Extensions;
using ZALMEZO.Domain.Helpers;
using ZALMEZO.Infrustructure.AutoMapper;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Services.Services.Base;
using System.Linq;
using System.Net;

namespace ZALMEZO.Services.Services
{
    /// <summary>
    /// Holds no state of its own; repositories and the mapper come from the _unitofwork and mapper
    /// handed to ServiceBase.
    /// </summary>
    public class RolesMapService : ServiceBase, IRolesMapService<t_RolesMapDto>
    {
        /// <summary>
        /// RolesMapService constructor
        /// </summary>
        /// <param name="unitOfWork">IUnitOfWork object</param>
        /// <param name="mapper">IEDMMapper object</param>
        public RolesMapService(IUnitOfWork unitOfWork, IEDMMapper mapper) : base(unitOfWork, mapper)
        {
            
        }

        /// <summary>
        /// Returns the role's assignments and fills in each one's search-base distinguished name
        /// from the directory. Any exception after the role check is logged, and the maps
        /// collected so far are still returned as success.
        /// </summary>
        public async Task<ResultItem> GetRoleMapsByRoleGuid(string roleGuid)
        {
            // The session user passes if any one of their roles is root or administrators; the
            // same check opens each public method here.
            if (!SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators))
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, HttpStatusCode.Unauthorized, "-1");
            }

            // Created before the try so the catch can still fall through to the success result at
            // the end with whatever maps were filtered.
            var result = new List<UI_Res_RoleMapDto>();

            try
            {
                var oRoleGuid = roleGuid.ToGuid();
                if (oRoleGuid == null || oRoleGuid == Guid.Empty) 
                    return new ResultItem(false, null, MessageConstants.NullOrEmpty, HttpStatusCode.BadRequest, "-1");

                // Every map is loaded and filtered in memory by role, rather than queried by role
                // in the repository.
                var resMaps = await this._unitofwork.RolesMapRepository.GetAllRoleMaps();

                // If Data is not a List of UI_Res_RoleMapDto, result stays empty and the call
                // still succeeds with no maps.
                if (resMaps.Data is List<UI_Res_RoleMapDto> maps)
                    result = maps.Where(x => x.RoleObjectGuid == oRoleGuid).ToList();

                // Only the first enabled, non-deleted domain is searched, so a SearchBase that
                // belongs to another domain finds nothing and keeps no distinguished name.
                var domain = (await this._unitofwork.DomainRepository.GetAllAsync(x => x.IsEnabled == 1 && x.IsDeleted == 0)).FirstOrDefault();
                if (domain != null)
                {
                    var domainEntry = domain.ToMap<t_DomainsDto>().ToDirectoryEntry();
                    foreach (var map in result)
                    {
                        if (!map.SearchBase.IsNullOrEmpty())
                        {
                            // SearchBase holds an object GUID as text. A value that parses to
                            // Guid.Empty is skipped without a directory query.
                            var guid = map.SearchBase.ToGuid();
                            if (guid != Guid.Empty)
                            {
                                // The GUID is written as an octet string so it can be matched
                                // against the binary objectGUID attribute. The subtree search
                                // starts at the domain root, and FindOne returns at most one
                                // entry.
                                var searchItem = new DirectorySearcher(domainEntry)
                                {
                                    Filter = $"({CommonLdapProperties.ObjectGUID}={guid.ToOctectString()})",
                                    SearchScope = SearchScope.Subtree,
                                    SizeLimit = 200
                                }.FindOne();

                                if (searchItem != null)
                                {
                                    // Only the first value of the found object's distinguishedName
                                    // is kept. A map with no matching directory object leaves
                                    // SearchBaseDistinguishedName unset.
                                    map.SearchBaseDistinguishedName = searchItem.Properties[CommonLdapProperties.DistinguishedName][CommonLdapProperties.Zero].ToString();
                                }
                            }
                        }
                    }
                }
            } catch (Exception e)
            {
                Singleton<LogHelper2>.Instance.WriteLog(EventLogEntryType.Warning, Common.Enums.EventLogCustomType.ErrorAdGetUsers, e.Message);
            }

            return new ResultItem(true, result);
        }
        public async Task<ResultItem> GetUsersAndGroupsByDomain(AdGetUsersAndGroupsByDomainItem searchItem)
        {
            try
            {
                if (!SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators))
                {
                    return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, HttpStatusCode.Unauthorized, "-1");
                }

                // The domain comes from the GUID the caller chose, not from the first enabled
                // domain. A Data value that is not a t_DomainsDto fails the cast and ends in the
                // catch below.
                var domain =  ((t_DomainsDto)(await this._unitofwork.DomainRepository.GetByGuid(searchItem.Domain.ObjectGUID)).Data);

                // The stored password is decrypted with the setting key and written back
                // into the DTO before the credential check below.
                domain.Password = domain.Password.ToDecrypt(GuidConstants.EncryptionKey);
                // A TLS value of 1 adds SecureSocketsLayer to Secure binding; any other value uses
                // Secure alone.
                var authenticationTypes = domain.TLS.Equals(1) ? AuthenticationTypes.Secure | AuthenticationTypes.SecureSocketsLayer : AuthenticationTypes.Secure;
                DirectoryEntry entry;

                // Explicit credentials are used only when AdAuthentication is 1 and both user name
                // and decrypted password are non-empty. Otherwise the entry is bound with null
                // credentials.
                if (domain.AdAuthentication == 1 && domain.UserName.IsNotNullOrEmpty() && domain.Password.IsNotNullOrEmpty())
                { 
                    entry = new DirectoryEntry($"LDAP://{domain.FQDN}:{domain.Port}", domain.UserName,domain.Password,authenticationTypes);
                }
                else
                {
                    entry = new DirectoryEntry($"LDAP://{domain.FQDN}:{domain.Port}", null, null,authenticationTypes);
                }

                // Escaped so that input such as "jo(" becomes "jo\28" and cannot change the
                // filter's structure.
                var samAccountName = EscapeLdapFilterValue(searchItem.SamAccountName);

                // The filter ORs four branches: user persons and groups whose sAMAccountName
                // contains the text, and user persons and groups whose displayName contains it.
                // The leading and trailing asterisks make each branch a substring match, and at
                // most 100 results are returned.
                using (entry)
                using (var searcher = new DirectorySearcher(entry)
                {
                    Filter =
                    $"(|"+
                    // -------------  Users with  ---------------
                    $"(&" +
                        $"({CommonLdapProperties.ObjectCategory}=user)" +
                        $"({CommonLdapProperties.ObjectClass}=person)" +
                        $"({CommonLdapProperties.SamAccountName}=*{samAccountName}*))" +

                        // ------------- Group with -----------------
                        $"(&({CommonLdapProperties.ObjectClass}=group)" +
                        $"({CommonLdapProperties.SamAccountName}=*{samAccountName}*))" +
                        
                        // ------------- Users with  ---------------
                        $"(&" +
                            $"({CommonLdapProperties.ObjectCategory}=user)" +
                            $"({CommonLdapProperties.ObjectClass}=person)" +
                            $"({CommonLdapProperties.DisplayName}=*{samAccountName}*))" +

                         // ------------- Group with -----------------
                        $"(&({CommonLdapProperties.ObjectClass}=group)" +
                        $"({CommonLdapProperties.DisplayName}=*{samAccountName}*))" +

                        $")",
                    SearchScope = SearchScope.Subtree,
                    SizeLimit = 100
                })
                {
                    // Only these attributes are fetched for each result. ConvertToUser can read
                    // nothing beyond them.
                    searcher.PropertiesToLoad.Add(CommonLdapProperties.DisplayName);
                    searcher.PropertiesToLoad.Add(CommonLdapProperties.ObjectGUID);
                    searcher.PropertiesToLoad.Add(CommonLdapProperties.ObjectSid);
                    searcher.PropertiesToLoad.Add(CommonLdapProperties.SamAccountName);
                    searcher.PropertiesToLoad.Add(CommonLdapProperties.UserPrincipalName);
                    searcher.PropertiesToLoad.Add(CommonLdapProperties.DistinguishedName);
                    searcher.PropertiesToLoad.Add(CommonLdapProperties.Department);
                    searcher.PropertiesToLoad.Add(CommonLdapProperties.Mail);
                    searcher.PropertiesToLoad.Add(CommonLdapProperties.Mobile);
                    searcher.PropertiesToLoad.Add(CommonLdapProperties.TelephoneNumber);
                    searcher.PropertiesToLoad.Add(CommonLdapProperties.ObjectCategory);

                    using var allSearchUsers = searcher.FindAll();

                    if (allSearchUsers != null)
                    {
                        // The GUID and SID of the bound root object itself are read here. The SID
                        // bytes are turned into the usual "S-1-..." text, and both are passed to
                        // ConvertToUser for every result.
                        var domainGuid = new Guid((byte[])entry.Properties[CommonLdapProperties.ObjectGUID].Value);
                        var domainSid = new System.Security.Principal.SecurityIdentifier((byte[])entry.Properties[CommonLdapProperties.ObjectSid].Value, 0).ToString();

                        List<t_Users> users = new List<t_Users>();

                        foreach (var allSearchUser in allSearchUsers)
                        {
                            var user = ((SearchResult)allSearchUser).ConvertToUser(domainGuid, domainSid);
                            // Converted entries with an empty ObjectGUID are dropped from the
                            // returned list.
                            if(!user.ObjectGUID.Equals(Guid.Empty))
                            {
                                users.Add(user);
                            }
                        }

                        return new ResultItem(true, users);
                    }
                }
            }
            catch (Exception e)
            {
                Singleton<LogHelper2>.Instance.WriteLog(EventLogEntryType.Warning, Common.Enums.EventLogCustomType.ErrorAdGetUsers, e.Message);
            }
            // This is reached after a caught exception or when FindAll yields null. It carries
            // IsOk false with an empty message and status OK.
            return new ResultItem(false,null,"",HttpStatusCode.OK,"");
        }


        /// <summary>
        /// Stores any users not yet in the database, then creates role maps for members not already
        /// mapped to the role. Unlike the search above, an exception returns its full text as the
        /// message instead of being logged.
        /// </summary>
        public async Task<ResultItem> AddUserAndRoleMap(RoleMapAndUserItem item)
        {
            try
            {

                if (!SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators))
                {
                    return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, HttpStatusCode.Unauthorized, "-1");
                }

                var allUsers = item.Users;
                // Deferred, so the Select runs again each time the repository predicate reads it.
                var allUserGuids =  item.Users.Select(x => x.ObjectGUID).AsEnumerable();
                var existsUsers = (await  _unitofwork.UserRepository.GetAllAsync(x => allUserGuids.Any(a => a == x.ObjectGUID))).ToList();
                var existsUsersGuids = existsUsers.Select(x => x.ObjectGUID);
                // Users are matched by ObjectGUID only. A user already stored is not updated from
                // the incoming item.
                var newUsers = allUsers.Where(x => !existsUsersGuids.Any(y => y == x.ObjectGUID)).ToList();
                if (newUsers.Count > 0)
                {
                    // If inserting new users fails, no role maps are attempted and AddFail is
                    // returned.
                    var userResult = await _unitofwork.UserRepository.AddList(newUsers);
                    if(!userResult.IsOk)
                        return new ResultItem(false,null,MessageConstants.AddFail,HttpStatusCode.OK,"");
                }

                // Only enabled, non-deleted maps count as existing, so a disabled or deleted map
                // for the same role and member does not stop a new one being added.
                var maps = (await _unitofwork.RolesMapRepository.GetAllAsync(a => a.IsDeleted == 0 && a.IsEnabled == 1)).ToList();
                var modelAdd = new List<t_RolesMapDto>();
                foreach (var user in allUsers)
                {
                    // Existing maps are matched on role and member only. A map for the same pair
                    // with a different SearchBase still counts as existing.
                    var firstOrDefault = maps.Where(x => x.RoleObjectGUID == item.RoleGuid && x.MemberObjectGUID == user.ObjectGUID).FirstOrDefault();
                    if (firstOrDefault == null)
                    {
                        modelAdd.Add(new t_RolesMapDto
                        {
                            RoleObjectGUID = item.RoleGuid,
                            MemberObjectGUID = user.ObjectGUID,
                            MemberType = user.ObjectType.Value,
                            IsEnabled = 1,
                            CreatedAt = DateTime.Now,
                            CreatedBy = SessionHelper.User.User.ObjectGuid,
                            SearchBase = item.SearchBase,
                        });;
                    }
                }

                

                // An empty modelAdd means every member was already mapped, which gives
                // RoleAlreadyExist with IsOk false. For example, three users with two already
                // mapped add one map.
                if (modelAdd.Count > 0)
                {
                    var result = await _unitofwork.RolesMapRepository.AddRolesByList(modelAdd);
                    result.Message = result.IsOk ? MessageConstants.RoleAssignAdded : MessageConstants.RoleDefinitionsFailed;
                    return result;
                }

                return new ResultItem(false, null, MessageConstants.RoleAlreadyExist, HttpStatusCode.OK, "");

            }
            catch (Exception e)
            {
                return new ResultItem(false, null, e.ToString(), HttpStatusCode.OK, "");
            }
        }

        /// <summary>
        /// Passes the map ids straight to the repository and keeps its result, replacing only the
        /// message.
        /// </summary>
        public async Task<ResultItem> DeleteAll(long[] arr)
        {
            if (!SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators))
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, HttpStatusCode.Unauthorized, "-1");
            }

            var result = await _unitofwork.RolesMapRepository.DeleteRolesByList(arr);
            result.Message =  result.IsOk
                ? MessageConstants.DeleteAllSuccess
                : MessageConstants.DeleteAllFail;
            return result;
        }

        /// <summary>
        /// Lists organizational units whose name starts with the given text. An exception sets IsOk
        /// false with the exception message. When no enabled domain exists, the call succeeds with
        /// null Data.
        /// </summary>
        public async Task<ResultItem> GetOUList(string filter)
        {

            // Created as success before the role check, so a missing domain leaves IsOk true and
            // Data unset.
            var result = new ResultItem(true);

            if (!SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators))
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, HttpStatusCode.Unauthorized, "-1");
            }

            try
            {
                var models = (await _unitofwork.DomainRepository.GetAllAsync(x => x.IsEnabled == 1 && x.IsDeleted == 0)).FirstOrDefault();

                if (models != null)
                {
                    var authenticationTypes = models.TLS.Equals(1) ? AuthenticationTypes.Secure | AuthenticationTypes.SecureSocketsLayer : AuthenticationTypes.Secure;
                    DirectoryEntry entry;

                    if (models.AdAuthentication == 1 && models.UserName.IsNotNullOrEmpty() && models.Password.IsNotNullOrEmpty())
                    {
                        // The stored password is decrypted only for this binding. The domain
                        // record itself keeps its encrypted value.
                        entry = new DirectoryEntry($"LDAP://{models.FQDN}:{models.Port}", models.UserName, models.Password.ToDecrypt(GuidConstants.EncryptionKey), authenticationTypes);
                    }
                    else
                    {
                        entry = new DirectoryEntry($"LDAP://{models.FQDN}:{models.Port}", null, null, authenticationTypes);
                    }

                    // Path and wildcard characters are removed first. For example "Sal*es" becomes
                    // "Sales", which then gives the filter "(ou=Sales*)".
                    if (!filter.IsNullOrEmpty())
                    {
                        string forbiddenChars = "\\/:*?\"<>|";
                        StringBuilder stringBuilder = new StringBuilder();
                        foreach (char c in filter)
                        {
                            if (!forbiddenChars.Contains(c))
                            {
                                stringBuilder.Append(c);
                            }
                        }
                        filter = stringBuilder.ToString();
                    }

                    // Disposes the entry when the method's scope ends, along with the searcher and
                    // result collection below.
                    using var searchRoot = entry;
                    using var searcher = new DirectorySearcher(entry)
                    {
                        Filter = "(ou=" + EscapeLdapFilterValue(filter) + "*)",
                        SearchScope = SearchScope.Subtree,
                        SizeLimit = 200
                    };

                    using var allSearchUsers = searcher.FindAll();
                    var ouList = new List<OUItem>();
                    foreach(SearchResult res in allSearchUsers)
                    {
                        // Name, distinguishedName and objectGUID are each read from their first
                        // value. A result missing any of them throws, which fails the whole call.
                        string? name = res.Properties[CommonLdapProperties.Name][CommonLdapProperties.Zero].ToString();
                        string? distinguishedname = res.Properties[CommonLdapProperties.DistinguishedName][CommonLdapProperties.Zero].ToString();
                        Guid id = new Guid((byte[])res.Properties[CommonLdapProperties.ObjectGUID][CommonLdapProperties.Zero]);

                        var item = new OUItem();
                        item.Name = name;
                        item.DistinguishedName = distinguishedname;
                        item.ObjectGuid = id;
                        ouList.Add(item);
                    }
                    result.Data = ouList;
                }
            }
            catch (Exception e)
            {
                result.IsOk = false;
                result.Message = e.Message;
            }
            
            return result;
        }

        /// <summary>
        /// Escapes filter-special characters as a backslash and two hex digits, e.g. "a*b(c)"
        /// becomes "a\2ab\28c\29". Null or empty input returns an empty string.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            var builder = new StringBuilder();
            foreach (var c in value)
            {
                switch (c)
                {
                    case '\\': builder.Append("\\5c"); break;
                    case '*': builder.Append("\\2a"); break;
                    case '(': builder.Append("\\28"); break;
                    case ')': builder.Append("\\29"); break;
                    case '\0': builder.Append("\\00"); break;
                    default: builder.Append(c); break;
                }
            }
            return builder.ToString();
        }
    }
}
