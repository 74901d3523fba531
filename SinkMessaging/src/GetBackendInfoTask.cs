using System;
using log4net;

namespace SinkMessaging
{
    /// <summary>
    /// Fetches the backend info and then schedules itself
    /// to run again after a random interval.
    /// </summary>
    internal class GetBackendInfoTask : ITask
    {
        /// <summary>
        /// Refresh intervals are chosen between these bounds inclusive, so with 30 and 90 the next
        /// run is 30 to 90 seconds away.
        /// </summary>
        public const int MinRefreshIntervalSeconds = 30;
        public const int MaxRefreshIntervalSeconds = 90;

        private readonly System.DateTime m_runAt;
        private readonly MessageCenter m_msg;
        /// <summary>
        /// Each instance seeds its own Random; the rescheduled task gets a fresh one.
        /// </summary>
        private readonly System.Random m_random = new System.Random();

        /// <summary>
        /// Create a task to run sometime.
        /// </summary>
        /// <param name="runAt">when to fetch the backend info</param>
        /// <param name="msg">the MessageCenter to ask for the backend info</param>
        public GetBackendInfoTask(System.DateTime runAt, MessageCenter msg)
        {
            m_runAt = runAt;
            m_msg = msg;
        }

        /// <summary>
        /// When to run the task.
        /// </summary>
        /// <returns>when to run the task</returns>
        public System.DateTime getRunAtTime() { return m_runAt; }

        /// <summary>
        /// Fetch the backend info.
        /// </summary>
        public void runTask() 
        {
            // The finally block reschedules even when the fetch throws, so one failure does not
            // end the refresh cycle.
            try
            {
                m_msg.GetBackendInfo();
            }
            finally
            {
                // only reschedule if the MessageCenter is still running
                if (m_msg.IsRunning())
                {
                    // Random.Next excludes its upper bound, hence the plus one to make the maximum
                    // reachable.
                    int seconds = m_random.Next(MinRefreshIntervalSeconds, MaxRefreshIntervalSeconds + 1);
                    m_msg.ScheduleTask(new GetBackendInfoTask(System.DateTime.Now.AddSeconds(seconds), m_msg));
                }
            }
        }
    }
}//namespace
