/*
 * Keeps one shared state object for the console. It holds configuration read once when the object
 * is built, plus a harvester client, component context and local provider manager that are each
 * created on first use. GetInstance builds the object on its first call and returns that same
 * object afterwards. The capability flags read through the component context, so asking for any of
 * them creates the context. When the application exits, a static handler disposes the client and
 * clears the shared instance.
 */
using System;
using System.Linq;
using System.Windows.Forms;


using log4net;

using TELLERA.Harvester.HarvesterCore.Client;
using TELLERA.Utils.Registry;

namespace TELLERA.Harvester.Console
{
    internal sealed class ApplicationState : IDisposable
    {
        public const string DEFAULT_MAILSCAN_PROVIDER = "E2K.MailScan";

        private static readonly ILog s_logger;
        private static ApplicationState s_state;

        private HarvesterClient m_client;
        private TELLERA.Components.Synchronization.IProviderManager m_localProviderManager;
        private TELLERA.Components.ComponentContext m_componentContext;
        private TELLERA.Components.Replication.StoreDriverParameters m_storeParameters;
        private TELLERA.Components.Replication.VaultBoxParameters m_vbParameters;
        private LyncArchiveParameters _lap;

        private bool m_providersConfigured;

        static ApplicationState()
        {
            // The logger is keyed to ApplicationMain, so this class's warnings appear under that
            // logger's name.
            s_logger = LogManager.GetLogger(typeof(ApplicationMain));
            s_state = null;

            // A static constructor runs once, before the type is first used, so this handler is
            // added once and later removes itself on exit.
            Application.ApplicationExit += HandleApplicationExit;
        } // static ApplicationState

        /// <summary>
        /// Store and vault box settings load eagerly. If either throws, the exception reaches the
        /// GetInstance caller, s_state stays null, and the next call tries again.
        /// </summary>
        private ApplicationState()
        {
            m_storeParameters = TELLERA.Components.Replication.StoreDriverParameters.LoadStoreDriverConfigurationData();
            m_vbParameters = TELLERA.Components.Replication.VaultBoxParameters.LoadVaultBoxConfigurationData();

            //we want to catch an exception here but use a default.  The only way this will occur is if the LyncParams weren't initialized
            // during an install/upgrade.
            try
            {
                _lap = TELLERA.Utils.Registry.LyncArchiveParameters.LoadConfiguration();
            }
            catch (Exception)
            {
                s_logger.Warn("Unable to load LyncArchiveParameters from the registry. This could occur if Lync archive capability was disabled during the last install. Lync archive UI section will not be enabled due to this.");
                // A null value here makes IMArchiveEnabled return false for the rest of the
                // process.
                _lap = null; //default
            }
        } // private ApplicationState

        public static ApplicationState GetInstance()
        {
            // No lock guards this check, so the caller decides which thread runs it first.
            if (s_state == null)
            {
                s_state = new ApplicationState();
            } //if

            return s_state;
        } // GetInstance

        /// <summary>
        /// Created on first read. GetProviderManager and the capability properties all go through
        /// this property rather than the field, so any of them can trigger the creation.
        /// </summary>
        public TELLERA.Components.ComponentContext ComponentContext
        {
            get
            {
                if (m_componentContext == null)
                {
                    m_componentContext = TELLERA.Components.ComponentContext.newInstance();
                } // if

                return m_componentContext;
            } // get
        } // ComponentContext


        public bool InitializeClient()
        {
            return HarvesterClient.Initialize();
        } // InitializeClient

        public TELLERA.Harvester.HarvesterCore.ITaskManager GetTaskManager()
        {
            return HarvesterClient.TaskManager;
        } // GetTaskManager

        /// <summary>
        /// Gets the manager from the harvester client, unlike GetProviderManager, which gets a
        /// local one from the component context.
        /// </summary>
        public TELLERA.Components.Synchronization.IProviderManager GetRemoteProviderManager()
        {
            return HarvesterClient.ProviderManager;
        } // GetRemoteProviderManager

        public TELLERA.Components.Synchronization.IProviderManager GetProviderManager()
        {
            // Cached after the first call, so later changes to the context's provider manager are
            // not picked up.
            if (m_localProviderManager == null)
            {
                m_localProviderManager = ComponentContext.synchronizationComponent.ProviderManager;
            }

            return m_localProviderManager;
        } // GetProviderManager

        /// <summary>
        /// Disposal sets m_client back to null, so a later read creates a new client instead of
        /// returning the disposed one.
        /// </summary>
        private HarvesterClient HarvesterClient
        {
            get
            {
                if (m_client == null)
                {
                    m_client = new HarvesterClient();
                }

                return m_client;
            }
        } // HarvesterClient

        public TELLERA.Components.Replication.StoreDriverParameters StoreParameters
        {
            get
            {
                return m_storeParameters;
            } // get
        } // StoreParameters

        public TELLERA.Components.Replication.VaultBoxParameters VaultBoxParameters
        {
            get
            {
                return m_vbParameters;
            } // get
        } // VaultBoxParameters
        
        public bool IMArchiveEnabled
        {
            get
            {
                // Reads through the ComponentContext property, so the context is created on first
                // use. IM
                // archiving also needs the Lync settings to have loaded at startup.
                return (ComponentContext.registrationComponent.CustomerCapabilities.IMArchiveEnabled && _lap != null);
            }
        }

        public bool StubbingEnabled
        {
            get
            {
                // Like IMArchiveEnabled, this reads through the ComponentContext property.
                return ComponentContext.registrationComponent.CustomerCapabilities.StubbingEnabled;
            } // get
        } // StubbingEnabled

        /// <summary>
        /// This is backed by the tagging capability, not by a flag with a matching name.
        /// </summary>
        public bool ManualRetentionEnabled
        {
            get
            {
                return ComponentContext.registrationComponent.CustomerCapabilities.TaggingEnabled;
            }
        } // ManualRetentionEnabled

        /// <summary>
        /// This is a plain stored flag with no check behind it. Callers set it, and it starts as
        /// false.
        /// </summary>
        public bool ProvidersConfigured
        {
            get
            {
                return m_providersConfigured;
            } // get

            set
            {
                m_providersConfigured = value;
            } // set
        } // ProvidersConfigured

        /// <summary>
        /// Implemented explicitly, so callers must cast to IDisposable, as HandleApplicationExit
        /// does. Only the client is released; the component context and cached managers are left as
        /// they are.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            if (m_client != null)
            {
                m_client.Dispose();
                m_client = null;
            }
        } // Dispose

        private static void HandleApplicationExit(object sender, EventArgs e)
        {
            if (s_state != null)
            {
                ((IDisposable)s_state).Dispose();
                // Clearing the instance means any GetInstance call after exit builds a new object,
                // reloading configuration.
                s_state = null;
            }

            Application.ApplicationExit -= HandleApplicationExit;
        } // HandleApplicationExit
    } // class ApplicationState
} // namespace TELLERA.Harvester.Console
