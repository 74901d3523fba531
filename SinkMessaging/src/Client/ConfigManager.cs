/*
 * Keeps a client's set of VALDERA connections in line with a configuration that arrives either as
 * queued updates or as a newer version found in the registry. It also holds versioned rewrite and
 * replication state that callers negotiate in start, set and abort steps. Initialize loads the
 * registry configuration, opens the connections and starts a private handler. That handler's
 * single thread applies queued updates and refreshes, and its timer polls the registry every 15
 * seconds and checks connection health about every 15 minutes by default. Connection changes run
 * under m_configLock and rewrite or replication state under m_redirectStateLock, while the
 * replication config set is read from an XML file at construction and rewritten whenever newer
 * replication state is accepted.
 */
using System;
using System.Net.Configuration;
using System.Collections.Generic;
using System.Linq;
using TELLERA.Components.Collections;
using System.IO;
using System.Xml;
using SinkMessaging.ValderaMessages;
using log4net;
using System.Threading;
using System.Reflection;
using TELLERA.Components.Config;
using System.Diagnostics;
using System.DirectoryServices;
using TELLERA.Utils.Collections;
using System.ServiceModel;
using TELLERA.Components;
using TELLERA.Components.Serialization;
using TELLERA.Components.Utils;

namespace SinkMessaging.Client
{
    /// <summary>
    /// VALDERA INIT
    /// Step 3. It creates a connection to each VALDERA in the config
    /// </summary>
    public class ConfigManager
    {
        /// <summary>
        /// Folder under the common application data directory, built from the brand company and
        /// product names plus RedirectorAgent; LoadReplicationConfig and SaveReplicationConfig both
        /// join it with CONFIG_FILE_NAME to locate the replication config file.
        /// </summary>
        private static readonly string AGENT_PATH = Brander.GetBrandCompanyName() + " " + Brander.GetBrandProductName() + "\\RedirectorAgent";
        /// <summary>
        /// Grace period passed to ValderaConnection.Terminate whenever a connection is dropped,
        /// replaced during a refresh or closed at shutdown.
        /// </summary>
        private static readonly TimeSpan TERMINATE_CONNECTION_TIME = TimeSpan.FromSeconds(10);
        private const string AGENT_INFO_COMPONENT_NAME = "AGENT_INFO_COMPONENT";
        private const string CONFIG_REGISTRY_COMPONENT_NAME = "CONFIGURATION_COMPONENT";
        private const string AGENT_INFO_KEY_VERSION = "AgentVersion";
        /// <summary>
        /// Registry value name for the Exchange server DN; GetExchSvrDn fills in the server
        /// instance, so instance 2 reads the value ExchSvrDn-2.
        /// </summary>
        private const string EXCHANGE_DN_VALUE_FORAMT_STRING = "ExchSvrDn-{0}";
        private const string DIAG_PREFIX = "emsdiag_TM_";
        private const string DIAG_HANDLED_PREFIX = "emsdiag_VB_";
        private const string INSTALLED_VERSION_VALUE = "InstalledVersion";
        /// <summary>
        /// Registry value holding the connection check period in seconds, read once by
        /// GetConnectionCheckTimeout during Initialize.
        /// </summary>
        private const string CONNECTION_WATCHDOG_TIMEOUT = "ConnectionWatchdogSec";
        /// <summary>
        /// Fallback connection check period of 900 seconds, used when the registry value is absent
        /// or cannot be read, and the handler's starting value before Initialize overrides it.
        /// </summary>
        protected const int CONNECTION_CHECK_PERIOD_SEC = 900;
        private const string CONFIG_FILE_NAME = "replication_users.xml";
        private readonly ILog m_logger = LogManager.GetLogger(typeof(ConfigManager));

        #region Private Classes
        /// <summary>
        /// Work item for the handler queue: a kind plus, for UpdateConfig only, the configuration
        /// to apply; RefreshConnections items are built with a null configuration.
        /// </summary>
        private class ConfigUpdateInfo
        {
            public enum ConfigUpdateType
            {
                UpdateConfig = 1,
                RefreshConnections,
            }

            ConfigUpdateType m_messageType;
            ClientConfigData m_cfgUpdateMsg;
            public ConfigUpdateInfo(ConfigUpdateType messageType, ClientConfigData cfgUpdateMsg)
            {
                m_messageType = messageType;
                m_cfgUpdateMsg = cfgUpdateMsg;
            }

            public ConfigUpdateType MessageType
            {
                get { return m_messageType; }
            }

            public ClientConfigData CfgUpdateMsg
            {
                get { return m_cfgUpdateMsg; }
            }
        }

