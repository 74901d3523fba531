/*
 * Hosts the harvester's .NET remoting endpoint inside the process. The constructor builds one
 * component context and a task manager over it. StartServer initializes the task manager and
 * publishes two singleton remote objects on a loopback TCP channel: the task manager and the
 * synchronization component's provider manager. It then saves the channel URI under
 * HARVESTER_SERVER_COMPONENT, and only after that starts scheduling. StopServer unregisters the
 * channel, deletes the saved entry and shuts the task manager down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using log4net;
using TELLERA.Harvester.HarvesterCore.Settings;

using TELLERA.Components;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Channels.Tcp;
using TELLERA.Components.Config;

namespace TELLERA.Harvester.HarvesterCore.Server
{
   public class HarvesterServer
   {
      private const string CHANNEL_NAME = "TELLERA.Harvester";
      private readonly ILog m_logger = LogManager.GetLogger(typeof(HarvesterServer));

      private ComponentContext m_context;
      private TaskManager m_taskManager;

      public HarvesterServer()
      {
         m_context = ComponentContext.newInstance();
         m_taskManager = new TaskManager(m_context);
      }

      public TaskManager TaskManager
      {
         get { return m_taskManager; }
      }

      private ServerObjectConfig ConfigureRemoteObjects()
      {
         m_logger.Info("Starting Harvester server objects");

         // Establish the SINK provider, configure the serialization format for .NET remoting
         // rather than relying on <formatter type="binary" /> in the application config file
         BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
         provider.TypeFilterLevel = TypeFilterLevel.Full;

         // Configure the CHANNEL to work on TCP/IP, attach the BINARY serialization capabilities
         IDictionary props = new System.Collections.Generic.Dictionary<string, string>();
         // Port 0 lets the operating system pick a free port, so the real address is known only
         // once the channel is open; it is read back from GetChannelUri and saved for clients.
         props["port"] = "0";
         // StopServer finds this channel again through ChannelServices.GetChannel by this name.
         props["name"] = CHANNEL_NAME;
         // The console and the task hosts run on this machine: listen on, and publish, the loopback address.
         props["bindTo"] = "127.0.0.1";
         TcpServerChannel channel = new TcpServerChannel(props, provider);
         ChannelServices.RegisterChannel(channel, false);

         // Attach objects
         TaskManagerWrapper.TaskManager = m_taskManager;
         WellKnownServiceTypeEntry remoteTaskManager = new WellKnownServiceTypeEntry(typeof(TaskManagerWrapper),
            TaskManagerWrapper.OBJECT_URI,
            WellKnownObjectMode.Singleton);

         ProviderManagerWrapper.ProviderManager = m_context.synchronizationComponent.ProviderManager;
         WellKnownServiceTypeEntry remoteImportProvider = new WellKnownServiceTypeEntry(typeof(ProviderManagerWrapper),
            ProviderManagerWrapper.OBJECT_URI,
            WellKnownObjectMode.Singleton);


         RemotingConfiguration.ApplicationName = "TELLERA Harvester";
         RemotingConfiguration.RegisterWellKnownServiceType(remoteTaskManager);
         RemotingConfiguration.RegisterWellKnownServiceType(remoteImportProvider);

         // Finally write out to the log where we listen
         WellKnownServiceTypeEntry[] typeEntries = RemotingConfiguration.GetRegisteredWellKnownServiceTypes();

         // Logs one URL for each registered object on each address the channel listens on.
         foreach (WellKnownServiceTypeEntry entry in typeEntries)
         {
            foreach (string url in channel.GetUrlsForUri(entry.ObjectUri))
               m_logger.Info("Initialized remote object " + url);
         }

         return new ServerObjectConfig(channel.GetChannelUri());
      }

      public bool StartServer()
      {
         m_taskManager.Initialize();

         // If publishing or saving fails, the task manager that was already initialized is shut
         // down and false is returned. Scheduling never starts without a saved endpoint.
         try
         {
            ServerObjectConfig serverObjectConfig = ConfigureRemoteObjects();
            ConfigManager.Instance.SaveObject("HARVESTER_SERVER_COMPONENT",
                                              serverObjectConfig,
                                              serverObjectConfig.GetType());
         }
         catch (Exception e)
         {
            m_logger.Error("Unable to start Harvester server objects", e);
            m_taskManager.Shutdown();
            return false;
         }
         // Scheduling starts last, after the endpoint address has been saved.
         m_taskManager.StartScheduling();
         return true;
      }

      public void StopServer()
      {
         // Cleanup errors are logged, not rethrown, so the task manager below is still shut down.
         try
         {
            // Stop the remote signaling server
            TcpServerChannel channel = ChannelServices.GetChannel(CHANNEL_NAME) as TcpServerChannel;
            if (channel != null)
               ChannelServices.UnregisterChannel(channel);

            ConfigManager.Instance.DeleteObject("HARVESTER_SERVER_COMPONENT");
         }
         catch (Exception e)
         {
            m_logger.Error("Error during shutdown of Harvester server objects", e);
         }

         m_taskManager.Shutdown();
      }
   }
}
