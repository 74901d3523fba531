/*
 * Keeps one process-wide application state object, built by the static constructor, that owns the
 * component context and SyncManager client and hands out fixed task ids, startup flags and a
 * lazily built provider config helper. Static helpers read and write settings objects through
 * ConfigManager under the shared "SYNC_MANAGER_COMPONENT" key, where the object type tells the
 * stored entries apart. The user name is kept under "TELLERA_COMPONENT". NullApplicationState
 * implements the same interface with plain auto-properties.
 */
using System;

using TELLERA.Utils.Registry;
using TELLERA.Utils.Registry.Serialization;
using TELLERA.Datacenter;
using TELLERA.Components;
using System.Windows.Forms;
using TELLERA.SyncManager.Core.Client;
using TELLERA.SyncManager.Core;
using System.Net.Sockets;

using TELLERA.Components.Config;

namespace TELLERA.SyncManager.Console
{
	/// <summary>
	/// Holds state for the application. Always created as a singleton.
	/// </summary>
	public class ApplicationState : IApplicationState
	{
		private static readonly ApplicationState s_instance;
        private static string TELLERA_ROOT_USER;
		private ComponentContext m_componentContext;
		private SyncManagerClient m_client;
        ProviderConfigUtils _providerConfigUtils;


		/// <summary>
		/// Gets the singleton instance of this application state
		/// </summary>
		/// <returns></returns>
		public static ApplicationState getInstance()
		{
			return s_instance;
		}

		static ApplicationState()
		{
		    // Value name under "TELLERA_COMPONENT" used by SaveUserName and LoadUserName.
		    TELLERA_ROOT_USER = "Username";
			// The instance is built eagerly here, so its context and client exist as soon as the
			// type is first used, such as by ApplicationMain's first getInstance call.
			s_instance = new ApplicationState();
		}

		private ApplicationState()
		{
            // Each state holds one component context and one client for its whole life, and the
            // properties below return these same objects rather than new ones.
            m_componentContext = TELLERA.Components.ComponentContext.newInstance();
            m_client = new SyncManager.Core.Client.SyncManagerClient();
		    // Left null here; the ProviderConfigUtils property builds it on first read, after
		    // componentContext and SyncManagerClient are already set.
		    _providerConfigUtils = null;
		}

        public ComponentContext componentContext
        {
            get
            {
                return m_componentContext;
            }
        }

		public SyncManagerClient SyncManagerClient
		{
			get
			{
				return m_client;
			}
		}

        /// <summary>
        /// Task ids are fixed strings, not read from configuration, so every caller gets the same
        /// id for a given task type.
        /// </summary>
        public string DirectoryTaskId
        {
            get { return "Default Directory"; }
        }

        public string ContactsTaskId
        {
            get { return "Default Contacts"; }
        }

        public string CalendarTaskId
        {
            get { return "Default Calendar"; }
        }

        public ProviderConfigUtils ProviderConfigUtils
        {
            get
            {
                // The first read creates the helper from the synchronization component's provider
                // manager and the client's task manager; later reads return that same object.
                if (_providerConfigUtils == null)
                {
                    _providerConfigUtils = new ProviderConfigUtils(componentContext.synchronizationComponent.ProviderManager, SyncManagerClient.TaskManager);
                }
                return _providerConfigUtils;
            }
        }

        public string RimTaskId
        {
            get { return "Default Rim"; }
        }

        public string OutlookAuthTaskId
        {
            get { return "Default OutlookAuth"; }
        }


		public static SyncManagerConfigurationData LoadSyncManagerConfigurationData()
		{
			SyncManagerConfigurationData syncManagerData = 
				ConfigManager.Instance.LoadObject<SyncManagerConfigurationData>("SYNC_MANAGER_COMPONENT", typeof(SyncManagerConfigurationData));
			// A missing entry is replaced by a default object that is also written back, so the
			// next load finds it stored; LoadDistributedSync and LoadCloudConfigurationData return
			// defaults without saving them.
			if (syncManagerData == null)
			{
				syncManagerData = new SyncManagerConfigurationData();
				ConfigManager.Instance.SaveObject("SYNC_MANAGER_COMPONENT", syncManagerData, typeof(SyncManagerConfigurationData));
			}
			return syncManagerData;
		}

		
		public static void SaveSyncManagerConfigurationData(SyncManagerConfigurationData syncData)
		{
			ConfigManager.Instance.SaveObject("SYNC_MANAGER_COMPONENT", syncData, typeof(SyncManagerConfigurationData));
		}