        /// <summary>
        /// Runs the background side of ConfigManager: one thread drains a queue of work items and
        /// calls back into the manager, and one timer drives registry polling and the periodic
        /// connection health check. Start must run before anything queued is processed, and
        /// Terminate stops the timer and the thread together.
        /// </summary>
        private class ConfigUpdateHandler
        {
            /// <summary>
            /// Passed to ReaderWriterQueue as its maximum size.
            /// </summary>
            private const int MSG_QUEUE_SIZE_MAX = 1000;
            private ConfigManager m_configManager;
            private Thread m_messageThread;
            private Timer m_connectionTimer;
            /// <summary>
            /// Volatile because Terminate sets it from the shutting-down thread while the message
            /// thread polls it in its loop.
            /// </summary>
            private volatile bool m_connectionHandlerTerminating = false;
            /// <summary>
            /// Timer period, and also the amount added to m_connCheckElapsed on every tick, so it
            /// sets the granularity of the health check.
            /// </summary>
            private readonly TimeSpan CYCLE_TIME = TimeSpan.FromSeconds(15);
            private ILog m_logger = LogManager.GetLogger(typeof(ConfigUpdateHandler));
            /// <summary>
            /// Replaced by SetConnectionCheckTimeout during Initialize, before Start, so the first
            /// tick already sees the configured value.
            /// </summary>
            private TimeSpan m_connCheckTimeout = TimeSpan.FromSeconds(CONNECTION_CHECK_PERIOD_SEC);
            /// <summary>
            /// Time counted up by timer ticks since the last connection health check; reset to zero
            /// after each check.
            /// </summary>
            private TimeSpan m_connCheckElapsed = TimeSpan.FromSeconds(0);

            // Queue that provides synchronization to the message processing thread
            ReaderWriterQueue m_queue = new ReaderWriterQueue(MSG_QUEUE_SIZE_MAX);

            #region Constructor

            public ConfigUpdateHandler(ConfigManager configManager)
            {
                m_configManager = configManager;
                m_messageThread = new Thread(MessageProcessor);
                // Built with only a callback, so the timer has no due time and does not fire until
                // Start calls Change.
                m_connectionTimer = new Timer(CheckConnectionStatus);
            }
            
            #endregion
            
            /// <summary>
            /// Timer callback. The registry is checked on every tick, but connection state only
            /// once the accumulated time passes the timeout. With the default 900 s and 15 s ticks,
            /// 60 ticks reach exactly 900, which is not greater, so the check runs on the 61st tick
            /// at 915 s and the counter restarts at zero.
            /// </summary>
            private void CheckConnectionStatus(object state)
            {
                m_configManager.CheckConfigRegistry();

                m_connCheckElapsed += CYCLE_TIME;
                if (m_connCheckElapsed > m_connCheckTimeout)
                {
                    m_configManager.CheckConnectionState();
                    m_connCheckElapsed = TimeSpan.FromSeconds(0);
                }
            }

            /// <summary>
            /// Body of the message thread: blocks on the queue, hands each item to the matching
            /// ConfigManager method, and keeps looping until Terminate sets the flag.
            /// </summary>
            private void MessageProcessor()
            {
                while (!m_connectionHandlerTerminating)
                {
                    try
                    {
                        ConfigUpdateInfo update = (ConfigUpdateInfo)m_queue.Dequeue();
                        // Terminate sets the flag before it cancels the wait, so whatever Dequeue
                        // yields after termination ends the loop instead of being applied.
                        if (m_connectionHandlerTerminating)
                            break;
                        switch (update.MessageType)
                        {
                            case ConfigUpdateInfo.ConfigUpdateType.UpdateConfig:
                                m_configManager.UpdateConfiguration(update.CfgUpdateMsg);
                                break;
                            case ConfigUpdateInfo.ConfigUpdateType.RefreshConnections:
                                m_configManager.RefreshConnections();
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        m_logger.Error("Config update queue thread caught an exception while processing an item", ex);
                        // An exception only skips the current item. The loop carries on with the
                        // next queued config update or connection refresh.
                        continue;
                    }
                }                
            }

            /// <summary>
            /// Takes seconds; a value of 600 makes the health check run on the first tick after 600
            /// s have accumulated, that is at 615 s.
            /// </summary>
            public void SetConnectionCheckTimeout(int timeout)
            {
                m_connCheckTimeout = TimeSpan.FromSeconds(timeout);
            }

            // Start processing messages
            public void Start()
            {
                // Thread first, then timer: the first tick comes one CYCLE_TIME after Start, and
                // by then the thread is ready to take refreshes queued by CheckConnectionState.
                m_messageThread.Start();
                m_connectionTimer.Change(CYCLE_TIME, CYCLE_TIME);
            }

            /// <summary>
            /// Called from ConfigManager.QueueConfigUpdate; the configuration is applied later on
            /// the message thread by UpdateConfiguration.
            /// </summary>
            public void QueueConfigUpdate(ClientConfigData config)
            {
                ConfigUpdateInfo update = new ConfigUpdateInfo(ConfigUpdateInfo.ConfigUpdateType.UpdateConfig, config);
                SubmitMessage(update);
            }

            /// <summary>
            /// Queues a reconcile of connections against the current configuration; used by
            /// CheckConnectionState after it drops failed connections.
            /// </summary>
            public void QueueConnectionRefresh()
            {
                ConfigUpdateInfo update = new ConfigUpdateInfo(ConfigUpdateInfo.ConfigUpdateType.RefreshConnections, null);
                SubmitMessage(update);
            }

            // Sends a new message to the processing thread. 
            private void SubmitMessage(ConfigUpdateInfo update)
            {
                // Only enqueues; the message thread does the work, so callers return without
                // waiting for connections to change.
                m_queue.Enqueue(update);
            }

            // Terminates the message handler
            public void Terminate()
            {
                // Order matters: the flag is set first so the loop exits after waking, the timer
                // is disposed so no further ticks start, CancelWait releases a Dequeue blocked on
                // an empty queue, and Join waits for the thread to leave.
                m_connectionHandlerTerminating = true;
                m_connectionTimer.Dispose();
                m_queue.CancelWait();
                m_messageThread.Join();
            }
        }

