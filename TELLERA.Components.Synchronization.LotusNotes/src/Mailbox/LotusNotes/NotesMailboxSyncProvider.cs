/*
 * Provides per-user Lotus Notes mailbox sessions on top of the Notes provider base. Initialize
 * must run before ConnectToMailbox. When the mailbox settings ask to reuse the directory settings,
 * Initialize copies the Domino server and password from the saved "Notes.Directory" configuration.
 * ConnectToMailbox opens a Domino session with the configured password and pairs it with the user.
 * ValidateConfiguration skips the base checks in that reuse mode.
 */
using System;
using System.IO;
using System.Timers;
using System.Windows.Forms;
using TELLERA.Components;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Directory.LotusNotes;

namespace TELLERA.Components.Synchronization.Mailbox.LotusNotes
{
	public class NotesMailboxSyncProvider : NotesSyncProvider, IMailboxSyncProvider
	{
		/// Tracks whether dispose has been called
		private bool m_isDisposed = false;

		public void ThreadInitialize()
		{
		}

		public void ThreadUninitialize()
		{
		}

		public override void Initialize(IProviderManager pm, ProviderDesc desc, ProviderConfig config)
		{
			base.Initialize(pm, desc, config);

			// m_config must be a NotesMailboxProviderConfig; with any other type the cast gives
			// null and this line throws.
			if(( m_config as NotesMailboxProviderConfig ).UseDirectoryConfig)
			{
				NotesProviderConfig config_directory = ProviderManager.LoadProviderConfig("Notes.Directory") as NotesProviderConfig;
				if(config_directory==null)
				{
					throw new ApplicationException("Lotus Notes mailbox provider requires directory provider to be configured.");
				}

				// Replaces the server and password held in the mailbox configuration, so later
				// sessions use the directory's values.
				m_config.DominoServer  = config_directory.DominoServer;
				m_config.Password      = config_directory.Password;
			}
		}

		public IMailboxSyncSession ConnectToMailbox(UserAccount user)
		{
			NotesMailboxSyncSession session = null;

			// Failures while creating or initializing the Domino session are logged, and the
			// method returns null instead of throwing, so callers must check for null.
			try
			{
				Domino.NotesSessionClass s = new Domino.NotesSessionClass();
				s.Initialize(m_config.Password);
				session = new NotesMailboxSyncSession(s, user, m_config.Password);
			}
			catch(Exception x)
			{ 
				log.Error("Error getting NotesSession",x);
			}
			
			return session;
		}

		public override string ValidateConfiguration(ProviderConfig config)
		{
			if((config as NotesMailboxProviderConfig).UseDirectoryConfig)
			{
				// Returns null without running the base checks, because the server and password
				// come from the directory configuration.
				return null;
			}
			return base.ValidateConfiguration(config);
		}

		public bool CheckUserAgainstConfiguredMAPIProfile(UserAccount user, ref string message)
		{
			return false;
		}

		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool isDiposing)
		{
			// Only the first call sets the flag; later calls return at once.
			if ( m_isDisposed )
				return;
			m_isDisposed = true;
		}

		~NotesMailboxSyncProvider()
		{
			Dispose(false);
		}
		#endregion

		static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(NotesMailboxSyncProvider));
	}
}
