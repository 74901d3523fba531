/*
 * Runs one harvester task in its own process. Main reads a single argument: with a leading '@' it
 * is a task file that is loaded and run directly with console logging; otherwise it is a task ID
 * run under the Harvester client with registry-based logging. Both paths build a TaskContext and a
 * status object, then create the executor by reflection through CreateTaskExecutorInstance, which
 * returns null on failure. Only the hosted path reports back to the task manager: the task is
 * marked executing, errors are reported, and completion is signalled with the rerun delay.
 */
using TELLERA.Components;
using TELLERA.Components.Logging;
using TELLERA.Components.Replication;
using TELLERA.Components.Utils;
using TELLERA.Harvester.HarvesterCore;
using TELLERA.Harvester.HarvesterCore.Client;
using System;
using System.Collections.Generic;

namespace TELLERA.Harvester.HarvesterTaskHost
{
    /// <summary>
    /// Server component of the Harvester Task Host separate process.
    /// This component will run instances of the harvester tasks
    /// </summary>
    class HarvesterTaskServer
    {
        /// <summary>
        /// Registry entry name, used only when running hosted.
        /// </summary>
        private static readonly string HTH_LOGGING_ENTRY = "HarvesterTaskHost";

        /// <summary>
        /// Assigned in Main before the other methods run; all three helper methods log through it.
        /// </summary>
        private static log4net.ILog s_logger;
        /// <summary>
        /// Created once in Main and used as the hosted task's context; RunDirectly makes a fresh
        /// instance instead.
        /// </summary>
        private static ComponentContext m_componentContext;

        [STAThread]
        static void Main(string[] args)
        {
            string taskFile;

            // Starts true so that with zero or several arguments the process still gets console
            // logging before the usage error is logged.
            bool runDirectly = true;
            if (args.Length == 1)
            {
                taskFile = args[0];
                if (taskFile[0] == '@')     // running as part of distributed job processing.
                {
                    // For example "@jobs/a.task" becomes "jobs/a.task" and is run directly.
                    taskFile = taskFile.Substring(1);
                }
                else
                {
                    // Any argument without '@', such as "42", is treated as a task ID and passed
                    // to RunHosted.
                    runDirectly = false;    // running as individual process under Harvester client (must be destroyed when complete
                }
            }
            else
            {
                taskFile = null;
            }

            if (runDirectly)
            {
                // Initialize logging for this process
                InitializeLog4Net.InitializeConsoleLogging(true);
            }
            else
            {
                // Initialize logging for this process
                InitializeLog4Net.InitializeFromRegistry(HTH_LOGGING_ENTRY);
            }

            s_logger = log4net.LogManager.GetLogger(typeof(HarvesterTaskServer));
            // Null only when the argument count was not exactly one.
            if (taskFile == null)
            {
                s_logger.Error("Usage: HarvesterTaskHost task-id|@task-file");
                return;
            }

            m_componentContext = ComponentContext.newInstance();

            // Unhandled error handling
            VaultBoxParameters vbp = VaultBoxParameters.LoadVaultBoxConfigurationData();
            // Registered after the component context exists because the handler is given that
            // context.
            TELLERAUnhandledExceptionHandler.RegisterUnhandledExceptionHandler(m_componentContext, vbp.VBRegistration);

            s_logger.Debug("HarvesterTaskHost: Starting execution of '" + taskFile + "' in separate process");

            if (runDirectly)
            {
                // The task need to be loaded from the task file.
                RunDirectly(taskFile);
            }
            else
            {
                RunHosted(taskFile);
            }
        }

        private static void RunDirectly(string taskFile)
        {
            ApplicationData appData = ApplicationData.GetInstance();

            // Only the first loaded task is run; any further tasks from the file are ignored.
            IEnumerator<Task> taskEnumerator = appData.LoadTaskFiles(new string[] { taskFile }).GetEnumerator();
            if (!taskEnumerator.MoveNext())
            {
                s_logger.Error("Failed to load task from "+taskFile);
                return;
            }

            Task task = taskEnumerator.Current;
            // No task manager is passed because this path does not talk to a server process.
            TaskContext taskContext = new TaskContext(null, ComponentContext.newInstance());
            TaskStatus status = new TaskStatus();

            // A null executor is allowed in a using statement; Dispose is then skipped.
            using (TaskExecutor executor = CreateTaskExecutorInstance(task.Desc, taskContext, status))
            {
                if (executor != null)
                {
                    // Unlike RunHosted, exceptions from Run are not caught here and leave the
                    // method.
                    TaskStatus.CompletionStatus completionStatus = executor.Run();
                    s_logger.Info("Task finished: " + completionStatus.ToString());
                }
            }
        }

        private static void RunHosted(string taskID)
        {
            HarvesterClient client = new HarvesterClient();

            // If initialization fails the process exits without reporting anything to a task
            // manager.
            if (!client.Initialize())
            {
                return;
            }

            //
            // Create data structure for the execution . Get access to ITaskManager instance that talks with the 
            // server process in order to update task state.
            //
            ITaskManager taskManager = client.TaskManager;
            TaskDesc taskDesc = taskManager.TaskDescs[taskID];  // load task details from the assigned task
            // The executor receives this proxy as its status object, bound to the task ID and the
            // task manager.
            TaskStatusProxy taskStatus = new TaskStatusProxy(taskID, taskManager);
            TaskContext taskContext = new TaskContext(taskManager, m_componentContext);

            using (TaskExecutor taskExecutor = CreateTaskExecutorInstance(taskDesc, taskContext, taskStatus))
            {
                if (taskExecutor == null)
                {
                    // Reported before SetTaskToExecuting, so a task whose executor cannot be built
                    // is never marked executing.
                    taskManager.ReportTaskError(taskID, "Unable to execute task "+taskID+".");
                    return;
                }

                // Execute the task
                taskManager.SetTaskToExecuting(taskID);
                TaskStatus.CompletionStatus completionStatus;
                try
                {
                    completionStatus = taskExecutor.Run();
                }
                catch (System.Exception ex)
                {
                    s_logger.Error("Havester task executor failed.", ex);
                    taskManager.ReportTaskError(taskID, "Task "+taskID+".");
                    // Mapping the exception to Failed lets the completion signal below still run.
                    completionStatus = TaskStatus.CompletionStatus.Failed;
                }

                // Signal completion
                taskManager.SetTaskToNotExecuting(taskID, completionStatus, taskExecutor.TaskRerunDelayMinutes);
            }
        }

        /// <summary>
        /// Create an instance of the task executor that matches this task description.
        /// </summary>
        private static TaskExecutor CreateTaskExecutorInstance(TaskDesc desc, TaskContext context, ITaskStatus status)
        {
            string execTypeDesc = desc.ExecutorImplType;
            TaskExecutor executor;

            try
            {
                // Without an assembly-qualified name, Type.GetType only searches the calling
                // assembly and mscorlib.
                Type execType = Type.GetType(execTypeDesc);
                if (execType == null)
                {
                    throw new ApplicationException("Can't find type " + execTypeDesc);
                }
                // The type needs a constructor accepting (desc, context, status); if the object is
                // not a TaskExecutor, 'as' yields null without logging.
                executor = Activator.CreateInstance(execType, new object[] { desc, context, status }) as TaskExecutor;
            }
            catch (System.Exception ex)
            {
                s_logger.Error("Unable to create excutor of type " + execTypeDesc + " for task " + desc.ID, ex);
                // Null tells both callers that no executor could be created.
                executor = null;
            }

            return executor;
        }
    }
}
