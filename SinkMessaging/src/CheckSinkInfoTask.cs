using log4net;

namespace SinkMessaging
{
    /// <summary>
    /// Scheduled check that drops a client which has still not sent its SinkInfo by the time this
    /// task runs.
    /// </summary>
    internal class CheckSinkInfoTask : ITask
    {
        private readonly System.Guid m_clientGuid;
        private readonly System.DateTime m_runAt;
        private readonly MessageCenter m_msg;

        public CheckSinkInfoTask(System.Guid clientGuid, System.DateTime runAt, MessageCenter msg)
        {
            m_clientGuid = clientGuid;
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
            // The client may have disconnected since scheduling; a null lookup means there is
            // nothing to check.
            WrappedClient wrapClient = m_msg.GetWrappedClient(m_clientGuid);
            if (wrapClient != null)
            {
                // Holding the client's lock keeps the SinkInfo test and the disconnect from
                // interleaving with other work on the same client.
                lock (wrapClient.messageClient)
                {
                    if (!wrapClient.hasSinkInfo())
                    {
                        wrapClient.disconnect("CheckSinkInfo: no SinkInfo");
                    }
                }
            }
        }
    }
}
