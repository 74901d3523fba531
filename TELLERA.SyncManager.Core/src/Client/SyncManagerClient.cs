/*
 * Connects to the sync server over .NET Remoting. Initialize reads the server config, registers a
 * TCP client channel and creates proxies for the task, task status, provider and EWS autodiscovery
 * managers, which the properties expose. The properties return null until Initialize succeeds and
 * again after Dispose. Unregister removes only the channel, while Dispose drops both the proxies
 * and the channel.
 */
namespace TELLERA.SyncManager.Core.Client
{
    using System;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Tcp;
    using TELLERA.Components.Config;
    using TELLERA.SyncManager.Core;
    using TELLERA.Components.Synchronization;
    using log4net;

    public class SyncManagerClient : IDisposable
    {
        private readonly ILog m_logger = LogManager.GetLogger(typeof(SyncManagerClient));
        private IChannel m_channel;
        private ITaskManager m_taskManager;
        private ITaskStatusManager m_taskStatusManager;
        private IProviderManager m_providerManager;
        private IEwsAutodiscoveryManager m_ewsAutodiscoveryManager;

        public ITaskManager TaskManager
        {
            get
            {
                return m_taskManager;
            }
        }

        public ITaskStatusManager TaskStatusManager
        {
            get
            {
                return m_taskStatusManager;
            }
        }

        public IProviderManager ProviderManager
        {
            get
            {
                return m_providerManager;
            }
        }

        public IEwsAutodiscoveryManager EwsAutodiscoveryManager
        {
            get
            {
                return m_ewsAutodiscoveryManager;
            }
        }

        /// <summary>
        /// Returns false when the config is missing or any step throws. A channel or proxies
        /// created before the failure stay assigned.
        /// </summary>
        public bool Initialize()
        {
            try
            {
                // The SYNC_SERVER_COMPONENT entry supplies the four manager URIs used below.
                ServerObjectConfig config = ConfigManager.Instance.LoadObject<ServerObjectConfig>("SYNC_SERVER_COMPONENT", typeof(ServerObjectConfig));
                if (config == null)
                {
                    return false;
                }

                // NOTE: TCP port number cannot be static, because we need to allow one client to create multiple channels
                // for different hosts at the same time
                m_channel = new TcpClientChannel(Guid.NewGuid().ToString(), null);
                // The GUID name keeps each client's channel distinct, since registering a second
                // channel under an existing name fails.
                ChannelServices.RegisterChannel(m_channel, false);

                // Each manager is a proxy of this client's own to the configured URI; a well-known
                // client type would map the wrapper type to one URI for the whole process.
                m_taskManager = (ITaskManager)Activator.GetObject(typeof(TaskManagerWrapper), config.TaskManagerUri);
                // Activator.GetObject only builds a proxy, so a wrong URI or an unreachable server
                // shows up on the first call, not here.
                m_taskStatusManager = (ITaskStatusManager)Activator.GetObject(typeof(TaskStatusManagerWrapper), config.TaskStatusManagerUri);
                m_providerManager = (IProviderManager)Activator.GetObject(typeof(ProviderManagerWrapper), config.ProviderManagerUri);
                m_ewsAutodiscoveryManager = (IEwsAutodiscoveryManager)Activator.GetObject(typeof(EwsAutodiscoveryManagerWrapper), config.EwsAutodiscoveryManagerUri);
            }
            catch (Exception e)
            {
                this.m_logger.Error("Error connecting to remove objects", e);
                return false;
            }

            return true;
        }

        public void Unregister()
        {
            if (m_channel != null)
            {
                ChannelServices.UnregisterChannel(m_channel);
                m_channel = null;
            }
        }

        /// <summary>
        /// Clears the proxies first, then unregisters the channel unless Unregister has already
        /// done so and cleared it.
        /// </summary>
        public void Dispose()
        {
            m_taskManager = null;
            m_taskStatusManager = null;
            m_providerManager = null;
            m_ewsAutodiscoveryManager = null;

            if (m_channel != null)
            {
                ChannelServices.UnregisterChannel(m_channel);
            }

            m_channel = null;
        }
    }
}
