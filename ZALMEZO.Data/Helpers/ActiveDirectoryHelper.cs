/*
 * Checks user logins against Active Directory over LDAP, reads a user's directory record and phone
 * number, and lists the user-class schema attributes. A name containing '@' is first resolved to
 * its sAMAccountName through a bind with the domain's service account, whose stored password is
 * decrypted. The user's own name and password are then bound and searched, so a successful search
 * proves the credentials. domainInfo supplies the host, port, TLS flag and accounts for each call.
 * Errors are logged and turned into false, an empty t_UsersDto, an empty string or the names
 * gathered so far, and no call really awaits, so LDAP work blocks the caller.
 */
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Extensions;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Helpers;
using System.Diagnostics;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;
using System.Text;

namespace ZALMEZO.Data.Helpers
{
    /// <summary>
    /// Shared through Singleton&lt;ActiveDirectoryHelper&gt;, and it declares no fields of its own,
    /// so each call depends only on its arguments.
    /// </summary>
    public class ActiveDirectoryHelper : Singleton<ActiveDirectoryHelper>
    {
        /// <summary>
        /// Returns true only when the user's own bind succeeds and the search finds an entry with a
        /// non-empty objectGUID. For a UPN login it overwrites dto.Username with the
        /// sAMAccountName, so callers see the changed name afterwards.
        /// </summary>
        public async Task<bool> CheckCredentials(LoginRequestItem dto, t_DomainsDto domainInfo)
        {
            // DirectoryEntry binds lazily, so a wrong password surfaces as an exception from
            // FindOne rather than at construction, and the catch below turns it into false.
            try
            {
                // UserPrincipalName ile oturum açıyorsa
                if (dto.Username.Contains("@"))
                {
                    // ad ldap bind işlemi
                    using var entry = new DirectoryEntry(
                        $"LDAP://{domainInfo.FQDN}:{domainInfo.Port}",
                        domainInfo.UserName.ToString(),
                        domainInfo.Password.ToDecrypt(GuidConstants.EncryptionKey),
                        domainInfo.TLS.Equals(1) ? AuthenticationTypes.Encryption | AuthenticationTypes.Secure : AuthenticationTypes.Secure
                        );

                    // ad ldap arama işlemi
                    using var searcher = new DirectorySearcher(entry)
                    {
                        SearchScope = SearchScope.Subtree,
                        Filter = ("(&(userPrincipalName=" + EscapeLdapFilterValue(dto.Username) + "))")
                    };

                    // ad ldap sonuç
                    var upnResult = searcher.FindOne();

                    // sonuç boşsa veya objectGUID boşsa başarısız olarak dön
                    if (upnResult is null || new Guid((Byte[])upnResult.Properties["objectGUID"][0]) == Guid.Empty)
                    {
                        // log yaz
                        Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.ActiveDirectory, "ObjectGUID is empty or sObj is empty");
                        return await Task.FromResult(false);
                    }
                    // If the entry has no sAMAccountName, the name becomes null, the later
                    // ToString throws, and the catch returns false.
                    dto.Username = upnResult.Properties.Contains("sAMAccountName") ? upnResult.Properties["sAMAccountName"][0].ToString() : null;
                }

                // ad biding için bilgiler
                using var domainEntry = new DirectoryEntry(
                    $"LDAP://{domainInfo.FQDN}:{domainInfo.Port}",
                    dto.Username.ToString(),
                    dto.Password,
                    domainInfo.TLS.Equals(1) ? AuthenticationTypes.Encryption | AuthenticationTypes.Secure : AuthenticationTypes.Secure
                    );

                // ad arama için bilgiler
                using var directorySearcher = new DirectorySearcher(domainEntry)
                {
                    SearchScope = SearchScope.Subtree,
                    // A DOMAIN\user name is bound as given and searched without its domain, as in
                    // GetUserInfo.
                    Filter = ("(&(sAMAccountName=" + EscapeLdapFilterValue(dto.Username.Contains("\\") ? dto.Username.LeftOrRight('\\', false).Trim() : dto.Username) + "))")
                };

                // ad sonuç
                var userResult = directorySearcher.FindOne();

                // sonuç boşsa veya objectGUID boşsa başarısız olarak dön
                if (userResult is null || new Guid((Byte[])userResult.Properties["objectGUID"][0]) == Guid.Empty)
                {
                    // log yaz
                    Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.ActiveDirectory, "cObject is null or objectGUID is empty");
                    return await Task.FromResult(false);
                }
                return await Task.FromResult(true);
            }
            catch (Exception ex)
            {
                // Bind failures, including bad passwords, are logged as warnings, while the
                // not-found cases above are logged as errors.
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Warning, EventLogCustomType.ActiveDirectory, ex.Message);
            }
            return await Task.FromResult(false);
        }

        /// <summary>
        /// Reads the user's directory record with the user's own credentials, following the same
        /// UPN-to-sAMAccountName path as CheckCredentials but on local copies, so dto is left
        /// unchanged. Any miss or error yields a new t_UsersDto, which callers must treat as
        /// failure.
        /// </summary>
        public async Task<t_UsersDto> GetUserInfo(LoginRequestItem dto, t_DomainsDto domainInfo, bool isSmsEnabled)
        {
            try
            {
                string username = dto.Username; // kullanıcı adı
                string password = dto.Password; // şifre

                // Kullanıcı UPN ile oturum açıyorsa
                if (username.Contains("@"))
                {
                    using DirectoryEntry entry = new DirectoryEntry(
                    $"LDAP://{domainInfo.FQDN}:{domainInfo.Port}",
                    domainInfo.UserName,
                    domainInfo.Password.ToDecrypt(GuidConstants.EncryptionKey),
                    (domainInfo.TLS == 1 ? AuthenticationTypes.Encryption | AuthenticationTypes.Secure : AuthenticationTypes.Secure)
                    );

                    using DirectorySearcher searcher = new DirectorySearcher(entry)
                    {
                        SearchScope = SearchScope.Subtree,
                        Filter = "(&(userPrincipalName=" + EscapeLdapFilterValue(username) + "))"
                    };
                    SearchResult? upnResult = searcher.FindOne();
                    if (upnResult is not null)
                    {
                        // This indexes sAMAccountName without a Contains check, so a missing value
                        // throws and the outer catch returns an empty record.
                        username = upnResult.Properties["sAMAccountName"][0].ToString();
                    }
                    else
                    {
                        return new t_UsersDto();
                    }
                }

                using DirectoryEntry userEntry = new(
                    $"LDAP://{domainInfo.FQDN}:{domainInfo.Port}",
                    username,
                    password,
                    (domainInfo.TLS == 1 ? AuthenticationTypes.Encryption | AuthenticationTypes.Secure : AuthenticationTypes.Secure)
                    );

                string sAMAccountName = username!;
                if (sAMAccountName.Contains("\\"))
                {
                    sAMAccountName = username.LeftOrRight('\\', false).Trim();
                }

                using DirectorySearcher directorySearcher = new DirectorySearcher(userEntry)
                {
                    SearchScope = SearchScope.Subtree,
                    Filter = ("(&(sAMAccountName=" + EscapeLdapFilterValue(sAMAccountName) + "))")
                };

                SearchResult result = directorySearcher.FindOne();
                if (result == null)
                {
                    return await Task.FromResult(new t_UsersDto());
                }

                // ObjectSid is the binary SID read from offset 0 and rendered in its S-1-... text
                // form. DomainObjectGUID comes from userEntry, the object the bind path points at,
                // which is the domain root for a path with no DN, not from the found user.
                // Optional attributes become null when the entry lacks them, and CreatedAt is
                // local time.
                t_UsersDto entity = new()
                {
                    ObjectGUID = new Guid((Byte[])result.Properties["objectGUID"][0]),
                    ObjectSid = new SecurityIdentifier((Byte[])result.Properties["objectSid"][0], 0).ToString(),
                    DomainObjectGUID = new Guid((Byte[])userEntry.Properties["objectGUID"].Value),
                    SamAccountName = result.Properties.Contains("sAMAccountName") ? result.Properties["sAMAccountName"][0].ToString() : null,
                    PrincipalName = result.Properties.Contains("userPrincipalName") ? result.Properties["userPrincipalName"][0].ToString() : null,
                    DisplayName = result.Properties.Contains("displayName") ? result.Properties["displayName"][0].ToString() : null,
                    DistinguishedName = result.Properties.Contains("distinguishedName") ? result.Properties["distinguishedName"][0].ToString() : null,
                    Mail = result.Properties.Contains("mail") ? result.Properties["mail"][0].ToString() : null,
                    CreatedAt = DateTime.Now
                };
                
                t_UsersDto output = entity;
                if (isSmsEnabled)
                {
                    // The phone lookup runs only when SMS is enabled and searches with the
                    // sAMAccountName just read, which may be null.
                    output.MobilePhone = await this.GetPhoneNumberAsync(domainInfo, entity.SamAccountName);
                }

                return await Task.FromResult(output);
            }
            catch (Exception ex)
            {
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.Login, ex.Message);
            }
            return await Task.FromResult(new t_UsersDto());
        }

        /// <summary>
        /// Returns the value of the domain's configured MobileAttribute for the account, with an
        /// empty string as the default. It also returns an empty string when no entry is found or
        /// any error occurs, and those errors are not logged.
        /// </summary>
        private async Task<string> GetPhoneNumberAsync(t_DomainsDto domainInfo, string samAccountName)
        {
            try
            {
                var mobileNumber = string.Empty;

                DirectoryEntry? directoryEntry = domainInfo.ToDirectoryEntry().ToFindOne("sAMAccountName", samAccountName);
                if (directoryEntry is not null)
                {
                    mobileNumber = Convert.ToString(directoryEntry.GetPropertyValueOrDefault(domainInfo.MobileAttribute,""))!;
                }
                return mobileNumber;
            }
            catch (Exception)
            {
                return await Task.FromResult(string.Empty);
            }
        }

        /// <summary>
        /// Lists the names of the properties the schema's user class defines. Credentials are used
        /// only when AdAuthentication is 1 and both name and password are non-empty; otherwise the
        /// context runs under the current process identity.
        /// </summary>
        public async Task<List<string>> GetAllAttributes(t_DomainsDto domainInfo)
        {
            List<string> attributes = new List<string>();
            try
            {
                // eğer DC Auth kullanılacaksa
                DirectoryContext context;
                if (domainInfo.AdAuthentication.Equals(1) && domainInfo.UserName.IsNotNullOrEmpty() && domainInfo.Password.IsNotNullOrEmpty())
                {
                    context = new DirectoryContext(DirectoryContextType.Domain, domainInfo.FQDN, domainInfo.UserName, domainInfo.Password);
                }
                // Joined PC Auth kullanılacaksa
                else
                {
                    context = new DirectoryContext(DirectoryContextType.Domain, domainInfo.FQDN);
                }

                // Get a schema object
                using ActiveDirectorySchema activeDirectorySchema = ActiveDirectorySchema.GetSchema(context);

                // Get a schema class object
                ActiveDirectorySchemaClass activeDirectorySchemaClass = activeDirectorySchema.FindClass("user");
                foreach (ActiveDirectorySchemaProperty property in activeDirectorySchemaClass.GetAllProperties())
                {
                    attributes.Add(property.Name);
                }
            }
            catch (Exception ex)
            {
                // A failure partway through returns the names collected before it, which may be an
                // empty list.
                Singleton<LogHelper2>.Instance.WriteLog(EventLogEntryType.Warning, EventLogCustomType.UserPermissions, ex.Message);
            }
            return await Task.FromResult(attributes);
        }

        /// <summary>
        /// Escapes the characters that have special meaning in LDAP filter values as a backslash
        /// and two hex digits, so user input is matched literally instead of acting as filter
        /// syntax. Null or empty input returns an empty string. For example, a*b(c) becomes
        /// a\2ab\28c\29, and other characters, including non-ASCII ones, pass through unchanged.
        /// </summary>
        private static string EscapeLdapFilterValue(string? value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value ?? string.Empty;
            }

            var builder = new StringBuilder(value.Length);
            foreach (char c in value)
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
