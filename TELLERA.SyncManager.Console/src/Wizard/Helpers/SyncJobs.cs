using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using TELLERA.SyncManager.Core;

namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    /// <summary>
    /// This class drives the top level orchestration of the background jobs of the synchronization page.
    /// 
    /// 1. LaunchBackgroundWork sets up the sync tasks and validates the connection to Exchange Web Services
    /// 2. if the validation fails, the failure is recorded and the wizard moves on to the next page
    /// 3. otherwise LaunchSyncTasks runs the directory, contacts and calendar sync tasks one after the other
    /// 4. after the sync tasks complete, the overall result is recorded and the wizard moves on to the next page
    /// </summary>
    public class SyncJobs
    {
        SyncProgressViewModel model;
        IMainWindow mainWindow;
        /// <summary>
        /// Constructor, takes the ViewModel and the main window, the ViewModel is used to keep track of the state of the UI for data binding so every time the UI
        /// is updated silently in background the user can see the change.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="mainWindow"></param>
        public SyncJobs(SyncProgressViewModel model, IMainWindow mainWindow)
        {
            this.model = model;
            this.mainWindow = mainWindow;
        }

        /// <summary>
        /// Calling this starts the background jobs.  After the background jobs complete they should call back into this form.
        /// </summary>
        public void LaunchBackgroundWork()
        {
            // The continuation runs on the UI synchronization context, so the view model and the
            // wizard navigation are only touched from the UI thread. This only holds if
            // LaunchBackgroundWork is itself called from the UI thread.
            Task.Run(() => SetupSyncTasks(ref model)).ContinueWith(parent => {
                // SetupSyncTasks returns SyncTasksSetupResult, which is not a Task, so Task.Run
                // gives a Task<SyncTasksSetupResult>. parent.Result is the setup result and
                // .Result is its bool flag.
                if (parent.Result.Result)
                {
                    this.model.EWSValidationState = BackgroundJobStatus.Complete;
                    LaunchSyncTasks();
                } else {
                    // A failed validation sets the state back to Pending, not Failed, so the page
                    // can be shown again. The attempt count is kept in ConfigData so that later
                    // pages can tell how many times validation was tried.
                    this.model.EWSValidationState = BackgroundJobStatus.Pending;
                    this.mainWindow.ConfigData.SynchronizationStatus = SyncStatus.EWSValidationFailed;
                    this.mainWindow.ConfigData.EWSValidationAttemptCount += 1;
                    this.mainWindow.ForceNext();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void LaunchSyncTasks()
        {
            Task.Run(() => ExecuteSyncTasks(ref model))
               .ContinueWith(parent => {
                   this.model.SyncState = BackgroundJobStatus.Complete;

                   // The outcome counts as success only if all three tasks report Success. A task
                   // skipped because it had already succeeded still counts as Success.
                   if (mainWindow.ConfigData.DirectorySync.Result == SyncTaskResult.Success &&
                       mainWindow.ConfigData.ContactsSync.Result == SyncTaskResult.Success &&
                       mainWindow.ConfigData.CalendarSync.Result == SyncTaskResult.Success)
                   {
                       mainWindow.ConfigData.SynchronizationStatus = SyncStatus.SyncSuccess;
                   }
                   else
                   {
                       mainWindow.ConfigData.SynchronizationStatus = SyncStatus.SyncFailed;
                   }
                   mainWindow.ForceNext();
               }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        
        /// <summary>
        /// The model is passed by ref but is only written through, never reassigned, so the ref has
        /// no effect here.
        /// </summary>
        private SyncTasksSetupResult SetupSyncTasks(ref SyncProgressViewModel model)
        {
            model.Progress = 10;
            model.EWSValidationState = BackgroundJobStatus.Running;
            SyncTasksSetup tasksSetup = new SyncTasksSetup(mainWindow.ConfigData);
            return tasksSetup.Setup();
        }

        private void ExecuteSyncTasks(ref SyncProgressViewModel model)
        {
            model.SyncState = BackgroundJobStatus.Running;
            
            model.Progress = 25;
            // Directory sync runs on a primary instance or when distributed sync is off. On a
            // secondary it is marked Success without running, so the overall result is not pulled
            // down to SyncFailed.
            if (mainWindow.ConfigData.DistributedSyncData.isPrimary == 1 || mainWindow.ConfigData.DistributedSyncData.DistributedSync != 1)
            {
                // Skipping a task that already shows Success lets a retry run only the tasks that
                // failed.
                if (ShouldRunTask(mainWindow.ConfigData.DirectorySync))
                {
                    RunTask(model, mainWindow.ConfigData.DirectorySync);
                    mainWindow.ConfigData.DirectorySync.ResultText = MessageFromDatacenter.BeautifyDirectorySyncStatus(mainWindow.ConfigData.DirectorySync.ResultText);
                }
            } else
            {
                mainWindow.ConfigData.DirectorySync.Result = SyncTaskResult.Success;
                mainWindow.ConfigData.DirectorySync.ResultText = "Not executed on secondary SyncManager";
            }
            model.Progress = 60;
            if (ShouldRunTask(mainWindow.ConfigData.ContactsSync))
            {
                RunTask(model, mainWindow.ConfigData.ContactsSync);
                mainWindow.ConfigData.ContactsSync.ResultText = MessageFromDatacenter.BeautifyContactsSyncStatus(mainWindow.ConfigData.ContactsSync.ResultText);
            }
            model.Progress = 80;
            if (ShouldRunTask(mainWindow.ConfigData.CalendarSync))
            {
                RunTask(model, mainWindow.ConfigData.CalendarSync);
                mainWindow.ConfigData.CalendarSync.ResultText = MessageFromDatacenter.BeautifyCalendarSyncStatus(mainWindow.ConfigData.CalendarSync.ResultText);
            }
            model.Progress = 100;
            // The pause keeps the 100% progress visible before the continuation moves the wizard
            // to the next page.
            System.Threading.Thread.Sleep(500);
        }
        private void RunTask(SyncProgressViewModel model, SyncTask syncTaskConfiguration)
        {
            SyncTaskExecution taskToExecute = new SyncTaskExecution(this.mainWindow.AppState.SyncManagerClient.TaskManager, model, syncTaskConfiguration);
            model.CurrenTask = syncTaskConfiguration.FiendlyName;
            taskToExecute.Execute();
        }
        /// <summary>
        /// Every result other than Success runs again, including Unknown and Failure.
        /// </summary>
        private bool ShouldRunTask(SyncTask syncTaskConfiguration)
        {
            return syncTaskConfiguration.Result != SyncTaskResult.Success;
        }
    }
}
