// Stand-in for Windows PowerShell (System.Management.Automation.Runspaces): local runspaces and
// pools, local or over WSMan. Every one of them reaches the same stand-in organisation.
using System.Threading;

namespace System.Management.Automation.Runspaces
{
    public enum RunspaceState { BeforeOpen, Opening, Opened, Closed, Closing, Broken }

    public enum PSThreadOptions { Default, UseNewThread, ReuseThread, UseCurrentThread }

    public enum AuthenticationMechanism { Default, Basic, Negotiate, NegotiateWithImplicitCredential, Credssp, Digest, Kerberos }

    public sealed class RunspaceStateInfo
    {
        public RunspaceState State { get; internal set; }
    }

    public class Runspace
    {
        internal Runspace() { }

        public RunspaceStateInfo RunspaceStateInfo { get; } = new RunspaceStateInfo();

        public void Open()
        {
            if (RunspaceStateInfo.State != RunspaceState.BeforeOpen)
            {
                throw new InvalidOperationException("The runspace is " + RunspaceStateInfo.State + " and cannot be opened.");
            }
            RunspaceStateInfo.State = RunspaceState.Opened;
        }
    }

    public class RunspacePool : IDisposable
    {
        internal RunspacePool(RunspaceConnectionInfo connectionInfo) { ConnectionInfo = connectionInfo; }

        internal RunspaceConnectionInfo ConnectionInfo { get; }
        internal bool IsOpen { get; private set; }
        public ApartmentState ApartmentState { get; set; }
        public PSThreadOptions ThreadOptions { get; set; }

        public void Open() { IsOpen = true; }
        public void Dispose() { IsOpen = false; }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace() { return new Runspace(); }

        public static RunspacePool CreateRunspacePool(InitialSessionState initialSessionState) { return new RunspacePool(null); }

        public static RunspacePool CreateRunspacePool(int minRunspaces, int maxRunspaces, RunspaceConnectionInfo connectionInfo)
        {
            if (minRunspaces < 1 || maxRunspaces < minRunspaces)
            {
                throw new ArgumentException("minRunspaces must be at least 1 and no greater than maxRunspaces.");
            }
            return new RunspacePool(connectionInfo);
        }
    }

    /// <summary>Every cmdlet of the stand-in is loaded in each session, so imported modules only
    /// need to be named.</summary>
    public class InitialSessionState
    {
        private InitialSessionState() { }

        public static InitialSessionState CreateDefault() { return new InitialSessionState(); }

        public AuthorizationManager AuthorizationManager { get; set; }

        public void ImportPSModule(string[] name) { }
    }

    public abstract class RunspaceConnectionInfo
    {
    }

    public sealed class WSManConnectionInfo : RunspaceConnectionInfo
    {
        public WSManConnectionInfo(Uri uri, string shellUri, PSCredential credential)
        {
            ConnectionUri = uri;
            ShellUri = shellUri;
            Credential = credential;
        }

        public WSManConnectionInfo(Uri uri, string shellUri, string certificateThumbprint) : this(uri, shellUri, (PSCredential) null)
        {
            CertificateThumbprint = certificateThumbprint;
        }

        public Uri ConnectionUri { get; }
        public string ShellUri { get; }
        public PSCredential Credential { get; }
        public string CertificateThumbprint { get; }
        public AuthenticationMechanism AuthenticationMechanism { get; set; }
    }
}
