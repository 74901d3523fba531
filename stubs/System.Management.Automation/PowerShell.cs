// Stand-in for Windows PowerShell (System.Management.Automation): the pipeline, its results and
// errors. A pipeline holds one cmdlet and runs it on Organisation, the stand-in organisation.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Management.Automation.Runspaces;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Threading.Tasks;

namespace System.Management.Automation
{
    public sealed class PowerShell : IDisposable
    {
        private string _command;
        private readonly List<KeyValuePair<string, object>> _parameters = new List<KeyValuePair<string, object>>();
        private readonly List<object> _arguments = new List<object>();

        private PowerShell() { }

        public static PowerShell Create() { return new PowerShell(); }

        public Runspace Runspace { get; set; }
        public RunspacePool RunspacePool { get; set; }
        public PSDataStreams Streams { get; } = new PSDataStreams();

        public PowerShell AddCommand(string cmdlet) { _command = cmdlet; return this; }
        public PowerShell AddParameter(string name, object value) { _parameters.Add(new KeyValuePair<string, object>(name, value)); return this; }
        public PowerShell AddArgument(object value) { _arguments.Add(value); return this; }

        /// <summary>Runs the cmdlet on a worker thread; a runspace or pool that is not open fails here.</summary>
        public IAsyncResult BeginInvoke()
        {
            bool open = Runspace != null ? Runspace.RunspaceStateInfo.State == RunspaceState.Opened : RunspacePool != null && RunspacePool.IsOpen;
            if (!open)
            {
                throw new InvalidOperationException("The runspace or runspace pool is not open.");
            }
            return Task.Run(() => Organisation.Invoke(_command, _parameters, _arguments, Streams.Error));
        }

        /// <summary>Waits for the cmdlet; a terminating error is thrown here as the cmdlet raised it.</summary>
        public PSDataCollection<PSObject> EndInvoke(IAsyncResult asyncResult)
        {
            try
            {
                return ((Task<PSDataCollection<PSObject>>) asyncResult).Result;
            }
            catch (AggregateException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public void Dispose() { }
    }

    public sealed class PSDataStreams
    {
        public PSDataCollection<ErrorRecord> Error { get; } = new PSDataCollection<ErrorRecord>();
    }

    public class PSDataCollection<T> : Collection<T>
    {
    }

    /// <summary>An object a cmdlet returns: its members are read through dynamic, case-insensitively;
    /// a member it does not have fails at run time.</summary>
    public class PSObject : DynamicObject
    {
        internal readonly Dictionary<string, object> Members = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public PSObject() { }
        public PSObject(object obj) { BaseObject = obj; }

        public object BaseObject { get; }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            return Members.TryGetValue(binder.Name, out result);
        }

        public override string ToString()
        {
            object identity;
            return BaseObject != null ? BaseObject.ToString() : Members.TryGetValue("Identity", out identity) ? Convert.ToString(identity) : string.Empty;
        }
    }

    public class ErrorRecord
    {
        public ErrorRecord(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
        public override string ToString() { return Exception.Message; }
    }

    public class RuntimeException : SystemException
    {
        public RuntimeException(string message) : base(message) { }
    }

    public class CmdletInvocationException : RuntimeException
    {
        public CmdletInvocationException(string message) : base(message) { }
    }

    public class CommandNotFoundException : RuntimeException
    {
        public CommandNotFoundException(string message) : base(message) { }
    }

    public sealed class PSCredential
    {
        public PSCredential(string userName, SecureString password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; }
        public SecureString Password { get; }
    }

    public class AuthorizationManager
    {
        public AuthorizationManager(string shellId) { ShellId = shellId; }
        internal string ShellId { get; }
    }
}
