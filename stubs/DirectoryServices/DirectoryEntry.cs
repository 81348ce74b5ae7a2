// Stand-in for System.DirectoryServices (Windows-only in .NET): just the members the code calls,
// over LDAP with System.DirectoryServices.Protocols. Paths are LDAP://host[:port][/DN] (port 389
// when none; no DN means the server's defaultNamingContext). A user name may be a DN, a
// sAMAccountName, a UPN or DOMAIN\user: it is looked up anonymously and the bind uses its DN.
// Binary attributes come back as byte[], AD's integer attributes as int, its times as DateTime.
// A size limit returns the first entries, as AD does.
using System.Collections;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;

namespace System.DirectoryServices
{
    [Flags]
    public enum AuthenticationTypes
    {
        None = 0,
        Secure = 1,
        Encryption = 2,
        SecureSocketsLayer = 2,
        ReadonlyServer = 4,
        Anonymous = 16,
        FastBind = 32,
        Signing = 64,
        Sealing = 128,
        Delegation = 256,
        ServerBind = 512
    }

    public enum SearchScope { Base, OneLevel, Subtree }

    /// <summary>
    /// One server and the account on it; opens an LDAP connection bound as that account.
    /// </summary>
    internal sealed class LdapServer
    {
        static readonly HashSet<string> binary = new(StringComparer.OrdinalIgnoreCase) { "objectGUID", "objectSid", "tokenGroups" };
        static readonly HashSet<string> integers = new(StringComparer.OrdinalIgnoreCase) { "msExchDeviceAccessState", "msExchDeviceAccessStateReason", "groupType", "userAccountControl" };
        static readonly HashSet<string> times = new(StringComparer.OrdinalIgnoreCase) { "whenCreated", "whenChanged", "msExchFirstSyncTime" };

        public LdapServer(string host, int port, string userName, string password)
        {
            Host = host;
            Port = port;
            UserName = userName;
            Password = password;
        }

        public string Host { get; }
        public int Port { get; }
        public string UserName { get; }
        public string Password { get; }

        public static (LdapServer Server, string Dn) Parse(string path, string userName, string password)
        {
            var rest = path.StartsWith("LDAP://", StringComparison.OrdinalIgnoreCase) ? path.Substring(7) : path;
            var slash = rest.IndexOf('/');
            var hostPort = slash < 0 ? rest : rest.Substring(0, slash);
            var dn = slash < 0 ? null : rest.Substring(slash + 1);
            var colon = hostPort.LastIndexOf(':');
            var host = colon < 0 ? hostPort : hostPort.Substring(0, colon);
            var port = colon < 0 ? 389 : int.Parse(hostPort.Substring(colon + 1), CultureInfo.InvariantCulture);
            return (new LdapServer(host, port, userName, password), string.IsNullOrEmpty(dn) ? null : dn);
        }

        public string Path(string dn) => $"LDAP://{Host}:{Port}/{dn}";

        LdapConnection Open(bool anonymous)
        {
            var connection = new LdapConnection(new LdapDirectoryIdentifier(Host, Port)) { AuthType = AuthType.Anonymous };
            connection.SessionOptions.ProtocolVersion = 3;
            if (!anonymous && !string.IsNullOrEmpty(UserName))
            {
                connection.AuthType = AuthType.Basic;
                connection.Credential = new NetworkCredential(BindDn(), Password ?? string.Empty);
            }
            connection.Bind();
            return connection;
        }

        public LdapConnection Connect() => Open(false);

        public string DefaultNamingContext()
        {
            using var connection = Open(true);
            var root = ((SearchResponse)connection.SendRequest(new SearchRequest(string.Empty, "(objectClass=*)", Protocols.SearchScope.Base, "defaultNamingContext", "namingContexts"))).Entries[0];
            var name = root.Attributes.Contains("defaultNamingContext") ? "defaultNamingContext" : "namingContexts";
            return (string)root.Attributes[name].GetValues(typeof(string))[0];
        }

        /// <summary>
        /// The DN to bind as: the name itself when it is a DN, else the entry whose
        /// sAMAccountName (also for DOMAIN\user) or userPrincipalName it is.
        /// </summary>
        string BindDn()
        {
            if (UserName.Contains('='))
                return UserName;
            var name = UserName.Contains('\\') ? UserName.Substring(UserName.IndexOf('\\') + 1) : UserName;
            var filter = name.Contains('@') ? $"(userPrincipalName={Escape(name)})" : $"(sAMAccountName={Escape(name)})";
            using var connection = Open(true);
            var found = (SearchResponse)connection.SendRequest(new SearchRequest(DefaultNamingContext(), filter, Protocols.SearchScope.Subtree, "1.1"));
            if (found.Entries.Count == 0)
                throw new LdapException(49, "The supplied credential is invalid.");
            return found.Entries[0].DistinguishedName;
        }

