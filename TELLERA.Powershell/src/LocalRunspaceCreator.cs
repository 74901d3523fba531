/*
 * Builds a runspace pool whose runspaces start from the default session state, with the Lync
 * module added for import.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TELLERA.Powershell
{
    public static class LocalRunspaceCreator
    {
        public static RunspacePool CreateRunspacePoolForLync()
        {
            var initialSessionState = InitialSessionState.CreateDefault();
            initialSessionState.AuthorizationManager =
                            new AuthorizationManager("MyShellId");
            initialSessionState.ImportPSModule(new[] { "Lync" });
            // The pool is returned unopened, so the caller must call Open before running commands
            // and must dispose the pool afterwards.
            return RunspaceFactory.CreateRunspacePool(initialSessionState);
        }
    }
}
