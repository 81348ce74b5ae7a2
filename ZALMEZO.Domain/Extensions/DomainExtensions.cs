using System;
using System.Diagnostics;
using System.DirectoryServices;
using System.Security.Principal;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Helpers;
using StringExtensions = ZALMEZO.Common.ZALMEZOExtensions.StringExtensions;

namespace ZALMEZO.Domain.Extensions;

public static class DomainExtensions
{
    /// <summary>
    /// Reads a domain's NetBIOS name from the directory: it binds to the domain root using the
    /// record's FQDN, Port and optional credentials, reads the root's distinguishedName, then
    /// searches the Partitions container of the configuration partition for the crossRef entry
    /// whose ncName equals that name. The search asks only for nETBIOSName and returns it.
    /// </summary>
    public static string GetNetbiosName(this t_Domains domainInfo)
    {
        try
        {
            // TLS equal to 1 adds SecureSocketsLayer; any other value binds with Secure only.
            var authType = domainInfo.TLS.Equals(1)
                ? AuthenticationTypes.Secure | AuthenticationTypes.SecureSocketsLayer
                : AuthenticationTypes.Secure;

            // An empty UserName or Password is passed as null, so the bind uses the current
            // security context.
            using var rootDir = new DirectoryEntry($"LDAP://{domainInfo.FQDN}:{domainInfo.Port}",
                StringExtensions.IsNotNullOrEmpty(domainInfo.UserName) ? domainInfo.UserName : null,
                StringExtensions.IsNotNullOrEmpty(domainInfo.Password) ? domainInfo.Password : null,
                authType);
            // The same server and port as the root entry.
            using var directoryEntry = new DirectoryEntry($"LDAP://{domainInfo.FQDN}:{domainInfo.Port}/cn=Partitions,cn=Configuration,{rootDir.Properties["distinguishedName"].Value}",
                StringExtensions.IsNotNullOrEmpty(domainInfo.UserName) ? domainInfo.UserName : null,
                StringExtensions.IsNotNullOrEmpty(domainInfo.Password) ? domainInfo.Password : null,
                authType);
            // With a root of DC=a,DC=b the filter becomes
            // (&(objectCategory=crossRef)(ncName=DC=a,DC=b)), which selects that domain's crossRef
            // entry.
            using var searcher = new DirectorySearcher(directoryEntry)
            {
                Filter = $"(&(objectCategory=crossRef)(ncName={rootDir.Properties["distinguishedName"].Value}))",
                SearchScope = SearchScope.Subtree
            };
            searcher.PropertiesToLoad.Add("nETBIOSName");
            using var result = searcher.FindAll();
            // Returns null when no crossRef matches; otherwise it returns the first nETBIOSName
            // value of the first result.
            return result.Count == 0 ? null : result[0].Properties["nETBIOSName"][0].ToString();
        }
        catch (Exception ex)
        {
            // Failures are written as a warning through LogHelper2, and the method then falls
            // through to return string.Empty.
            LogHelper2.Instance.WriteLog(EventLogEntryType.Warning, EventLogCustomType.DevelopmentLog, ex.Message);
        }

        return string.Empty;
    }
}
