/*
 * Resets one sync task's saved status and bounces the SyncManager Windows service, then restarts
 * this console. The public ResetTask maps a task ID, via the shared ApplicationState singleton, to
 * a name fragment. The private overload finds a task whose name contains that fragment and asks
 * the user to confirm. It then builds a status with serial zero and state New, unregisters the
 * client and stops the service. Finally it saves the status to configuration, starts the service
 * and restarts the application.
 */
using TELLERA.Components.Config;
using log4net;
using System;
using System.Linq;
using System.Windows.Forms;

using TELLERA.SyncManager.Core;
using System.ServiceProcess;
using System.Threading;

using TELLERA.Components.Config;


namespace TELLERA.SyncManager.Console.Main
{
    public static class ResetSync
    {
        private static readonly log4net.ILog s_log = LogManager.GetLogger(typeof(ResetSync));
        private static string m_missingSyncMgr = "Could not find the SyncManager Service. The TELLERA hasn't been installed properly. Please uninstall and reinstall.";
        private static string m_unableToStartSyncMgr = "The service could not be started. Check the Event Viewer's Application Log for additional information.";

        /// <summary>
        /// Name fragments that the private ResetTask matches case-insensitively as substrings of
        /// task names.
        /// </summary>
        private static String DirectoryTaskName = "Directory";
        private static String CalendarTaskName = "Calendar";
        private static String ContactTaskName = "Contact";
        private static String RimTaskName = "Rim";
        private static String OutlookAuthTaskName = "Outlook";
       

        public static void ResetTask(TaskDesc task)
        {
          
            try
            {
                ApplicationState state = ApplicationState.getInstance();

                // IDs are compared in this order and the first match wins; an ID matching none
                // only shows an informational message and changes nothing.
                if (task.ID.Equals(state.DirectoryTaskId))
                {
                    ResetTask(DirectoryTaskName);
                }
                else if (task.ID.Equals(state.CalendarTaskId))
                {

                    ResetTask(CalendarTaskName);

                }
                else if (task.ID.Equals(state.ContactsTaskId))
                {

                    ResetTask(ContactTaskName);

                }
                else if (task.ID.Equals(state.RimTaskId))
                {

                    ResetTask(RimTaskName);

                }
                else if (task.ID.Equals(state.OutlookAuthTaskId))
                {

                    ResetTask(OutlookAuthTaskName);
                }
                else
                {
                    MessageBox.Show("Not applicable for this task. Task name = " + task.ID, "SyncManager", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                
            }
            catch (Exception e)
            {
                // Exceptions from lookup, dialogs or service control are logged here and
                // swallowed, so the caller never sees them.
                ResetSync.s_log.Error("Error trying to reset task", e);
            }
        }

        private static void ResetTask(String nameContains)
        {

            ApplicationState state = ApplicationState.getInstance();
            ITaskManager taskMgr = state.SyncManagerClient.TaskManager;
            TaskDesc canTask = null;

            // There is no break, so when several names contain the fragment the last one in Tasks
            // is chosen; with tasks "Contact A" then "Contact B", "Contact B" is reset.
            foreach (TaskDesc task in taskMgr.Tasks)
            {
                if (task.Name.ToLowerInvariant().Contains(nameContains.ToLowerInvariant()))
                {
                    canTask = task;
                }
            }

            if (canTask == null)
            {
                MessageBox.Show("Unable to find SyncManager task: " + nameContains, "SyncManager", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            DialogResult result = MessageBox.Show("This action will reset the task, and restart the service.  Any currently running tasked will be stopped. Do you wish to procced?", "SyncManager", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (result == DialogResult.No)
            {
                return;
            }

            // The status is fetched while the service still runs and is only changed locally here;
            // it is persisted later, after the service has stopped.
            TaskStatus status = taskMgr.GetTaskStatus(canTask.ID);
            status.CurrentSerial = 0;
            status.State = TaskState.New;
            status.Text = canTask.Name + " was reset by the end user";

            ResetSync.s_log.Info("Start Reset Sync for " + canTask.Name);
            state.SyncManagerClient.Unregister();

            StopSyncService();

            // The status is stored under SYNC_TASKS_COMPONENT with the key made of the task ID
            // followed by "\Status", between stopping and starting the service.
            ConfigManager.Instance.SaveObject("SYNC_TASKS_COMPONENT", canTask.ID + "\\Status", status, status.GetType());
            StartSyncService();


            ResetSync.s_log.Info("Reset Sync - about to restart SyncManager console");
            // This closes the current console and launches a new instance of it.
            Application.Restart();
        }


        private static void StartSyncService()
        {
            ResetSync.s_log.Info("Starting to start Sync Service");

            ServiceController controller = SyncManagerServiceUtils.GetService();

            // A service that is already Running is left alone and only the completion is logged.
            if (controller.Status != ServiceControllerStatus.Running)
            {
               ResetSync.s_log.Info("SyncManager service is not running, starting service ...");

                try
                {
                    controller.Start();
                    // Polls every 500 ms, refreshing the cached status, until it leaves
                    // StartPending; a service needing 1.2 s to start is checked about three times.
                    do
                    {
                        System.Threading.Thread.Sleep(500);
                        controller.Refresh();
                    } while (controller.Status == ServiceControllerStatus.StartPending);
                }
                catch (Exception ex)
                {
                   ResetSync.s_log.Info("Problem starting sync manager service", ex);
                }

                // This check runs even after Start threw, so a failed start ends in the error
                // dialog.
                if (controller.Status == ServiceControllerStatus.Running)
                {
                   ResetSync.s_log.Info("Service successfully started, establishing connection ...");


                }
                else
                {
                   ResetSync.s_log.Info(m_unableToStartSyncMgr);
                    MessageBox.Show(m_unableToStartSyncMgr, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

           ResetSync.s_log.Info("Completed starting Sync Service");
        }

        private static void StopSyncService()
        {
           ResetSync.s_log.Info("Starting to stop Sync Service");

            ServiceController controller = SyncManagerServiceUtils.GetService();

            // When the service is missing, the install error is shown and stopping is skipped, but
            // the caller still goes on to save the status and start the service.
            if (controller == null)
            {
                MessageBox.Show(m_missingSyncMgr, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Only a Running service is stopped; a service that is stopped or pending is not
            // touched.
            if (controller.Status.Equals(ServiceControllerStatus.Running))
            {
                try
                {
                    controller.Stop();
                    // Polls every 500 ms with a refreshed status until the service leaves
                    // StopPending.
                    do
                    {
                        Thread.Sleep(500);
                        controller.Refresh();
                    } while (controller.Status == ServiceControllerStatus.StopPending);
                }
                catch (Exception e)
                {
                   ResetSync.s_log.Error("Problem starting sync manager service", e);
                }
            }

           ResetSync.s_log.Info("Completed stopping Sync Service");
        }
    }
}
