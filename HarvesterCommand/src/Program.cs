/*
 * Runs a harvester server from the command line, either for one task loaded from a file or for the
 * saved tasks until the user presses Enter. Main reads an optional task file path and an optional
 * restart flag and hands them to Run. Run applies the task-file settings before calling
 * StartServer and reads the loaded tasks only after it. The server is stopped at the end of either
 * path.
 */
using System;
using System.Linq;
using System.Threading;
using TELLERA.Harvester.HarvesterCore;
using TELLERA.Harvester.HarvesterCore.Server;
using TELLERA.Components.Logging;

namespace TELLERA.Harvester.HarvesterCommandLine
{
    class HarvesterProgram
    {
        /// <summary>
        /// Registry entry name passed to the logging setup at the start of Run.
        /// </summary>
        private static readonly string HARVESTER_COMMAND_LOGGING_ENTRY = "HarvesterService";
        private string m_taskFile;
        private bool m_autoRestart;
        private HarvesterServer m_server = new HarvesterServer();
        private HarvesterProgram(string taskFile, bool autoRestart)
        {
            m_taskFile = taskFile;
            m_autoRestart = autoRestart;
        }

        private bool UseTaskFile
        {
            get
            {
                return m_taskFile != null;
            }
        }

        private void Run()
        {
            InitializeLog4Net.InitializeFromRegistry(HARVESTER_COMMAND_LOGGING_ENTRY);

            TaskManager taskManager = m_server.TaskManager;
            if (UseTaskFile)
            {
                // With a task file, startup loading of the task directory is turned off and only
                // the given file is queued.
                taskManager.LoadTaskDirectoryOnStartup = false;
                taskManager.TaskFileList.Add(m_taskFile);
            }

            m_server.StartServer();
            
            if (UseTaskFile)
            {
                // Only the first loaded task description is used. Null here means the file yielded
                // no task.
                TaskDesc taskDesc = null;
                foreach (var task in taskManager.TaskDescs)
                {
                    taskDesc = task;
                    break;
                }
                if (taskDesc != null)
                {
                    TaskStatus taskStatus;
                    // If no task of this category is active, this task is activated and scheduled.
                    // If a different one is active, that one is deactivated first. If this task is
                    // already active, it is neither reactivated nor rescheduled, and the loop just
                    // waits on it.
                    var oldTaskID = taskManager.GetActiveTask(taskDesc.Category);
                    if (oldTaskID == null)
                    {
                        taskManager.Activate(taskDesc.ID);
                        taskManager.RunOnSchedule(taskDesc.ID);
                    }
                    else if (oldTaskID != taskDesc.ID)
                    {
                        taskManager.Deactivate(oldTaskID);
                        taskManager.Activate(taskDesc.ID);
                        taskManager.RunOnSchedule(taskDesc.ID);
                    }
                    do
                    {
                        // Poll every 5 seconds until the completion status leaves Pending;
                        // without auto-restart, a dead process with no status keeps this loop
                        // waiting.
                        Thread.Sleep(5000);
                        taskStatus = taskManager.GetTaskStatus(taskDesc.ID);
                        // A restart happens only when the process has exited but the status is
                        // still Pending, meaning it died without reporting. Suspend followed by
                        // RunOnSchedule relaunches it.
                        if (m_autoRestart && taskManager.ProcessHasExited(taskDesc.ID)
                            && taskStatus.Completion == TaskStatus.CompletionStatus.Pending)
                        {
                            Console.WriteLine("Harvester Task Process exited unexpectedly. Restarting.");
                            Console.WriteLine("Suspending Harvester Task...");
                            taskManager.Suspend(taskDesc.ID);
                            Console.WriteLine("Running Harvester Task...");
                            taskManager.RunOnSchedule(taskDesc.ID);
                            Console.WriteLine("Harvester Task Restarted.");
                        }
                    } while (taskStatus.Completion == TaskStatus.CompletionStatus.Pending);
                    Console.WriteLine("Task completed with status " + taskStatus.Completion);
                }
                else
                {
                    Console.WriteLine("Error loading task from file " + m_taskFile);
                }

            }
            else
            {
                Console.WriteLine("Loaded saved tasks into Harvester. Press Enter to quit.");
                Console.ReadLine();
            }
            // Reached after a finished task, a failed load, or Enter in saved-task mode.
            m_server.StopServer();
        }

        static void Main(string[] args)
        {
            string taskFile = null;
            bool autoRestart = false;
            // The restart flag is recognized only when there are exactly two arguments. For
            // example, "task.xml -r" enables it, but "task.xml -r extra" leaves it off and ignores
            // the extras.
            if (args.Length > 0)
            {
                taskFile = args[0];
                if (args.Length == 2)
                {
                    if (args[1] == "--autorestart" || args[1] == "-r")
                    {
                        autoRestart = true;
                    }
                }
            }
            HarvesterProgram program = new HarvesterProgram(taskFile, autoRestart);
            program.Run();
        }
    }
}
