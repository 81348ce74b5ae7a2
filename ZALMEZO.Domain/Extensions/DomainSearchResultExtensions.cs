using System;
using System.Diagnostics;
using System.DirectoryServices;
using System.Security.Principal;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Helpers;

namespace ZALMEZO.Domain.Extensions;

public static class DomainSearchResultExtensions
{
    /// <summary>
    /// Turns an LDAP SearchResult into a t_Users entity. ConvertToUser reads objectGUID and
    /// objectSid from their binary forms and attaches the caller's domain GUID. It fills the name,
    /// distinguished name and mail fields with defaults when they are absent, and it sets the
    /// object type to group or user from objectCategory. Any exception is logged, and an empty
    /// t_Users is returned instead.
    /// </summary>
    public static t_Users ConvertToUser(this SearchResult sResult, Guid domainObjectGuid, string domainSid)
    {
        try
        {
            var userInfo = new t_Users
            {
                ObjectGUID = new Guid((byte[])sResult.Properties["objectGUID"][0]),
                ObjectSid = new SecurityIdentifier((byte[])sResult.Properties["objectSid"][0], 0).ToString(),
                DomainObjectGUID = domainObjectGuid,
                SamAccountName = sResult.Properties.Contains("sAMAccountName") ? sResult.Properties["sAMAccountName"][0].ToString() : string.Empty,
                PrincipalName = sResult.Properties.Contains("userPrincipalName") ? sResult.Properties["userPrincipalName"][0].ToString() : "group",
                DisplayName = sResult.Properties.Contains("displayName") ? sResult.Properties["displayName"][0].ToString() : string.Empty,
                DistinguishedName = sResult.Properties.Contains("distinguishedName") ? sResult.Properties["distinguishedName"][0].ToString() : string.Empty,
                Mail = sResult.Properties.Contains("mail") ? sResult.Properties["mail"][0].ToString() : string.Empty,
                ObjectType = sResult.Properties.Contains("objectCategory")
                    ? sResult.Properties["objectCategory"][0].ToString().Contains("Group") ? 2 : 1
                    : 1,
            };

            return userInfo;
        }
        catch (Exception ex)
        {
            LogHelper2.Instance.WriteLog(EventLogEntryType.Warning, EventLogCustomType.DevelopmentLog, ex.Message);
        }

        // The fallback entity keeps default values: an empty Guid and null strings.
        return new t_Users();
    }
}