        #endregion

        /// <summary>
        /// Rewrite state last accepted by SetNewRewriteState; null until the first one arrives.
        /// </summary>
        RewriteStateDataMessage m_currentRewriteState;
        /// <summary>
        /// Highest version announced through StartRewriteStateUpdate; it can be ahead of
        /// m_currentRewriteState.version until SetNewRewriteState supplies that version or
        /// AbortRewriteStateUpdate rolls it back.
        /// </summary>
        int m_rewriteStateVersion;
        /// <summary>
        /// Turned on by any StartRewriteStateUpdate call, and turned off by an abort that leaves no
        /// applied state or by InvalidateRewriteStateFromValdera.
        /// </summary>
        bool m_useRewriteState;

        /// <summary>
        /// Replication state last accepted by SetNewReplicationState; its Version is what
        /// AbortReplicationStateUpdate rolls back to.
        /// </summary>
        ReplicationStateDataMessage m_currentReplicationState;
        /// <summary>
        /// Highest replication version announced through StartReplicationStateUpdate, kept in step
        /// with m_currentReplicationState in the same way as the rewrite fields.
        /// </summary>
        int m_replicationStateVersion;
        bool m_useReplicationState;

        /// <summary>
        /// Replication config set used to build replication addresses; loaded from file by the
        /// constructor and replaced by SetNewReplicationState.
        /// </summary>
        RedirectorConfigSet m_currentRedirectorConfigSet;
        /// <summary>
        /// Customer id passed to each RedirectorConfigSet rebuilt in SetNewReplicationState, so the
        /// new set keeps the id set through CustomerId.
        /// </summary>
        string m_customerId;
                
        /// <summary>
        /// Guards the rewrite and replication version, state and enable fields across the start,
        /// set and abort calls.
        /// </summary>
        readonly Object m_redirectStateLock = new Object();
        
        /// <summary>
        /// Active configuration; null until Initialize succeeds, which is how Initialize recognises
        /// a repeat call.
        /// </summary>
        ClientConfigData m_config;
        /// <summary>
        /// Live connections; entries are added and removed only while m_configLock is held.
        /// </summary>
        IList<ValderaConnection> m_connections = new List<ValderaConnection>();
        ConfigUpdateHandler m_configUpdateHandler;
        /// <summary>
        /// Guards m_config and m_connections; SetConfiguration and RefreshConnections take it again
        /// when the caller already holds it, which Monitor locks allow on the same thread.
        /// </summary>
        readonly Object m_configLock = new Object();
        private string m_agentVersion;
        /// <summary>
        /// Server instance recorded by Initialize; selects which ExchSvrDn value GetExchSvrDn
        /// reads.
        /// </summary>
        private uint m_serverInstance;

        /// <summary>
        /// Construction order: the agent version is written to the registry, the replication set is
        /// read from disk, and the handler is created but not started, so no background work runs
        /// until Initialize.
        /// </summary>
        public ConfigManager()
        {
            RetreiveAgentVersion();
            LoadReplicationConfig();
            m_configUpdateHandler = new ConfigUpdateHandler(this);
        }

        /// <summary>
        /// The getter reads the id from the current config set; the setter stores it in both places
        /// so a set rebuilt later by SetNewReplicationState carries the same id.
        /// </summary>
        public string CustomerId
        {
            get
            {
                return m_currentRedirectorConfigSet.UniqueId;
            }

            set
            {
                m_customerId = value;
                m_currentRedirectorConfigSet.UniqueId = value;
            }
        }

