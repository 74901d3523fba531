using System;
using System.Windows.Forms;
using TELLERA.Components.Config;

namespace TELLERA.SyncManager.Console.SetupWizard
{
	/// <summary>
	/// Registers this SyncManager with the Datacenter under an organisation name, as the primary
	/// SyncManager or as a secondary one.
	/// </summary>
	public class SyncManagerRegistrationWizardForm : WizardRootForm
	{
		private readonly TextBox text_orgName = new TextBox { Left = 120, Top = 0, Width = 250 };
		private readonly CheckBox check_primary = new CheckBox { Text = "Primary SyncManager", Left = 120, Top = 30, Width = 250, Checked = true };

		public SyncManagerRegistrationWizardForm() : base("Registration")
		{
			Body.Controls.Add(new Label { Text = "Organisation:", Left = 0, Top = 3 });
			Body.Controls.AddRange(new Control[] { text_orgName, check_primary });
			text_orgName.Text = componentContext.registrationComponent.LocalRegistration.OrgName;
		}

		protected override bool OnNext()
		{
			bool registered;
			try
			{
				registered = componentContext.registrationComponent.RegisterSyncManager(check_primary.Checked, text_orgName.Text);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Registration", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			if (!registered)
			{
				MessageBox.Show(this, "SyncManager could not be registered.", "Registration", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			ConfigManager.Instance.SetValue<int>("SYNC_MANAGER_COMPONENT", "IsPrimary", check_primary.Checked ? 1 : 0);
			return true;
		}
	}
}
