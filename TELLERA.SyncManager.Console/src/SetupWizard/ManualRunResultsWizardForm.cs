using System;
using System.Windows.Forms;
using TELLERA.Components.Synchronization;
using TELLERA.SyncManager.Core;

namespace TELLERA.SyncManager.Console.SetupWizard
{
	/// <summary>
	/// Runs the directory synchronisation and shows its status until it ends.
	/// </summary>
	public class ManualRunResultsWizardForm : WizardRootForm
	{
		private readonly Timer m_timer = new Timer { Interval = 500 };
		private readonly Label label_status;

		public ManualRunResultsWizardForm() : base("Manual run results")
		{
			label_status = AddText("", 0);
			m_timer.Tick += delegate { ShowStatus(); };
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			button_next.Enabled = false;
			applicationState.SyncManagerClient.TaskManager.ExecuteTask(applicationState.DirectoryTaskId, RunType.MANUAL);
			m_timer.Start();
		}

		private void ShowStatus()
		{
			TELLERA.SyncManager.Core.TaskStatus status = applicationState.SyncManagerClient.TaskManager.GetTaskStatus(applicationState.DirectoryTaskId);
			label_status.Text = status.State + ": " + status.Text;
			if (!status.IsRunning())
			{
				m_timer.Stop();
				button_next.Enabled = true;
			}
		}
	}
}
