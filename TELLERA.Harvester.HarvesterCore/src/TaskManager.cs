/*
 * Owns every known task in a dictionary keyed by id and, through a TaskActivator, tracks which
 * task per category is active and scheduled. Initialize loads tasks from the listed files and,
 * optionally, the task directory, then restores the active-task records; StartScheduling must
 * follow to start their timers. Public members look tasks up by id, so an unknown id throws
 * KeyNotFoundException. After each run, SetTaskToNotExecuting decides whether the task is
 * rescheduled or taken off its schedule.
 */
using System;
using System.Collections.Generic;

using log4net;
using TELLERA.Components;
using TELLERA.Utils;

namespace TELLERA.Harvester.HarvesterCore
{
    public class TaskManager : ITaskManager
    {
        private readonly log4net.ILog m_logger;
        private ComponentContext m_componentContext;

        public TaskManager(ComponentContext componentContext)
        {
            m_logger = log4net.LogManager.GetLogger(this.GetType());
            m_componentContext = componentContext;
        }

        /// <summary>
        /// The order matters: the activator drops stored records whose task id is not among the
        /// loaded tasks or whose category does not match.
        /// </summary>
        internal void Initialize()
        {
            m_logger.Info("Initializing task manager");
            LoadTaskList();
            m_activeTasks.Load(m_tasks);
        }
        internal void StartScheduling()
        {
            m_activeTasks.StartScheduling();
        }

        /// <summary>
        /// Adds in memory only, while SaveTask also writes the entry; a duplicate id throws
        /// ArgumentException.
        /// </summary>
        public Task Add(TaskDesc desc)
        {
            string taskId = desc.ID;
            Task task = new Task(desc);
            m_tasks.Add(taskId, task);
            m_logger.Info("Added task " + taskId);
            return task; //task added
        }

        /// <summary>
        /// A task id found in both the files and the directory throws ArgumentException from
        /// Dictionary.Add.
        /// </summary>
        private void LoadTaskList()
        {
            ApplicationData data = ApplicationData.GetInstance();

            //load task files
            IEnumerable<Task> tasks = data.LoadTaskFiles(m_taskFileList);
            foreach (Task t in tasks)
            {
                m_tasks.Add(t.Desc.ID, t);
            }

            //load task directory
            if (m_loadTaskDirectoryOnStartup)
            {
                tasks = data.LoadTasksFromDirectory();
                foreach (Task t in tasks)
                {
                    m_tasks.Add(t.Desc.ID, t);
                }
            }
        }

        #region ITaskManager members
        /// <summary>
        /// Returns TaskDesc for all Tasks - without ability to delete entries
        /// </summary>
        public ITaskCollection TaskDescs
        {
            // Snapshot built under the lock, so later adds and deletes do not change the returned
            // collection.
            get { lock (m_tasks) { return new TaskDescList(m_tasks); } }
        }

        public bool LoadTaskDirectoryOnStartup
        {
            get { return m_loadTaskDirectoryOnStartup; }
            set { m_loadTaskDirectoryOnStartup = value; }
        }

        public IList<string> TaskFileList
        {
            get { return m_taskFileList; }
        }

        public ITaskCollection GetTaskDescsByCategory(string category)
        {
            IDictionary<string, Task> tasks = new Dictionary<string, Task>();
            lock (m_tasks)
            {
                foreach (KeyValuePair<string, Task> pair in m_tasks)
                {
                    // string.Equals compares ordinally and case-sensitively; a task with a null
                    // category throws NullReferenceException.
                    if (pair.Value.Desc.Category.Equals(category))
                    {
                        tasks.Add(pair.Key, pair.Value);
                    }
                }
            }
            return new TaskDescList(tasks);
        }

        public TaskDesc this[string taskId]
        {
            get { return GetTask(taskId).Desc; }
        }

        public void ReportTaskError(string taskID, string errorMessage)
        {
            Task t = GetTask(taskID);
            t.ReportTaskError(errorMessage);
        }

        public void SetTaskToExecuting(string taskID)
        {
            Task t = GetTask(taskID);
            t.Status.IsExecuting = true;
        }
        /// <summary>
        /// The status is saved first. Pending with the task still scheduled and no stop signalled
        /// reschedules it after rerunDelayMinutes, and Pending otherwise does nothing more. Any
        /// other completion takes the task off its schedule and saves the entry, so it does not run
        /// again.
        /// </summary>
        public void SetTaskToNotExecuting(string taskID, TaskStatus.CompletionStatus completion, int rerunDelayMinutes)
        {
            Task t = GetTask(taskID);
            t.Status.IsExecuting = false;

            t.Status.Completion = completion;
            t.Status.IsRunning = false;
            
            t.SaveStatus();
            if (completion == TaskStatus.CompletionStatus.Pending)
            {//not done, just pending, let's reschedule to run according
              //to schedule if not suspended and not signalled to stop
                if (t.Desc.Schedule.IsScheduled && !t.Status.StopSignalled())
                {
                    // Example: StubbingTask returns Pending with 1440 after a full pass, so the
                    // activator sets the schedule's NotBefore to now plus 1440 minutes and
                    // persists it; nothing happens if the task's category has no active task.
                    m_activeTasks.RunOnSchedule(t, rerunDelayMinutes);
                }
            }
            else
            {//go off schedule -and- don't run this task anymore
                t.Desc.Schedule.IsScheduled = false;
                t.SaveTaskEntry(); //persist change
            }
        }

