/*
 * Runs one configured sync job, either on a schedule or on request, and keeps a live status object
 * that is saved to the config store under the task's ID. A ScheduleBasedTimer calls StartTask on
 * its own thread, while Execute queues the run on the thread pool. Both paths check IsRunning and
 * call SetStarted under a lock on the current status, so a second start is skipped while a run is
 * marked as started. RunTask checks the version and registration, assigns a run serial, and then
 * either spawns a separate executor process or creates a TaskExecutor in process, with a watchdog
 * timer running alongside. SetStatus then commits the outcome or, for a MANUAL_NOCOMMIT run, puts
 * back the snapshot taken at start, and a manual event lets Stop wait for the run to end.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using TELLERA.Datacenter.Services.Registration;
using TELLERA.Utils.Registry;
using TELLERA.Components.Config;
using TELLERA.Components.Registration;
using TELLERA.Utils.Registry.Serialization;
using TELLERA.Components.Utils;
using TELLERA.Utils;
using TELLERA.Components.Logging;
using log4net;
using TELLERA.Components;
using TELLERA.Components.Synchronization;
using System.Collections.Generic;

namespace TELLERA.SyncManager.Core
{
    /// <summary>
    /// A job to be executed by us.
    /// </summary>
    public class Task : IDisposable
    {
        #region constants

        /// <summary>
        /// Subkey under each task's ID where parameters are stored, giving paths such as
        /// "&lt;ID&gt;\Parameters" in the SYNC_TASKS_COMPONENT store.
        /// </summary>
        protected const string PARMS_KEY_NAME = "Parameters";

        /// <summary>
        /// Executable looked up in the directory of this assembly and started when the descriptor
        /// does not keep the work in process.
        /// </summary>
        protected const string TASK_PROCESS_NAME = "SyncTaskExecHost.exe";

        #endregion

        #region private data

        /// <summary>
        /// Named after the runtime type, so subclasses log under their own name.
        /// </summary>
        protected readonly ILog m_logger;

        private TaskDesc m_desc;
        /// <summary>
        /// Fires OnTimerElapsed at the times given by the descriptor's schedule; UpdateDescriptor
        /// replaces its schedule and Dispose closes it.
        /// </summary>
        private ScheduleBasedTimer m_timer;

        /// <summary>
        /// Live status, also used as the lock object when runs start and complete.
        /// </summary>
        private TaskStatus m_currentStatus;
        /// <summary>
        /// Separate status for MANUAL_NOCOMMIT runs, so test results are kept apart from the
        /// committed status.
        /// </summary>
        private TaskStatus m_currentTestStatus;
        /// <summary>
        /// Snapshot of the committed status taken before a MANUAL_NOCOMMIT run, so it can be put
        /// back when the run ends.
        /// </summary>
        private TaskStatus m_savedStatus;

        /// <summary>
        /// Signalled whenever no run is in progress; RunTask resets it at start and sets it in its
        /// finally block, and Stop waits on it. It starts signalled so a wait before any run
        /// returns at once.
        /// </summary>
        private ManualResetEvent m_executionEvent = new ManualResetEvent(true);

        private TaskContext m_context;

        /// <summary>
        /// Set by the watchdog once no stop check has happened within the watchdog timeout; it ends
        /// the wait loop for a spawned process.
        /// </summary>
        private bool m_stopChecked;
        /// <summary>
        /// Time of the last StopSignalled read or run start; the watchdog compares it with the
        /// current time.
        /// </summary>
        private DateTime m_lastStopCheck;
        protected bool m_sendLogs;
        /// <summary>
        /// Serial of the current run, mirrored into the status as CurrentSerial; RunTask never
        /// assigns zero here, because zero in CurrentSerial means no serial is recorded.
        /// </summary>
        protected int m_serial;
        #endregion

        #region construction

        /// <summary>
        /// Builds the timer without starting it, so no scheduled runs happen until Schedule is
        /// called; the status begins as a new TaskStatus and is not loaded from the store.
        /// </summary>
        public Task(TaskDesc desc, TaskContext context)
        {
            m_logger = LogManager.GetLogger(GetType());
            m_desc = desc;
            m_context = context;

            m_timer = new ScheduleBasedTimer(
                desc.Name,
                new ScheduleBasedTimer.ScheduledEventHandler(OnTimerElapsed),
                desc.Schedule);

            m_currentStatus = new TaskStatus();

        }

        #endregion

        #region registry related functions

        /// <summary>
        /// Reads the object stored at "&lt;id&gt;\Parameters" and deserializes it as paramsType,
        /// returning it as TaskParameters.
        /// </summary>
        public TaskParameters LoadParameters(string id, Type paramsType)
        {
            m_logger.Info("Loading parameters for " + id + " with type " + paramsType);
            if (paramsType == null)
            {
                m_logger.Fatal("param type is null");
            }
            return ConfigManager.Instance.LoadObject<TaskParameters>(
                "SYNC_TASKS_COMPONENT",
                id + @"\" + PARMS_KEY_NAME,
                paramsType);
        }

        /// <summary>
        /// Saves Desc.Parameters using its runtime type, so fields declared in subclasses are
        /// written too; nothing is written when Parameters is null.
        /// </summary>
        public void SaveParameters(string id)
        {
            if (Desc.Parameters != null)
            {
                ConfigManager.Instance.SaveObject(
                    "SYNC_TASKS_COMPONENT",
                    Desc.ID + @"\" + PARMS_KEY_NAME,
                    Desc.Parameters,
                    Desc.Parameters.GetType());
            }
        }


        /// <summary>
        /// Stores the status under "&lt;Desc.ID&gt;\&lt;id&gt;"; the private overload passes
        /// "Status", which is the same key SetStatus reads back after an out-of-process run.
        /// </summary>
        public void SaveStatus(string id)
        {
            ConfigManager.Instance.SaveObject(
                "SYNC_TASKS_COMPONENT",
                Desc.ID + @"\" + id,
                Status,
                Status.GetType());
        }

        /// <summary>
        /// Runs before every start and reuses the runtime type of the current Parameters object, so
        /// Desc.Parameters must already be set when a run starts.
        /// </summary>
        private void ReloadParameters()
        {
            // if ever want to reload parameters.
            Desc.Parameters = LoadParameters(Desc.ID, Desc.Parameters.GetType());
        }

        private void SaveParameters()
        {
            SaveParameters(Desc.ID);
        }

        private void SaveStatus()
        {
            SaveStatus("Status");
        }

        #endregion

        #region properties

        /// <summary>
        /// Our descriptive information.
        /// </summary>
        public TaskDesc Desc { get { return m_desc; } }

        /// <summary>
        /// Current Status.
        /// </summary>
        public TaskStatus Status
        {
            get { return m_currentStatus; }
            set { m_currentStatus = value; }
        }

        public TaskStatus TestStatus
        {
            get { return m_currentTestStatus; }
            set { m_currentTestStatus = value; }
        }

        protected TaskContext TaskContext
        {
            get { return m_context; }
        }

        protected CustomerCapabilities CustomerCapabilities
        {
            get { return TaskContext.RegistrationComponent.CustomerCapabilities; }
        }

        public bool StopSignalled
        {
            get
            {
                // Reading this property refreshes m_lastStopCheck, so code that polls it regularly
                // keeps the watchdog from treating the task as hung.
                m_lastStopCheck = DateTime.Now;
                return Status.StopTask;

            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Only closes the schedule timer; a run that is already in progress keeps going.
            m_timer.Close();
        }

        #endregion

        #region publics

        /// <summary>
        /// Update the task descriptor. Applies the new schedule to the timer if the schedule changed.
        /// </summary>
        /// <param name="desc"></param>
        public void UpdateDescriptor(TaskDesc desc)
        {
            // Any exception, including one raised while reporting the change, is logged and not
            // rethrown; by then m_desc has already been replaced.
            try
            {
                // The flag is true when the schedules differ, so the timer is updated and the
                // change reported only then.
                bool scheduleChanged = !m_desc.Schedule.Equals(desc.Schedule);
                m_desc = desc;
                if (scheduleChanged)
                {
                    m_timer.Schedule = desc.Schedule;

                    // Reports the new schedule through the synchronization component.
                    SendScheduleChangeToTELLERA();
                }
            }
            catch (Exception exc)
            {
                m_logger.Error("Unable to update task descriptor", exc);
            }
        }

        /// <summary>
        /// Begin the timer - task will execute at proper schedule intervals.
        /// </summary>
        public void Schedule()
        {
            m_timer.Start();
        }

        /// <summary>
        /// Cancel the timer - task will no be scheduled.
        /// </summary>
        public void Cancel()
        {
            // Only future scheduled runs are stopped; a run in progress continues.
            m_timer.Stop();
        }


        public TaskStatus Execute(RunType runType)
        {
            // The run is queued on the thread pool, and the live status object is returned
            // straight away, often while the run is still going. Callers see later updates through
            // that same object.
            StartTask(runType, false);
            return m_currentStatus;

        }

        /// <summary>
        /// Sets StopTask and then waits up to timeout milliseconds for the run to end. The status
        /// is returned whether or not the run finished in time. In the out-of-process path,
        /// StopTask ends the wait loop and the process is killed.
        /// </summary>
        public TaskStatus Stop(int timeout)
        {
            lock (m_currentStatus)
            {
                if (!m_currentStatus.IsRunning())
                {
                    m_logger.Debug("Task " + Desc.Name + " is not running");
                    return m_currentStatus;
                }
                m_logger.Debug("Stopping task " + Desc.Name);
                Status.StopTask = true;
            }

            // Wait for the task to finish executing
            m_executionEvent.WaitOne(timeout, false);
            return m_currentStatus;
        }
        #endregion

        #region privates

        protected virtual void StartTask(RunType runType, bool waitForCompletion)
        {

            // The running check and SetStarted are made under one lock, so a caller arriving after
            // SetStarted sees the run as started.
            lock (m_currentStatus)
            {
                if (m_currentStatus.IsRunning())
                {
                    m_logger.Debug("Execute: task " + Desc.Name + " is already running");
                    return;
                }

                ReloadParameters();
                // The snapshot is taken before SetStarted, so the restored status does not carry
                // the started marker.
                if (runType.Equals(RunType.MANUAL_NOCOMMIT))
                {
                    m_savedStatus = new TaskStatus();
                    CopyStatus(m_currentStatus, m_savedStatus);

                }
                // MANUAL_NOCOMMIT is recorded as MANUAL; only SCHEDULED is kept as its own run
                // type.
                m_currentStatus.SetStarted(runType == RunType.SCHEDULED ? RunType.SCHEDULED : RunType.MANUAL);
                if (runType.Equals(RunType.MANUAL_NOCOMMIT))
                {
                    // The test status is copied after SetStarted, so it begins by showing the run
                    // as started.
                    m_currentTestStatus = new TaskStatus();
                    CopyStatus(m_currentStatus, m_currentTestStatus);
                }
            }

            // Scheduled runs pass true and therefore run on the timer's thread. If the thread pool
            // refuses the work item, the run also happens synchronously here.
            if (!waitForCompletion)
            {
                if (ThreadPool.QueueUserWorkItem(new WaitCallback(RunTaskWithThreadPool), runType))
                {
                    return;
                }
            }

            RunTask(runType);
        }

        /// <summary>
        /// Copies exactly six fields. LastSerial and CurrentSerial are not copied, which is why
        /// callers set the serials themselves after restoring a snapshot.
        /// </summary>
        private void CopyStatus(TaskStatus from, TaskStatus to)
        {
            to.State = from.State;
            to.Type = from.Type;
            to.Timestamp = from.Timestamp;
            to.LastScheduledRun = from.LastScheduledRun;
            to.Text = from.Text;
            to.ExecutorProcessState = from.ExecutorProcessState;

        }
        private void RunTaskWithThreadPool(object o)
        {
            RunTask((RunType)o);
        }

        /// <summary>
        /// Performs only the version and registration checks and then records completion with state
        /// Failed, saving status and parameters unless the run is MANUAL_NOCOMMIT.
        /// </summary>
        protected void RunTask0(RunType runType)
        {
            m_executionEvent.Reset();

            TaskState state = TaskState.Failed;

            try
            {
                try
                {
                    if (!CheckVersionCompatible())
                    {
                        return;
                    }

                    if (!CheckRegistration())
                    {
                        return;
                    }

                    m_logger.Info("Executing task " + Desc.Name);

                    Status.StopTask = false;
                }
                catch (Exception exc)
                {
                    m_currentStatus.Text = "Exception occurred when executing task " + Desc.Name;
                    m_logger.Error("Error Executing task " + Desc.Name, exc);

                }
            }
            finally
            {
                DateTime end = DateTime.Now;

                m_logger.Debug("Task " + Desc.Name + " finished: " + state);

                TimeSpan time = end.Subtract(Status.Timestamp);
                m_logger.Info("Execution of task " + Desc.Name + " took " + time);

                lock (m_currentStatus)
                {
                    m_currentStatus.SetCompleted(state);

                    if (!runType.Equals(RunType.MANUAL_NOCOMMIT))
                    {
                        SaveStatus();

                        SaveParameters();
                    }
                    else
                    {
                        if (m_savedStatus != null)
                        {
                            CopyStatus(m_savedStatus, m_currentStatus);
                        }

                    }
                }

                m_executionEvent.Set();

                GC.Collect();
                GC.WaitForPendingFinalizers();

            }
        }
        /// <summary>
        /// Does the run on the calling thread. Every early return or exception still reaches the
        /// finally block, which records the outcome through SetStatus and signals m_executionEvent.
        /// </summary>
        protected void RunTask(RunType runType)
        {
            m_executionEvent.Reset();

            // Only the in-process executor changes this value; for out-of-process runs the result
            // is taken from the saved status instead.
            TaskState state = TaskState.Failed;
            // Becomes true only when the spawned process exits inside the wait loop; SetStatus
            // uses it to decide whether to read back the process's saved status.
            bool taskProcessComplete = false;

            try
            {
                try
                {

                    if (!CheckVersionCompatible())
                    {
                        m_currentStatus.SetCompleted(TaskState.Failed);

                        return;
                    }

                    if (!CheckRegistration())
                    {
                        m_currentStatus.SetCompleted(TaskState.Failed);

                        return;
                    }

                    m_logger.Info("Executing task " + Desc.Name);


                    // Clears any stop request left over from an earlier Stop before the work
                    // begins.
                    Status.StopTask = false;

                    m_sendLogs = false;

                    // Starts the watchdog clock from now.
                    m_lastStopCheck = DateTime.Now;


                    // With the default of 240 minutes, this is 240 × 60,000 = 14,400,000 ms, which
                    // fits in an int; the watchdog checks at this period.
                    int watchdogTimeoutMs = (int)Desc.WatchdogTimeout.TotalMilliseconds;
                    m_logger.Debug("Watchdog Timeout in milliseconds: " + watchdogTimeoutMs);

                    // set watchdog timer
                    using (Timer watchdogTimer = new Timer(TaskWatchdogTimer, null, watchdogTimeoutMs, watchdogTimeoutMs))
                    {
                        
                        // A non-zero CurrentSerial on a MANUAL run means a serial from an earlier
                        // run is still recorded. That serial is reused and ResultPolling is
                        // called; in this class ResultPolling only returns the current state, and
                        // its result is ignored here.
                        if (m_currentStatus.CurrentSerial != 0 && RunType.MANUAL == runType)
                        {
                            m_serial = m_currentStatus.CurrentSerial;

                            string reason = "Previous job still running, waiting until it finishes.";
                            m_logger.Info(reason + "Serial number: " + m_serial);

                            m_currentStatus.Text = reason;

                            ResultPolling();
                        }
                        else
                        {
                            // Random.Next returns a value from 0 to int.MaxValue − 1, so the loop
                            // repeats only when it draws 0.
                            do
                            {
                                m_serial = new Random().Next();
                                m_currentStatus.CurrentSerial = m_serial;
                            }
                            while (m_serial == 0);
                        }

                        // Saves the new serial before any work starts, so the stored status shows
                        // which run is in progress.
                        SaveStatus();

                        if (!Desc.KeepInProcess)
                        {
                            m_logger.Info(string.Format("KeepInProcess registry is disabled, SyncManager will spawn {0} process to perform {1} with runType {2}", TASK_PROCESS_NAME, Desc.ID, runType.ToString()));

                            string reason = "Sync is running on a separate process. Please open the SyncManagerService log file for detail report of the sync";
                            // Reset the status and display some messages in console and do the work with a separate process to avoid IIS domain
                            if (runType == RunType.MANUAL_NOCOMMIT)
                            {
                                // For a test run the message goes into a fresh test status, and
                                // the committed status text is left unchanged.
                                TaskStatus newStatus = new TaskStatus();
                                CopyStatus(m_currentStatus, newStatus);
                                newStatus.Text = reason;
                                m_currentTestStatus = newStatus;
                            }
                            else
                            {
                                m_currentStatus.Text = reason;
                            }
                            // Preset to Failed before the process starts; after the process exits,
                            // SetStatus reads this field back from the stored status.
                            Status.ExecutorProcessState = TaskState.Failed;
                            // The arguments are the quoted task ID followed by the run type name;
                            // for example, ID abc on a scheduled run gives "abc" SCHEDULED.
                            Process p = Process.Start(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), TASK_PROCESS_NAME), "\"" + Desc.ID + "\" " + runType);

                            // background thread will quickly timeout out it waits, we will loop back around until
                            // either it times out or we get an explicit request to stop the task
                            // The watchdog sets m_stopChecked after a timeout, so the wait
                            // repeats until the process exits, the watchdog has fired or a stop is requested.
                            m_stopChecked = false;
                            do
                            {
                                taskProcessComplete = p.WaitForExit((int)Desc.WatchdogTimeout.TotalMilliseconds);
                            }
                            while (!taskProcessComplete && !m_stopChecked && !Status.StopTask);

                            // A process still running after the loop, because the watchdog fired
                            // or a stop was requested, is killed.
                            if (!taskProcessComplete)
                            {
                                p.Kill();
                            }
                        }
                        else
                        {
                            m_logger.Info(string.Format("KeepInProcess registry is enabled, SyncManager will perform {0} with runType {1} within the same process.", Desc.ID, runType.ToString()));
                            // Passes the live status object, so the executor updates the same
                            // object that m_currentStatus refers to.
                            TaskExecutor taskExecutor = CreateTaskExecutorInstance(Desc, Status);
                            // Null means the type could not be resolved or created; the run then
                            // ends as Failed through the finally block.
                            if (taskExecutor == null)
                            {
                                state = TaskState.Failed;
                                return;
                            }
                            // Gives the executor a test status copied from the started status,
                            // unless it already has one, and exposes that same object as
                            // TestStatus.
                            if (runType == RunType.MANUAL_NOCOMMIT && taskExecutor.TestStatus == null)
                            {
                                TaskStatus newStatus = new TaskStatus();
                                CopyStatus(m_currentStatus, newStatus);
                                taskExecutor.TestStatus = newStatus;
                                m_currentTestStatus = newStatus;
                            }
                            state = taskExecutor.OnExecuteTask(runType);
                            // When the executor asks for logs, they are zipped and uploaded under
                            // the current serial after the run.
                            if (taskExecutor.SendLogs)
                            {
                                m_logger.Info("TELLERA asked to send logs.");

                                SendLogs();
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // The exception message becomes the status text, and the state stays Failed.
                    m_currentStatus.Text = exc.Message;
                    m_logger.Error("Error Executing task " + Desc.Name, exc);

                }
            }
            finally
            {
                // Runs for every outcome; in out-of-process mode, a false taskProcessComplete is
                // handled as a timeout.
                SetStatus(runType, state, taskProcessComplete);

                m_executionEvent.Set();
                m_sendLogs = false;
                GC.Collect();
                GC.WaitForPendingFinalizers();

            }
        }

        private void SetStatus(RunType runType, TaskState state, bool taskProcessComplete)
        {
            // An in-process run already updated m_currentStatus directly, so only completion, the
            // serial handover and saving remain.
            if (Desc.KeepInProcess)
            {
                DateTime end = DateTime.Now;
                if (m_logger.IsDebugEnabled)
                {
                    m_logger.Debug("Task " + Desc.Name + " finished: " + state);
                }
                TimeSpan time = end.Subtract(Status.Timestamp);
                m_logger.Info("Execution of task " + Desc.Name + " took " + time);
                lock (m_currentStatus)
                {
                    m_currentStatus.SetCompleted(state);
                    if (!runType.Equals(RunType.MANUAL_NOCOMMIT))
                    {
                        // A committed run moves its serial to LastSerial and clears CurrentSerial,
                        // so the next MANUAL run draws a new serial instead of reusing this one.
                        m_currentStatus.LastSerial = m_currentStatus.CurrentSerial;
                        m_currentStatus.CurrentSerial = 0;
                        SaveStatus();

                        SaveParameters();
                    }
                    else
                    {
                        // A test run completes its own status with the result, puts the snapshot
                        // back, clears both serials and saves the status without saving
                        // parameters. Nothing more is done when there is no snapshot.
                        if (m_savedStatus != null)
                        {
                            m_currentTestStatus.SetCompleted(state);
                            CopyStatus(m_savedStatus, m_currentStatus);
                            m_currentStatus.LastSerial = 0;
                            m_currentStatus.CurrentSerial = 0;
                            SaveStatus();
                        }
                    }
                }
            }
            else
            {
                // Load the status file from the background process
                lock (m_currentStatus)
                {
                    if (taskProcessComplete)
                    {
                        // The executor process stores its status under "<ID>\Status"; for
                        // committed runs, that stored copy's fields are copied over the in-memory
                        // status.
                        TaskStatus executorStatus = ConfigManager.Instance.LoadObject<TaskStatus>("SYNC_TASKS_COMPONENT", Desc.ID + @"\" + "Status", typeof(TaskStatus));
                        m_logger.Debug("Out of process sync " + Desc.ID + " is finished.");
                        m_currentStatus.SetCompleted(executorStatus.State);
                        if (!runType.Equals(RunType.MANUAL_NOCOMMIT))
                        {
                            CopyStatus(executorStatus, m_currentStatus);
                            
                            m_currentStatus.LastSerial = m_currentStatus.CurrentSerial;
                            m_currentStatus.CurrentSerial = 0;
                            SaveStatus();
                            SaveParameters();
                        }
                        else
                        {
                            if (m_savedStatus != null)
                            {
                                // For a test run, the process's ExecutorProcessState, not its
                                // State, sets the test result.
                                m_currentTestStatus.SetCompleted(executorStatus.ExecutorProcessState);
                                CopyStatus(m_savedStatus, m_currentStatus);
                                m_currentStatus.LastSerial = 0;
                                m_currentStatus.CurrentSerial = 0;
                                m_currentStatus.ExecutorProcessState = executorStatus.ExecutorProcessState;
                                SaveStatus();
                            }

                        }

                    }
                    else
                    {
                        // The process did not finish in time. A test run restores its snapshot and
                        // returns early without the timeout text; any other run gets the timeout
                        // text, a cleared serial and the current time as its timestamp, and its
                        // LastSerial is left unchanged.
                        m_currentStatus.SetCompleted(TaskState.Failed);
                        if (runType.Equals(RunType.MANUAL_NOCOMMIT) && m_savedStatus != null)
                        {
                            if (m_currentTestStatus != null)
                            {
                                m_currentTestStatus.SetCompleted(TaskState.Failed);
                            }
                            CopyStatus(m_savedStatus, m_currentStatus);
                            m_currentStatus.LastSerial = 0;
                            m_currentStatus.CurrentSerial = 0;
                            SaveStatus();
                            return;
                        }
                        m_currentStatus.Text = "Synchronization took longer than the timeout duration";
                        m_currentStatus.CurrentSerial = 0;
                        m_currentStatus.Timestamp = DateTime.Now;
                        SaveStatus();
                    }
                }
            }
        }

        /// <summary>
        /// Collects every file in the first log file's directory that matches a log file's name
        /// followed by ".*", zips them as logfiles.zip, and uploads the zip to a URL built from the
        /// current serial, using the task's retry count and send timeout. Any error is logged and
        /// not rethrown.
        /// </summary>
        protected void SendLogs()
        {
            try
            {
                List<string> logfiles = LoggingComponent.GetLogFiles();
                if (logfiles.Count > 0)
                {
                    string dirname = Path.GetDirectoryName(logfiles[0]);
                    m_logger.Debug("dirname = " + dirname);
                    SyncFileManager sfm = new SyncFileManager(dirname, "", Desc.Parameters.RetryCount, Desc.Parameters.SendTimeout, false);
                    foreach (string logfile in logfiles)
                    {
                        string basename = Path.GetFileName(logfile);
                        string[] filenames = Directory.GetFiles(dirname, basename + ".*");
                        foreach (string filename in filenames)
                        {
                            m_logger.Debug("Adding file: " + filename);
                            sfm.AddFile(Path.GetFileName(filename));
                        }
                    }

                    string logFileZip = sfm.GenerateZip("logfiles.zip");

                    string logFileUploadUrl = TaskContext.LoggingComponent.GetLogFileUrl(m_currentStatus.CurrentSerial.ToString());

                    m_logger.Info("Compressed log file name: " + logFileZip);
                    m_logger.Info("Log file upload url: " + logFileUploadUrl);

                    TaskContext.SynchronizationComponent.UploadFile(logFileUploadUrl, logFileZip, Desc.Parameters.RetryCount, Desc.Parameters.SendTimeout);
                }
                else
                {
                    // Nothing is uploaded when no log files are found.
                    m_logger.Info("Could not find log files.");
                }
            }
            catch (Exception exc)
            {
                m_logger.Error("Problem trying to capture and upload log files", exc);
            }
        
        }

        /// <summary>
        /// Runs on a timer thread once every watchdog period. For example, with a 240-minute
        /// timeout, a last check at 10:00 counts as hung from 14:00 onward. Setting MaxValue keeps
        /// the comparison false afterwards, so the warning is raised once per run, until RunTask
        /// resets the clock.
        /// </summary>
        private void TaskWatchdogTimer(object unsused)
        {
            if (m_lastStopCheck < DateTime.Now.Subtract(Desc.WatchdogTimeout))
            {
                string err = "Task '" + Desc.Name + "' appears to be hung, last action at " + m_lastStopCheck;

                m_lastStopCheck = DateTime.MaxValue;
                m_stopChecked = true;

                m_logger.Fatal(err);

                try
                {
                    TaskContext.LoggingComponent.log(err);
                }
                catch (Exception)
                {
                    // swallow since logging sometimes doesn't work too well.
                }
            }
        }

        private void OnTimerElapsed(ScheduleBasedTimer timer)
        {
            // Runs synchronously on the timer's callback thread, which stays busy until the run
            // ends.
            StartTask(RunType.SCHEDULED, true);
        }

        /// <summary>
        /// Reloads the local registration from storage and then logs in. A false login or any
        /// exception fails the run, and the exception text goes into the status.
        /// </summary>
        protected bool CheckRegistration()
        {
            try
            {
                RegistrationComponent registrationComponenet = TaskContext.RegistrationComponent;
                registrationComponenet.LocalRegistration.Load();
                return registrationComponenet.Login();
            }
            catch (Exception exc)
            {
                Status.Text = exc.Message;
                m_logger.Error(Status.Text);
                return false;
            }
        }

        /// <summary>
        /// Only the OutOfDate status blocks the run; any other version status lets it go ahead.
        /// </summary>
        protected bool CheckVersionCompatible()
        {
            VersionDetail details = TaskContext.RegistrationComponent.checkThisVersionInfo();
            if (details.status == VersionStatus.OutOfDate)
            {
                Status.Text = "This version of SyncManager is no longer supported by TELLERA";
                m_logger.Error(Status.Text);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hook for subclasses, called when a MANUAL run finds an earlier serial; this version
        /// returns the current state without waiting.
        /// </summary>
        protected virtual TaskState ResultPolling()
        {
            return m_currentStatus.State;
        }

        /// <summary>
        /// Reports a schedule change with RunType.NEVER and the current UTC time. Tasks whose impl
        /// type name contains the class named in the check are skipped, with only a log line
        /// written.
        /// </summary>
        private void SendScheduleChangeToTELLERA()
        {
            if (!this.Desc.ImplTypeName.Contains("TELLERA.SyncManager.Core.OutlookAuthSyncTask"))
            {
                string rs = TaskContext.SynchronizationComponent.SendScheduleToTELLERA(
                                            Desc.Name,
                                            DateTime.UtcNow,
                                            RunType.NEVER,
                                            TaskExecutor.CreateStatusData(RunType.NEVER, Desc, Status),
                                            "Schedule Change");
                m_logger.Info(rs);
            }
            else
            {
                m_logger.Info("Skpping sending schedule change to TELLERA because this is the Outlook Auth Sync Task");
            }
        }

        /// <summary>
        /// Creates the executor by reflection. ImplTypeName must resolve through Type.GetType to a
        /// type with a constructor taking the descriptor, a TaskExecutorContext and the status. The
        /// context is rebuilt from this task's context without the logging component. Any failure
        /// is logged and returns null, and a type that is not a TaskExecutor also yields null
        /// through the as cast.
        /// </summary>
        private TaskExecutor CreateTaskExecutorInstance(TaskDesc desc, ITaskStatus status)
        {
            string typeName = desc.ImplTypeName;
            try
            {
                Type type = Type.GetType(typeName);
                if (type == null)
                {
                    throw new ApplicationException("Can't find type " + typeName);
                }
                return System.Activator.CreateInstance(
                    type,
                    new object[] 
                        {
                            desc, 
                            new TaskExecutorContext(
                                m_context.TaskManager,
                                m_context.TaskStatusManager,
                                m_context.SynchronizationComponent, 
                                m_context.RegistrationComponent), 
                            status
                        }) as TaskExecutor; 
            }
            catch (Exception exc)
            {
                m_logger.Error("Failed to create task " + desc.Name + " using impl class " + typeName, exc);
                return null;
            }
        }

        #endregion
    }
}
