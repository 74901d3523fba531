namespace TELLERA.Components.Synchronization.Directory.LotusNotes
{
	/// <summary>
	/// Base of the Notes providers: keeps their configuration as a NotesProviderConfig.
	/// </summary>
	public abstract class NotesSyncProvider : SyncProviderBase
	{
		protected NotesProviderConfig m_config;

		public override void Initialize(IProviderManager pm, ProviderDesc desc, ProviderConfig config)
		{
			base.Initialize(pm, desc, config);
			m_config = (NotesProviderConfig) config;
		}

		/// <summary>
		/// A configuration needs the Domino server to work with.
		/// </summary>
		public override string ValidateConfiguration(ProviderConfig config)
		{
			NotesProviderConfig notesConfig = config as NotesProviderConfig;
			if (notesConfig == null || string.IsNullOrEmpty(notesConfig.DominoServer))
				return "The name of a Domino server is required.";
			return null;
		}
	}
}
