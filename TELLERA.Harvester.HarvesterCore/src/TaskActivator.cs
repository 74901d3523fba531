using System;
using System.Collections.Generic;


using log4net;
using TELLERA.Utils;

namespace TELLERA.Harvester.HarvesterCore
{
    /// <summary>
    /// management of activated tasks
    /// System restrictions dictate that only one task in each category may be active at a given time
    /// </summary>
    class TaskActivator : IDisposable
    {
        /// <summary>
        /// Keyed by category, which is what enforces one active task per category.
        /// </summary>
        Dictionary<string, ActiveTask> m_activeTasks = new Dictionary<string, ActiveTask>();
        internal TaskActivator()
        {
        }

        internal string GetActiveTask(string category)
        {
            if (m_activeTasks.ContainsKey(category))
            {
                return m_activeTasks[category].Task.Desc.ID;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the active set from config, deleting records whose task ID is unknown or whose
        /// category no longer matches the task.
        /// </summary>
        internal void Load(Dictionary<string, Task> tasks)
        {
            TELLERA.Components.Config.ConfigManager cm = TELLERA.Components.Config.ConfigManager.Instance;

            List<string> keys = cm.ListValueNames(ACTIVE_TASK_COMPONENT);
            foreach (string category in keys)
            {
                string taskId = cm.GetValue<string>(ACTIVE_TASK_COMPONENT, category);

                if (!tasks.ContainsKey(taskId)) //no matching id, remove this record
                {
                    cm.DeleteValue(ACTIVE_TASK_COMPONENT, category);
                    continue;
                }

                Task t = tasks[taskId];
                if (t.Desc.Category != category) //categories don't match - invalid record, remove it
                {
                    cm.DeleteValue(ACTIVE_TASK_COMPONENT, category);
                    continue;
                }

                ActiveTask act = new ActiveTask(t);
                m_activeTasks.Add(category, act);
            }
        }

        /// <summary>
        /// Writes this category's active task ID to config, or removes the entry when none is
        /// active.
        /// </summary>
        internal void Save(string category)
        {
            if (m_activeTasks.ContainsKey(category))
            {
                TELLERA.Components.Config.ConfigManager cm = TELLERA.Components.Config.ConfigManager.Instance;

                string taskId = m_activeTasks[category].Task.Desc.ID;
                cm.SetValue<string>(ACTIVE_TASK_COMPONENT, category, taskId);
            }
            else //nothing is active, remove the entry
            {
                TELLERA.Components.Config.ConfigManager cm = TELLERA.Components.Config.ConfigManager.Instance;
                cm.DeleteValue(ACTIVE_TASK_COMPONENT, category);
            }
        }

        /// <summary>
        /// Returns false if task can't be updated
        /// this happens when there is an attempt to update scheduled task
        /// this is a mistake and will be caught on save/start execution attempts
        /// instead of throwing exceptions here
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        internal bool UpdateSchedule(Task task)
        {
            // Refused while the task is scheduled; the caller has to suspend it before changing
            // the schedule.
            if (task.Desc.Schedule.IsScheduled)
            {//scheduled task is being changed, this is illegal, caller should clean up schedule before calling update
                return false;
            }

            if (m_activeTasks.ContainsKey(task.Desc.Category))
            {//active scheduled task's schedule is being updated - remove them
                //not an error, we are not stopping
                m_activeTasks[task.Desc.Category].UpdateSchedule();
            }

            return true; //success
        }

        /// <summary>
        /// Returns true if the task is now active or already was; false if another task already
        /// holds its category.
        /// </summary>
        internal bool Activate(Task task)
        {
            lock (this) //multiple threads could be attempting to activate
            {
                string category = task.Desc.Category;
                if (m_activeTasks.ContainsKey(category))
                {
                    return (this.GetActiveTask(category) == task.Desc.ID);
                }

                ActiveTask activeTask = new ActiveTask(task);
                m_activeTasks.Add(category, activeTask);
                this.Save(category);
            }

            return true;
        }

        /// <summary>
        /// Deactivates whatever task holds this task's category, not only this task; refused while
        /// this task is scheduled.
        /// </summary>
        internal bool Deactivate(Task task)
        {
            if (task.Desc.Schedule.IsScheduled)
            {//this task has to be suspended first before it can be deactivated
                return false;
            }

            lock (this) //multiple threads could be attempting to activate
            {
                string category = task.Desc.Category;
                if (m_activeTasks.ContainsKey(category)) //deactivate the current task
                {
                    ActiveTask at = m_activeTasks[category];
                    m_activeTasks.Remove(category);
                    at.Dispose();

                    this.Save(category); //update registry
                }
            }

            return true;
        }

        /// <summary>
        /// Only a task whose category is active can run; delayMinutes pushes the schedule's
        /// NotBefore that far past now.
        /// </summary>
        internal bool RunOnSchedule(Task task, int delayMinutes)
        {
            lock (this)
            {
                //if this task is active, update it and start it, else refuse
                if (m_activeTasks.ContainsKey(task.Desc.Category))
                {
                    m_activeTasks[task.Desc.Category].RunOnSchedule(true, delayMinutes);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Assumes the task's category is active; a scheduled task whose category is not active
        /// makes the lookup throw.
        /// </summary>
        internal bool Suspend(Task task)
        {
            if (!task.Desc.Schedule.IsScheduled)
            {//nothing to do, either active or not, it's not scheduled
                return true;
            }

            // Stopping persists IsScheduled false and also stops the running host process.
            m_activeTasks[task.Desc.Category].StopScheduledRun(true);
            return true; //need to stop timer
        }

        internal void StopScheduling()
        {
            foreach (ActiveTask at in m_activeTasks.Values)
            {
                at.StopScheduledRun(false);
            }
        }

        public void Dispose()
        {
            foreach (ActiveTask at in m_activeTasks.Values)
            {
                at.Dispose();
            }
        }

        /// <summary>
        /// Called at startup; resumes only tasks saved as scheduled, without saving them again.
        /// </summary>
        public void StartScheduling()
        {
            foreach (ActiveTask at in m_activeTasks.Values)
            {
                if (at.Task.Desc.Schedule.IsScheduled)
                {
                    at.RunOnSchedule(false);
                }
            }
        }

        #region private classes
        /// <summary>
        /// Ties a task to the timer that starts and stops it at schedule transitions.
        /// </summary>
        class ActiveTask : IDisposable
        {
            public ActiveTask(Task task)
            {
                this.Task = task;
                m_timer = new TELLERA.Components.Utils.ScheduleBasedTimer(task.Desc.Name, this.OnTimerElapsed, task.Desc.Schedule);
            }

            public Task Task
            {
                get { return m_task; }
                set { m_task = value; }
            }

            public void UpdateSchedule()
            {
                m_timer.Schedule = this.Task.Desc.Schedule;
            }

            /// <summary>
            /// persist makes the task desciption persist
            /// this parameter is set to false when starting tasks on startup
            /// </summary>
            /// <param name="persistChange"></param>
            public void RunOnSchedule(bool persistChange)
            {
                // Scheduled and Pending are set first, because the timer callback acts only while
                // the status is Pending.
                this.Task.Desc.Schedule.IsScheduled = true;
                this.Task.Status.Completion = TaskStatus.CompletionStatus.Pending;

                if (persistChange)
                {//save both the status and the task entry
                    this.Task.SaveTaskEntry();
                    this.Task.SaveStatus();
                }

       
                m_timer.Schedule = this.Task.Desc.Schedule;
                if (this.Task.Desc.Schedule.IsActive(DateTime.Now))
                {
                    this.Task.Start();
                }
                // MinValue means the schedule has no more transitions, so the timer is not
                // started.
                if (this.Task.Desc.Schedule.GetNextTransitionTime(DateTime.Now, Schedule.TransitionType.TO_ANY)
                    != DateTime.MinValue)
                {
                    m_timer.Start();
                }
            }

            /// <summary>
            /// Set schedule to not run before time + delayMinutes and run.
            /// Persist the change.
            /// </summary>
            public void RunOnSchedule(bool persistChange, int delayMinutes)
            {
                // With delayMinutes 1440 and now 10:00, the task cannot run before 10:00 the next
                // day.
                this.Task.Desc.Schedule.NotBefore = DateTime.Now.Add(TimeSpan.FromMinutes(delayMinutes));
                this.UpdateSchedule();
                this.RunOnSchedule(persistChange);
            }

            public void StopScheduledRun(bool persistChange)
            {
                m_timer.Stop();
                this.Task.Desc.Schedule.IsScheduled = false;//this causes persistence of this status
                if (persistChange)
                {
                    this.Task.SaveTaskEntry();
                }
                this.Task.Stop();
            }

            /// <summary>
            /// Dispose the underlying resources
            /// </summary>
            public void Dispose()
            {
                if (m_timer != null)
                {
                    m_timer.Close();
                }
            }

            /// <summary>
            /// Starts or stops the task at each schedule transition while it is Pending; any other
            /// completion stops the timer.
            /// </summary>
            internal void OnTimerElapsed(TELLERA.Components.Utils.ScheduleBasedTimer timer)
            {
                DateTime currentTime = DateTime.Now;
                if (Task.Status.Completion == TaskStatus.CompletionStatus.Pending)
                {
                    if (this.Task.Desc.Schedule.IsActive(currentTime))
                    {
                        this.Task.Start();
                    }
                    else
                    {
                        this.Task.Stop();
                    }

                    if (this.Task.Desc.Schedule.GetNextTransitionTime(currentTime, Schedule.TransitionType.TO_ANY) == DateTime.MinValue)
                    {
                        timer.Stop();
                        return;
                    }
          
                }
                else //stop next time around
                {
                    timer.Stop();
                }
            }

            TELLERA.Components.Utils.ScheduleBasedTimer m_timer;
            Task m_task;
        }
        #endregion private classes
        #region private members
        const string ACTIVE_TASK_COMPONENT = "HARVESTER_ACTIVE_TASK_COMPONENT";
        #endregion
    }
}
