namespace TELLERA.Recovery.UI
{
	using System.Collections;

	/// <summary>Lists the recovery archives of the customer this machine is registered for.</summary>
	public class ActivationArchiveSelector : ArchiveSelector
	{
		protected override ICollection getIndexFiles()
		{
			return Context.Components.recoveryComponent.ListIndexFiles();
		}
	}
}
