namespace TELLERA.Harvester.HarvesterCore {
    using System;

    using TELLERA.Utils.Registry.Serialization;

    /// <summary>
    /// Serializeable class for configuring various single-point-of-contact objects for the
    /// uberharvester process. The component was failing to deserialize these object, because
    /// some derivative objects (like Properties.Settings) were said to be Serializeable,
    /// when they were not ended up breaking the overall deserialization of the ServerConfig object.
    /// 
    /// After accounting for those, ServerConfig will be usable again, and this object will not
    /// be obsolete, because it should have all it require to operate normally again BUT ALSO serve
    /// as a reminder that if there are more derivative serializeable objects of Serializeable ones
    /// those wil have to be accounted for as well, as well as possible inner fields that might be
    /// marked Serializeable when they shouldn't. 
    /// </summary>
    public class ServerObjectConfig {
        /// <summary>
        /// Holds no trailing slash, because the object URIs are appended after a "/".
        /// </summary>
        private string m_channelUri;

        public ServerObjectConfig() {
        }

        public ServerObjectConfig(Uri channelUri) : this(channelUri.ToString()) {
        }

        public ServerObjectConfig(string channelUri) {
            m_channelUri = channelUri;
        }

        /// <summary>
        /// Base URI on which the server will listen for incoming connections.
        /// </summary>
        public string ChannelUri {
            get { return m_channelUri; }
            set { m_channelUri = value; }
        }

        /// <summary>
        /// Derived from ChannelUri, so it is excluded from registry persistence.
        /// </summary>
        [RegistryIgnore]
        public string TaskManagerUri {
            get {
                return (m_channelUri + "/" + TaskManagerWrapper.OBJECT_URI);
            }
        }

        [RegistryIgnore]
        public string ProviderManagerUri {
            get {
                return (m_channelUri + "/" + ProviderManagerWrapper.OBJECT_URI);
            }
        }
    }
}
