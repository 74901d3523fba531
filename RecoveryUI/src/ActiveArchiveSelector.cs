namespace TELLERA.Recovery.UI
{
	using System.Collections;

	using TELLERA.Components.Recovery;

	/// <summary>Lists the active mailbox's recovery archives that the signed-in user may open.</summary>
	public class ActiveArchiveSelector : ArchiveSelector
	{
		protected override ICollection getIndexFiles()
		{
			return Context.Components.recoveryComponent.listAvailableIndexFiles(Context.Options.Username, Context.Options.Password, RecoveryArchive2.TYPE_RECOVERY.ToString());
		}
	}
}