        public TaskStatus GetTaskStatus(string taskId)
        {
            return GetTask(taskId).Status;
        }

        /// <summary>
        /// Agents should call this at the end of each agent program run
        /// in order to persist agent's state
        /// </summary>
        /// <param name="taskId">Id of this agent</param>
        /// <param name="state">agent's state</param>
        public bool SetTaskState(string taskId, ICloneable state)
        {
            // Does not save; SaveTaskStatus writes the status out.
            GetTask(taskId).Status.SetState(state);
            return true;
        }

        public bool SaveTaskStatus(string taskID)
        {
            Task task = GetTask(taskID);
            task.SaveStatus();
            return true;
        }

        /// <summary>
        /// A new id is saved to disk before being added, so a failed write leaves the manager
        /// unchanged. An existing id takes the new description and timer schedule first, so a
        /// failed write returns false with the new description already in memory.
        /// </summary>
        public bool SaveTask(TaskDesc desc)
        {
            lock (m_tasks)
            {
                string id = desc.ID;
                if (!m_tasks.ContainsKey(desc.ID))
                {
                    Task newTask = new Task(desc);
                    if (!newTask.SaveTaskEntry())
                    {
                        return false;
                    }

                    m_tasks.Add(id, newTask);
                    m_logger.Info("Added task " + id);
                }
                else
                {
                    Task task = m_tasks[desc.ID];
                    task.Desc = desc;
                    m_activeTasks.UpdateSchedule(task); //not going to schedule forward, only
                                                        //the next schedule change will affect this task
                    if (!task.SaveTaskEntry())
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public string GetActiveTask(string category)
        {
            return m_activeTasks.GetActiveTask(category);
        }
        /// <summary>
        /// Removal needs deactivation to succeed, which fails while the task is scheduled; unknown
        /// ids return false.
        /// </summary>
        public bool DeleteTask(string taskId)
        {
            lock (m_tasks)
            {
                if (m_tasks.ContainsKey(taskId)) //safe to remove
                {
                    Task t = m_tasks[taskId];
                    if (!m_activeTasks.Deactivate(t))
                    {//unable to deactivate for some reason, can't remove
                        return false;
                    }

                    m_tasks.Remove(taskId);

                    ApplicationData ad = ApplicationData.GetInstance();
                    ad.DeleteTask(taskId);
                    return true;
                }

                return false;
            }
        }

        public bool RunOnSchedule(string taskID)
        {
            // A zero delay lets the task run as soon as its schedule allows; returns false if its
            // category has no active task.
            return m_activeTasks.RunOnSchedule(GetTask(taskID), 0);
        }

        public bool Suspend(string taskID)
        {
            return m_activeTasks.Suspend(GetTask(taskID));
        }

        public bool Activate(string taskID)
        {
            return m_activeTasks.Activate(GetTask(taskID));
        }

        public bool Deactivate(string taskID)
        {
            return m_activeTasks.Deactivate(GetTask(taskID));
        }
        #endregion

        /// <summary>
        /// Throws KeyNotFoundException for unknown ids.
        /// </summary>
        private Task GetTask(string taskID)
        {
            lock (m_tasks)
            {
                return m_tasks[taskID];
            }
        }

        /// <summary>
        /// Stops every timer before disposing them, then forgets the tasks.
        /// </summary>
        public void Shutdown()
        {
            m_logger.Info("Shutting down task manager");
            m_activeTasks.StopScheduling();
            m_activeTasks.Dispose();
            m_tasks.Clear();
        }

        public bool ProcessHasExited(string id)
        { 
            Task t = GetTask(id);
            return t.ProcessHasExited();
        }

        /// <summary>
        /// Lookups, saving and deleting lock on this dictionary.
        /// </summary>
        private Dictionary<string, Task> m_tasks = new Dictionary<string, Task>(2);
        /// <summary>
        /// Tracks the active task of each category together with its schedule timer.
        /// </summary>
        private TaskActivator m_activeTasks = new TaskActivator();
        /// <summary>
        /// True by default, so Initialize also loads the task directory unless this is turned off
        /// before it runs.
        /// </summary>
        private bool m_loadTaskDirectoryOnStartup = true;
        private IList<string> m_taskFileList = new List<string>(); //files to load
    }
}
