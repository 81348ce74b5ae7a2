using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using System.Text;
using ZENRILIO.Generics;
using ZENRILIO.Items;

namespace ZENRILIO.Helpers
{
    /// <summary>
    /// Reads users and groups of the directory in ActiveDirectorySettings over LDAP. The filter
    /// text narrows the result to entries whose account name, display name or cn contains it; an
    /// empty filter returns all.
    /// </summary>
    public class LdapHelper : Singleton<LdapHelper>
    {
        public IEnumerable<LdapItem> GetAllUsers(ActiveDirectorySettingsItem settings, string filter)
        {
            return Search(settings, "(objectCategory=person)(objectClass=user)", filter, LdapItemTypeEnum.User);
        }

        public IEnumerable<LdapItem> GetAllGroups(ActiveDirectorySettingsItem settings, string filter)
        {
            return Search(settings, "(objectClass=group)", filter, LdapItemTypeEnum.Group);
        }

        private static IEnumerable<LdapItem> Search(ActiveDirectorySettingsItem settings, string typeFilter, string filter, LdapItemTypeEnum itemType)
        {
            using (var connection = new LdapConnection(new LdapDirectoryIdentifier(settings.Domain, settings.Port)))
            {
                connection.SessionOptions.ProtocolVersion = 3;
                connection.AuthType = string.IsNullOrEmpty(settings.UserName) ? AuthType.Anonymous : AuthType.Basic;
                if (!string.IsNullOrEmpty(settings.UserName))
                {
                    connection.Credential = new NetworkCredential(settings.UserName, settings.Password);
                }
                connection.Bind();

                var ldapFilter = string.IsNullOrWhiteSpace(filter)
                    ? $"(&{typeFilter})"
                    : $"(&{typeFilter}(|(sAMAccountName=*{Escape(filter.Trim())}*)(displayName=*{Escape(filter.Trim())}*)(cn=*{Escape(filter.Trim())}*)))";
                var request = new SearchRequest(GetNamingContext(connection), ldapFilter, SearchScope.Subtree,
                    "objectGUID", "sAMAccountName", "displayName", "distinguishedName");
                var response = (SearchResponse)connection.SendRequest(request);

                return response.Entries.Cast<SearchResultEntry>().Select(entry => new LdapItem
                {
                    ObjectGuid = entry.Attributes.Contains("objectGUID") ? new Guid((byte[])entry.Attributes["objectGUID"].GetValues(typeof(byte[]))[0]) : Guid.Empty,
                    Name = Read(entry, "sAMAccountName"),
                    DisplayName = Read(entry, "displayName"),
                    DistinguishedName = entry.DistinguishedName,
                    ItemType = itemType
                }).ToList();
            }
        }

        private static string GetNamingContext(LdapConnection connection)
        {
            var rootDse = (SearchResponse)connection.SendRequest(new SearchRequest(string.Empty, "(objectClass=*)", SearchScope.Base, "defaultNamingContext", "namingContexts"));
            var entry = rootDse.Entries[0];
            return Read(entry, "defaultNamingContext") ?? Read(entry, "namingContexts");
        }

        private static string Read(SearchResultEntry entry, string name)
        {
            return entry.Attributes.Contains(name) ? (string)entry.Attributes[name].GetValues(typeof(string))[0] : null;
        }

        /// <summary>
        /// Escapes the characters that have a meaning in an LDAP filter (RFC 4515).
        /// </summary>
        private static string Escape(string value)
        {
            var escaped = new StringBuilder();
            foreach (var c in value)
            {
                if (c == '\\' || c == '*' || c == '(' || c == ')' || c == '\0')
                    escaped.Append('\\').Append(((int)c).ToString("x2"));
                else
                    escaped.Append(c);
            }
            return escaped.ToString();
        }
    }
}
