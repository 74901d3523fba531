using System;
using System.Collections.Generic;

namespace PrepareOutlookAuth
{
    /// <summary>
    /// Runs s_numThreads workers on one job, plus a watchdog that restarts any worker whose call
    /// passes its deadline.
    /// </summary>
    public class MonitoredThreadPool
    {
        private System.Threading.Thread m_watchdog;
        private List<MonitoredThread> threadList = new List<MonitoredThread>();

        private static readonly System.TimeSpan s_watchdogPollInterval = new System.TimeSpan(0, 0, 1);
        private static int s_numThreads = 1;

        public MonitoredThreadPool(MonitoredTask task)
        {
            m_watchdog = new System.Threading.Thread(MonitorThreads);
            m_watchdog.Name = "Pool Watchdog";

            for (int i = 0; i < s_numThreads; i++)
            {
                MonitoredThread mythread = new MonitoredThread(task, i);
                threadList.Add(mythread);
            }
        }

        public void RunTasks()
        {
            foreach (MonitoredThread thread in threadList)
            {
                thread.Start();
            }

            m_watchdog.Start();
            // The caller blocks here until every worker has gone Inactive.
            m_watchdog.Join();
        }


        private void MonitorThreads()
        {
            bool done = false;

            while (!done)
            {
                DateTime now = DateTime.Now;

                // Assume finished; any worker not yet Inactive clears this.
                done = true;

                foreach (MonitoredThread thread in threadList)
                {
                    if (thread.CurrentState != MonitoredState.Inactive)            //thread has some work to do.  else thread thinks it's done
                    {
                        done = false;
                        if (thread.TimeoutExpiration < now)     //thread's had the same work to do for a long time
                        {
                            thread.Restart();           //thread's probably blocked- restart
                        }
                    }
                }

                // With a 1 second poll, a stall is caught up to about a second after its deadline.
                System.Threading.Thread.Sleep(s_watchdogPollInterval);
            }
        }


        /// <summary>
        /// put this thread to sleep indefinitely (until the entire process is killed) -
        /// used after all work is done to prevent thread exit window fruitaloopery
        /// </summary>
        static public bool Hang()
        {
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);

            // Infinite sleep never returns, so this line is never reached.
            return false;
        }
    }
}
