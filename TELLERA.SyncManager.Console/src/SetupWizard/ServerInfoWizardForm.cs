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
			string state;
			try
			{
				ServiceController service = SyncManagerServiceUtils.GetService();
				state = service == null ? "not installed" : service.Status.ToString();
			}
			catch (Exception ex)
			{
				// Mono does not list the services.
				state = ex.Message;
			}
			AddText("SyncManager service: " + state, 40);
		}
	}
}
