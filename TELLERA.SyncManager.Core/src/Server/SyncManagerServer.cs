/*
 * Starts and stops the sync manager's remoting host. The constructor builds the component context,
 * a TaskManager over its synchronization, registration and log components, and an
 * EwsAutodiscoveryManager. StartServer initializes the task manager, opens a TCP channel on a
 * system-chosen port, publishes four Singleton wrapper types over it, and saves the resulting
 * channel URI under SYNC_SERVER_COMPONENT. StopServer unregisters the channel, deletes that saved
 * entry and shuts the task manager down.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using TELLERA.Components;
using TELLERA.Components.Config;
using log4net;

namespace TELLERA.SyncManager.Core.Server
{
    public class SyncManagerServer
    {
        /// <summary>
        /// StopServer finds the channel to unregister by this name.
        /// </summary>
        private const string CHANNEL_NAME = "TELLERA.SyncManager";

        private ComponentContext m_context;
        private TaskManager m_taskManager;
        private EwsAutodiscoveryManager m_ewsAutodiscoveryManager;
        private readonly ILog m_logger = LogManager.GetLogger(typeof(SyncManagerServer));

        public SyncManagerServer()
        {
            m_context = ComponentContext.newInstance();
            m_taskManager = new TaskManager(m_context.synchronizationComponent, m_context.registrationComponent, m_context.logComponent);
            m_ewsAutodiscoveryManager = new EwsAutodiscoveryManager();
        }
        
        public TaskManager TaskManager
        {
            get { return m_taskManager; }
        }


        private ServerObjectConfig ConfigureRemoteObjects()
        {
            m_logger.Info("Starting SyncManager server objects");
            BinaryServerFormatterSinkProvider sinkProvider = new BinaryServerFormatterSinkProvider();
            // Full lets incoming calls deserialize any serializable type, including object
            // references and delegates; the default Low filter would reject those.
            sinkProvider.TypeFilterLevel = TypeFilterLevel.Full;

            IDictionary properties = new Hashtable();
            // Port 0 lets the system pick a free port, which is why the actual channel URI is read
            // back from the channel and saved after registration.
            properties["port"] = "0";
            properties["name"] = CHANNEL_NAME;
            // The channel accepts connections from the local machine only.
            properties["rejectRemoteRequests"] = true;

            TcpServerChannel channel = new TcpServerChannel(properties, sinkProvider);
            // Passing false registers the channel without remoting's authentication and
            // encryption.
            ChannelServices.RegisterChannel(channel, false);

            //configure the task manager
            TaskManagerWrapper.TaskManager = m_taskManager;
            
            // Each wrapper's backing object is set through a static property before its type is
            // registered, since remoting itself creates the Singleton instance when the first call
            // arrives.
            WellKnownServiceTypeEntry taskManagerWkstEntry = new WellKnownServiceTypeEntry(typeof(TaskManagerWrapper), TaskManagerWrapper.OBJECT_URI, WellKnownObjectMode.Singleton);

            // The same TaskManager instance also backs the task status wrapper.
            TaskStatusManagerWrapper.TaskStatusManager = m_taskManager;
            WellKnownServiceTypeEntry taskStatusManagerWkstEntry = new WellKnownServiceTypeEntry(typeof(TaskStatusManagerWrapper), TaskStatusManagerWrapper.OBJECT_URI, WellKnownObjectMode.Singleton);
            
            ProviderManagerWrapper.ProviderManager = m_context.synchronizationComponent.ProviderManager;
            WellKnownServiceTypeEntry providerManagerWkstEntry = new WellKnownServiceTypeEntry(typeof (ProviderManagerWrapper), ProviderManagerWrapper.OBJECT_URI, WellKnownObjectMode.Singleton);

            EwsAutodiscoveryManagerWrapper.EwsAutodiscoveryManager = m_ewsAutodiscoveryManager;
            WellKnownServiceTypeEntry ewsAutodiscoveryManagerWkstEntry = new WellKnownServiceTypeEntry(typeof(EwsAutodiscoveryManagerWrapper), EwsAutodiscoveryManagerWrapper.OBJECT_URI, WellKnownObjectMode.Singleton);

            RemotingConfiguration.ApplicationName = "TELLERA SyncManager";
            RemotingConfiguration.RegisterWellKnownServiceType(taskManagerWkstEntry);
            RemotingConfiguration.RegisterWellKnownServiceType(taskStatusManagerWkstEntry);
            RemotingConfiguration.RegisterWellKnownServiceType(providerManagerWkstEntry);
            RemotingConfiguration.RegisterWellKnownServiceType(ewsAutodiscoveryManagerWkstEntry);
          
            // Logs the full URL of every registered object on this channel, one line per URL.
            foreach (WellKnownServiceTypeEntry t in RemotingConfiguration.GetRegisteredWellKnownServiceTypes())
            {
                foreach (string uri in channel.GetUrlsForUri(t.ObjectUri))
                {
                    m_logger.Info("Initialized remote object " + uri);
                }
            }

            ServerObjectConfig config = new ServerObjectConfig(channel.GetChannelUri());
            return config;
        }

        public bool StartServer()
        {
            // The task manager is initialized before any remote object is published; if publishing
            // or saving the config throws, it is shut down again and false is returned.
            m_taskManager.Initialize();
            try
            {
                ServerObjectConfig config = ConfigureRemoteObjects();
                ConfigManager.Instance.SaveObject("SYNC_SERVER_COMPONENT", config, config.GetType());
            }
            catch (Exception ex)
            {
                m_logger.Error("Unable to start SyncManager server objects", ex);
                m_taskManager.Shutdown();
                return false;
            }
            return true;
        }

        public void StopServer()
        {
            try
            {
                // Looked up by name rather than held in a field; if no channel of that name is
                // registered, only the config entry is removed.
                TcpServerChannel chan = ChannelServices.GetChannel(CHANNEL_NAME) as TcpServerChannel;
                if (chan != null)
                {
                    ChannelServices.UnregisterChannel(chan);
                }

                ConfigManager.Instance.DeleteObject("SYNC_SERVER_COMPONENT");
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the task manager below still shuts down.
                m_logger.Error("Error during shutdown of SyncManager server objects", ex);
            }
            m_taskManager.Shutdown();
        }
    }
}
