/*
 * Forwards to RemoteRunspaceCreator.CreateRunspacePoolUsingKerberos. It builds the endpoint
 * address from the server name and adds a fixed configuration name, two fixed numbers, MTA
 * apartment state and the UseCurrentThread option.
 */
using System;
using System.Management.Automation.Runspaces;
using System.Threading;

namespace TELLERA.Powershell.Exchange
{
    /// <summary>
    /// Provides a runspace pool helper object for Exchange usage
    /// </summary>
    public static class ExchangeRunspacePoolCreator
    {
        public static RunspacePool CreateRunspacePoolUsingKerberos(string exchangeServer)
        {
            return RemoteRunspaceCreator.CreateRunspacePoolUsingKerberos(String.Format("http://{0}/PowerShell", exchangeServer),"http://schemas.microsoft.com/powershell/Microsoft.Exchange", 1, 5, ApartmentState.MTA, PSThreadOptions.UseCurrentThread);
        }
    }
}
