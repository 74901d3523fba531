using System;
using System.Windows.Forms;
using TELLERA.Components;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.StorageManagementUtil.UI;

namespace TELLERA.StorageManagementUtil
{
    /// <summary>
    /// Start of the storage management utility: the core's components, the Exchange directory and
    /// mailbox providers (configured by the Sync Manager), and the wizard.
    /// </summary>
    public static class StorageManagementUtilApp
    {
        private static readonly Options s_options = new Options();

        public static Options Options
        {
            get { return s_options; }
        }

        public static ComponentContext Context { get; private set; }

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(CreateWizard());
        }

        public static StorageManagementUtilWizard CreateWizard()
        {
            Context = ComponentContext.newInstance();
            Options.DirectoryProviderID = ProviderConfigUtils.FindProvider("Exchange", SyncType.Directory, "email").ID;
            Options.MailboxProviderID = ProviderConfigUtils.FindProvider("Exchange", SyncType.Mailbox, "email").ID;
            return new StorageManagementUtilWizard();
        }

        public static IDirectorySyncProvider GetDirectoryProvider()
        {
            return Context.synchronizationComponent.ProviderManager.GetCompatibleProvider(Options.DirectoryProviderID, SyncType.Directory) as IDirectorySyncProvider;
        }

        public static IMailboxSyncProvider GetMailboxProvider()
        {
            return Context.synchronizationComponent.ProviderManager.GetCompatibleProvider(Options.MailboxProviderID, SyncType.Mailbox) as IMailboxSyncProvider;
        }
    }
}