        static byte[] SidBytes(string sid)
        {
            var parts = sid.Split('-');
            var subAuthorities = parts.Skip(3).Select(p => uint.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            var authority = BitConverter.GetBytes(long.Parse(parts[2], CultureInfo.InvariantCulture)).Take(6).Reverse();
            return new[] { byte.Parse(parts[1], CultureInfo.InvariantCulture), (byte)subAuthorities.Length }.Concat(authority).Concat(subAuthorities.SelectMany(BitConverter.GetBytes)).ToArray();
        }

        public static string Escape(string value) =>
            string.Concat(value.Select(c => c is '\\' or '*' or '(' or ')' or '\0' ? $"\\{(int)c:x2}" : c.ToString()));

        public List<SearchResultEntry> Search(string baseDn, string filter, Protocols.SearchScope scope, int sizeLimit, params string[] attributes)
        {
            // AD reads objectCategory=user as the user class's category, Person.
            filter = Regex.Replace(filter, @"\(objectCategory=user\)", "(objectCategory=person)", RegexOptions.IgnoreCase);
            // AD also takes a SID in its S-1-... form in a filter.
            filter = Regex.Replace(filter, @"\(objectSid=(S-1-[0-9-]+)\)", m => $"(objectSid={string.Concat(SidBytes(m.Groups[1].Value).Select(b => $"\\{b:x2}"))})", RegexOptions.IgnoreCase);
            // AD reads a value of only wildcards, such as (sAMAccountName=**), as "any value"; slapd refuses it.
            filter = Regex.Replace(filter, @"\(([\w-]+)=\*+\)", "($1=*)");
            using var connection = Connect();
            var request = new SearchRequest(baseDn, filter, scope, attributes.Length == 0 ? null : attributes) { SizeLimit = sizeLimit };
            try
            {
                return ((SearchResponse)connection.SendRequest(request)).Entries.Cast<SearchResultEntry>().ToList();
            }
            catch (DirectoryOperationException ex) when (ex.Response is SearchResponse partial && ex.Response.ResultCode == ResultCode.SizeLimitExceeded)
            {
                return partial.Entries.Cast<SearchResultEntry>().ToList();
            }
        }

        /// <summary>
        /// An entry's attributes as the code reads them, by name regardless of case.
        /// </summary>
        public static Dictionary<string, List<object>> Values(SearchResultEntry entry)
        {
            var values = new Dictionary<string, List<object>>(StringComparer.OrdinalIgnoreCase);
            foreach (DirectoryAttribute attribute in entry.Attributes.Values)
            {
                var name = attribute.Name;
                var list = binary.Contains(name)
                    ? attribute.GetValues(typeof(byte[])).Cast<object>().ToList()
                    : attribute.GetValues(typeof(string)).Cast<string>().Select(v => Convert(name, v)).ToList();
                if (values.TryGetValue(name, out var existing))
                    existing.AddRange(list.Where(v => !existing.Contains(v)));
                else
                    values[name] = list;
            }
            values.TryAdd("distinguishedName", new List<object> { entry.DistinguishedName });
            // AD names every object by the value of its RDN.
            var rdn = entry.DistinguishedName.Split(',')[0];
            values.TryAdd("name", new List<object> { rdn.Substring(rdn.IndexOf('=') + 1) });
            return values;
        }

        static object Convert(string name, string value)
        {
            if (integers.Contains(name) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
                return number;
            if (times.Contains(name) && DateTime.TryParseExact(value, new[] { "yyyyMMddHHmmss.0Z", "yyyyMMddHHmmssZ" }, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var time))
                return time;
            return value;
        }
    }

    public class DirectoryEntry : IDisposable
    {
        readonly LdapServer server;
        string dn;
        PropertyCollection properties;

        public DirectoryEntry(string path, string username, string password, AuthenticationTypes authenticationType)
        {
            (server, dn) = LdapServer.Parse(path, username, password);
            AuthenticationType = authenticationType;
        }

        internal DirectoryEntry(LdapServer server, string dn, Dictionary<string, List<object>> values = null)
        {
            this.server = server;
            this.dn = dn;
            if (values != null)
                properties = new PropertyCollection(values);
        }

        public AuthenticationTypes AuthenticationType { get; set; }

        internal LdapServer Server => server;

        internal string DistinguishedName => dn ??= server.DefaultNamingContext();

        public string Path => server.Path(DistinguishedName);

        /// <summary>
        /// Bound and read on first use, as ADSI does: a wrong password or a missing entry throws
        /// here.
        /// </summary>
        public PropertyCollection Properties => properties ??= Load();

        PropertyCollection Load(params string[] attributes)
        {
            var entry = server.Search(DistinguishedName, "(objectClass=*)", Protocols.SearchScope.Base, 0, attributes.Length == 0 ? new[] { "*" } : attributes).FirstOrDefault()
                ?? throw new InvalidOperationException($"There is no such object on the server: {DistinguishedName}");
            return new PropertyCollection(LdapServer.Values(entry));
        }

        public void RefreshCache(string[] propertyNames)
        {
            var fresh = Load(propertyNames.Concat(new[] { "*" }).ToArray());
            properties = fresh;
        }

        public DirectoryEntries Children => new DirectoryEntries(this);

        public DirectoryEntry Parent
        {
            get
            {
                var comma = DistinguishedName.IndexOf(',');
                return comma < 0 ? null : new DirectoryEntry(server, DistinguishedName.Substring(comma + 1));
            }
        }

        /// <summary>
        /// Writes the properties changed since they were read: emptied ones are removed, the others
        /// replaced by their values.
        /// </summary>
        public void CommitChanges()
        {
            if (properties == null)
                return;
            var request = new ModifyRequest(DistinguishedName);
            foreach (var changed in properties.Changed().Where(c => c.Count > 0 || c.Existed))
            {
                var modification = new DirectoryAttributeModification { Name = changed.PropertyName, Operation = changed.Count == 0 ? DirectoryAttributeOperation.Delete : DirectoryAttributeOperation.Replace };
                foreach (var value in changed.Cast<object>())
                {
                    if (value is byte[] bytes)
                        modification.Add(bytes);
                    else
                        modification.Add(System.Convert.ToString(value, CultureInfo.InvariantCulture));
                }
                request.Modifications.Add(modification);
            }
            if (request.Modifications.Count == 0)
                return;
            using var connection = server.Connect();
            connection.SendRequest(request);
            properties.Committed();
        }

        public void Dispose()
        {
        }
    }

    public class DirectoryEntries : IEnumerable
    {
        readonly DirectoryEntry parent;

        internal DirectoryEntries(DirectoryEntry parent) => this.parent = parent;

        public IEnumerator GetEnumerator() =>
            parent.Server.Search(parent.DistinguishedName, "(objectClass=*)", Protocols.SearchScope.OneLevel, 0, "*")
                .Select(e => new DirectoryEntry(parent.Server, e.DistinguishedName, LdapServer.Values(e))).GetEnumerator();
    }

    public class PropertyCollection
    {
        readonly Dictionary<string, PropertyValueCollection> values = new(StringComparer.OrdinalIgnoreCase);

        internal PropertyCollection(Dictionary<string, List<object>> read)
        {
            foreach (var pair in read)
                values[pair.Key] = new PropertyValueCollection(pair.Key, pair.Value);
        }

        /// <summary>
        /// Never null: a property the entry lacks is an empty collection.
        /// </summary>
        public PropertyValueCollection this[string propertyName] =>
            values.TryGetValue(propertyName, out var collection) ? collection : values[propertyName] = new PropertyValueCollection(propertyName, new List<object>());

        public bool Contains(string propertyName) => values.TryGetValue(propertyName, out var collection) && collection.Count > 0;

        public ICollection PropertyNames => values.Where(x => x.Value.Count > 0).Select(x => x.Key).ToList();

        internal IEnumerable<PropertyValueCollection> Changed() => values.Values.Where(v => v.IsChanged);

        internal void Committed()
        {
            foreach (var value in values.Values)
            {
                value.IsChanged = false;
                value.Existed = value.Count > 0;
            }
        }
    }

    public class PropertyValueCollection : CollectionBase
    {
        internal PropertyValueCollection(string propertyName, List<object> values)
        {
            PropertyName = propertyName;
            foreach (var value in values)
                InnerList.Add(value);
            Existed = values.Count > 0;
        }

        /// <summary>
        /// Whether the entry had the property when it was read (only then can it be removed).
        /// </summary>
        internal bool Existed { get; set; }

        public string PropertyName { get; }

        internal bool IsChanged { get; set; }

        public object this[int index] => InnerList[index];

        /// <summary>
        /// Null without values, the value itself with one, all of them with several; setting it
        /// replaces the values (null clears them).
        /// </summary>
        public object Value
        {
            get => Count == 0 ? null : Count == 1 ? InnerList[0] : InnerList.Cast<object>().ToArray();
            set
            {
                InnerList.Clear();
                if (value is object[] many)
                    InnerList.AddRange(many);
                else if (value != null)
                    InnerList.Add(value);
                IsChanged = true;
            }
        }

        public int Add(object value)
        {
            IsChanged = true;
            return InnerList.Add(value);
        }

        public void Remove(object value)
        {
            IsChanged = true;
            var match = InnerList.Cast<object>().FirstOrDefault(v => Equals(v, value) || string.Equals(System.Convert.ToString(v), System.Convert.ToString(value), StringComparison.OrdinalIgnoreCase));
            if (match != null)
                InnerList.Remove(match);
        }

        public bool Contains(object value) =>
            InnerList.Cast<object>().Any(v => Equals(v, value) || string.Equals(System.Convert.ToString(v), System.Convert.ToString(value), StringComparison.OrdinalIgnoreCase));

        public new void Clear()
        {
            IsChanged = true;
            InnerList.Clear();
        }
    }
}
