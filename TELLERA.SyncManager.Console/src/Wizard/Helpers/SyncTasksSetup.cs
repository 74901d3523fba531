/*
 * Writes the wizard's choices into the SyncManager's provider configurations and task definitions,
 * and then checks that Exchange Web Services can be reached. SyncJobs calls Setup on a background
 * thread. It configures the directory provider and saves the directory task with its schedules,
 * then sets up the mailbox provider, the contacts task and the calendar task, and finally runs the
 * EWS validation. Each step reads and writes the shared ConfigurationData, so provider IDs set in
 * earlier steps, such as the directory and contacts ProviderIDs, feed the later steps. The
 * outcomes are collected into one SyncTasksSetupResult whose Result is false if any step failed.
 */
using log4net;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Directory.Exchange;
using TELLERA.EWS.Synchronization;
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using TELLERA.SyncManager.Core;
using IProviderManager = TELLERA.Components.Synchronization.IProviderManager;
using System.Threading.Tasks;
using System;

namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    /// <summary>
    /// SyncJobs branches on Result: true leads to running the sync tasks, false records an EWS
    /// validation failure.
    /// </summary>
    public class SyncTasksSetupResult
    {
        public bool Result;
        public string Message;
    }

    /// <summary>
    /// Driver to schedule items such as the contacts or calendar sync using data from class ConfigurationData
    /// </summary>
    public class SyncTasksSetup
    {
        ApplicationState applicationState;
        ConfigurationData wizardState;
        IProviderManager providerManager;
        IEwsAutodiscoveryManager autodiscoveryManager;
        readonly ILog logger = LogManager.GetLogger(typeof(SyncTasksSetup));
        private SyncTasksSetupResult result;

        public SyncTasksSetup(ConfigurationData configData)
        {
            this.applicationState = ApplicationState.getInstance();
            this.wizardState = configData;
            // Providers are loaded, created, saved and deleted through the component context's
            // ProviderManager here; SetupDirectoryTask uses the client's ProviderManager instead.
            this.providerManager = applicationState.componentContext.synchronizationComponent.ProviderManager;
            this.autodiscoveryManager = applicationState.SyncManagerClient.EwsAutodiscoveryManager;
            this.result = new SyncTasksSetupResult();
        }

        /// <summary>
        /// Each step's outcome is combined into Result, so a failure in any step fails the setup.
        /// All steps still run in order because later steps read the provider IDs they store.
        /// </summary>
        public SyncTasksSetupResult Setup()
        {
            this.result.Result = SetupDirectoryProvider();
            // SetupDirectoryTask sits left of the && so it is called even when the provider step
            // failed; for example, false from the provider and true from the task still give
            // false.
            this.result.Result = SetupDirectoryTask() && this.result.Result;
            this.result.Result = SetupMailboxTasks() && this.result.Result;
            return this.result;
        }

        #region Directory Setup
        private bool SetupDirectoryProvider()
        {
            // The directory provider is found by the wizard's system type, and
            // GetProviderConfigFor then loads its stored config or creates a new one.
            var providerDesc = applicationState.ProviderConfigUtils.FindProvider(wizardState.SystemType, "email", SyncType.Directory);
            var config = GetProviderConfigFor(providerDesc.ID);
            if (config == null)
            {
                return false;
            }

            // The cast throws InvalidCastException if the found provider's config is not an
            // E2KDirectoryProviderConfig.
            var directoryConfig = (E2KDirectoryProviderConfig) config;
            directoryConfig.Server = wizardState.DirectoryProvider.DomainController;
            directoryConfig.MaxResults = wizardState.DirectoryProvider.MaxResults;
            directoryConfig.Port = wizardState.DirectoryProvider.Port;
            directoryConfig.UseGCQuery = false;
            // An empty or null Domains value leaves the config's existing TreeString unchanged.
            if (!String.IsNullOrEmpty(wizardState.DirectoryProvider.Domains))
            {
                directoryConfig.TreeString = wizardState.DirectoryProvider.Domains;
            }

            return applicationState.ProviderConfigUtils.SaveNewProviderConfig(directoryConfig, wizardState.DirectorySync.Task);
        }
        #endregion

        #region Mailbox Setup
        private bool SetupMailboxTasks()
        {
            // Setup failures are logged here and fail the result, as does the EWS validation.
            bool success = true;
            // The provider, contacts and calendar steps each run whatever the others return, so
            // every failure gets its own log entry.
            if (!SetupMailboxProvider())
            {
                logger.Error("Error setting up the Mailbox provider");
                success = false;
            }
            if (!SetupContactsSync())
            {
                logger.Error("Error setting up the contacts sync task");
                success = false;
            }

            if (!SetupCalendarSync())
            {
                logger.Error("Error setting up the calendar sync task");
                success = false;
            }

            // Validation runs even after a setup failure. A failed validation returns false at
            // once, while setup failures alone reach the last return as false.
            var emailRetriever = new UserEmailRetriever();
            var validation = new EwsConnectionValidation(emailRetriever, new ServiceDelegatedEwsConnectionValidator(autodiscoveryManager));
            if (! validation.Validate())
            {
                logger.Error("Failed to validate connectivity to Exchange Web Services");
                return false;
            }
            return success;
        }

        private bool SetupMailboxProvider()
        {
            var providerDesc = applicationState.ProviderConfigUtils.FindProvider(wizardState.SystemType, "email", SyncType.Mailbox);
            // For a new config, ProviderID comes from CreateProviderConfig; below it becomes the
            // contacts and possibly the calendar provider.
            var config = GetProviderConfigFor(providerDesc.ID);
            if (config == null)
            {
                return false;
            }

            var providerId = config.ProviderID;
            var configEditor = (EWSProviderConfigEditor)applicationState.ProviderConfigUtils.InitProviderConfigEditor(providerDesc);

            //  remove the old provider if it was used
            var oldProviderID = wizardState.ContactsSync.Task.ProviderID;
            // The old ID is read before the contacts ProviderID is overwritten below. The null
            // check comes first so Length is never read on null, and an empty or unchanged ID
            // deletes nothing.
            if (oldProviderID != null && oldProviderID != providerId && oldProviderID.Length > 0)
            {
                providerManager.DeleteProviderConfig(oldProviderID);
            }

            // When the save fails, the tasks' provider IDs are left as they were and the step
            // fails.
            if (!providerManager.SaveProviderConfig(providerId, config))
            {
                logger.Error("Unable to save configuration");
                return false;
            }
            wizardState.ContactsSync.Task.ProviderID = providerId;
            // Capability flags decide which tasks use the new provider. With PC_ADDRESSBOOK the
            // calendar task shares it and points at the directory provider. With PC_MAILBOX the
            // contacts task keeps it; otherwise its ProviderID is cleared, so SetupContactsSync
            // skips the contacts task. For example, flags with only PC_MAILBOX keep contacts and
            // leave the calendar ProviderID as it was.
            if ((providerDesc.Capabilities & ProviderCaps.PC_ADDRESSBOOK) != 0)
            {
                wizardState.CalendarSync.Task.ProviderID = wizardState.ContactsSync.Task.ProviderID;
                ((CalendarTaskParameters)wizardState.CalendarSync.Task.Parameters).DirectoryProviderID = wizardState.DirectorySync.Task.ProviderID;
            }
            if ((providerDesc.Capabilities & ProviderCaps.PC_MAILBOX) != 0)
            {
                ((ContactTaskParameters)wizardState.ContactsSync.Task.Parameters).DirectoryProviderID = wizardState.DirectorySync.Task.ProviderID;
            }
            else
            {
                wizardState.ContactsSync.Task.ProviderID = null;
            }
            return true;
        }

        /// <summary>
        /// Each schedule is copied from the one already shifted, so contacts start one shift after
        /// the directory and calendar two shifts after it, and both are forced on even when the
        /// directory schedule is off.
        /// </summary>
        private void ScheduleJobsOneHourApart()
        {
            wizardState.DirectorySchedule.CopyTo(wizardState.ContactsSchedule);
            wizardState.ContactsSchedule.IsScheduled = true; //force contacts to be scheduled on
            wizardState.ContactsSchedule.AddOneHourToStartTime();
            wizardState.ContactsSchedule.CopyTo(wizardState.CalendarSchedule);
            wizardState.CalendarSchedule.IsScheduled = true;
            wizardState.CalendarSchedule.AddOneHourToStartTime();
        }

        private void DisableDirectorySyncForSecondaryMode()
        {
            // False only for a secondary instance in distributed mode: isPrimary 0 with
            // DistributedSync 1 gives false, while isPrimary 1 or DistributedSync 0 gives true.
            // SyncJobs.ExecuteSyncTasks uses the same test to skip running the directory task.
            var runDirectorySync = !(wizardState.DistributedSyncData.isPrimary != 1 && wizardState.DistributedSyncData.DistributedSync == 1);
            wizardState.DirectorySchedule.IsScheduled = runDirectorySync;
        }

        private bool SetupDirectoryTask()
        {
            // Runs before the directory schedule's IsScheduled is set, so the contacts and
            // calendar copies start from the directory schedule as the wizard left it.
            ScheduleJobsOneHourApart();

            DisableDirectorySyncForSecondaryMode();

            wizardState.DirectorySync.Task.ID = applicationState.DirectoryTaskId;
            var registration = applicationState.componentContext.registrationComponent.LocalRegistration;
            // Task names are the registered organisation name plus a suffix; for example, an
            // OrgName of Example Org gives Example Org Directory.
            wizardState.DirectorySync.Task.Name = registration.OrgName + " Directory";
            wizardState.DirectorySync.Task.ImplTypeName = typeof(DirectorySyncTask).FullName;
            wizardState.DirectorySync.Task.ParamsTypeName = typeof(DirectoryTaskParameters).FullName;

            ITaskManager taskManager = applicationState.SyncManagerClient.TaskManager;
            // Only this save decides success. The mailbox visibility flags saved below do not
            // change it, and a missing provider config skips them.
            bool success = (taskManager.SaveTask(wizardState.DirectorySync.Task) != null);
            IProviderManager providerManager = applicationState.SyncManagerClient.ProviderManager;
            ProviderConfig provider = providerManager.LoadProviderConfig(wizardState.DirectorySync.Task.ProviderID);
            if (provider != null)
            {
                E2KDirectoryProviderConfig directoryProvider = (E2KDirectoryProviderConfig) provider;
                directoryProvider.SyncDisabledMailbox = wizardState.DirectoryProvider.SyncDisabledMailboxes;
                directoryProvider.SyncHiddenMailbox = wizardState.DirectoryProvider.SyncHiddenMailboxes;
                providerManager.SaveProviderConfig(wizardState.DirectorySync.Task.ProviderID, directoryProvider);
            }
            return success;
        }

        private bool SetupContactsSync()
        {
            // Null here comes from SetupMailboxProvider clearing it for a provider without
            // PC_MAILBOX; the contacts task is then not saved and the step counts as success.
            if (wizardState.ContactsSync.Task.ProviderID == null)
            {
                return true; //user chose this option not too
            }
            wizardState.ContactsSync.Task.ID = applicationState.ContactsTaskId;
            var registration = applicationState.componentContext.registrationComponent.LocalRegistration;
            wizardState.ContactsSync.Task.Name = registration.OrgName + " Contacts";
            wizardState.ContactsSync.Task.ImplTypeName = typeof(ContactSyncTask).FullName;
            wizardState.ContactsSync.Task.ParamsTypeName = typeof(ContactTaskParameters).FullName;
            ContactTaskParameters contactParams = (ContactTaskParameters)wizardState.ContactsSync.Task.Parameters;
            contactParams.DirectoryProviderID = wizardState.DirectorySync.Task.ProviderID;
            ITaskManager taskManager = applicationState.SyncManagerClient.TaskManager;
            return (taskManager.SaveTask(wizardState.ContactsSync.Task) != null);
        }

        private bool SetupCalendarSync()
        {
            // Null skips the calendar task; SetupMailboxProvider sets this ID only when the
            // mailbox provider has PC_ADDRESSBOOK.
            if (wizardState.CalendarSync.Task.ProviderID == null)
            {
                return true; //user chose this option
            }
            wizardState.CalendarSync.Task.ID = applicationState.CalendarTaskId;
            var registration = applicationState.componentContext.registrationComponent.LocalRegistration;
            wizardState.CalendarSync.Task.Name = registration.OrgName + " Calendar";
            wizardState.CalendarSync.Task.ImplTypeName = typeof(CalendarSyncTask).FullName;
            wizardState.CalendarSync.Task.ParamsTypeName = typeof(CalendarTaskParameters).FullName;
            CalendarTaskParameters calendarParams = (CalendarTaskParameters)wizardState.CalendarSync.Task.Parameters;
            calendarParams.DirectoryProviderID = wizardState.DirectorySync.Task.ProviderID;
            ITaskManager taskManager = applicationState.SyncManagerClient.TaskManager;

            // The Outlook auth task is created only when the customer has Outlook client support
            // and no task exists under OutlookAuthTaskId; an existing task is left untouched.
            if (applicationState.componentContext.registrationComponent.CustomerCapabilities != null && applicationState.componentContext.registrationComponent.CustomerCapabilities.HasOutlookClientSupport)
            {
                ITaskCollection taskCollection = taskManager.Tasks;
                var outlookTask = taskCollection[applicationState.OutlookAuthTaskId];
                if (outlookTask == null)
                {
                    outlookTask = new TaskDesc();
                    outlookTask.ImplTypeName = typeof(OutlookAuthSyncTask).FullName;
                    outlookTask.ParamsTypeName = typeof(OutlookAuthTaskParameters).FullName;
                    OutlookAuthTaskParameters parameters = new OutlookAuthTaskParameters();
                    outlookTask.Parameters = parameters;
                    outlookTask.ProviderID = wizardState.ContactsSync.Task.ProviderID;
                    outlookTask.ID = parameters.OutlookTaskName;
                    outlookTask.Name = parameters.OutlookTaskName;
                    // The Outlook auth schedule follows the calendar task's schedule, with one
                    // more shift added.
                    wizardState.CalendarSync.Task.Schedule.CopyTo(outlookTask.Schedule);
                    outlookTask.Schedule.AddOneHourToStartTime();
                    // A failed save here is only logged; the step's result depends on the calendar
                    // task save alone.
                    if (taskManager.SaveTask(outlookTask) == null)
                    {
                        string OutlookAuthTask_InvalidConfig = "Unable to save the OutlookAuth task.";
                        logger.Error(OutlookAuthTask_InvalidConfig);
                    }
                }
            }
            return (taskManager.SaveTask(wizardState.CalendarSync.Task) != null);
        }

        private ProviderConfig GetProviderConfigFor(string providerId)
        {
            // Loading first reuses a stored configuration, and a new one is created only when none
            // is stored; null reaches the callers only if creation also yields null.
            ProviderConfig providerConfig = providerManager.LoadProviderConfig(providerId);
            if (providerConfig == null)
            {
                providerConfig = providerManager.CreateProviderConfig(providerId);
            }
            return providerConfig;
        } 
        #endregion

    }
}
