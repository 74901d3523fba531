/*
 * Runs one configured sync task through the task manager and blocks the calling thread until the
 * task reaches a final state or about eleven minutes pass. ExecuteTask asks the task manager to
 * start the task, and then a WinForms timer polls the task's status every 500 ms while the
 * caller's loop sleeps and pumps messages. The timer's callback copies the status text to the view
 * model. On a terminal state it also writes Result and ResultText into the shared SyncTask and
 * sets taskFinished, which ends the loop. SyncJobs reads those results afterwards.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using TELLERA.Components.Synchronization;
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using TELLERA.SyncManager.Core;


namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    /// <summary>
    /// Responsible to run individual tasks such as contact sync and calendar sync when the wizard is executing.  This code
    /// is launched from the SyncJobs object's method ExecuteSyncTasks
    /// </summary>
    public class SyncTaskExecution
    {
        private ITaskManager taskManager;
        private SyncProgressViewModel model;
        private SyncTask taskToExecute;
        System.Windows.Forms.Timer statusUpdateTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Set only by StatusUpdateCallback when the task reaches a terminal state; the wait loop
        /// in ExecuteTask exits once it turns true.
        /// </summary>
        private bool taskFinished = false;

        public SyncTaskExecution(ITaskManager taskManager, SyncProgressViewModel model, SyncTask taskToExecute)
        {
            this.taskManager = taskManager;
            this.taskToExecute = taskToExecute;
            this.model = model;
            statusUpdateTimer = new System.Windows.Forms.Timer();
            statusUpdateTimer.Tick += new EventHandler(StatusUpdateCallback);
            // Ticks arrive through the message queue of the thread that starts the timer, so they
            // run only while ExecuteTask's loop calls Application.DoEvents.
            statusUpdateTimer.Interval = 500;
        }

        public void Execute()
        {
            ExecuteTask();
        }
        
        /// <summary>
        /// Invokes the "Sync Task" from SyncManagerNET and waits for it to complete
        /// </summary>
        private void ExecuteTask()
        {
            taskManager.ExecuteTask(taskToExecute.Task.ID, RunType.MANUAL);
            TELLERA.SyncManager.Core.TaskStatus tStatus = taskManager.GetTaskStatus(taskToExecute.Task.ID);
            // NotFound is waited on like a running state; any other state right after starting
            // skips the wait, and the Unknown check below then decides the result.
            if (tStatus.IsRunning() || tStatus.State == TELLERA.SyncManager.Core.TaskState.NotFound)
            {
                statusUpdateTimer.Start();

                Stopwatch sw = Stopwatch.StartNew();
                do
                {
                    TimeSpan tsElapsed = sw.Elapsed;
                    // Minutes is the minutes component of the elapsed time compared against 10: at
                    // 10:59 elapsed it is 10 and the wait goes on, at 11:00 it is 11 and the task
                    // is marked as timed out.
                    if (tsElapsed.Minutes > TimeSpan.FromMinutes(10).Minutes)
                    {
                        taskToExecute.Result = SyncTaskResult.Failure;
                        taskToExecute.ResultText = "Operation timed out";
                        break;
                    }
                    Thread.Sleep(500);
                    // Pumps this thread's messages so the timer's Tick handler can run between
                    // sleeps.
                    Application.DoEvents();
                } while (!this.taskFinished);
            }

            // A task that never reported a terminal state and was still Unknown counts as a
            // failure.
            if (taskToExecute.Result == SyncTaskResult.Unknown)
            {
                taskToExecute.Result = SyncTaskResult.Failure;
            }
        }
        private void StatusUpdateCallback(object sender, EventArgs args)
        {
            TELLERA.SyncManager.Core.TaskStatus stat = taskManager.GetTaskStatus(taskToExecute.Task.ID);
            // Refreshed on every tick, so the page shows the backend's latest text while the task
            // runs.
            model.CurrentMessage = stat.Text;
            
            // The timer stops as soon as the task is no longer running or queued. The switch below still
            // records the final state from this same reading.
            if (!stat.IsRunning() && stat.State != TELLERA.SyncManager.Core.TaskState.NotFound)
            {
                statusUpdateTimer.Stop();
            }

            taskToExecute.ResultTextFromBackend = stat.Text;
            // Only Cancelled, Completed, Error and NetworkError end the wait; every other state
            // leaves taskFinished false.
            switch (stat.State)
            {
                case TELLERA.SyncManager.Core.TaskState.Cancelled:
                    this.taskFinished = true;
                    taskToExecute.Result = SyncTaskResult.Failure;
                    taskToExecute.ResultText = string.Format("calcelled");
                    break;
                case TELLERA.SyncManager.Core.TaskState.Completed:
                    this.taskFinished = true;
                    taskToExecute.Result = SyncTaskResult.Success;
                    taskToExecute.ResultText = string.Format("{0}", stat.Text);
                    break;
                case TELLERA.SyncManager.Core.TaskState.Error:
                    this.taskFinished = true;
                    taskToExecute.Result = SyncTaskResult.Failure;
                    taskToExecute.ResultText = string.Format("{0}", stat.Text);
                    break;
                case TELLERA.SyncManager.Core.TaskState.NetworkError:
                    this.taskFinished = true;
                    taskToExecute.Result = SyncTaskResult.Failure;
                    taskToExecute.ResultText = string.Format("{0}", stat.Text);
                    break;
                default:
                    break;
            }
        }
    }
}
