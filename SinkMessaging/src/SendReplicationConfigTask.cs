using log4net;

namespace SinkMessaging
{
    /// <summary>
    /// Scheduled task that broadcasts the replication offer to all clients.
    /// </summary>
    internal class SendReplicationConfigTask : ITask
    {
        private readonly System.DateTime m_runAt;
        private readonly MessageCenter m_msg;

        public SendReplicationConfigTask(System.DateTime runAt, MessageCenter msg)
        {
            m_runAt = runAt;
            m_msg = msg;
        }

        /// <summary>
        /// When should this task run?
        /// </summary>
        /// <returns></returns>
        public System.DateTime getRunAtTime()
        {
            return m_runAt;
        }

        /// <summary>
        /// Execute the task, normally by calling some method on the MessageCenter.
        /// </summary>
        public void runTask()
        {
            m_msg.BroadcastReplicationOffer();
        }
    }
}
