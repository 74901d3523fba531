using System;

namespace SinkMessaging
{
    /// <summary>
    /// Remote redirector hosts
    /// </summary>
    [Serializable]
    public class RedirectorAgentInfo
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public RedirectorAgentInfo()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hostName"> name and port of host</param>
        /// <param name="replicationEnabled">indicates whether the server is outgoing replication enabled or not </param>
        public RedirectorAgentInfo(string hostName, bool replicationEnabled)
        {
            m_hostName = hostName;
            m_replicationEnabled = replicationEnabled;
        }


        #region Getters/setters

        /// <summary>
        /// Host name and port
        /// </summary>
        public string HostName
        {
            get { return m_hostName; }
            set { m_hostName = value; }
        }

        /// <summary>
        /// indicates whether the server is outgoing replication enabled or not 
        /// </summary>
        public bool ReplicationEnabled
        {
            get { return m_replicationEnabled; }
            set { m_replicationEnabled = value; }
        }

        #endregion

        private string m_hostName;
        private bool m_replicationEnabled;
    }
}
