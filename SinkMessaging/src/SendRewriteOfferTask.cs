using log4net;

namespace SinkMessaging
{
    /// <summary>
    /// Scheduled task that sends a rewrite offer to one client, looked up by its Guid when the task
    /// runs.
    /// </summary>
    internal class SendRewriteOfferTask : ITask
    {
        private readonly System.Guid m_clientGuid;
        private readonly System.DateTime m_runAt;
        private readonly MessageCenter m_msg;

        public SendRewriteOfferTask(System.Guid clientGuid, System.DateTime runAt, MessageCenter msg)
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
            // The client may be gone by run time, in which case the offer is skipped.
            WrappedClient wrapClient = m_msg.GetWrappedClient(m_clientGuid);
            if (wrapClient != null)
            {
                // Sends under the client's lock so the offer does not interleave with other writes
                // to the same client.
                lock (wrapClient.messageClient)
                {
                    m_msg.SendRewriteOffer(wrapClient);
                }
            }
        }
    }
}
