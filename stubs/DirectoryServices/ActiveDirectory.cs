// Stand-in for System.DirectoryServices.ActiveDirectory's schema reading and
// System.DirectoryServices.AccountManagement's principal look-ups (see DirectoryEntry.cs): the
// schema comes from the server's cn=Subschema, the principals from a search by objectGUID,
// objectSid, DN, sAMAccountName or UPN.
using System.Collections;
using System.DirectoryServices.Protocols;
using System.Text.RegularExpressions;

namespace System.DirectoryServices.ActiveDirectory
{
    public enum DirectoryContextType { Domain, Forest, DirectoryServer, ConfigurationSet, ApplicationPartition }

    public class DirectoryContext
    {
        public DirectoryContext(DirectoryContextType contextType, string name) : this(contextType, name, null, null) { }

        public DirectoryContext(DirectoryContextType contextType, string name, string username, string password)
        {
            ContextType = contextType;
            Name = name;
            UserName = username;
            Password = password;
        }

        public DirectoryContextType ContextType { get; }
        public string Name { get; }
        public string UserName { get; }
        public string Password { get; }
    }

    public class ActiveDirectorySchemaProperty
    {
        internal ActiveDirectorySchemaProperty(string name) => Name = name;

        public string Name { get; }
    }

    public class ActiveDirectorySchemaClass
    {
        readonly List<string> properties;

        internal ActiveDirectorySchemaClass(string name, List<string> properties)
        {
            Name = name;
            this.properties = properties;
        }

        public string Name { get; }

        /// <summary>
        /// The class's mandatory and optional attributes with those of the classes it derives from.
        /// </summary>
        public IEnumerable<ActiveDirectorySchemaProperty> GetAllProperties() => properties.Select(p => new ActiveDirectorySchemaProperty(p)).ToList();
    }

    public class ActiveDirectorySchema : IDisposable
    {
        readonly Dictionary<string, (string Sup, List<string> Attributes)> classes;

        ActiveDirectorySchema(Dictionary<string, (string, List<string>)> classes) => this.classes = classes;

        public static ActiveDirectorySchema GetSchema(DirectoryContext context)
        {
            var (server, _) = LdapServer.Parse(context.Name, context.UserName, context.Password);
            var subschema = server.Search("cn=Subschema", "(objectClass=subschema)", Protocols.SearchScope.Base, 0, "objectClasses").First();
            var classes = new Dictionary<string, (string, List<string>)>(StringComparer.OrdinalIgnoreCase);
            foreach (string definition in subschema.Attributes["objectClasses"].GetValues(typeof(string)))
            {
                var name = Regex.Match(definition, @"NAME \(?\s*'([^']+)'").Groups[1].Value;
                var sup = Regex.Match(definition, @"SUP \(?\s*'?([\w-]+)").Groups[1].Value;
                var attributes = Regex.Matches(definition, @"(?:MUST|MAY) (\( [^)]* \)|[\w-]+)").SelectMany(m => m.Groups[1].Value.Trim('(', ')', ' ').Split('$').Select(a => a.Trim())).Where(a => a.Length > 0).ToList();
                classes[name] = (sup, attributes);
            }
            return new ActiveDirectorySchema(classes);
        }

        public ActiveDirectorySchemaClass FindClass(string ldapDisplayName)
        {
            var all = new List<string>();
            for (var name = ldapDisplayName; !string.IsNullOrEmpty(name) && classes.TryGetValue(name, out var definition); name = definition.Sup)
                all.AddRange(definition.Attributes.Where(a => !all.Contains(a, StringComparer.OrdinalIgnoreCase)));
            // A class missing from the schema throws ArgumentException here, where the real
            // FindClass throws ActiveDirectoryObjectNotFoundException.
            if (!classes.ContainsKey(ldapDisplayName))
                throw new ArgumentException($"The schema has no class {ldapDisplayName}.");
            return new ActiveDirectorySchemaClass(ldapDisplayName, all);
        }

        public void Dispose()
        {
        }
    }
}

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType { Machine, Domain, ApplicationDirectory }

    public enum IdentityType { SamAccountName, Name, UserPrincipalName, DistinguishedName, Sid, Guid }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType, string name, string userName, string password)
        {
            // The context type is only stored, and every context searches the named LDAP server.
            // The real class, given ContextType.Machine, uses the local machine's account store.
            ContextType = contextType;
            (Server, _) = LdapServer.Parse(name, userName, password);
        }

        public ContextType ContextType { get; }

        internal LdapServer Server { get; }

        public void Dispose()
        {
        }
    }

    public abstract class Principal
    {
        public string SamAccountName { get; internal set; }
        public string DisplayName { get; internal set; }
        public string Name { get; internal set; }
        public string DistinguishedName { get; internal set; }
        public Guid? Guid { get; internal set; }

        internal static T Find<T>(PrincipalContext context, string objectClass, IdentityType identityType, string identityValue) where T : Principal, new()
        {
            // IdentityType.Sid falls into the sAMAccountName filter here, while the real
            // FindByIdentity searches by SID.
            var value = identityType switch
            {
                IdentityType.Guid => $"(objectGUID={string.Concat(new Guid(identityValue).ToByteArray().Select(b => $"\\{b:x2}"))})",
                IdentityType.DistinguishedName => $"(distinguishedName={LdapServer.Escape(identityValue)})",
                IdentityType.UserPrincipalName => $"(userPrincipalName={LdapServer.Escape(identityValue)})",
                IdentityType.Name => $"(cn={LdapServer.Escape(identityValue)})",
                _ => $"(sAMAccountName={LdapServer.Escape(identityValue)})"
            };
            // When several entries match, the first is returned, whereas the real FindByIdentity
            // throws MultipleMatchesException.
            var entry = context.Server.Search(context.Server.DefaultNamingContext(), $"(&(objectClass={objectClass}){value})", Protocols.SearchScope.Subtree, 1, "*").FirstOrDefault();
            if (entry == null)
                return null;
            var values = LdapServer.Values(entry);
            string First(string name) => values.TryGetValue(name, out var list) && list.Count > 0 ? Convert.ToString(list[0]) : null;
            return new T
            {
                SamAccountName = First("sAMAccountName"),
                DisplayName = First("displayName"),
                Name = First("cn"),
                DistinguishedName = entry.DistinguishedName,
                Guid = values.TryGetValue("objectGUID", out var guid) && guid.Count > 0 ? new Guid((byte[])guid[0]) : null
            };
        }
    }

    public class UserPrincipal : Principal
    {
        public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue) =>
            Find<UserPrincipal>(context, "user", identityType, identityValue);
    }

    public class GroupPrincipal : Principal
    {
        public static GroupPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue) =>
            Find<GroupPrincipal>(context, "group", identityType, identityValue);
    }
}
