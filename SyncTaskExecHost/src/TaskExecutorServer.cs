/*
 * Runs one sync task in its own process: the first argument names the task and an optional second
 * argument names its RunType. A TaskManager built from a new ComponentContext supplies the task
 * description and its saved status. The executor class is then created by reflection and run. The
 * status is marked InProgress and saved under the task's Status key before the run; afterwards
 * logs may be zipped and uploaded, and SaveStatus saves the result. For MANUAL_NOCOMMIT test runs
 * the earlier state and timestamp are put back, so the saved status keeps them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

using log4net;

using TELLERA.Components.Config;
using TELLERA.Components.Logging;
using TELLERA.Components.Synchronization;

using TELLERA.SyncManager.Core;
using TELLERA.Components;

namespace TELLERA.SyncManager.TaskExecHost
{
    class TaskExecutorServer
    {
        /// <summary>
        /// Prefix added to log messages so lines written by this host can be told apart from those
        /// of the components it loads.
        /// </summary>
        private const string SYNC_TASK_EXEC_HOST = "SyncTaskExecHost: ";

        /// <summary>
        /// Registry entry name that log4net reads its settings from.
        /// </summary>
        private static readonly string TASK_EXECUTOR_SERVER_LOGGING_ENTRY = "SyncManagerService";
        private static readonly ILog m_logger = LogManager.GetLogger(typeof(TaskExecutorServer));

        [STAThread]
        static void Main(string[] args) {

            // Logging is set up first so that even the missing-argument error below is recorded.
            InitializeLog4Net.InitializeFromRegistry(TASK_EXECUTOR_SERVER_LOGGING_ENTRY);

            String currentError = String.Empty;
            RunType runType;

            // Without a task ID there is nothing to look up, so the process logs and exits with no
            // status written.
            String taskID = args.Length > 0 ? args[0] : null;

            if (taskID == null)
            {
                m_logger.Error(SYNC_TASK_EXEC_HOST + "TaskID is null, unable to continue the sync");
                return;
            }

            m_logger.Debug(SYNC_TASK_EXEC_HOST + "Starting execution of " + taskID + " in separate process");
            
            // The second argument must spell a RunType member exactly; Enum.Parse throws on any
            // other text, and nothing here catches it. With no second argument the run type is
            // NEVER.
            if (args.Length > 1)
                runType = (RunType)Enum.Parse(typeof(RunType), args[1]);
            else
                runType = RunType.NEVER;

            ComponentContext cc = ComponentContext.newInstance();


            TaskManager taskManager = new TaskManager(
                cc.synchronizationComponent, cc.registrationComponent, cc.logComponent);

            // Tasks and status are read only after Initialize succeeds; on failure only an error
            // is logged and no status is saved.
            if (taskManager.Initialize())
            {
                // The same TaskManager is passed to the context twice, once as each interface.
                ITaskManager actualTaskManager = taskManager;
                ITaskStatusManager statusManager = taskManager;

                TaskDesc desc = actualTaskManager.Tasks[taskID];

                TaskStatus currentStatus = taskManager.GetTaskStatus(desc.ID);
                TaskExecutorContext context = new TaskExecutorContext(
                    actualTaskManager,
                    statusManager,
                    cc.synchronizationComponent,
                    cc.registrationComponent);

                if (m_logger.IsDebugEnabled)
                {
                    m_logger.Debug(SYNC_TASK_EXEC_HOST + "Going to create TaskExecutorInstance for " + taskID);
                    m_logger.Debug(SYNC_TASK_EXEC_HOST + "TaskDesc id: " + desc.ID);
                    m_logger.Debug(SYNC_TASK_EXEC_HOST + "TaskExecutorContext is " + (context == null ? "null" : "NOT null"));
                    m_logger.Debug(SYNC_TASK_EXEC_HOST + "TaskStatus is " + (currentStatus == null ? "null" : " NOT null"));
                }

                // Returns null on any failure, either a missing type or a failed constructor call,
                // after logging the cause.
                TaskExecutor taskExecutor = CreateTaskExecutorInstance(desc, context, currentStatus);

                if (taskExecutor == null)
                {
                    currentError = SYNC_TASK_EXEC_HOST + "Unable to create TaskExecutor object. TaskExecutor is null.";
                    m_logger.Error(currentError);
                    // The failure is saved as an Error status so the task's saved state shows why
                    // nothing ran.
                    currentStatus.Text = currentError;
                    SaveStatus(runType, TaskState.Error, currentStatus, desc);
                    return;
                }


                // If this is a test run and the TestStatus object is null,
                // create a TaskStatus and assign it to the TestStatus.
                if ((runType == RunType.MANUAL_NOCOMMIT) && (taskExecutor.TestStatus == null))
                {
                    // The test status starts as a copy of the real status, with its type set to
                    // MANUAL_NOCOMMIT.
                    TaskStatus tmpTestStatus = new TaskStatus();

                    tmpTestStatus.Type = RunType.MANUAL_NOCOMMIT;
                    tmpTestStatus.State = currentStatus.State;
                    tmpTestStatus.Timestamp = currentStatus.Timestamp;
                    tmpTestStatus.LastScheduledRun = currentStatus.LastScheduledRun;
                    tmpTestStatus.Text = currentStatus.Text;

                    taskExecutor.TestStatus = tmpTestStatus;
                }

                string msg = SYNC_TASK_EXEC_HOST + "Executing " + taskID + " task in a separate process";
                m_logger.Debug(msg);
                currentStatus.Text = msg;

                // Kept so that a test run can put them back after execution.
                TaskState previousState = currentStatus.State;
                DateTime previousTimestamp = currentStatus.Timestamp;
                currentStatus.State = TaskState.InProgress;
                currentStatus.ExecutorProcessState = TaskState.InProgress;
                currentStatus.Timestamp = DateTime.Now;
                // Saved before execution, so the configuration shows the task as InProgress while
                // this process works. The key is the task ID followed by \Status.
                ConfigManager.Instance.SaveObject("SYNC_TASKS_COMPONENT", desc.ID + @"\Status", currentStatus, currentStatus.GetType());

                // The returned state is what SaveStatus later writes, not the state held in
                // currentStatus.
                TaskState state = taskExecutor.OnExecuteTask(runType);
                m_logger.Debug("TaskExecHost: Completed OnExecuteTask. TaskState: " + state.ToString());

                if (taskExecutor.SendLogs)
                {
                    m_logger.Info("TELLERA asked to send logs.");
                    SendLogs(desc, cc.synchronizationComponent, cc.logComponent, currentStatus);
                }

                // A test run puts back the earlier state and timestamp, so the status it saves
                // keeps those values and gets only the executor process state from this run.
                if (runType == RunType.MANUAL_NOCOMMIT)
                {
                    currentStatus.State = previousState;
                    currentStatus.Timestamp = previousTimestamp;
                }

                SaveStatus(runType, state, currentStatus, desc);
            }
            else
            {
                currentError = SYNC_TASK_EXEC_HOST + "Unable to initialize the TaskManager";
                m_logger.Error(currentError);
            }
        }

        /// <summary>
        /// Sends the captured log4net logs and sends a zipped version using
        /// the push logs. This is done by getting all log files store on the 
        /// device, build a zip file, and send using the sync manager.
        /// </summary>
        private static void SendLogs(TaskDesc Desc, SynchronizationComponent sc, LoggingComponent lc, TaskStatus m_currentStatus)
        {
            // Any exception is logged and swallowed, so a failed upload does not stop the caller
            // from saving the task status.
            try
            {
                List<string> fileNames = LoggingComponent.GetLogFiles();
                if (fileNames.Count > 0)
                {
                    // The directory of the first log file is used as the base directory for every
                    // file added to the zip.
                    String dirname = Path.GetDirectoryName(fileNames[0]);
                    m_logger.Debug("dirname = " + dirname);
                    SyncFileManager sfm = new SyncFileManager(dirname, "", Desc.Parameters.RetryCount,
                        Desc.Parameters.SendTimeout, false);

                    foreach (string fileName in fileNames)
                    {
                        string baseName = Path.GetFileName(fileName);
                        // Collects files in that directory whose names are the log name followed
                        // by a dot and any suffix, such as numbered backups.
                        string[] names = Directory.GetFiles(dirname, baseName + ".*");

                        foreach (string name in names)
                        {
                            m_logger.Debug("Adding file: " + name);
                            // Only the bare name is passed, because the SyncFileManager was
                            // created with the directory.
                            sfm.AddFile(Path.GetFileName(name));
                        }
                    }

                    string logfile = sfm.GenerateZip("logfiles.zip");

                    // The upload URL is chosen from the status's CurrentSerial, so the read must
                    // happen before SaveStatus sets that serial to 0.
                    string url = lc.GetLogFileUrl(m_currentStatus.CurrentSerial.ToString());
                    m_logger.Info("Compressed log file name: " + logfile);
                    m_logger.Info("Log file upload url: " + url);

                    sc.UploadFile(url, logfile, Desc.Parameters.RetryCount, Desc.Parameters.SendTimeout);
                }
                else
                {
                    m_logger.Info("Could not find log files.");
                }
            }
            catch (Exception e)
            {
                m_logger.Error("Problem trying to capture and upload log files", e);
            }
        }

        private static void SaveStatus(RunType runType, TaskState state, TaskStatus status, TaskDesc desc)
        {
            m_logger.Info("SyncTaskExecHost: Task " + desc.Name + " finished: " + state + ". Status Text: " + status.Text);

            DateTime start = DateTime.Now;
            // Measured from status.Timestamp. For normal runs, Main set that to the start time of
            // the run.
            TimeSpan elapsed = start.Subtract(status.Timestamp);
            m_logger.Info("SyncTaskExecHost: Execution of task " + desc.Name + " took " + elapsed);


            // Serials, state and parameters are updated only for runs that are not
            // MANUAL_NOCOMMIT.
            if (!runType.Equals(RunType.MANUAL_NOCOMMIT))
            {
                // The serial is moved to LastSerial only when the status object already reads
                // Completed. This check runs before State is overwritten with the run result
                // below.
                if (status.State == TaskState.Completed)
                {
                    status.LastSerial = status.CurrentSerial;
                }

                // CurrentSerial is cleared after every non-test run, whatever the outcome.
                status.CurrentSerial = 0;

                status.State = state;
                status.ExecutorProcessState = state;
                status.Timestamp = DateTime.Now;
                ConfigManager.Instance.SaveObject("SYNC_TASKS_COMPONENT", desc.ID + @"\Status", status, status.GetType());

                // Parameters are written back beside the status when present; a null Parameters
                // object is skipped.
                if (desc.Parameters != null)
                {
                    ConfigManager.Instance.SaveObject("SYNC_TASKS_COMPONENT", desc.ID + @"\Parameters", desc.Parameters, desc.Parameters.GetType());
                }
            }
            else
            {
                // Even for a test, we need to make this persistent.
                status.ExecutorProcessState = state;
                status.Text = status.Text;
                ConfigManager.Instance.SaveObject("SYNC_TASKS_COMPONENT", desc.ID + @"\Status", status, status.GetType());
            }

        }

        private static TaskExecutor CreateTaskExecutorInstance(TaskDesc desc, TaskExecutorContext context, ITaskStatus status)
        {
            string implTypeName = desc.ImplTypeName;
            TaskExecutor result = null;

            try
            {
                // ImplTypeName is qualified with the name of TaskExecutor's own assembly, so the
                // executor class must be in that assembly. For example, "Ns.MyExec" becomes
                // "Ns.MyExec," followed by that assembly's name.
                string typeName =
                    implTypeName + ',' +
                    typeof(TaskExecutor).Assembly.GetName().Name;
                // Type.GetType returns null for an unknown name, and the code turns that into an
                // exception that the catch below handles.
                Type t = Type.GetType(typeName);
                if (t == null)
                    throw new ApplicationException(
                        "Can't find type " + typeName);

                m_logger.Debug("Inside CreateTaskExecutorInstance: going to create TaskExecutor instance");

                // The type needs a public constructor that accepts (TaskDesc, TaskExecutorContext,
                // ITaskStatus). The "as" cast yields null when the type does not derive from
                // TaskExecutor.
                result = Activator.CreateInstance(t, desc, context, status) as TaskExecutor;

            }
            catch (Exception e)
            {
                // Every failure is logged and turned into a null result, which Main saves as an
                // Error status.
                m_logger.Error("Inside CreateTaskExecutorInstance", e);
                result = null;
            }

            return result;
        }

    }
}
