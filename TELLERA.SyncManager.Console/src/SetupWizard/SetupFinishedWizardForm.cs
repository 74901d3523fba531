namespace TELLERA.SyncManager.Console.SetupWizard
{
	/// <summary>
	/// Ends the setup: Finish marks SyncManager as configured.
	/// </summary>
	public class SetupFinishedWizardForm : WizardRootForm
	{
		public SetupFinishedWizardForm() : base("Finished")
		{
			AddText("SyncManager is set up.", 0);
		}

		protected override bool OnNext()
		{
			SyncManagerConfigurationData config = ApplicationState.LoadSyncManagerConfigurationData();
			config.IsConfigured = 1;
			ApplicationState.SaveSyncManagerConfigurationData(config);
			return true;
		}
	}
}
