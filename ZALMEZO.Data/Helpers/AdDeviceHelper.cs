/*
 * Reads and changes device objects in a directory over LDAP on behalf of the signed-in user. Each
 * public method takes a request item and a domain configuration and returns a ResultItem.
 * GetDevices, GetDevices2 and MakeSearch first turn the session user's administrator and helpdesk
 * roles into a list of search roots, then search every root under one counter capped by
 * ZALMEZOConstants.Limit. GetAllDeviceModels and GetDeviceDetails search from a root built only
 * from FQDN and port, with no role scoping. AllowDevice and BlockDevice find one device by GUID,
 * find its owner from the device's distinguished name, check the caller through the session roles
 * and MayChangeDeviceOf, and then write the device state. Any exception becomes a failed
 * ResultItem that holds the exception text, still with status OK.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ZALMEZO.Common;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Constants;
using ZALMEZO.Domain.Dto;

namespace ZALMEZO.Data.Helpers;

/// <summary>
/// Holds no fields of its own. Each method builds its own DirectoryEntry and searchers from the
/// configuration it is passed, and reads the caller from SessionHelper.User at call time, so the
/// same request can give different results for different signed-in users.
/// </summary>
public class AdDeviceHelper: Singleton<AdDeviceHelper>
{
    /// <summary>
    /// Get Devices
    /// </summary>
    public async Task<ResultItem> GetDevices(RequestItem dto, t_DomainsDto ldapConfig)
    {
        try
        {
            // The role list is read once here; the root list below and the ordinary-user branch
            // are both derived from it.
            var roleClaims = SessionHelper.User.Roles;
            // A TLS value of 1 adds SecureSocketsLayer to Secure. Any other value binds with
            // Secure alone. The same rule is repeated in every method below.
            var authentication = ldapConfig.TLS.Equals(1) ? AuthenticationTypes.SecureSocketsLayer | AuthenticationTypes.Secure : AuthenticationTypes.Secure;
            // By default the filter matches users whose objectGuid equals the requested GUID,
            // written as an octet string. The two branches below can replace this filter.
            string? filterUser = $"(&{ZALMEZOConstants.Ldap.UserFilter}({ZALMEZOConstants.Ldap.ObjectGuid}={dto.ObjectGUID.ToOctetString()}))";
            // The string form of Guid.Empty asks for every user that UserFilter matches, still
            // limited by the roots chosen below. An empty or invalid GUID is rewritten to that
            // same form and widened in the same way.
            if (dto.ObjectGUID == Guid.Empty.ToString())
            {
                filterUser = $"{ZALMEZOConstants.Ldap.UserFilter}";
            }
            else if(!dto.ObjectGUID.IsValidGuid() || dto.ObjectGUID.IsNullOrEmpty())
            {
                dto.ObjectGUID = Guid.Empty.ToString();
                filterUser = ZALMEZOConstants.Ldap.UserFilter;
            }

            var deviceItems = new List<DeviceItem>();
            var adminRoles =  roleClaims.Where(x => x.RoleGuid == ScopeConstants.RoleAdministrators).ToList();
            var helpdeskRoles =  roleClaims.Where(x => x.RoleGuid == ScopeConstants.RoleHelpDeskOperator).ToList();
            var listLdap = new List<string>();

            // Any administrator role wins and gives one root at the domain level. Otherwise each
            // helpdesk role adds a root under its own base, and a role whose SearchBase is empty
            // discards the roots gathered so far, uses the domain root and stops. For example,
            // roles with bases A and B followed by a role with no base leave only the domain root.
            if (adminRoles.Count > 0)
            {
                listLdap.Add($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}");
            }
            else if(helpdeskRoles.Count>0)
            {
                foreach (var role in helpdeskRoles)
                {
                    if (role.SearchBase.IsNullOrEmpty())
                    {
                        listLdap.Clear();
                        listLdap.Add($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}");
                        break;
                    }

                    // A role that has a SearchBase but no SearchBaseDistinguishedName adds no
                    // root. If every helpdesk role is like that, the list stays empty, no search
                    // runs, and the result is DeviceNotFound.
                    if (!role.SearchBaseDistinguishedName.IsNullOrEmpty())
                    {
                        listLdap.Add($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}/{role.SearchBaseDistinguishedName}");
                    }
                }
            }
            else
            {
                // Users with neither role search the whole domain here, unlike GetDevices2 and
                // MakeSearch, which leave the list empty for them, but only for their own devices.
                filterUser = $"(&{ZALMEZOConstants.Ldap.UserFilter}({ZALMEZOConstants.Ldap.ObjectGuid}={SessionHelper.User.User.ObjectGuid.ToString().ToOctetString()}))";
                listLdap.Add($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}");
            }

            // Removing duplicates keeps two roles that share a base from searching the same
            // subtree twice. The comparison is exact, so bases that differ only in case both stay.
            listLdap = listLdap.Distinct().ToList();

            var counter = 0;
            foreach (var ldap in listLdap)
            {
                DirectoryEntry directoryEntry;
                // Stored credentials are used only when AdAuthentication is 1 and both the user
                // name and the password are non-empty. Otherwise null credentials are passed, and
                // System.DirectoryServices then binds as the process's own identity.
                if (ldapConfig.AdAuthentication == 1
                    && ldapConfig.UserName.IsNotNullOrEmpty()
                    && ldapConfig.Password.IsNotNullOrEmpty())
                {
                    directoryEntry = new DirectoryEntry(ldap,
                        ldapConfig.UserName,
                        ldapConfig.Password,
                        authentication);
                }
                else
                {
                    directoryEntry = new DirectoryEntry(ldap, null, null, authentication);
                }

                // The entry and the searcher are disposed at the end of each root's pass, before
                // the next root is opened.
                using (directoryEntry)
                using (var searcher = new DirectorySearcher(directoryEntry))
                {
                    searcher.Filter = filterUser;
                    searcher.SearchScope = SearchScope.Subtree;
                    // SizeLimit caps how many users each root can return. This cap is separate
                    // from the device counter, which spans all roots.
                    searcher.SizeLimit = ZALMEZOConstants.Limit;

                    using var users = searcher.FindAll();
                    if (users == null)
                    {
                        continue;
                    }

                    // Each user's own entry becomes the root of a second search for the first
                    // object under it that matches ExchangeActiveSyncDevicesFilter. The direct
                    // children of that object are mapped as the user's devices, so the owner is
                    // already known and no owner lookup is needed.
                    foreach (var user in users)
                    {
                        using (var userEntry =
                               ((SearchResult)user).GetDirectoryEntry())
                        {
                            var deviceSearcher = new DirectorySearcher(userEntry);
                            deviceSearcher.Filter = ZALMEZOConstants.Ldap.ExchangeActiveSyncDevicesFilter;
                            deviceSearcher.SearchScope = SearchScope.Subtree;
                            using (deviceSearcher)
                            {
                                // Only the first matching container is read. A user without one
                                // adds no devices and the loop moves on to the next user.
                                var devices = deviceSearcher.FindOne();
                                if (devices == null)
                                {
                                    continue;
                                }

                                using var container = devices.GetDirectoryEntry();
                                foreach (var device in container.Children)
                                {
                                    using var deviceEntry = (DirectoryEntry)device;
                                    var deviceItem = deviceEntry.ToMapDeviceObject();
                                    // The owner label comes from the user's displayName when it
                                    // has a value, and otherwise from Name. When neither has a
                                    // value, whatever ToMapDeviceObject set is kept.
                                    if (userEntry.Properties[ZALMEZOConstants.Ldap.DisplayName].Count > 0)
                                    {
                                        deviceItem.ExchUserDisplayName = Convert.ToString(userEntry.Properties[ZALMEZOConstants.Ldap.DisplayName][0]);
                                    }
                                    else if (userEntry.Properties[ZALMEZOConstants.Ldap.Name].Count > 0)
                                    {
                                        deviceItem.ExchUserDisplayName = Convert.ToString(userEntry.Properties[ZALMEZOConstants.Ldap.Name][0]);
                                    }

                                    if (deviceItem != null)
                                    {
                                        counter++;
                                        // The counter spans every root and user, so the result
                                        // never holds more than ZALMEZOConstants.Limit devices; with a
                                        // limit of 100, the 101st device stops all three loops.
                                        if (counter > ZALMEZOConstants.Limit)
                                        {
                                            break;
                                        }

                                        deviceItems.Add(deviceItem);
                                    }
                                }

                                // A break leaves only the innermost loop. The same limit test is
                                // therefore repeated at each level to stop the user loop here and
                                // the root loop below.
                                if (counter > ZALMEZOConstants.Limit)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    if (counter > ZALMEZOConstants.Limit)
                    {
                        break;
                    }
                }
            }

            // Duplicates are removed according to DeviceItem's own equality. The list is then
            // ordered newest CreatedTime first.
            deviceItems = deviceItems.Distinct().ToList();
            deviceItems = deviceItems.OrderByDescending(x => x.CreatedTime).ToList();
            var message = deviceItems.Count > 0 ? string.Empty : MessageConstants.DeviceNotFound;
            // The success flag means at least one device was found. The status is OK either way,
            // and the message is DeviceNotFound when the list is empty. Task.FromResult only wraps
            // a finished value, because all directory work above runs synchronously.
            return await Task.FromResult(new ResultItem(deviceItems.Count > 0, deviceItems, message, HttpStatusCode.OK, string.Empty));
        }
        catch (Exception e)
        {
            // Any failure, including a bind or search error, returns false with null data and the
            // full exception text as the message, still with status OK. Callers must therefore
            // test the flag, not the status.
            return await Task.FromResult(new ResultItem(false, null, e.ToString(),
                System.Net.HttpStatusCode.OK, string.Empty));
        }
    }

    /// <summary>
    /// Get Devices
    /// </summary>
    public async Task<ResultItem> GetDevices2(RequestItem dto, t_DomainsDto ldapConfig)
    {
        try
        {
            var roleClaims = SessionHelper.User.Roles;
            var authentication = ldapConfig.TLS.Equals(1) ? AuthenticationTypes.SecureSocketsLayer | AuthenticationTypes.Secure : AuthenticationTypes.Secure;

            string? filter = string.Empty;
            // A GUID other than the string form of Guid.Empty selects that single device and
            // ignores model, id and state. Otherwise the criteria are combined under one AND. For
            // example, DeviceModel "Abc" with DeviceState 2 gives DeviceFilter2, a DeviceModel
            // term with Abc between wildcards, and a DeviceState term equal to 2.
            if (dto.ObjectGUID != Guid.Empty.ToString())
            {
                filter = $"(&{ZALMEZOConstants.Ldap.DeviceFilter2}({ZALMEZOConstants.Ldap.ObjectGuid}={dto.ObjectGUID.ToOctetString()}))";
            }
            else
            {
                var filters = new List<string>();
                if (!dto.DeviceModel.IsNullOrEmpty())
                {
                    // Model and id are substring matches. The escaping keeps wildcards typed in
                    // the request literal, so a model of a*b matches only that exact text with its
                    // star.
                    filters.Add($"({ZALMEZOConstants.Ldap.DeviceModel}=*{EscapeLdapValue(dto.DeviceModel)}*)");
                }

                if (!dto.DeviceId.IsNullOrEmpty())
                {
                    filters.Add($"({ZALMEZOConstants.Ldap.DeviceIdentity}=*{EscapeLdapValue(dto.DeviceId)}*)");
                }

                // State is added only when its numeric value is above zero. With no criteria at
                // all, the filter matches every object DeviceFilter2 allows under the roots.
                if (dto.DeviceState > 0)
                {
                    filters.Add($"({ZALMEZOConstants.Ldap.DeviceState}={(int)dto.DeviceState})");
                }

                filter = $"(&{ZALMEZOConstants.Ldap.DeviceFilter2}{string.Join(string.Empty, filters)})";
            }

            var deviceItems = new List<DeviceItem>();
            var adminRoles =  roleClaims.Where(x => x.RoleGuid == ScopeConstants.RoleAdministrators).ToList();
            var helpdeskRoles =  roleClaims.Where(x => x.RoleGuid == ScopeConstants.RoleHelpDeskOperator).ToList();
            var listLdap = new List<string>();
            
            // The roots follow the same rules as in GetDevices, but there is no branch for users
            // who have neither role. For them the list stays empty, no search runs, and the result
            // is false with DeviceNotFound.
            if (adminRoles.Count > 0)
            {
                listLdap.Add($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}");
            }
            else if(helpdeskRoles.Count>0)
            {
                foreach (var role in helpdeskRoles)
                {
                    if (role.SearchBase.IsNullOrEmpty())
                    {
                        listLdap.Clear();
                        listLdap.Add($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}");
                        break;
                    }

                    if (!role.SearchBaseDistinguishedName.IsNullOrEmpty())
                    {
                        listLdap.Add($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}/{role.SearchBaseDistinguishedName}");
                    }
                }
            }

            listLdap = listLdap.Distinct().ToList();

            var counter = 0;
            foreach (var ldap in listLdap)
            {
                DirectoryEntry directoryEntry;
                if (ldapConfig.AdAuthentication == 1
                    && ldapConfig.UserName.IsNotNullOrEmpty()
                    && ldapConfig.Password.IsNotNullOrEmpty())
                {
                    directoryEntry = new DirectoryEntry(ldap,
                        ldapConfig.UserName,
                        ldapConfig.Password,
                        authentication);
                }
                else
                {
                    directoryEntry = new DirectoryEntry(ldap, null, null, authentication);
                }

                using (directoryEntry)
                using (var searcher = new DirectorySearcher(directoryEntry))
                {
                    searcher.Filter = filter;
                    searcher.SearchScope = SearchScope.Subtree;
                    // Here SizeLimit caps the device objects returned from each root. The counter
                    // below caps the total across all roots.
                    searcher.SizeLimit = ZALMEZOConstants.Limit;

                    using var devices = searcher.FindAll();
                    if (devices == null)
                    {
                        continue;
                    }

                    foreach (SearchResult device in devices)
                    {
                        using var deviceEntry = device.GetDirectoryEntry();
                        var deviceItem = deviceEntry.ToMapDeviceObject();
                        // LeftOrRight is applied twice to the device's distinguishedName. The
                        // result is then used as the owner's distinguished name in the DistName
                        // lookup below.
                        var cn = Convert.ToString(device.Properties["distinguishedName"][0]).LeftOrRight(',')
                            .LeftOrRight(',');

                        // The owner lookup reuses the same searcher, so it keeps the current root,
                        // the Subtree scope and the size limit. It only covers objects under that
                        // root.
                        searcher.Filter = $"({ZALMEZOConstants.Ldap.DistName}={EscapeLdapValue(cn)})";
                        using var user = searcher.FindOne().GetDirectoryEntry();
                        if (user.Properties[ZALMEZOConstants.Ldap.DisplayName].Count > 0)
                        {
                            deviceItem.ExchUserDisplayName = Convert.ToString(user.Properties[ZALMEZOConstants.Ldap.DisplayName][0]);
                        }
                        else if (user.Properties[ZALMEZOConstants.Ldap.Name].Count > 0)
                        {
                            deviceItem.ExchUserDisplayName = Convert.ToString(user.Properties[ZALMEZOConstants.Ldap.Name][0]);
                        }

                        // The counting matches GetDevices: once the limit is passed, the device is
                        // not added and both loops stop.
                        if (deviceItem != null)
                        {
                            counter++;
                            if (counter > ZALMEZOConstants.Limit)
                            {
                                break;
                            }

                            deviceItems.Add(deviceItem);
                        }
                    }

                    if (counter > ZALMEZOConstants.Limit)
                    {
                        break;
                    }
                }
            }

            deviceItems = deviceItems.Distinct().ToList();
            deviceItems = deviceItems.OrderByDescending(x => x.CreatedTime).ToList();
            var message = deviceItems.Count > 0 ? string.Empty : MessageConstants.DeviceNotFound;
            return await Task.FromResult(new ResultItem(deviceItems.Count > 0, deviceItems, message, HttpStatusCode.OK, string.Empty));
        }
        catch (Exception e)
        {
            return await Task.FromResult(new ResultItem(false, null, e.ToString(),
                System.Net.HttpStatusCode.OK, string.Empty));
        }
    }

    /// <summary>
    /// Get All Device Models
    /// </summary>
    public async Task<ResultItem> GetAllDeviceModels(RequestItem dto, t_DomainsDto ldapConfig)
    {
        try
        {
            // This method applies no role check and no role-based roots. Every caller gets models
            // from the whole tree under FQDN and port.
            var authentication = ldapConfig.TLS.Equals(1) ? AuthenticationTypes.SecureSocketsLayer | AuthenticationTypes.Secure : AuthenticationTypes.Secure;
            DirectoryEntry directoryEntry;
            if (ldapConfig.AdAuthentication == 1
                && ldapConfig.UserName.IsNotNullOrEmpty()
                && ldapConfig.Password.IsNotNullOrEmpty())
            {
                directoryEntry = new DirectoryEntry($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}",
                    ldapConfig.UserName,
                    ldapConfig.Password,
                    authentication);
            }
            else
            {
                directoryEntry = new DirectoryEntry($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}", null, null, authentication);
            }

            string filter = string.Empty;
            var filters = new List<string>();
            if (!dto.DeviceModel.IsNullOrEmpty())
            {
                // The model term has a trailing wildcard only, so it is a begins-with match. For
                // example, "Abc" matches "Abc 12" but not "X Abc".
                filters.Add($"({ZALMEZOConstants.Ldap.DeviceModel}={EscapeLdapValue(dto.DeviceModel)}*)");
            }
            
            filter = $"(&{ZALMEZOConstants.Ldap.DeviceFilter2}{string.Join(string.Empty, filters)})";
            
            // Both `using` declarations dispose the entry and the searcher when the method
            // returns, on the success path and the exception path alike.
            using var root = directoryEntry;
            using var searcher = new DirectorySearcher(directoryEntry);
            searcher.Filter = filter;
            searcher.SearchScope = SearchScope.Subtree;
            // No counter runs here. SizeLimit alone caps how many device objects are read.
            searcher.SizeLimit = ZALMEZOConstants.Limit;

            using var devices = searcher.FindAll();
            if (devices == null)
            {
                return new ResultItem(false, null, MessageConstants.DeviceNotFound,
                    System.Net.HttpStatusCode.OK, string.Empty);
            }

            var deviceItems = new List<DeviceItem>();
            foreach (SearchResult device in devices)
            {
                using var deviceEntry = device.GetDirectoryEntry();
                var deviceItem = deviceEntry.ToMapDeviceObject();
                var cn = Convert.ToString(device.Properties["distinguishedName"][0]).LeftOrRight(',').LeftOrRight(',');
                searcher.Filter = $"({ZALMEZOConstants.Ldap.DistName}={EscapeLdapValue(cn)})";
                using var user = searcher.FindOne().GetDirectoryEntry();
                if (user.Properties[ZALMEZOConstants.Ldap.DisplayName].Count > 0)
                {
                    deviceItem.ExchUserDisplayName = Convert.ToString(user.Properties[ZALMEZOConstants.Ldap.DisplayName][0]);
                }
                else if (user.Properties[ZALMEZOConstants.Ldap.Name].Count > 0)
                {
                    deviceItem.ExchUserDisplayName = Convert.ToString(user.Properties[ZALMEZOConstants.Ldap.Name][0]);
                }

                if (deviceItem != null)
                {
                    deviceItems.Add(deviceItem);
                }
            }

            var message = deviceItems.Count > 0 ? string.Empty : MessageConstants.DeviceNotFound;
            var models = new List<string>();
            foreach (var deviceItem in deviceItems)
            {
                // Devices with a null or empty model add nothing to the list.
                if (!deviceItem.Model.IsNullOrEmpty())
                {
                    models.Add(deviceItem.Model);
                }
            }

            // Distinct compares case-sensitively, so "abc" and "ABC" both stay. OrderBy on strings
            // then uses the default comparer, which is culture-sensitive.
            models = models.Distinct().OrderBy(x=>x).ToList();
            // The success flag means at least one model was found.
            return await Task.FromResult(new ResultItem(models.Count >0, models, message, HttpStatusCode.OK, string.Empty));
        }
        catch (Exception e)
        {
            return await Task.FromResult(new ResultItem(false, null, e.ToString(),
                System.Net.HttpStatusCode.OK, string.Empty));
        }
    }

    /// <summary>
    /// Get Device Details
    /// </summary>
    public async Task<ResultItem> GetDeviceDetails(RequestItem dto, t_DomainsDto ldapConfig)
    {
        try
        {
            var authentication = ldapConfig.TLS.Equals(1) ? AuthenticationTypes.SecureSocketsLayer | AuthenticationTypes.Secure : AuthenticationTypes.Secure;
            DirectoryEntry directoryEntry;
            if (ldapConfig.AdAuthentication == 1
                && ldapConfig.UserName.IsNotNullOrEmpty()
                && ldapConfig.Password.IsNotNullOrEmpty())
            {
                directoryEntry = new DirectoryEntry($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}",
                    ldapConfig.UserName,
                    ldapConfig.Password,
                    authentication);
            }
            else
            {
                directoryEntry = new DirectoryEntry($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}", null, null, authentication);
            }

            using var searcher = new DirectorySearcher(directoryEntry);
            // The filter matches any object with this GUID, not only the objects DeviceFilter2
            // allows. No role check runs, and SizeLimit of 1 asks for at most one result.
            searcher.Filter = $"({ZALMEZOConstants.Ldap.ObjectGuid}={dto.ObjectGUID.ToOctetString()})";
            searcher.SearchScope = SearchScope.Subtree;
            searcher.SizeLimit = 1;

            var deviceResult = searcher.FindOne();
            // A missing device still returns true, with null data and DeviceNotFound. Only an
            // exception yields false, so callers detect "not found" by the null data.
            if (deviceResult == null)
            {
                return await Task.FromResult(new ResultItem(true, null, MessageConstants.DeviceNotFound,
                    System.Net.HttpStatusCode.OK, string.Empty));
            }

            var deviceEntry = deviceResult.GetDirectoryEntry();
            // The device is mapped on its own. No owner lookup runs here, unlike in the list
            // methods.
            var deviceItem = deviceEntry.ToMapDeviceObject();
            return await Task.FromResult(new ResultItem(true, deviceItem, string.Empty,
                System.Net.HttpStatusCode.OK, string.Empty));
        }
        catch (Exception e)
        {
            return await Task.FromResult(new ResultItem(false, null, e.ToString(),
                System.Net.HttpStatusCode.OK, string.Empty));
        }
    }

    /// <summary>
    /// Allow Device
    /// </summary>
    public async Task<ResultItem> AllowDevice(RequestItem dto, t_DomainsDto ldapConfig, List<string> blackList)
    {
        try
        {
            var authentication = ldapConfig.TLS.Equals(1) ? AuthenticationTypes.SecureSocketsLayer | AuthenticationTypes.Secure : AuthenticationTypes.Secure;
            DirectoryEntry directoryEntry;
            if (ldapConfig.AdAuthentication == 1
                && ldapConfig.UserName.IsNotNullOrEmpty()
                && ldapConfig.Password.IsNotNullOrEmpty())
            {
                directoryEntry = new DirectoryEntry($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}",
                    ldapConfig.UserName,
                    ldapConfig.Password,
                    authentication);
            }
            else
            {
                directoryEntry = new DirectoryEntry($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}", null, null, authentication);
            }

            using var searcher = new DirectorySearcher(directoryEntry);
            // The device must match both DeviceFilter2 and the GUID. No SizeLimit is set, and
            // FindOne takes the first hit.
            searcher.Filter = $"(&{ZALMEZOConstants.Ldap.DeviceFilter2}({ZALMEZOConstants.Ldap.ObjectGuid}={dto.ObjectGUID.ToOctetString()}))";
            searcher.SearchScope = SearchScope.Subtree;

            var deviceResult = searcher.FindOne();
            if (deviceResult == null)
            {
                return await Task.FromResult(new ResultItem(false, null, MessageConstants.DeviceNotFound,
                    System.Net.HttpStatusCode.OK, string.Empty));
            }

            // BlockDevice writes AdminDescription "1" when an administrator blocks a device. For
            // callers who are not administrators, that marker ends the call here with Key0002.
            if (!SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleAdministrators))
            {
                if (deviceResult.Properties[ZALMEZOConstants.Ldap.AdminDescription] != null
                    && deviceResult.Properties[ZALMEZOConstants.Ldap.AdminDescription].Count > 0
                    && Convert.ToString(deviceResult.Properties[ZALMEZOConstants.Ldap.AdminDescription][0]) == "1")
                {
                    return await Task.FromResult(new ResultItem(false, null, MessageConstants.Key0002,
                        System.Net.HttpStatusCode.OK, string.Empty));
                }
            }

            // Administrators clear the marker and skip the model blacklist. Everyone else is
            // checked against the blacklist instead.
            if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleAdministrators))
            {
                deviceResult.SetValue(ZALMEZOConstants.Ldap.AdminDescription, null);
            }
            else
            {
                if (deviceResult.Properties[ZALMEZOConstants.Ldap.DeviceModel] != null
                    && deviceResult.Properties[ZALMEZOConstants.Ldap.DeviceModel].Count > 0)
                {
                    var deviceModel = Convert.ToString(deviceResult.Properties[ZALMEZOConstants.Ldap.DeviceModel][0]);
                    // Both sides are lower-cased and trimmed the same way with ToLowerEng,
                    // TrimInLine and Trim, and the first match returns Key0001. A null or empty
                    // list, or a device with no model value, skips this check.
                    if (blackList != null && blackList.Count > 0)
                    {
                        foreach (var device in blackList)
                        {
                            if (device.ToLowerEng().TrimInLine().Trim() == deviceModel.ToLowerEng().TrimInLine().Trim())
                            {
                                return await Task.FromResult(new ResultItem(false, null, MessageConstants.Key0001,
                                    System.Net.HttpStatusCode.OK, string.Empty));
                            }
                        }
                    }
                }
            }

            // The owner's distinguished name is derived from the device's DistName value, as in
            // GetDevices2. It is then looked up with the same searcher from the domain root.
            var cn = Convert.ToString(deviceResult.Properties[ZALMEZOConstants.Ldap.DistName][0]).LeftOrRight(',').LeftOrRight(',');
            searcher.Filter = $"({ZALMEZOConstants.Ldap.DistName}={EscapeLdapValue(cn)})";
            var userResult = searcher.FindOne();

            // When objectGuid is missing, a new 16-byte array is used. The GUID it forms is then
            // compared with the session user below.
            var userGuid = new Guid((byte[])userResult.GetDirectoryEntry().GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.ObjectGuid, new byte[16]));
            
            // A caller with neither role may change only devices whose owner GUID equals the
            // caller's own ObjectGuid. Helpdesk operators and administrators go through
            // MayChangeDeviceOf with the owner's distinguished name.
            if (!SessionHelper.User.Roles.Any(a =>
                    a.RoleGuid == ScopeConstants.RoleHelpDeskOperator ||
                    a.RoleGuid == ScopeConstants.RoleAdministrators))
            {
                if (userGuid != SessionHelper.User.User.ObjectGuid)
                {
                    return await Task.FromResult(new ResultItem(false, null, MessageConstants.YouAreNotAuthorized,
                        System.Net.HttpStatusCode.OK, string.Empty));
                }
            }
            else if (!MayChangeDeviceOf(cn))
            {
                return await Task.FromResult(new ResultItem(false, null, MessageConstants.YouAreNotAuthorized,
                    System.Net.HttpStatusCode.OK, string.Empty));
            }

            // The device is marked Allowed with reason Individual before the owner's lists are
            // updated.
            deviceResult.SetValue(ZALMEZOConstants.Ldap.DeviceState, (int)DeviceAccessState.Allowed);
            deviceResult.SetValue(ZALMEZOConstants.Ldap.DeviceStateReason, (int)DeviceAccessStateReason.Individual);

            // The owner entry is passed to AllowDevice with the allow-list and block-list
            // attribute names and the device's identity. Task.FromResult only wraps that
            // synchronous call.
            var allowResult = await Task.FromResult(userResult.AllowDevice(ZALMEZOConstants.Ldap.AllowList, ZALMEZOConstants.Ldap.BlockList, Convert.ToString(deviceResult.Properties[ZALMEZOConstants.Ldap.DeviceIdentity][0])));
            // The device GUID is upper-cased, while the owner GUID keeps the lower-case form
            // Guid.ToString gives. The same GUID would therefore appear as "1A2B..." in one field
            // and "1a2b..." in the other.
            allowResult.Data = new ProcessedDeviceItem
            {
                DeviceGuid = new Guid((byte[])deviceResult.GetDirectoryEntry()
                    .GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.ObjectGuid, new byte[16])).ToString().ToUpperInvariant(),
                DeviceName = deviceResult.GetDirectoryEntry()
                    .GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.DeviceFriendlyName, string.Empty).ToString(),
                DeviceOwnerGuid = new Guid((byte[])userResult.GetDirectoryEntry()
                    .GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.ObjectGuid, new byte[16])).ToString(),
                DeviceOwnerPN = userResult.GetDirectoryEntry()
                    .GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.AccountName, string.Empty).ToString(),
            };

            // The success text replaces whatever message AllowDevice set on its result.
            allowResult.Message = MessageConstants.DeviceStateChangeSuccessMessage;
            return allowResult;
        }
        catch (Exception e)
        {
            return await Task.FromResult(new ResultItem(false, null, e.ToString(),
                System.Net.HttpStatusCode.OK, string.Empty));
        }
    }

    /// <summary>
    /// Block Device
    /// </summary>
    public async Task<ResultItem> BlockDevice(RequestItem dto, t_DomainsDto ldapConfig)
    {
        try
        {
            var authentication = ldapConfig.TLS.Equals(1) ? AuthenticationTypes.SecureSocketsLayer | AuthenticationTypes.Secure : AuthenticationTypes.Secure;
            DirectoryEntry directoryEntry;
            if (ldapConfig.AdAuthentication == 1
                && ldapConfig.UserName.IsNotNullOrEmpty()
                && ldapConfig.Password.IsNotNullOrEmpty())
            {
                directoryEntry = new DirectoryEntry($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}",
                    ldapConfig.UserName,
                    ldapConfig.Password,
                    authentication);
            }
            else
            {
                directoryEntry = new DirectoryEntry($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}", null, null, authentication);
            }

            using var searcher = new DirectorySearcher(directoryEntry);
            searcher.Filter = $"(&{ZALMEZOConstants.Ldap.DeviceFilter2}({ZALMEZOConstants.Ldap.ObjectGuid}={dto.ObjectGUID.ToOctetString()}))";
            searcher.SearchScope = SearchScope.Subtree;

            var deviceResult = searcher.FindOne();
            if (deviceResult == null)
            {
                return await Task.FromResult(new ResultItem(false, null, MessageConstants.DeviceNotFound,
                    System.Net.HttpStatusCode.OK, string.Empty));
            }

            // The owner is found and the caller is checked here before any value is written to the
            // device. The rules are the same as in AllowDevice.
            var cn = Convert.ToString(deviceResult.Properties[ZALMEZOConstants.Ldap.DistName][0]).LeftOrRight(',').LeftOrRight(',');
            searcher.Filter = $"({ZALMEZOConstants.Ldap.DistName}={EscapeLdapValue(cn)})";
            var userResult = searcher.FindOne();

            var userGuid = new Guid((byte[])userResult.GetDirectoryEntry().GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.ObjectGuid, new byte[16]));
            if (!SessionHelper.User.Roles.Any(a =>
                    a.RoleGuid == ScopeConstants.RoleHelpDeskOperator ||
                    a.RoleGuid == ScopeConstants.RoleAdministrators))
            {
                if (userGuid != SessionHelper.User.User.ObjectGuid)
                {
                    return await Task.FromResult(new ResultItem(false, null, MessageConstants.YouAreNotAuthorized,
                        System.Net.HttpStatusCode.OK, string.Empty));
                }
            }
            else if (!MayChangeDeviceOf(cn))
            {
                return await Task.FromResult(new ResultItem(false, null, MessageConstants.YouAreNotAuthorized,
                    System.Net.HttpStatusCode.OK, string.Empty));
            }
            
            // Only an administrator's block sets the marker "1". With it set, AllowDevice refuses
            // non-administrators with Key0002. A block by anyone else leaves an existing marker as
            // it is.
            if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleAdministrators))
            {
                deviceResult.SetValue(ZALMEZOConstants.Ldap.AdminDescription, "1");
            }

            // The device is marked Blocked with reason Individual.
            deviceResult.SetValue(ZALMEZOConstants.Ldap.DeviceState, (int)DeviceAccessState.Blocked);
            deviceResult.SetValue(ZALMEZOConstants.Ldap.DeviceStateReason, (int)DeviceAccessStateReason.Individual);

            // The owner entry is passed to BlockDevice with the same two list attribute names and
            // the device identity.
            var blockResult = userResult.BlockDevice(ZALMEZOConstants.Ldap.AllowList, ZALMEZOConstants.Ldap.BlockList, Convert.ToString(deviceResult.Properties[ZALMEZOConstants.Ldap.DeviceIdentity][0]));
            // This has the same shape as AllowDevice's data: the device GUID in upper case and the
            // owner GUID in lower case.
            blockResult.Data = new ProcessedDeviceItem
            {
                DeviceGuid = new Guid((byte[])deviceResult.GetDirectoryEntry()
                    .GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.ObjectGuid, new byte[16])).ToString().ToUpperInvariant(),
                DeviceName = deviceResult.GetDirectoryEntry()
                    .GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.DeviceFriendlyName, string.Empty).ToString(),
                DeviceOwnerGuid = new Guid((byte[])userResult.GetDirectoryEntry()
                    .GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.ObjectGuid, new byte[16])).ToString(),
                DeviceOwnerPN = userResult.GetDirectoryEntry()
                    .GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.AccountName, string.Empty).ToString(),
            };
            
            blockResult.Message = MessageConstants.DeviceStateChangeSuccessMessage;
            return blockResult;
        }
        catch (Exception e)
        {
            return await Task.FromResult(new ResultItem(false, null, e.ToString(),
                System.Net.HttpStatusCode.OK, string.Empty));
        }
    }

    /// <summary>
    /// Make Search
    /// </summary>
    public async Task<ResultItem> MakeSearch(RequestItem dto, t_DomainsDto ldapConfig)
    {
        try
        {
            var roleClaims = SessionHelper.User.Roles;

            #region Has Device Search Criteria ?

            var hasDeviceCriteria = false;

            // Any of these three, state not None, a device name, or a device id, switches the
            // search from users to device criteria. In that mode EmailAddress plays no part.
            hasDeviceCriteria = dto.DeviceState != DeviceAccessState.None || dto.DeviceName.IsNotNullOrEmpty() ||
                                dto.DeviceId.IsNotNullOrEmpty();

            #endregion

            #region Get User Filter 

            var filters = new List<string>();
            if (hasDeviceCriteria)
            {
                // Device id and name must match exactly, unlike the substring terms used for users
                // below. Both values are escaped before they go into the filter.
                if (!dto.DeviceId.IsNullOrEmpty())
                {
                    filters.Add($"({ZALMEZOConstants.Ldap.DeviceIdentity}={EscapeLdapValue(dto.DeviceId)})");
                }

                if (!dto.DeviceName.IsNullOrEmpty())
                {
                    filters.Add($"({ZALMEZOConstants.Ldap.DeviceFriendlyName}={EscapeLdapValue(dto.DeviceName)})");
                }

                if (dto.DeviceState != DeviceAccessState.None)
                {
                    filters.Add($"({ZALMEZOConstants.Ldap.DeviceState}={(int)dto.DeviceState})");
                }
            }
            else
            {
                if (!dto.UserName.IsNullOrEmpty())
                {
                    // The user name is matched as a substring against both the account name and
                    // userPrincipalName. One OR term joins the two.
                    filters.Add($"(|({ZALMEZOConstants.Ldap.AccountName}=*{EscapeLdapValue(dto.UserName)}*)(userPrincipalName=*{EscapeLdapValue(dto.UserName)}*))");
                }

                if (!dto.NameSurname.IsNullOrEmpty())
                {
                    filters.Add($"({ZALMEZOConstants.Ldap.Name}=*{EscapeLdapValue(dto.NameSurname)}*)");
                }
                
                if (!dto.EmailAddress.IsNullOrEmpty())
                {
                    filters.Add($"({ZALMEZOConstants.Ldap.Email}=*{EscapeLdapValue(dto.EmailAddress)}*)");
                }
            }

            var userFilter = hasDeviceCriteria ? string.Empty : ZALMEZOConstants.Ldap.UserFilter;

            // Every filter requires ChangedDate to be present. For example, UserName "jo" alone
            // gives UserFilter, the OR term with jo between wildcards, and ChangedDate=*. DeviceId
            // "X1" alone gives only the DeviceIdentity term equal to X1 and the ChangedDate term.
            string? filter = $"(&{userFilter}{string.Join(string.Empty, filters)}({ZALMEZOConstants.Ldap.ChangedDate}=*))";

            #endregion

            #region Get Ldap Config

            var authentication = ldapConfig.TLS.Equals(1) ? AuthenticationTypes.SecureSocketsLayer | AuthenticationTypes.Secure : AuthenticationTypes.Secure;

            #endregion

            #region  Get User Candidates

            var userItems = new List<UserItem>();
            var adminRoles =  roleClaims.Where(x => x.RoleGuid == ScopeConstants.RoleAdministrators).ToList();
            var helpdeskRoles =  roleClaims.Where(x => x.RoleGuid == ScopeConstants.RoleHelpDeskOperator).ToList();
            var listLdap = new List<string>();
            
            // The roots follow the rules of GetDevices2. A caller with neither role gets an empty
            // list, so no search runs and the result is NoDataFound.
            if (adminRoles.Count > 0)
            {
                listLdap.Add($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}");
            }
            else if(helpdeskRoles.Count>0)
            {
                foreach (var role in helpdeskRoles)
                {
                    if (role.SearchBase.IsNullOrEmpty())
                    {
                        listLdap.Clear();
                        listLdap.Add($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}");
                        break;
                    }

                    if (!role.SearchBaseDistinguishedName.IsNullOrEmpty())
                    {
                        listLdap.Add($"LDAP://{ldapConfig.FQDN}:{ldapConfig.Port}/{role.SearchBaseDistinguishedName}");
                    }
                }
            }
            
            listLdap = listLdap.Distinct().ToList();

            var counter = 0;
            foreach (var ldap in listLdap)
            {
                DirectoryEntry directoryEntry;
                if (ldapConfig.AdAuthentication == 1
                    && ldapConfig.UserName.IsNotNullOrEmpty()
                    && ldapConfig.Password.IsNotNullOrEmpty())
                {
                    directoryEntry = new DirectoryEntry(ldap,
                        ldapConfig.UserName,
                        ldapConfig.Password,
                        authentication);
                }
                else
                {
                    directoryEntry = new DirectoryEntry(ldap, null, null, authentication);
                }

                using (directoryEntry)
                using (var searcher = new DirectorySearcher(directoryEntry))
                {
                    searcher.Filter = filter;
                    searcher.SearchScope = SearchScope.Subtree;
                    searcher.SizeLimit = ZALMEZOConstants.Limit;

                    // PropertiesToLoad limits the attributes carried in each search result. The
                    // entries opened below bind to the objects themselves.
                    searcher.PropertiesToLoad.Add(ZALMEZOConstants.Ldap.ObjectClass);
                    searcher.PropertiesToLoad.Add(ZALMEZOConstants.Ldap.ObjectCategory);
                    searcher.PropertiesToLoad.Add(ZALMEZOConstants.Ldap.ObjectGuid);
                    searcher.PropertiesToLoad.Add(ZALMEZOConstants.Ldap.DisplayName);
                    searcher.PropertiesToLoad.Add(ZALMEZOConstants.Ldap.AccountName);
                    searcher.PropertiesToLoad.Add(ZALMEZOConstants.Ldap.Email);
                    searcher.PropertiesToLoad.Add(ZALMEZOConstants.Ldap.ChangedDate);

                    using var users = searcher.FindAll();
                    if (users == null)
                    {
                        continue;
                    }

                    foreach (SearchResult user in users)
                    {
                        using var entry = user.GetDirectoryEntry();
                        // Each hit is passed to FindUserRecursive. Only non-null results are
                        // counted and mapped, and both entries are disposed at the end of each
                        // pass.
                        using var userEntry = entry.FindUserRecursive();
                        if (userEntry != null)
                        {
                            counter++;
                            if (counter > ZALMEZOConstants.Limit)
                            {
                                break;
                            }

                            userItems.Add(userEntry.ToMapUserObject());
                        }
                    }

                    if (counter > ZALMEZOConstants.Limit)
                    {
                        break;
                    }
                }
            }

            // Duplicates are removed according to UserItem's equality. The list is then ordered
            // newest WhenChanged first.
            userItems = userItems.Distinct().ToList();
            userItems = userItems.OrderByDescending(x => x.WhenChanged).ToList();
            #endregion

            if (hasDeviceCriteria)
            {
                if (!dto.UserName.IsNullOrEmpty())
                {
                    // These checks are exact-case substring tests run after the directory search,
                    // so they narrow at most ZALMEZOConstants.Limit users and can return fewer than
                    // exist.
                    userItems = userItems.FindAll(x => x.UserName.Contains(dto.UserName));
                }

                if (!dto.NameSurname.IsNullOrEmpty())
                {
                    // The name and surname value is tested against the display name.
                    userItems = userItems.FindAll(x => x.DisplayName.Contains(dto.NameSurname));
                }
            }

            // No match returns an empty list, not null, with false and NoDataFound.
            if (userItems.Count == 0)
            {
                return await Task.FromResult(new ResultItem(false, userItems, MessageConstants.NoDataFound,
                    System.Net.HttpStatusCode.OK, string.Empty));
            }

            return await Task.FromResult(new ResultItem(true, userItems, string.Empty,HttpStatusCode.OK,
                string.Empty));
        }
        catch (Exception e)
        {
            return await Task.FromResult(new ResultItem(false, null, e.ToString(),
                System.Net.HttpStatusCode.OK, string.Empty));
        }
    }

    /// <summary>
    /// For a signed-in administrator or helpdesk operator: whether he may change a device of the
    /// owner with this distinguished name. A helpdesk operator without the administrator role
    /// reaches only owners under one of his roles' search bases; a role with no search base reaches
    /// the whole domain, as in GetDevices.
    /// </summary>
    private static bool MayChangeDeviceOf(string ownerDistinguishedName)
    {
        // The suffix test adds a leading comma, so a base of OU=Sales,DC=corp matches
        // CN=User1,OU=Sales,DC=corp. It does not match CN=User2,OU=PreSales,DC=corp, or the base
        // object itself, and case is ignored. Any administrator role returns true at once.
        return SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleAdministrators
            || (a.RoleGuid == ScopeConstants.RoleHelpDeskOperator && (a.SearchBase.IsNullOrEmpty()
                || (!a.SearchBaseDistinguishedName.IsNullOrEmpty() && ownerDistinguishedName.EndsWith("," + a.SearchBaseDistinguishedName, StringComparison.OrdinalIgnoreCase)))));
    }

    /// <summary>
    /// Null or empty input gives an empty string. Backslash is replaced first so that the escapes
    /// added afterwards are not escaped again. For example, (x) becomes \28x\29; escaping backslash
    /// last would turn it into \5c28x\5c29.
    /// </summary>
    private static string EscapeLdapValue(string? value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }

        return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
    }
}