        /// <summary>
        /// Takes the version of the assembly that declares the runtime type and records it in the
        /// registry; a failed write is only logged, and m_agentVersion stays set either way.
        /// </summary>
        private void RetreiveAgentVersion()
        {
            Assembly thisDllAssembly = System.Reflection.Assembly.GetAssembly(GetType());
            m_agentVersion = thisDllAssembly.GetName().Version.ToString();
            try
            {
                //Write the agent version in the registry
                TELLERA.Components.Config.ConfigManager.Instance.SetValue(AGENT_INFO_COMPONENT_NAME, AGENT_INFO_KEY_VERSION, m_agentVersion);
            }
            catch (Exception ex)
            {
                m_logger.Warn("Could not write current sink version to registry key ", ex);
            }
        }

        /// <summary>
        /// If the file is missing, reading fails or deserialization yields null, an empty
        /// RedirectorConfigSet is used, so the field is non-null once the constructor returns.
        /// </summary>
        private void LoadReplicationConfig()
        {
            RedirectorConfigSet replicationState = new RedirectorConfigSet();
            try
            {
                string configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AGENT_PATH);
                FileInfo configFile = new FileInfo(configPath + "\\" + CONFIG_FILE_NAME);
                if (configFile.Exists)
                {
                    ComponentSerializer cs = new ComponentSerializer(typeof(RedirectorConfigSet));
                    // Opened read-only; the using block closes the file even when deserialization
                    // throws into the catch below.
                    using (var reader = new FileStream(configFile.FullName, FileMode.Open, FileAccess.Read))
                    {
                        var stateObject = cs.Deserialize(reader);
                        var myState = (RedirectorConfigSet)stateObject;
                        if (myState != null)
                        {
                            replicationState = myState;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_logger.Error( "Error trying to load the replication config set",ex);
            }
            m_currentRedirectorConfigSet = replicationState;
        }

        /// <summary>
        /// Writes the current set to the replication config file; FileMode.Create overwrites any
        /// previous file. Errors are logged and swallowed, so the in-memory set stays in use even
        /// when the file is not written.
        /// </summary>
        private void SaveReplicationConfig()
        {
            if (m_currentRedirectorConfigSet != null)
            {
                try
                {
                    string configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AGENT_PATH);
                    if (!Directory.Exists(configPath))
                    {
                        // Creates the folder on the first save, when it does not exist yet.
                        Directory.CreateDirectory(configPath);
                    }
                    
                    FileInfo configFile = new FileInfo(configPath + "\\" + CONFIG_FILE_NAME);
                    ComponentSerializer cs = new ComponentSerializer(typeof(RedirectorConfigSet));
                    
                    using (var stream = new FileStream(configFile.FullName, FileMode.Create, FileAccess.Write))
                    {
                        cs.Serialize(stream, m_currentRedirectorConfigSet);
                    }
                }
                catch (Exception ex)
                {
                    m_logger.Error( "Error trying to save the replication config set",ex);
                }
            }
        }

        /// <summary>
        /// Rolls the announced version back to the version of the applied state. Example: applied
        /// 4, start accepted 5, abort sets 4 and rewriting stays on; with nothing applied it
        /// becomes 0 and rewriting is switched off.
        /// </summary>
        public void AbortRewriteStateUpdate()
        {
            lock (m_redirectStateLock)
            {
                m_rewriteStateVersion = m_currentRewriteState == null ? 0 : m_currentRewriteState.version;
                m_logger.Info(string.Format("Restoring rewrite state version to {0}", m_rewriteStateVersion));
                if (m_rewriteStateVersion == 0)
                {
                    m_logger.Info("Rewrite state update aborted, disabling address rewriting");
                    m_useRewriteState = false;
                }
            }
        }

        /// <summary>
        /// Same rollback as AbortRewriteStateUpdate for replication: the version returns to the
        /// applied state's Version, or to 0 with replication switched off when nothing has been
        /// applied.
        /// </summary>
        public void AbortReplicationStateUpdate()
        {
            lock (m_redirectStateLock)
            {
                m_replicationStateVersion = m_currentReplicationState == null ? 0 : m_currentReplicationState.Version;
                m_logger.Info(string.Format("Restoring replication state version to {0}", m_replicationStateVersion));
                if (m_replicationStateVersion == 0)
                {
                    m_logger.Info("Replication state update aborted, disabling address rewriting");
                    m_useReplicationState = false;
                }
            }
        }

        public string AgentVersion
        {
            get { return m_agentVersion; }
        }

        /// <summary>
        /// Returns null when the registry read throws, and Initialize treats null as a fatal
        /// failure.
        /// </summary>
        public string GetExchSvrDn()
        {
            string exchSvrDn = null;
            try
            {
                // Each server instance has its own Exchange Server DN value.
                string agentInfoKey = string.Format(EXCHANGE_DN_VALUE_FORAMT_STRING, m_serverInstance);
                exchSvrDn = TELLERA.Components.Config.ConfigManager.Instance.GetValue<string>(AGENT_INFO_COMPONENT_NAME, 
                    agentInfoKey);
            }
            catch (Exception ex)
            {
                //this should never happen, but leaving the try/catch here because if this does throw and it's not handled
                //it will break the agent, which would be very bad.
                m_logger.Warn(string.Format("Could not retrieve ExchSvrDn. Server Instance = {0}", m_serverInstance), ex);
            }
            return exchSvrDn;
        }

        /// <summary>
        /// Passes m_agentVersion as the third argument to the registry read and also returns it if
        /// the read throws.
        /// </summary>
        public string GetInstalledVersion()
        {
            try
            {
                return TELLERA.Components.Config.ConfigManager.Instance.GetValue<string>(AGENT_INFO_COMPONENT_NAME,
                    INSTALLED_VERSION_VALUE, m_agentVersion);
            }
            catch (Exception ex)
            {
                //this should never happen, but leaving the try/catch here because if this does throw and it's not handled
                //it will break the agent, which would be very bad
                m_logger.Warn(string.Format("Could not retrieve installed version. Server Instance = {0}", m_serverInstance), ex);
                return m_agentVersion;
            }
        }

        /// <summary>
        /// Returns the registry value, or CONNECTION_CHECK_PERIOD_SEC when the read throws; the
        /// final log and return run only after the catch.
        /// </summary>
        public int GetConnectionCheckTimeout()
        {
            m_logger.Info("GetConnectionCheckTimeout");
            try
            {
                return TELLERA.Components.Config.ConfigManager.Instance.GetValue<int>(AGENT_INFO_COMPONENT_NAME, 
                                                            CONNECTION_WATCHDOG_TIMEOUT, CONNECTION_CHECK_PERIOD_SEC);
            }
            catch (Exception ex)
            {
                //this should never happen, but leaving the try/catch here because if this does throw and it's not handled
                //it will break the agent, which would be very bad
                m_logger.Warn(string.Format("Could not retrieve connection watchdog time out. Defaulting to {0}", CONNECTION_CHECK_PERIOD_SEC), ex);
            }
            m_logger.Info(string.Format("Using default connection watchdog timeout of {0} sec", CONNECTION_CHECK_PERIOD_SEC));
            return CONNECTION_CHECK_PERIOD_SEC;
        }

        /// <summary>
        /// Hands the configuration to the handler thread; UpdateConfiguration applies it later and
        /// discards it if it is not newer than the current one.
        /// </summary>
        public void QueueConfigUpdate(ClientConfigData config)
        {
            m_configUpdateHandler.QueueConfigUpdate(config);
        }

        /// <summary>
        /// Starts the process of updating the rewrite state. 
        /// </summary>
        /// <param name="version">Version number for the update</param>
        /// <returns>A value indicating how or whether this version should be applied
        /// 0 - should not be applied
        /// 1 - should be applied. If successfull, SetNewRewriteState should be called next.
        /// 2 - either should be applied or repeated
        /// If at some point the it is not known whether the state should be applied or whether SetNewRewriteState call 
        /// succeeded, the sink is expected to call AbortRewriteStateUpdate. Callers should keep track of
        /// whether SetNewRewriteState was called to know they should be effectively repeat the version</returns>
        public int StartRewriteStateUpdate(int version)
        {
            // Example with current version 5: a call with 6 returns 1 and records 6. Another call
            // with 6 before SetNewRewriteState returns 2, because the applied state is null or
            // older. After SetNewRewriteState with 6, a call with 6 returns 0, and a call with 4
            // returns 0.
            lock (m_redirectStateLock)
            {
                m_logger.Info(string.Format("Rewrite state version {0} available, current version is {1}", version, m_rewriteStateVersion));
                // Rewriting is enabled on every announcement, including one that returns 0.
                if (!m_useRewriteState)
                {
                    m_logger.Info("Received rewrite state update, enabling rewriting");
                    m_useRewriteState = true;
                }

                if (version > m_rewriteStateVersion) //definately update
                {
                    m_rewriteStateVersion = version;
                    return 1;
                }

                if (version == m_rewriteStateVersion) //we don't have an update but we are unsure
                { 
                    if (m_currentRewriteState == null || m_currentRewriteState.version < version)
                        return 2;
                }
                //don't update
                return 0;
            }
        }

        /// <summary>
        /// Accepts state whose version is at least the announced version. With 6 announced, version
        /// 5 is logged and dropped, while version 7 is accepted even though the announced version
        /// stays 6.
        /// </summary>
        public void SetNewRewriteState(RewriteStateDataMessage state)
        {
            lock (m_redirectStateLock)
            {
                if (m_rewriteStateVersion <= state.version)
                {
                    m_currentRewriteState = state;
                    m_logger.Info(string.Format("Set rewrite state data version {0}", state.version));
                    if (m_logger.IsDebugEnabled)
                    {
                        m_currentRewriteState.LogContents();
                    }
                }
                else
                {
                    m_logger.Info(string.Format("Expecting rewrite data with at least version {0}, received version {1}", m_rewriteStateVersion, state.version));
                }
            }
        }

        /// <summary>
        /// Switches rewriting off when no connection in m_connections reports VALDERAConnected; if
        /// any one does, nothing changes. Only m_redirectStateLock is held during the scan.
        /// </summary>
        public void InvalidateRewriteStateFromValdera()
        {
            lock (m_redirectStateLock)
            {
                if (m_useRewriteState)
                {
                    var item = TELLERA.Utils.Collections.Algorithms.Find(m_connections, conn => conn.VALDERAConnected);
                    if (item == null)
                    {
                        m_logger.Info("No VALDERA connected to the backend, disabling address rewriting");
                        m_useRewriteState = false;
                    }
                }
            }
        }

        /// <summary>
        /// An accepted state rebuilds the config set with the stored customer id and writes it to
        /// the replication config file while m_redirectStateLock is held; an older state leaves
        /// both untouched.
        /// </summary>
        public void SetNewReplicationState(ReplicationStateDataMessage state)
        {
            m_logger.Info(string.Format("Setting new replication state data version {0} current replication version is {1}", state.Version, m_replicationStateVersion));
            lock (m_redirectStateLock)
            {
                if (m_replicationStateVersion <= state.Version)
                {
                    m_currentReplicationState = state;
                    m_currentRedirectorConfigSet = new RedirectorConfigSet(m_currentReplicationState, m_customerId);
                    SaveReplicationConfig();
                    m_logger.Info(string.Format("Set replication state data version {0}", state.Version));
                    if (m_logger.IsDebugEnabled)
                    {
                        state.LogContents();
                    }
                }
                else
                {
                    m_logger.Info(string.Format("Expecting replication data with at least version {0}, received version {1}", m_replicationStateVersion, state.Version));
                }
            }
        }

        /// <summary>
        /// Same rules and return values as StartRewriteStateUpdate, applied to the replication
        /// version and m_currentReplicationState.
        /// </summary>
        public int StartReplicationStateUpdate(int version)
        {
            lock (m_redirectStateLock)
            {
                m_logger.Info(string.Format("Replication state version {0} available, current version is {1}", version, m_replicationStateVersion));
                if (!m_useReplicationState)
                {
                    m_logger.Info("Received rewrite state update, enabling rewriting");
                    m_useReplicationState = true;
                }

                if (version > m_replicationStateVersion) //definately update
                {
                    m_replicationStateVersion = version;
                    return 1;
                }

                if (version == m_replicationStateVersion) //we don't have an update but we are unsure
                {
                    if (m_currentReplicationState == null || m_currentReplicationState.Version < version)
                        return 2;
                }
                //don't update
                return 0;
            }
        }

        /// <summary>
        /// Initialize receiver config manager
        /// </summary>
        /// <returns>true on success, false on failure</returns>
        public bool Initialize(uint serverInstance)
        {
            // Under m_configLock it records the instance and returns true at once if a
            // configuration is already in place; otherwise it needs both the Exchange DN and the
            // registry configuration before opening connections. The handler is started after the
            // lock is released and only on the first success, so its thread is started once.
            string exchSvrDn;
            ClientConfigData config;
            lock (m_configLock)
            {
                // Set even on repeat calls, so later GetExchSvrDn calls read the value for the
                // most recent instance.
                m_serverInstance = serverInstance;
                m_logger.Debug(string.Format("Initialize server instance {0}", serverInstance));
                if (m_config != null) // already initialized
                    return true;

                if ((exchSvrDn = GetExchSvrDn()) == null)
                {
                    m_logger.Fatal("Unable to determine the exchSvrDn");
                    return false;
                }
                try
                {
                    config = new ClientConfigData(CONFIG_REGISTRY_COMPONENT_NAME);
                }
                catch (Exception ex)
                {
                    m_logger.Fatal("Agent initialization failed: unable to load configuration", ex);
                    return false;
                }
                // Opens the configured connections on the calling thread, before the handler
                // starts.
                SetConfiguration(config);
            }
            // Read before Start so the timer's first tick already uses the configured check
            // period.
            m_configUpdateHandler.SetConnectionCheckTimeout(GetConnectionCheckTimeout());
            m_configUpdateHandler.Start();
            m_logger.Debug(string.Format("Categorizer sink version {0} initialized for {1}", m_agentVersion, exchSvrDn));
            return true;
        }

        /// <summary>
        /// Shutdown all the connections
        /// </summary>
        public void Shutdown()
        {
            m_logger.Info("Shutdown started");
            // The handler is terminated before m_configLock is taken, so the message thread can
            // finish any item that needs that lock and the join completes.
            m_configUpdateHandler.Terminate();
            lock (m_configLock)
            {
                foreach (var conn in m_connections)
                {
                    conn.Terminate(TERMINATE_CONNECTION_TIME);
                    conn.Dispose();
                }
                m_connections.Clear();
            }
            m_logger.Info("Shutdown complete");
        }

        /// <summary>
        /// Set the configuration to use for the new connections.
        /// This will start and stop some existing connections.
        /// </summary>
        /// <param name="config"></param>
        private void SetConfiguration(ClientConfigData config)
        {
            // Replaces the configuration and reconciles connections at once, on whichever thread
            // calls it: the Initialize caller, the timer through CheckConfigRegistry, or the
            // message thread through UpdateConfiguration.
            lock (m_configLock)
            {
                m_config = config;
                RefreshConnections();
            }
        }

        /// <summary>
        /// Refresh the connections to conform to the current configuration
        /// </summary>
        private void RefreshConnections()
        {
            // Example: configured servers A and B, connections to B and C. B is kept, C is
            // terminated and removed, and A is created. A failed create is disposed and not
            // retried until the next refresh.
            Set<ValderaInfo> newValderaSet;
            lock (m_configLock)
            {
                // Sized to the configured list, with ValderaInfoComparer deciding when two entries
                // name the same server.
                newValderaSet = new Set<ValderaInfo>(m_config.ValderaList.Count, new ValderaInfo.ValderaInfoComparer());
                foreach (var valdera in m_config.ValderaList)
                {
                    newValderaSet.Add(valdera);
                }

                //calculate the need changes first. don't open any new connection until tehre are no old connections that are closed.
                //some agents get bad data from VALDERA and time out trying to connect - don't want these guys to be trying for quite a while.
                IList<ValderaConnection> connectionsToDelete = new List<ValderaConnection>();
                foreach (var conn in m_connections)
                {
                    ValderaInfo valdera = conn.ValderaInfo;
                    // Matching uses ValderaInfoComparer. A server that is still configured keeps its
                    // existing connection and is taken out of the set, so only servers with no
                    // connection remain for creation below.
                    if (newValderaSet.Exist(valdera))
                    {
                        m_logger.Debug(string.Format("Keeping connection to VALDERA {0}", valdera.name));
                        //already have a connection
                        newValderaSet.Remove(valdera);
                    }
                    else
                    {
                        m_logger.Info(string.Format("Removing connection to VALDERA {0}", valdera.name));
                        //old connection that should be deleted
                        connectionsToDelete.Add(conn);
                    }
                }

                // Every stale connection is terminated and removed before any new one is created.
                foreach (var conn in connectionsToDelete)
                {
                    conn.Terminate(TERMINATE_CONNECTION_TIME);
                    m_connections.Remove(conn);
                    conn.Dispose();
                }

                // newValderaSet now holds only the configured servers that had no live connection.
                foreach (ValderaInfo valderaInfo in newValderaSet)
                {
                    var conn = new ValderaConnection(this, valderaInfo);
                    // A connection enters m_connections only when Create succeeds.
                    if (conn.Create())
                    {
                        m_logger.Info(string.Format("Creating connection to VALDERA {0}", valderaInfo));
                        m_connections.Add(conn);
                    }
                    else
                    {
                        m_logger.Error(string.Format("Can't create connection to VALDERA {0}", valderaInfo));
                        conn.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Reloads only when the registry version is strictly greater: with config version 3,
        /// registry version 4 triggers a reload and 3 does nothing. Errors are logged and the tick
        /// ends.
        /// </summary>
        public void CheckConfigRegistry()
        {
            int version;
            lock (m_configLock)
            {
                ClientConfigData config;
                try
                {
                    if ((version = ClientConfigData.GetVersionFromRegistry(CONFIG_REGISTRY_COMPONENT_NAME)) > m_config.ConfigVersion)
                    {
                        m_logger.Debug("Configuration changed in the registry");
                        m_logger.Info(string.Format("Setting config version {0} from the registry", version));
                        config = new ClientConfigData(CONFIG_REGISTRY_COMPONENT_NAME);
                        SetConfiguration(config);
                    }
                }
                catch (Exception ex)
                {
                    m_logger.Error("Unable to access configuration in registry", ex);
                    return;
                }
            }
        }

        /// <summary>
        /// Each connection whose own check fails is removed, terminated and disposed, and one
        /// refresh is then queued. The dropped servers are still in m_config but no longer in
        /// m_connections, so that refresh creates new connections to them on the message thread.
        /// </summary>
        public void CheckConnectionState()
        {
            m_logger.Debug("Checking connection state");
            IList<ValderaConnection> connectionsToDelete = new List<ValderaConnection>();
            lock (m_configLock)
            {
                bool refreshConnections = false;
                foreach (var conn in m_connections)
                {
                    if (!conn.CheckConnectionState())
                    {
                        connectionsToDelete.Add(conn);
                        refreshConnections = true;
                    }
                }

                if (refreshConnections)
                {
                    foreach (var conn in connectionsToDelete)
                    {
                        m_connections.Remove(conn);
                        DropConnection(conn);
                    }
                    connectionsToDelete.Clear();

                    // Queued once, however many connections failed in this pass.
                    m_configUpdateHandler.QueueConnectionRefresh();
                }
            }
        }

        /// <summary>
        /// Terminates and disposes the connection; the caller removes it from m_connections.
        /// </summary>
        private void DropConnection(ValderaConnection conn)
        {
            m_logger.Debug(string.Format("Dropping connection to VALDERA {0}", conn.ValderaInfo.name));
            conn.Terminate(TERMINATE_CONNECTION_TIME);
            conn.Dispose();
        }

        /// <summary>
        /// Runs on the message thread and ignores a configuration that is not newer than the
        /// current one. It is written to the registry before being applied, and a failed write
        /// still applies it. After a successful write the registry version equals m_config's, so
        /// CheckConfigRegistry does not load it a second time.
        /// </summary>
        public void UpdateConfiguration(ClientConfigData cfg)
        {
            m_logger.Debug(string.Format("Configuration version {0} available", cfg.ConfigVersion));
            lock (m_configLock)
            {
                if (m_config != null && m_config.ConfigVersion >= cfg.ConfigVersion)
                {
                    m_logger.Debug(string.Format("Already have configuration with version {0}", m_config.ConfigVersion));
                    return;
                }
                m_logger.Info(string.Format("Updating configuration to version {0}", cfg.ConfigVersion));
                if (m_logger.IsDebugEnabled)
                {
                    cfg.LogContents();
                }
                try
                {
                    cfg.SaveToRegistry(CONFIG_REGISTRY_COMPONENT_NAME);
                }
                catch (Exception ex)
                {
                    m_logger.Error("Unable to save configuration", ex);
                }
                SetConfiguration(cfg);
            }
        }

        /// <summary>
        /// Returns the addresses list of the applied rewrite state, or a new empty list when no
        /// state has been applied.
        /// </summary>
        public IList<string> getRewritableAddresses()
        {
            if (m_currentRewriteState != null)
            {
                return m_currentRewriteState.addresses;
            }
            else
            {
                m_logger.Debug("current rewrite state is null");
                return new List<string>();
            }
        }

        public string getRewriteAddress(string address)
        {
            return address + m_config.RewriteSuffix;
        }

        /// <summary>
        /// Builds the address through the current config set; an empty string is returned when no
        /// set is present.
        /// </summary>
        public string getReplicationAddress(string address)
        {
            if (m_currentRedirectorConfigSet != null)
            {
                string replicationAddress = m_currentRedirectorConfigSet.CreateReplicationAddress(address);
                if (m_logger.IsDebugEnabled)
                {
                    m_logger.Debug("Created replication address: " + replicationAddress + " from " + address);
                }
                return replicationAddress;
            }

            m_logger.Debug("current replication state is null");
            return "";
        }

        /// <summary>
        /// Same as getReplicationAddress, but through CreateReplicationFromAddress.
        /// </summary>
        public string getReplicationFromAddress(string address)
        {
            if (m_currentRedirectorConfigSet != null)
            {
                string replicationFromAddress = m_currentRedirectorConfigSet.CreateReplicationFromAddress(address);
                if (m_logger.IsDebugEnabled)
                {
                    m_logger.Debug("Created replication from address: " + replicationFromAddress + " from " + address);
                }
                return replicationFromAddress;
            }

            m_logger.Debug("current replication state is null");
            return "";
        }

        /// <summary>
        /// Returns the Users list of the current config set, or a new empty list when no set is
        /// present.
        /// </summary>
        public IList<string> getReplicationAddresses()
        {
            if (m_currentRedirectorConfigSet != null)
            {
                return m_currentRedirectorConfigSet.Users;
            }
            else
            {
                m_logger.Debug("current replication state is null");
                return new List<string>();
            }
        }
    }
}
