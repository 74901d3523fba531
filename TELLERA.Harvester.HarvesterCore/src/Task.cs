/*
 * Holds the description and status of one task and runs it in a separate HarvesterTaskHost.exe
 * process found beside the executing assembly, passing the task id in quotes. Start launches the
 * process unless the status already marks it running. Stop raises the stop flag and waits for exit
 * in rounds of the watchdog timeout, killing the process if it outlasts them. Status and task
 * entries are written through ApplicationData under TaskDirectory, which defaults to the
 * application settings path.
 */
using System;

using System.IO;
using System.Diagnostics;
using log4net;
using TELLERA.Components;

namespace TELLERA.Harvester.HarvesterCore
{
    public class Task
    {
        protected readonly log4net.ILog m_logger;
        
        public Task(TaskDesc desc)
        {
            m_logger = log4net.LogManager.GetLogger(this.GetType());
            m_desc = desc;
            m_status = new TaskStatus();
        }
 
        #region properties
        public TaskStatus Status
        {
            get { return m_status; }
            set { m_status = value; }
        }

        public TaskDesc Desc
        {
            get { return m_desc; }
            set { m_desc = value; }
        }

        public string TaskDirectory
        {
            get
            {
                if (m_taskDirectory == null)
                {
                    m_taskDirectory = ApplicationData.GetInstance().SettingsPath;
                }
                return m_taskDirectory;
            }

            set { m_taskDirectory = value; }
        }
        #endregion properties

        #region public methods

        internal void Stop()
        {
            if (!m_status.IsRunning)
            {
                return;
            }

            m_status.StopTask = true;
            bool processHasExited;
            // With the default 240-minute watchdog, each wait round lasts up to four hours.
            int waitIntervalMillis = (int)(Desc.WatchdogTimeout.TotalMilliseconds);
            // StopChecked is cleared before each wait, and another round follows only if it was
            // set again during that wait. Otherwise a process still alive is killed.
            do
            {
                m_status.StopChecked = false;
                processHasExited = m_taskProc.WaitForExit(waitIntervalMillis);
            }
            while (!processHasExited && m_status.StopChecked);

            if (!processHasExited)
            {
                m_taskProc.Kill();
            }

            // The status is marked not running even when the process had to be killed.
            m_taskProc = null;
            m_status.IsRunning = false;
        }

        /// <summary>
        /// Pass the taskid to the host task process
        /// </summary>
        internal void Start()
        {
            // Cleared before the running check, so it is reset even when the task turns out to be
            // running already.
            m_status.StopTask = false;

            lock (m_status) //ensure that only one instance is running
            {
                if (m_status.IsRunning)
                {
                    m_logger.Debug("Execute: task " + Desc.Name + " is already running");
                    return;
                }

                // Marked running before the launch so a concurrent Start sees it; a failed launch
                // reverts it.
                m_status.IsRunning = true;

                try
                {
                    string appExec = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), TASK_PROCESS_NAME);
                    m_taskProc = Process.Start(appExec, "\"" + Desc.ID + "\"");
                    //start th process, and let it run
                }
                catch
                {//couldn't run the task
                    // Any launch failure is recorded as a task error and saved with the status.
                    this.ReportTaskError("Could not execute Harvester Task Host at " + DateTime.Now.ToString() + ". Skipping execution");
                    m_status.IsRunning = false;
                }
            }//lock
        }

      
        /// <summary>
        /// Save Task status 
        /// </summary>
        internal void SaveStatus()
        {
            try
            {
                // The status is wrapped for persistence; write failures are logged, not thrown.
                PersistableStatus status = new PersistableStatus(Status);

                ApplicationData data = ApplicationData.GetInstance();
                data.SaveTaskStatus(Desc.ID, status, TaskDirectory);
            }
            catch (Exception e)
            {
                m_logger.Error("Couldn't write status for Task " + Desc.Name, e);
            }
        }

        internal void Finish(TaskStatus.CompletionStatus completion)
        {
            m_status.Completion = completion;
            this.SaveStatus(); //update last updated
        }

        internal void ReportTaskError(string errorMessage)
        {
            m_status.ReportTaskError(errorMessage);
            SaveStatus();
        }

        /// <summary>
        /// Make the task definition persistent
        /// </summary>
        /// <returns>true/false indicating success/failure to save</returns>
        internal bool SaveTaskEntry()
        {
            try
            {
                ApplicationData data = ApplicationData.GetInstance();
                data.SaveTaskEntry(Desc, TaskDirectory);
            }
            catch (Exception ex)
            {
                m_logger.Warn("Can't save task " + Desc.ID, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when no process was started, the process was cleared by Stop, or it has exited.
        /// </summary>
        internal bool ProcessHasExited()
        {
            if (m_taskProc == null)
            {
                return true;
            }
            if (m_taskProc.HasExited)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region private members
        TaskDesc m_desc;
        TaskStatus m_status;
        Process m_taskProc;     //process in which this task is currently being executed 
        string m_taskDirectory; //folder where task's settings are stored

        const string PARMS_KEY_NAME = "Parameters";
        const string TASK_PROCESS_NAME = "HarvesterTaskHost.exe";
        #endregion
    }
}