        public static void SaveUserName(string userName)
        {
            // Any failure while writing is swallowed, so the caller cannot tell whether the name
            // was stored.
            try
            {
                ConfigManager.Instance.SetValue<string>("TELLERA_COMPONENT", TELLERA_ROOT_USER, userName);
            }
            catch (Exception)
            {
            }
        }

        public string LoadUserName()
        {
            // Returns string.Empty only when reading throws; otherwise the value comes back as
            // ConfigManager returns it.
            try
            {
                return ConfigManager.Instance.GetValue<string>("TELLERA_COMPONENT", TELLERA_ROOT_USER);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static void SaveDistributedSync(DistributedMailboxSyncData syncData)
        {
            ConfigManager.Instance.SaveObject("SYNC_MANAGER_COMPONENT", syncData, typeof(DistributedMailboxSyncData));
        }

        public static DistributedMailboxSyncData LoadDistributedSync()
        {
            DistributedMailboxSyncData syncData = 
                ConfigManager.Instance.LoadObject<DistributedMailboxSyncData>( "SYNC_MANAGER_COMPONENT", typeof(DistributedMailboxSyncData) );
            if ( syncData == null )
            {
                syncData = new DistributedMailboxSyncData();
            }
            return syncData;
        }

        public static void SaveCloudConfigurationData(CloudConfigurationData cloudConfigData)
        {
            ConfigManager.Instance.SaveObject("SYNC_MANAGER_COMPONENT", cloudConfigData, typeof(CloudConfigurationData));
        }

        public static CloudConfigurationData LoadCloudConfigurationData()
        {
            CloudConfigurationData cloudConfigData =
                ConfigManager.Instance.LoadObject<CloudConfigurationData>("SYNC_MANAGER_COMPONENT", typeof(CloudConfigurationData));
            if (cloudConfigData == null)
            {
                cloudConfigData = new CloudConfigurationData();
            }
            return cloudConfigData;
        }

        /// <summary>
        /// ApplicationMain reads this after the welcome window closes: true makes it open the web
        /// console URL and exit the process with code 0.
        /// </summary>
        public bool LaunchWebAdminConsoleInstead
        {
            get;
            set;
        }

        public bool ShouldRunPostInstallWizard
        {
            get;
            set;
        }

        /// <summary>
        /// Unless this is true once the welcome window has closed, ApplicationMain returns from
        /// Main without opening the main form.
        /// </summary>
        public bool SafeToOpenSyncManager
        {
            get;
            set;
        }
    }

	/// <summary>
	/// This class contains serializable settings related to SyncManager
	/// </summary>
    [Serializable]
    public class SyncManagerConfigurationData
	{
		/// <summary>
		/// IsConfigured is stored as an int, not a bool.
		/// </summary>
		private int m_isConfigured;
        private bool m_isMultiOrg;
		
		/// <summary>
		/// An indicator that SyncManager is in the configured state.
		/// </summary>
        [RegistryElement("IsConfigured")]
        public int IsConfigured
        {
            get
            {
                return m_isConfigured;
            }
            set
            {
                m_isConfigured = value;
            }
        }

        /// <summary>
        /// Persisted under the name MultiOrg, which differs from the property name.
        /// </summary>
        [RegistryElement("MultiOrg")]
        public bool IsMultiOrg
        {
            get
            {
                return m_isMultiOrg;
            }
            set
            {
                m_isMultiOrg = value;
            }
        }
	}

    /// <summary>
    /// Every member is an auto-property with default values, so task ids, context, client and
    /// helper read as null and flags as false until set; LoadUserName returns string.Empty.
    /// </summary>
    public class NullApplicationState : IApplicationState
    {
        #region IApplicationState Members

        public string CalendarTaskId
        {
            get;
            set;
        }

        public ComponentContext componentContext
        {
            get;
            set;
        }

        public string ContactsTaskId
        {
            get;
            set;
        }

        public string DirectoryTaskId
        {
            get;
            set;
        }

        public bool LaunchWebAdminConsoleInstead
        {
            get;
            set;
        }

        public string LoadUserName()
        {
            return string.Empty;
        }

        public string OutlookAuthTaskId
        {
            get;
            set;
        }

        public ProviderConfigUtils ProviderConfigUtils
        {
            get;
            set;
        }

        public string RimTaskId
        {
            get;
            set;
        }

        public bool SafeToOpenSyncManager
        {
            get;
            set;
        }

        public bool ShouldRunPostInstallWizard
        {
            get;
            set;
        }

        public SyncManagerClient SyncManagerClient
        {
            get;
            set;
        }

        #endregion
    }
}
