// Stand-in for System.DirectoryServices' searcher (see DirectoryEntry.cs).
using System.Collections;
using System.Collections.Specialized;

namespace System.DirectoryServices
{
    public class DirectorySearcher : IDisposable
    {
        public DirectorySearcher(DirectoryEntry searchRoot)
        {
            SearchRoot = searchRoot;
        }

        public DirectorySearcher(DirectoryEntry searchRoot, string filter) : this(searchRoot)
        {
            Filter = filter;
        }

        public DirectoryEntry SearchRoot { get; set; }
        public string Filter { get; set; } = "(objectClass=*)";
        public SearchScope SearchScope { get; set; } = SearchScope.Subtree;
        /// <summary>
        /// 0 for no limit; otherwise the first this many entries.
        /// </summary>
        public int SizeLimit { get; set; }
        /// <summary>
        /// Never read by Find, so every search goes out as a single request, whereas in .NET a
        /// nonzero PageSize makes the searcher page through the results.
        /// </summary>
        public int PageSize { get; set; }
        public StringCollection PropertiesToLoad { get; } = new StringCollection();

        public SearchResult FindOne()
        {
            var results = Find(1);
            return results.Count == 0 ? null : results[0];
        }

        public SearchResultCollection FindAll() => Find(SizeLimit);

        SearchResultCollection Find(int sizeLimit)
        {
            var attributes = PropertiesToLoad.Count == 0 ? new[] { "*" } : PropertiesToLoad.Cast<string>().Concat(new[] { "distinguishedName" }).ToArray();
            var scope = SearchScope switch { SearchScope.Base => Protocols.SearchScope.Base, SearchScope.OneLevel => Protocols.SearchScope.OneLevel, _ => Protocols.SearchScope.Subtree };
            var server = SearchRoot.Server;
            var entries = server.Search(SearchRoot.DistinguishedName, string.IsNullOrEmpty(Filter) ? "(objectClass=*)" : Filter, scope, sizeLimit, attributes);
            return new SearchResultCollection(entries.Select(e => new SearchResult(server, e.DistinguishedName, LdapServer.Values(e))).ToList());
        }

        public void Dispose()
        {
        }
    }

    public class SearchResultCollection : IEnumerable, IDisposable
    {
        readonly List<SearchResult> results;

        internal SearchResultCollection(List<SearchResult> results) => this.results = results;

        public int Count => results.Count;

        public SearchResult this[int index] => results[index];

        public IEnumerator GetEnumerator() => results.GetEnumerator();

        /// <summary>
        /// Does nothing here, whereas the .NET collection releases the search handle behind it.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SearchResult
    {
        readonly LdapServer server;

        internal SearchResult(LdapServer server, string dn, Dictionary<string, List<object>> values)
        {
            this.server = server;
            Path = server.Path(dn);
            DistinguishedName = dn;
            Properties = new ResultPropertyCollection(values);
        }

        internal string DistinguishedName { get; }

        public string Path { get; }

        public ResultPropertyCollection Properties { get; }

        public DirectoryEntry GetDirectoryEntry() => new DirectoryEntry(server, DistinguishedName);
    }

    public class ResultPropertyCollection
    {
        readonly Dictionary<string, ResultPropertyValueCollection> values = new(StringComparer.OrdinalIgnoreCase);

        internal ResultPropertyCollection(Dictionary<string, List<object>> read)
        {
            foreach (var pair in read)
                values[pair.Key] = new ResultPropertyValueCollection(pair.Value);
        }

        /// <summary>
        /// Never null: a property the result lacks is an empty collection.
        /// </summary>
        public ResultPropertyValueCollection this[string name] => values.TryGetValue(name, out var collection) ? collection : new ResultPropertyValueCollection(new List<object>());

        public bool Contains(string propertyName) => values.ContainsKey(propertyName);

        public ICollection PropertyNames => values.Keys.ToList();
    }

    public class ResultPropertyValueCollection : ReadOnlyCollectionBase
    {
        internal ResultPropertyValueCollection(List<object> values) => InnerList.AddRange(values);

        public object this[int index] => InnerList[index];
    }
}
