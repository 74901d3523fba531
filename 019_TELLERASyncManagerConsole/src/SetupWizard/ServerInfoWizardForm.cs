using System;
using System.ServiceProcess;
using TELLERA.SyncManager.Console.Main;

namespace TELLERA.SyncManager.Console.SetupWizard
{
	/// <summary>
	/// Shows this server and the state of its SyncManager service.
	/// </summary>
	public class ServerInfoWizardForm : WizardRootForm
	{
		public ServerInfoWizardForm() : base("Server")
		{
			AddText("Server: " + Environment.MachineName, 0);
			ServiceController service = SyncManagerServiceUtils.GetService();
			AddText("SyncManager service: " + (service == null ? "not installed" : service.Status.ToString()), 40);
		}
	}
}
