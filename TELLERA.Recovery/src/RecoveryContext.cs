using System;
using System.Text;
using TELLERA.Components;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.Recovery
{
    /// <summary>
    /// What one run of the recovery holds: the settings, the core's components, the session the
    /// wizard fills in and the providers chosen for it. The archive and its directory are in
    /// RecoveryContext.Archive.cs.
    /// </summary>
    public partial class RecoveryContext
    {
        private static RecoveryContext s_instance;

        public static RecoveryContext Instance
        {
            get { return s_instance ?? (s_instance = new RecoveryContext()); }
        }

        private RecoveryContext()
        {
            Options = new Options();
            Components = ComponentContext.newInstance();
            Session = new RecoverySession();
        }

        public Options Options { get; private set; }
        public ComponentContext Components { get; private set; }
        public RecoverySession Session { get; set; }
        public string DirectoryProviderId { get; set; }
        public string MailboxProviderId { get; set; }
        public bool BriefAnalyze { get; set; }

        public IDirectorySyncProvider GetDirectoryProvider()
        {
            return Components.synchronizationComponent.ProviderManager.GetCompatibleProvider(DirectoryProviderId, SyncType.Directory) as IDirectorySyncProvider;
        }

        public IMailboxSyncProvider GetMailboxProvider()
        {
            return Components.synchronizationComponent.ProviderManager.GetCompatibleProvider(MailboxProviderId, SyncType.Mailbox) as IMailboxSyncProvider;
        }

        /// <summary>
        /// The signed-in user's credentials as an HTTP Basic Authorization value, for the downloads.
        /// </summary>
        public string GetHttpRequestAuthenticationHeader()
        {
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Options.Username + ":" + Options.Password));
        }
    }
}
