using System.Windows.Forms;
using TELLERA.SyncManager.Console.Main;
using TELLERA.SyncManager.Core;

namespace TELLERA.SyncManager.Console.SetupWizard
{
	/// <summary>
	/// Sets when the directory synchronisation runs, through the console's schedule editor.
	/// </summary>
	public class DirectoryScheduleWizardForm : WizardRootForm
	{
		public DirectoryScheduleWizardForm() : base("Directory schedule")
		{
			Label label_schedule = AddText("", 0);
			Button button_schedule = new Button { Text = "Schedule...", Left = 0, Top = 50, Width = 100 };
			button_schedule.Click += delegate
			{
				TaskDesc task = applicationState.SyncManagerClient.TaskManager.Tasks[applicationState.DirectoryTaskId];
				if (task == null)
				{
					MessageBox.Show(this, "The directory synchronisation task is not configured.", "Schedule", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				using (EditScheduleForm form = new EditScheduleForm(new UIOptions(task, "Directory", null, false)))
				{
					form.ShowDialog(this);
				}
				label_schedule.Text = "Directory synchronisation: " + task.Schedule;
			};
			Body.Controls.Add(button_schedule);
		}
	}
}
