/*
 * Pairs a connected message client with the message center that sends to it. It records what the
 * sink reported about itself, plus the config, rewrite and replication versions the client holds
 * or was last offered. Sink info arrives through setSinkInfo, and hasSinkInfo reports whether a
 * machine name has been set.
 */
using System;
using log4net;
using SinkMessaging.ValderaMessages;

namespace SinkMessaging
{
    class WrappedClient
    {
        public WrappedClient(MessageServer.MessageClient client, MessageCenter msg)
        {
            m_client = client;
            m_msg = msg;
        }

        public UInt32 protocolVersion
        {
            get { return m_protocolVersion; }
        }

        public string sinkMachineName
        {
            get { return m_sinkMachineName; }
            set { m_sinkMachineName = value; }
        }

        public string runningVersion
        {
            get { return m_runningVersion; }
        }

        public string installedVersion
        {
            get { return m_installedVersion; }
        }

        public int configVersion
        {
            get { return m_configVersion; }
            set { m_configVersion = value; }
        }

        public int ReplicationVersion { get; set; }

        public int rewriteVersion
        {
            get { return m_rewriteVersion; }
            set { m_rewriteVersion = value; }
        }

        public int lastOfferedReplicationVersion { get; set; }

        public int lastOfferedRewriteVersion
        {
            get { return m_lastOfferedRewriteVersion; }
            set { m_lastOfferedRewriteVersion = value; }
        }

        public Guid clientGuid
        {
            // The client's StateObject must hold a boxed Guid; any other value makes the cast
            // throw.
            get { return (Guid)m_client.StateObject; }
        }

        internal MessageServer.MessageClient messageClient
        {
            get { return m_client; }
        }

        public bool hasSinkInfo()
        {
            // Also becomes true if the sinkMachineName setter is used without setSinkInfo.
            return m_sinkMachineName != null;
        }

        /// <summary>
        /// Copies all four fields together; a sink info message with a null name leaves hasSinkInfo
        /// false.
        /// </summary>
        public void setSinkInfo(SinkInfoMessage info)
        {
            this.m_protocolVersion = info.protocolVersion;
            this.m_sinkMachineName = info.sinkMachineName;
            this.m_runningVersion = info.runningVersion;
            this.m_installedVersion = info.installedVersion;
        }

        /// <summary>
        /// Sending goes through the shared message center, addressed to this wrapper's client.
        /// </summary>
        public void sendMessage(AbstractValderaMessage valderaMessage)
        {
            m_msg.SendMessage(valderaMessage, m_client);
        }

        public void disconnect(string reason)
        {
            m_client.Disconnect(reason);
        }

        private MessageServer.MessageClient m_client;
        private MessageCenter m_msg;

        private UInt32 m_protocolVersion;
        private string m_sinkMachineName;
        private string m_runningVersion;
        private string m_installedVersion;
        private Int32 m_configVersion; // set the configVersion to zero since the back-end does not start at zero
        private Int32 m_rewriteVersion;
        private Int32 m_lastOfferedRewriteVersion;
    }
}
