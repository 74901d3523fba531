namespace TELLERA.SyncManager.Console.SetupWizard
{
	/// <summary>
	/// Tells that the next step runs the directory synchronisation once, now.
	/// </summary>
	public class ManualRunInfoWizardForm : WizardRootForm
	{
		public ManualRunInfoWizardForm() : base("Manual run")
		{
			AddText("Next runs the directory synchronisation once now, to check the configuration.", 0);
		}
	}
}
