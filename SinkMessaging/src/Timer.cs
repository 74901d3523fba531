/*
 * Runs ITask callbacks at their due times using one non-repeating System.Timers.Timer. Tasks are
 * kept in a list sorted by run time. addTask inserts a task and points the timer at the earliest
 * one. Each tick removes and runs at most one due task outside the lock, then either rearms the
 * timer for the new head or disposes it when the list is empty. One lock guards both the list and
 * the timer field, and task exceptions are logged instead of propagating.
 */
using System;
using System.Timers;

namespace SinkMessaging
{
    public class Timer
    {
        /// <summary>
        /// Orders tasks by run time so m_tasks[0] is always the earliest.
        /// </summary>
        private static readonly System.Collections.IComparer s_taskComparer = new TaskComparer();

        public Timer()
        {
        }

        /// <summary>
        /// Only the timer is dropped; queued tasks stay in the list and are scheduled again by the
        /// next addTask, which creates a fresh timer.
        /// </summary>
        public void cancel()
        {
            lock (m_lock)
            {
                if (m_timer != null)
                {
                    m_timer.Stop();
                    m_timer.Dispose();
                    m_timer = null;
                }
            }
        }

        public bool addTask(ITask task)
        {
            lock (m_lock)
            {
                // Insert the new task into our sorted list
                int ins = m_tasks.BinarySearch(task, s_taskComparer);
                if (ins < 0)
                {
                    // BinarySearch returns the complement of the insertion point when there is no
                    // match; -ins - 1 recovers it, e.g. -3 becomes 2. On an equal run time the
                    // found index is used, so the new task goes before that match.
                    ins = -ins - 1;
                }

                m_tasks.Insert(ins, task);

                // If we don't currently have a scheduled timeout, create a new timer.
                // Otherwise, we already have a valid timeout scheduled.
                if (m_timer == null)
                {
                    // A fresh timer is started here, and the Interval set below under the same
                    // lock fixes when it fires.
                    m_timer = new System.Timers.Timer();
                    m_timer.AutoReset = false;
                    m_timer.Elapsed += new ElapsedEventHandler(onTimerTick);
                    m_timer.Start();
                }

                // Update the timer's time remaining
                ITask t = (ITask) m_tasks[0];   // earliest task that needs to run
                TimeSpan ts = t.getRunAtTime().Subtract(DateTime.Now);
                // An overdue task gives a negative span, but Interval must be positive, so the
                // wait is clamped to 1 ms; a task due 50 ms ago fires after 1 ms.
                double ms = Math.Max(1, ts.TotalMilliseconds);
                m_timer.Interval = ms;
                m_timer.AutoReset = false;

                logMessage(String.Format("Timer: scheduled task {0}.", task));
                logMessage(String.Format("Timer: waking up in {0} ms for task {1} ({2} total scheduled tasks).",
                                 ms, t, m_tasks.Count));
                return true;
            }
        } // end of Timer::addTask

        public void onTimerTick(object sender, ElapsedEventArgs args)
        {
            ITask task = null;

            // Find next task to run, and remove it from the task list. This will be the first task in the
            // list, if its run time is before or equal to now.
            lock (m_lock)
            {
                if (m_tasks.Count > 0)
                {
                    DateTime now = DateTime.Now;
                    ITask t = (ITask) m_tasks[0];

                    // If the head is not yet due, nothing runs and the timer is only rearmed
                    // below.
                    if (t.getRunAtTime() <= now)
                    {
                        m_tasks.RemoveAt(0);
                        task = t;
                    }
                }
            }

            // Run the task we need to execute now
            if (task != null)
            {
                // The task runs outside the lock, so addTask calls from other threads are not
                // blocked while it executes.
                runTask(task);
            }

            // Reschedule for the next task
            lock (m_lock)
            {
                if (m_tasks != null)
                {
                    // Only one task runs per tick, so several due tasks run on successive ticks of
                    // about 1 ms each.
                    if (m_tasks.Count == 0)
                    {
                        m_timer.Stop();
                        m_timer.Dispose();
                        m_timer = null;
                    }
                    else
                    {
                        DateTime now = DateTime.Now;
                        ITask t = (ITask) m_tasks[0];
                        TimeSpan timeLeft = t.getRunAtTime().Subtract(now);
                        double ms = Math.Max(1, timeLeft.TotalMilliseconds);
                        // AutoReset is false, so the timer is already stopped after Elapsed;
                        // setting Interval on a previously enabled timer in that state raises
                        // Elapsed once more, which rearms it.
                        m_timer.Interval = ms;
                    }
                }
            }
        } // end of Timer::onTimerTick


        /// <summary>
        /// Exceptions are caught so one failing task cannot skip the rescheduling that follows in
        /// onTimerTick.
        /// </summary>
        private void runTask(ITask t)
        {
            logMessage(String.Format("Timer: executing task {0}", t));
            try
            {
                t.runTask();
            }
            catch (Exception e)
            {
                logError(String.Format("Caught exception executing task {0}: {1}", t, e));
            }
        }

        #region logging
        internal void logMessage(string s)
        {
            Console.WriteLine(s);
            TELLERA.Components.Logging.LoggingComponent.debug(s);
        }

        internal void logError(string s)
        {
            Console.WriteLine(s);
            TELLERA.Components.Logging.LoggingComponent.error(s);
        }
        #endregion

        private System.Timers.Timer m_timer;
        /// <summary>
        /// Holds ITask objects sorted ascending by getRunAtTime; it changes only under m_lock.
        /// </summary>
        private System.Collections.ArrayList m_tasks = new System.Collections.ArrayList();
        private object m_lock = new object();
    } // end of Timer class

    class TaskComparer : System.Collections.IComparer
    {
        #region IComparer implementation

        /// <summary>
        /// The same reference (or two nulls) compares equal, and null sorts before any task;
        /// otherwise tasks are compared by run time.
        /// </summary>
        public int Compare(object x, object y)
        {
            ITask t1 = x as ITask;
            ITask t2 = y as ITask;
            if (t1 == t2)
            {
                return 0;
            }
            if (t1 == null)
            {
                return -1;
            }
            if (t2 == null)
            {
                return 1;
            }
            DateTime v1 = t1.getRunAtTime();
            DateTime v2 = t2.getRunAtTime();
            return v1.CompareTo(v2);
        }

        #endregion IComparer implementation
    }
}
