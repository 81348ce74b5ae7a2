/*
 * Builds LDAP connections from stored domain settings and looks up one directory object by a
 * single attribute. ToDirectoryEntry turns a domain record into a DirectoryEntry bound with its
 * user name and decrypted password. ToFindOne then searches below that entry with an equality
 * filter whose value EscapeFilterValue escapes. Both return null instead of throwing, and only
 * ToFindOne logs its errors.
 */
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Generics;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Domain.Dto;
using System.Diagnostics;
using System.DirectoryServices;
using System.Text;

namespace ZALMEZO.Data.Extensions
{
    public static class DirectoryEntryExtensions
    {
        public static DirectoryEntry ToDirectoryEntry(this t_DomainsDto domainDto)
        {
            try
            {
                // A TLS value of exactly 1 adds SSL to the secure bind; any other value, including
                // 0, gives a plain Secure bind.
                var at = domainDto.TLS == 1 ? AuthenticationTypes.Secure | AuthenticationTypes.SecureSocketsLayer : AuthenticationTypes.Secure;

                // The stored password is decrypted with the setting key. A decrypt or
                // constructor error makes the method return null.
                var entry = new DirectoryEntry($"LDAP://{domainDto.FQDN}:{domainDto.Port}", domainDto.UserName, domainDto.Password.ToDecrypt(GuidConstants.EncryptionKey), at);

                return entry;
            }
            catch
            {
                return null;
            }
        }

        public static DirectoryEntry ToFindOne(this DirectoryEntry directoryEntry, string attributeName, string attributeValue)
        {
            try
            {
                // Subtree scope searches the bound entry and all levels below it, so the match may
                // sit anywhere under the root that directoryEntry points to.
                using (var searcher = new DirectorySearcher(directoryEntry) { SearchScope = SearchScope.Subtree, Filter = $"({attributeName}={EscapeFilterValue(attributeValue)})" })
                {
                    var result = searcher.FindOne();

                    if (result is null)
                    {
                        return null;
                    }

                    return result?.GetDirectoryEntry();
                }
            }
            catch (System.Exception ex)
            {
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, Common.Enums.EventLogCustomType.ActiveDirectorUserReadError, ex.ToString());
            }

            return null;
        }

        /// <summary>
        /// Escapes the characters that are special in LDAP filter values (RFC 4515) as a backslash
        /// plus two hex digits, so a*b becomes a\2ab. Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder();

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
