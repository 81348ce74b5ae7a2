// Stand-in for System.Management.Automation (PowerShell) as ExchangeHelper uses it: a PowerShell
// object collects commands with their parameters and Invoke runs them as a pipeline against the
// Exchange server stand-in (ExchangeServer.cs). Only the members ExchangeHelper calls exist.
using System.Collections.ObjectModel;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Security;

namespace Microsoft.PowerShell
{
    public enum ExecutionPolicy { Unrestricted, RemoteSigned, AllSigned, Restricted, Bypass, Undefined }
}

namespace System.Management.Automation.Runspaces
{
    public class InitialSessionState
    {
        public Microsoft.PowerShell.ExecutionPolicy ExecutionPolicy { get; set; }

        public static InitialSessionState CreateDefault() => new InitialSessionState();
    }

    /// <summary>
    /// A remote session opened by New-PSSession; Availability tells whether it is still open.
    /// </summary>
    public class PSSession
    {
        internal PSSession(string userName, Uri connectionUri)
        {
            UserName = userName;
            ConnectionUri = connectionUri;
        }

        public string UserName { get; }
        public Uri ConnectionUri { get; }
        public bool IsOpen { get; internal set; } = true;
    }
}

namespace System.Management.Automation.Remoting
{
    public class PSSessionOption
    {
    }
}

namespace System.Management.Automation
{
    public sealed class PSCredential
    {
        public PSCredential(string userName, SecureString password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; }
        public SecureString Password { get; }

        public NetworkCredential GetNetworkCredential() => new NetworkCredential(UserName, Password);
    }

    public class PSPropertyInfo
    {
        internal PSPropertyInfo(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; set; }
    }

    /// <summary>
    /// Properties by name, case-insensitive as in PowerShell; an unknown name gives null.
    /// </summary>
    public class PSMemberInfoCollection<T> where T : PSPropertyInfo
    {
        readonly Dictionary<string, T> members = new(StringComparer.OrdinalIgnoreCase);

        internal void Add(T member) => members[member.Name] = member;

        public T this[string name] => members.TryGetValue(name, out var member) ? member : null;
    }

    public class PSObject
    {
        public PSObject(object baseObject)
        {
            BaseObject = baseObject;
        }

        public object BaseObject { get; }

        public PSMemberInfoCollection<PSPropertyInfo> Properties { get; } = new();

        internal static PSObject FromProperties(IDictionary<string, object> values)
        {
            var result = new PSObject(values);
            foreach (var pair in values)
                result.Properties.Add(new PSPropertyInfo(pair.Key, pair.Value));
            return result;
        }
    }

    public class PSCommand
    {
        internal List<(string Name, Dictionary<string, object> Parameters)> Commands { get; } = new();

        public PSCommand Clear()
        {
            Commands.Clear();
            return this;
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }

    public class CommandNotFoundException : RuntimeException
    {
        public CommandNotFoundException(string message) : base(message) { }
    }

    public sealed class PowerShell : IDisposable
    {
        /// <summary>
        /// What the runspace holds between calls: its open sessions and the commands imported
        /// from them.
        /// </summary>
        internal readonly List<PSSession> Sessions = new();
        internal readonly Dictionary<string, PSSession> ImportedCommands = new(StringComparer.OrdinalIgnoreCase);

        PowerShell() { }

        public static PowerShell Create(InitialSessionState initialSessionState) => new PowerShell();

        public PSCommand Commands { get; } = new PSCommand();

        public PowerShell AddCommand(string cmdlet)
        {
            Commands.Commands.Add((cmdlet, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)));
            return this;
        }

        public PowerShell AddParameter(string parameterName, object value)
        {
            if (Commands.Commands.Count == 0)
                throw new InvalidOperationException("A command is required to add a parameter.");
            Commands.Commands[^1].Parameters[parameterName] = value;
            return this;
        }

        /// <summary>
        /// Runs the commands as one pipeline: each gets the previous one's output as its input.
        /// </summary>
        public Collection<PSObject> Invoke()
        {
            var output = new List<PSObject>();
            var first = true;
            foreach (var (name, parameters) in Commands.Commands)
            {
                output = ExchangeServer.Run(this, name, parameters, first ? null : output);
                first = false;
            }
            return new Collection<PSObject>(output);
        }

        public void Dispose()
        {
        }
    }
}
