// Stand-in for Windows PowerShell (System.Management.Automation): 014's console form imports these
// two namespaces without using a type of them; each holds the one type that lets the imports resolve.
namespace System.Management.Automation.Remoting
{
    public class PSRemotingTransportException : RuntimeException
    {
        public PSRemotingTransportException(string message) : base(message) { }
    }
}

namespace System.Management.Automation.Language
{
    public enum TokenKind { Unknown }
}
