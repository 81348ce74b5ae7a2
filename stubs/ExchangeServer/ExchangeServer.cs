// Stand-in for the remote Exchange management endpoint that ExchangeHelper reaches through
// PowerShell remoting. It answers the session and Exchange cmdlets from a JSON store whose path is
// the setting ZALMEZO_EXCHANGE_STORE (environment; default exchange-store.json beside the
// program), and writes back what they change. Store layout:
//   { "Credentials": [ { "UserName", "Password" } ],
//     "Devices": [ { "Guid", "Identity" (owner identity + "/ExchangeActiveSyncDevices/<name>"),
//                    "DeviceId", "DeviceModel", "DeviceType", "DeviceUserAgent", "DeviceAccessState",
//                    "DeviceAccessStateReason", "DeviceAccessControlRule", "UserDisplayName", "Status",
//                    "ClientType", "DevicePolicyApplied", "DevicePolicyApplicationStatus",
//                    "FirstSyncTime", "LastSuccessSync", "LastSyncAttemptTime", "LastPolicyUpdateTime" } ],
//     "Mailboxes": [ { "Identity", "ActiveSyncAllowedDeviceIDs": [], "ActiveSyncBlockedDeviceIDs": [] } ],
//     "OrganizationSettings": { "DefaultAccessLevel", "UserMailInsert", "AdminMailRecipients": [] } }
using System.Collections;
using System.Management.Automation.Remoting;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace System.Management.Automation
{
    internal static class ExchangeServer
    {
        static readonly object storeLock = new();
        static readonly string[] exchangeCmdlets = { "Get-MobileDevice", "Get-MobileDeviceStatistics", "Remove-MobileDevice", "Set-CASMailbox", "Get-ActiveSyncOrganizationSettings", "Set-ActiveSyncOrganizationSettings" };
        static readonly string[] deviceProperties = { "DeviceId", "Identity", "DeviceAccessState", "DeviceUserAgent", "DeviceModel", "DeviceType", "UserDisplayName", "DeviceAccessStateReason", "DeviceAccessControlRule", "FirstSyncTime", "Guid" };
        static readonly string[] statisticsProperties = { "FirstSyncTime", "LastPolicyUpdateTime", "LastSyncAttemptTime", "LastSuccessSync", "DeviceType", "DeviceID", "DeviceUserAgent", "DeviceModel", "Status", "DeviceAccessState", "DeviceAccessStateReason", "DevicePolicyApplied", "DevicePolicyApplicationStatus", "ClientType", "Identity" };

        public static string StorePath =>
            Environment.GetEnvironmentVariable("ZALMEZO_EXCHANGE_STORE") is { Length: > 0 } path ? path : Path.Combine(AppContext.BaseDirectory, "exchange-store.json");

        public static List<PSObject> Run(PowerShell shell, string name, Dictionary<string, object> p, List<PSObject> input)
        {
            var stop = string.Equals(Convert.ToString(p.GetValueOrDefault("ErrorAction")), "Stop", StringComparison.OrdinalIgnoreCase);
            try
            {
                return name.ToLowerInvariant() switch
                {
                    "new-pssessionoption" => new List<PSObject> { new PSObject(new PSSessionOption()) },
                    "new-pssession" => NewSession(shell, p),
                    "get-pssession" => shell.Sessions.Where(s => s.IsOpen).Select(s => new PSObject(s)).ToList(),
                    "remove-pssession" => RemoveSessions(shell, p, input),
                    "import-pssession" => ImportSession(shell, p),
                    _ when exchangeCmdlets.Contains(name, StringComparer.OrdinalIgnoreCase) => RunExchange(shell, name, p),
                    _ => throw new CommandNotFoundException($"The term '{name}' is not recognized as a name of a cmdlet, function, script file, or executable program.")
                };
            }
            catch (NonTerminatingError error) when (!stop)
            {
                // Written to the error stream only; the pipeline goes on with no output.
                _ = error;
                return new List<PSObject>();
            }
        }

        /// <summary>
        /// An error that stops the command only when -ErrorAction Stop is given.
        /// </summary>
        class NonTerminatingError : RuntimeException
        {
            public NonTerminatingError(string message) : base(message) { }
        }

        static T Required<T>(Dictionary<string, object> p, string name) where T : class =>
            p.GetValueOrDefault(name) as T ?? throw new RuntimeException($"Cannot bind argument to parameter '{name}' because it is null.");

        static List<PSObject> NewSession(PowerShell shell, Dictionary<string, object> p)
        {
            var credential = Required<PSCredential>(p, "Credential");
            var uri = Required<Uri>(p, "ConnectionUri");
            var password = credential.GetNetworkCredential().Password;
            // No connection to ConnectionUri is made: a session opens only when the user name (in
            // any case) and the exact password match an entry under Credentials in the store,
            // where PowerShell would authenticate against the remote endpoint.
            var store = Load();
            var known = store["Credentials"]?.AsArray().Any(c =>
                string.Equals((string)c["UserName"], credential.UserName, StringComparison.OrdinalIgnoreCase) && (string)c["Password"] == password) == true;
            if (!known)
                throw new NonTerminatingError($"Connecting to remote server {uri.Host} failed with the following error message : Access is denied.");

            var session = new PSSession(credential.UserName, uri);
            shell.Sessions.Add(session);
            return new List<PSObject> { new PSObject(session) };
        }

        static List<PSObject> RemoveSessions(PowerShell shell, Dictionary<string, object> p, List<PSObject> input)
        {
            var sessions = input?.Select(x => x.BaseObject).OfType<PSSession>().ToList() ?? new List<PSSession> { Required<PSSession>(p, "Session") };
            foreach (var session in sessions)
            {
                if (!shell.Sessions.Remove(session))
                    throw new NonTerminatingError("The remote session was not found.");
                session.IsOpen = false;
            }
            return new List<PSObject>();
        }

        static List<PSObject> ImportSession(PowerShell shell, Dictionary<string, object> p)
        {
            var session = Required<PSSession>(p, "Session");
            if (!session.IsOpen || !shell.Sessions.Contains(session))
                throw new RuntimeException("The session is not open.");
            var names = p.GetValueOrDefault("CommandName") as IEnumerable<string> ?? exchangeCmdlets;
            foreach (var name in names)
            {
                if (!exchangeCmdlets.Contains(name, StringComparer.OrdinalIgnoreCase))
                    throw new RuntimeException($"Proxy creation has been skipped for the '{name}' command, because it does not exist in the session.");
                // Only records which session a name came from, whereas PowerShell's
                // Import-PSSession generates a local module of proxy functions for the imported
                // commands.
                shell.ImportedCommands[name] = session;
            }
            return new List<PSObject>();
        }

        /// <summary>
        /// An Exchange cmdlet exists here only once imported from a session, and runs only while
        /// that session is open.
        /// </summary>
        static List<PSObject> RunExchange(PowerShell shell, string name, Dictionary<string, object> p)
        {
            if (!shell.ImportedCommands.TryGetValue(name, out var session))
                throw new CommandNotFoundException($"The term '{name}' is not recognized as a name of a cmdlet, function, script file, or executable program.");
            if (!session.IsOpen)
                throw new RuntimeException("The session state is Broken, which is not valid for this operation.");

            lock (storeLock)
            {
                var store = Load();
                var devices = store["Devices"]?.AsArray() ?? new JsonArray();
                var result = name.ToLowerInvariant() switch
                {
                    "get-mobiledevice" => GetMobileDevice(devices, p),
                    "get-mobiledevicestatistics" => FindDevice(devices, Required<object>(p, "Identity")).Select(d => ToObject(d, statisticsProperties)).ToList(),
                    "remove-mobiledevice" => RemoveMobileDevice(devices, p),
                    "set-casmailbox" => SetCasMailbox(store, p),
                    "get-activesyncorganizationsettings" => GetOrganization(store),
                    _ => SetOrganization(store, p)
                };
                Save(store);
                return result;
            }
        }

        static IEnumerable<JsonNode> FindDevice(JsonArray devices, object identity)
        {
            var text = Convert.ToString(identity);
            return devices.Where(d => string.Equals((string)d["Guid"], text, StringComparison.OrdinalIgnoreCase) || string.Equals((string)d["Identity"], text, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        static List<PSObject> GetMobileDevice(JsonArray devices, Dictionary<string, object> p)
        {
            IEnumerable<JsonNode> found = devices;
            if (p.TryGetValue("Identity", out var identity))
            {
                found = FindDevice(devices, identity);
                if (!found.Any())
                    throw new NonTerminatingError($"The operation couldn't be performed because object '{identity}' couldn't be found.");
            }
            if (p.TryGetValue("Filter", out var filter))
                found = found.Where(ParseFilter(Convert.ToString(filter)));
            var size = Convert.ToString(p.GetValueOrDefault("ResultSize") ?? "1000");
            if (!string.Equals(size, "unlimited", StringComparison.OrdinalIgnoreCase))
                found = found.Take(int.Parse(size));
            return found.Select(d => ToObject(d, deviceProperties)).ToList();
        }

        /// <summary>
        /// OPATH clauses "Name -eq 'value'" and "Name -like 'value*'" joined by -and.
        /// </summary>
        static Func<JsonNode, bool> ParseFilter(string filter)
        {
            var clauses = Regex.Split(filter.Trim(), @"\s+-and\s+", RegexOptions.IgnoreCase).Select(clause =>
            {
                // Only -eq and -like clauses joined by -and parse here; other OPATH forms that
                // Exchange accepts, such as -ne or -or, end in the invalid-syntax error.
                var match = Regex.Match(clause.Trim(), @"^(\w+)\s+-(eq|like)\s+'((?:[^']|'')*)'$", RegexOptions.IgnoreCase);
                if (!match.Success)
                    throw new RuntimeException($"Cannot bind parameter 'Filter' to the target. Invalid filter syntax: \"{filter}\".");
                var value = match.Groups[3].Value.Replace("''", "'");
                var pattern = match.Groups[2].Value.Equals("eq", StringComparison.OrdinalIgnoreCase)
                    ? "^" + Regex.Escape(value) + "$"
                    : "^" + Regex.Escape(value).Replace(@"\*", ".*") + "$";
                return (Name: match.Groups[1].Value, Pattern: new Regex(pattern, RegexOptions.IgnoreCase));
            }).ToList();
            return device => clauses.All(c => c.Pattern.IsMatch(Convert.ToString(device[c.Name]?.GetValue<object>()) ?? string.Empty));
        }

        static List<PSObject> RemoveMobileDevice(JsonArray devices, Dictionary<string, object> p)
        {
            var identity = Required<object>(p, "Identity");
            var found = FindDevice(devices, identity).ToList();
            if (found.Count == 0)
                throw new NonTerminatingError($"The operation couldn't be performed because object '{identity}' couldn't be found.");
            foreach (var device in found)
                devices.Remove(device);
            return new List<PSObject>();
        }

        static List<PSObject> SetCasMailbox(JsonNode store, Dictionary<string, object> p)
        {
            var identity = Convert.ToString(Required<object>(p, "Identity"));
            var mailbox = store["Mailboxes"]?.AsArray().FirstOrDefault(m => string.Equals((string)m["Identity"], identity, StringComparison.OrdinalIgnoreCase))
                ?? throw new NonTerminatingError($"The operation couldn't be performed because object '{identity}' couldn't be found.");
            foreach (var list in new[] { "ActiveSyncAllowedDeviceIDs", "ActiveSyncBlockedDeviceIDs" })
            {
                if (!p.TryGetValue(list, out var change))
                    continue;
                var ids = (mailbox[list] ??= new JsonArray()).AsArray();
                if (change is Hashtable edit)
                {
                    foreach (var id in Values(edit["remove"]))
                        foreach (var item in ids.Where(x => (string)x == id).ToList())
                            ids.Remove(item);
                    foreach (var id in Values(edit["add"]).Where(id => !ids.Any(x => (string)x == id)))
                        ids.Add(id);
                }
                else
                {
                    mailbox[list] = new JsonArray(Values(change).Select(x => (JsonNode)x).ToArray());
                }
            }
            return new List<PSObject>();
        }

        static IEnumerable<string> Values(object value) =>
            value switch { null => Array.Empty<string>(), string s => new[] { s }, IEnumerable e => e.Cast<object>().Select(Convert.ToString), _ => new[] { Convert.ToString(value) } };

        static List<PSObject> GetOrganization(JsonNode store)
        {
            var settings = store["OrganizationSettings"] ?? new JsonObject();
            return new List<PSObject>
            {
                PSObject.FromProperties(new Dictionary<string, object>
                {
                    ["DefaultAccessLevel"] = (string)settings["DefaultAccessLevel"] ?? "Allow",
                    ["UserMailInsert"] = (string)settings["UserMailInsert"] ?? string.Empty,
                    // Exchange shows a multi-valued property as its values joined by ", ".
                    ["AdminMailRecipients"] = string.Join(", ", settings["AdminMailRecipients"]?.AsArray().Select(x => (string)x) ?? Array.Empty<string>())
                })
            };
        }

        static List<PSObject> SetOrganization(JsonNode store, Dictionary<string, object> p)
        {
            var settings = (store["OrganizationSettings"] ??= new JsonObject()).AsObject();
            if (p.TryGetValue("DefaultAccessLevel", out var level))
            {
                var text = Convert.ToString(level);
                if (!new[] { "Allow", "Block", "Quarantine" }.Contains(text, StringComparer.OrdinalIgnoreCase))
                    throw new NonTerminatingError($"Cannot process argument transformation on parameter 'DefaultAccessLevel'. Cannot convert value \"{text}\" to type \"DeviceAccessLevel\".");
                settings["DefaultAccessLevel"] = text;
            }
            if (p.TryGetValue("UserMailInsert", out var insert))
                settings["UserMailInsert"] = Convert.ToString(insert);
            if (p.TryGetValue("AdminMailRecipients", out var recipients))
                settings["AdminMailRecipients"] = new JsonArray(Values(recipients).Select(x => (JsonNode)x).ToArray());
            return new List<PSObject>();
        }

        static PSObject ToObject(JsonNode device, string[] names)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var name in names)
            {
                // Each object carries only the names listed for it. A name the device lacks gives
                // null, and so does a time that does not parse. Exchange's objects, by contrast,
                // carry all their properties with typed values.
                var key = device.AsObject().Select(x => x.Key).FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
                var node = key == null ? null : device[key];
                object value = node?.GetValue<object>() is JsonElement e && e.ValueKind == JsonValueKind.String ? e.GetString() : node?.ToString();
                if (value is string text && name.EndsWith("Time", StringComparison.Ordinal) || name == "LastSuccessSync")
                    value = DateTime.TryParse(Convert.ToString(value), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date) ? date : null;
                values[name] = value;
            }
            return PSObject.FromProperties(values);
        }

        static JsonNode Load()
        {
            lock (storeLock)
                return JsonNode.Parse(File.ReadAllText(StorePath)) ?? new JsonObject();
        }

        static void Save(JsonNode store)
        {
            lock (storeLock)
                File.WriteAllText(StorePath, store.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
