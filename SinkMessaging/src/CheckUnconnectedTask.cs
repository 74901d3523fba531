namespace SinkMessaging
{
    /// <summary>
    /// The backend needs a "keep alive" message or else
    /// it will disconnect. This class checks to see if the
    /// backend has not been contacted for a while, and if so
    /// marks the connection as lost and notifies the clients.
    /// </summary>
    class CheckUnconnectedTask : ITask
    {
        private System.DateTime m_lastContactSnapshot;
        private readonly System.DateTime m_runAt;
        private readonly MessageCenter m_msg;

        /// <summary>
        /// Create a task to run sometime.
        /// </summary>
        /// <param name="lastContact">when the last contact was made</param>
        /// <param name="runAt">when to check the keepalive</param>
        /// <param name="msg">the MessageCenter to check</param>
        public CheckUnconnectedTask(System.DateTime lastContact, System.DateTime runAt, MessageCenter msg)
        {
            m_lastContactSnapshot = lastContact;
            m_runAt = runAt;
            m_msg = msg;
        }

        /// <summary>
        /// When to run the test.
        /// </summary>
        /// <returns>when to run the test</returns>
        public System.DateTime getRunAtTime() { return m_runAt; }

        /// <summary>
        /// Run the Alive-Test.
        /// </summary>
        public void runTask() 
        {
            // An unchanged contact time since scheduling means nothing arrived in between; the
            // flag check keeps the broadcast from repeating once the loss is already marked.
            if (m_lastContactSnapshot.Equals(m_msg.LastBackendContact) && !m_msg.LostConnectionToBackend) 
            {
                // The flag is set before broadcasting so a second task running meanwhile sees it
                // and stays quiet.
                m_msg.LostConnectionToBackend = true;
                m_msg.BroadcastUnconnected();
            }
        }
    }
}//namespace
