/*
 * Connects to a directory domain described by a t_Domains record. When credentials are present,
 * ValidateDomain decrypts the stored password, binds to the domain root, copies its objectGUID and
 * objectSid into the record, then calls GetNetbiosName, which binds again with the same record.
 * DirectoryEntryDomain only builds the root DirectoryEntry for its caller. Both methods are async
 * in signature but run synchronously and wrap their results in Task.FromResult.
 */
using System;
using System.Diagnostics;
using System.DirectoryServices;
using System.Security.Principal;
using System.Threading.Tasks;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Extensions;
using GuidConstants = ZALMEZO.Common.Constants.GuidConstants;

namespace ZALMEZO.Domain.Helpers;

public class AdHelper
{
    public static async Task<t_Domains> ValidateDomain(t_Domains domainInfo)
    {
        try
        {
            var authType = domainInfo.TLS.Equals(1) ? AuthenticationTypes.Secure | AuthenticationTypes.SecureSocketsLayer : AuthenticationTypes.Secure;

            // Credentials are used only when both UserName and Password are non-empty; otherwise
            // the bind passes null for both.
            var withoutCredentials = string.IsNullOrEmpty(domainInfo.UserName) || string.IsNullOrEmpty(domainInfo.Password);
            if (!withoutCredentials)
            {
                // Decryption overwrites Password on the record passed in, so GetNetbiosName
                // further down binds with the decrypted value; it must run before both binds.
                domainInfo.Password = domainInfo.Password.ToDecrypt(GuidConstants.EncryptionKey);
            }

            using var directoryEntry = withoutCredentials
                ? new DirectoryEntry($"LDAP://{domainInfo.FQDN}:{domainInfo.Port}", null, null, authType)
                : new DirectoryEntry($"LDAP://{domainInfo.FQDN}:{domainInfo.Port}",
                    domainInfo.UserName,
                    domainInfo.Password,
                    authType);

            // Reading Properties triggers the actual bind, so connection or credential failures
            // surface here and go to the catch.
            domainInfo.ObjectGUID = new Guid((byte[])directoryEntry.Properties["objectGUID"].Value);
            domainInfo.ObjectSID = new SecurityIdentifier((byte[])directoryEntry.Properties["objectSid"].Value, 0).ToString();
            // This performs a second bind plus a search; its own failures are logged inside
            // GetNetbiosName and do not reach this catch.
            domainInfo.NetBIOS = domainInfo.GetNetbiosName();

            return await Task.FromResult(domainInfo);
        }
        catch (Exception ex)
        {
            LogHelper2.Instance.WriteLog(EventLogEntryType.Warning, Common.Enums.EventLogCustomType.DevelopmentLog, ex.Message);
        }
        // On any failure the caller receives null instead of the record.
        return await Task.FromResult(default(t_Domains));
    }

    public static async Task<DirectoryEntry> DirectoryEntryDomain(t_Domains domainInfo)
    {
        try
        {
            var authType = domainInfo.TLS.Equals(1) ? AuthenticationTypes.Secure | AuthenticationTypes.SecureSocketsLayer : AuthenticationTypes.Secure;

            // UserName and Password are passed as stored, with no decryption step.
            return await Task.FromResult(string.IsNullOrEmpty(domainInfo.UserName) || string.IsNullOrEmpty(domainInfo.Password)
                ? new DirectoryEntry($"LDAP://{domainInfo.FQDN}:{domainInfo.Port}", null, null, authType)
                : new DirectoryEntry($"LDAP://{domainInfo.FQDN}:{domainInfo.Port}", domainInfo.UserName, domainInfo.Password, authType));
        }
        catch
        {
            // Exceptions are swallowed, and null is returned without logging.
            return await Task.FromResult(default(DirectoryEntry));
        }
    }
}
