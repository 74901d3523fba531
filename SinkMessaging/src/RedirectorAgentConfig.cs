using System;
using System.Collections.Generic;
using TELLERA.Components.Serialization;

namespace SinkMessaging
{
    /// <summary>
    /// Remote redirector hosts
    /// </summary>
    [Serializable]
    public class RedirectorAgentConfig
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public RedirectorAgentConfig()
        {
            m_redirectorHosts = new List<RedirectorAgentInfo>();
        }

        /// <summary>
        /// Add a host to the list of redirector hosts
        /// </summary>
        /// <param name="host">hostname:port to add</param>
        public void Add(RedirectorAgentInfo host)
        {
            // Null hosts and host names already present, compared without case, are ignored.
            if (host != null && !Contains(host.HostName))
            {
                m_redirectorHosts.Add(host);
            }
        }

        /// <summary>
        /// Indicates whether the specified host already exists in the collection.
        /// </summary>
        /// <param name="hostName">host to check</param>
        /// <returns>true if the host is already in the collection</returns>
        public bool Contains(String hostName)
        {
            foreach (RedirectorAgentInfo info in m_redirectorHosts)
            {
                // Compared lowercase, so host names that differ only in case count as the same.
                if (info.HostName.ToLower().Equals(hostName.ToLower()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Bool for whether the replication is enabled for the host
        /// </summary>
        /// <param name="hostName"></param>
        /// <returns></returns>
        public bool IsReplicationEnabled(String hostName)
        {
            foreach (RedirectorAgentInfo info in m_redirectorHosts)
            {
                if (info.HostName.ToLower().Equals(hostName.ToLower()))
                    return info.ReplicationEnabled;
            }
            // Unknown hosts are treated as not replicating.
            return false;
        }

        #region Getters/setters

        /// <summary>
        /// Get the list of redirector hosts
        /// </summary>
        [SerializerPersistence(SerializerPersistenceMode.Content)]
        public List<RedirectorAgentInfo> RedirectorHosts
        {
            get { return m_redirectorHosts;  }
            set { m_redirectorHosts = value; }
        }
        #endregion

        private List<RedirectorAgentInfo> m_redirectorHosts;
    }
}
