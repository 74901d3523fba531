using TELLERA.SyncManager.Console.Wizard.ViewModels;
using TELLERA.SyncManager.Core;

namespace TELLERA.SyncManager.Console.Wizard
{
    /// <summary>
    /// What the wizard's panes collect and hand on: the sign-in, the directory provider's
    /// settings, the three default sync tasks with their schedules, and the outcome of their run.
    /// </summary>
    public class ConfigurationData
    {
        public string UserName;
        public string Password;
        public bool NeedToLogin;
        public bool AuthenticationFailed;
        public bool SyncManagerIsRegisteredOnAnotherServer;
        public string OtherServerWhereSyncManagerIsRegistered;

        /// <summary>
        /// The system whose email providers are set up: the directory provider is an Exchange
        /// directory (E2KDirectoryProviderConfig).
        /// </summary>
        public string SystemType = "Exchange";

        public DirectoryProviderData DirectoryProvider = new DirectoryProviderData();
        public DistributedMailboxSyncData DistributedSyncData = new DistributedMailboxSyncData();

        public SyncTask DirectorySync = new SyncTask { FiendlyName = "Directory" };
        public SyncTask ContactsSync = new SyncTask { FiendlyName = "Contacts" };
        public SyncTask CalendarSync = new SyncTask { FiendlyName = "Calendar" };

        public SyncStatus SynchronizationStatus;
        public int EWSValidationAttemptCount;

        public ScheduleData DirectorySchedule { get { return DirectorySync.Task.Schedule; } }
        public ScheduleData ContactsSchedule { get { return ContactsSync.Task.Schedule; } }
        public ScheduleData CalendarSchedule { get { return CalendarSync.Task.Schedule; } }

        /// <summary>
        /// Takes the default directory, contacts and calendar tasks from the service, or new ones
        /// where none is saved yet, and the distributed sync settings.
        /// </summary>
        public void InitializeSyncTaskDefinitions()
        {
            ApplicationState appState = ApplicationState.getInstance();
            ITaskCollection tasks = appState.SyncManagerClient.TaskManager.Tasks;
            DirectorySync.Task = tasks[appState.DirectoryTaskId] ?? new TaskDesc();
            if (DirectorySync.Task.Parameters == null)
                DirectorySync.Task.Parameters = new DirectoryTaskParameters();
            ContactsSync.Task = tasks[appState.ContactsTaskId] ?? new TaskDesc();
            if (ContactsSync.Task.Parameters == null)
                ContactsSync.Task.Parameters = new ContactTaskParameters();
            CalendarSync.Task = tasks[appState.CalendarTaskId] ?? new TaskDesc();
            if (CalendarSync.Task.Parameters == null)
                CalendarSync.Task.Parameters = new CalendarTaskParameters();
            DistributedSyncData = ApplicationState.LoadDistributedSync();
        }

        /// <summary>
        /// The directory provider's settings: domain controller, domain trees (";"-separated),
        /// LDAP port, page size, and which mailboxes are synchronised.
        /// </summary>
        public class DirectoryProviderData
        {
            public string DomainController;
            public string Domains = string.Empty;
            public int Port = PortsAndProtocolsViewModel.LdapPort;
            public int MaxResults = 1000;
            public bool SyncDisabledMailboxes;
            public bool SyncHiddenMailboxes;
        }
    }
}
