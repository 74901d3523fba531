/*
 * Carries the remoting channel URI saved by the server and derives from it the address of each
 * published object by appending a slash and that wrapper's OBJECT_URI. Only ChannelUri is stored
 * and settable; the derived properties are marked RegistryIgnore.
 */
using System;
using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.SyncManager.Core
{
    public class ServerObjectConfig
    {
        private string m_channelUri;
        

        /// <summary>
        /// Leaves ChannelUri null until the property is set.
        /// </summary>
        public ServerObjectConfig()
        {
        }

        public ServerObjectConfig(string channelUri)
        {
            m_channelUri = channelUri;
        }

        /// <summary>
        /// Stores the Uri in its string form.
        /// </summary>
        public ServerObjectConfig(Uri channelUri)
            : this(channelUri.ToString())
        {
        }


        public string ChannelUri
        {
            get
            {
                return m_channelUri;
            }
            set
            {
                m_channelUri = value;
            }
        }

        [RegistryIgnore]
        public string TaskManagerUri
        {
            get
            {
                return m_channelUri + "/" + TaskManagerWrapper.OBJECT_URI;
            }
        }

        [RegistryIgnore]
        public string TaskStatusManagerUri
        {
            get
            {
                return m_channelUri + "/" + TaskStatusManagerWrapper.OBJECT_URI;
            }
        }

        [RegistryIgnore]
        public string ProviderManagerUri
        {
            get
            {
                return m_channelUri + "/" + ProviderManagerWrapper.OBJECT_URI;
            }
        }
        [RegistryIgnore]
        public string EwsAutodiscoveryManagerUri
        {
            get
            {
                return m_channelUri + "/" + EwsAutodiscoveryManagerWrapper.OBJECT_URI;
            }
        }
    }
}
