/*
 * Runs a task on its own named thread, calling it again and again until it returns false, and
 * keeps a deadline that an outside watcher can check to spot a stuck call. Before each call the
 * loop pushes the deadline forward by the shared timeout. Restart aborts the current thread and
 * starts a fresh one on the same task. State and deadline are read and written through properties
 * that lock the instance.
 */
using System;

namespace PrepareOutlookAuth
{
    public class MonitoredThread
    {
        private System.Threading.Thread m_thread;
        private MonitoredTask m_task;
        private int m_idNumber;

        /// <summary>
        /// MaxValue means no deadline, so a watcher comparing against the current time sees no
        /// expiry before the loop sets one.
        /// </summary>
        private DateTime m_timeout = DateTime.MaxValue;
        private MonitoredState m_state = MonitoredState.Inactive;

        /// <summary>
        /// Static, so one 30 second limit applies to every instance.
        /// </summary>
        static private TimeSpan s_threadTimeout = new TimeSpan(0, 0, 30);         //how long before the watchdog declares this thread failed

        public MonitoredThread(MonitoredTask task, int idNumber)
        {
            m_task = task;
            m_thread = new System.Threading.Thread(ThreadTask);
            m_idNumber = idNumber;
            m_thread.Name = "Monitored Thread: " + m_idNumber;
        }

        public MonitoredState CurrentState
        {
            get
            {
                lock (this)
                {
                    return m_state;
                }
            }

            set
            {
                lock (this)
                {
                    m_state = value;
                }
            }
        }

        public System.DateTime TimeoutExpiration
        {
            get
            {
                lock (this)
                {
                    return m_timeout;
                }
            }
            set
            {
                lock (this)
                {
                    m_timeout = value;
                }
            }
        }

        public static System.TimeSpan ThreadTimeout { get { return s_threadTimeout; } set { s_threadTimeout = value; } }


        public void Start()
        {
            // Set before the thread starts so a watcher never reads Inactive and takes the thread
            // as finished.
            m_state = MonitoredState.Active;
            m_thread.Start();
        }

        public void Restart()
        {
            m_thread.Abort();
            // Cleared so the new thread is not judged expired again before its first pass sets a
            // new deadline.
            m_timeout = DateTime.MaxValue;
            m_thread = new System.Threading.Thread(ThreadTask);
            m_thread.Name = "Monitored Thread: " + m_idNumber;
            m_thread.Start();
        }


        /// <summary>
        /// keep polling the task passed into the constructor until it returns false
        /// </summary>
        private void ThreadTask()
        {
            Boolean moreWork = true;

            while (moreWork)
            {
                // With the default 30 seconds, a call begun at 12:00:00 expires at 12:00:30.
                TimeoutExpiration = DateTime.Now + ThreadTimeout;

                try
                {
                    // If Invoke throws, moreWork keeps its old value, true, so the loop calls the
                    // task again.
                    moreWork = m_task.Invoke();
                }
                catch (System.Exception)
                {
                }
            }

            CurrentState = MonitoredState.Inactive;
        }

    }
}
