/*
 * Exposes IProviderManager through a MarshalByRefObject, so that callers outside the application
 * domain work with a reference instead of a copy. Every call is passed on unchanged to one static
 * IProviderManager that all instances share. Each call is first logged at debug level with its
 * arguments. The static ProviderManager property has to be set before any instance is constructed,
 * because the constructor throws otherwise.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using log4net;

using TELLERA.Components.Synchronization;

namespace TELLERA.SyncManager.Core
{
    public class ProviderManagerWrapper : MarshalByRefObject, IProviderManager
    {
        static readonly ILog s_log = LogManager.GetLogger(typeof(ProviderManagerWrapper));

        /// <summary>
        /// This is the shared target of every instance. Each method reads it at call time, so
        /// assigning a new value through ProviderManager also redirects instances that already
        /// exist.
        /// </summary>
        private static IProviderManager s_pm = null;
	    /// <summary>
	    /// This is a public constant path string; nothing in this class reads it.
	    /// </summary>
	    public static readonly string OBJECT_URI = "TELLERA/SyncManager/ProviderManager";
        public static IProviderManager ProviderManager
        {
            get {return s_pm;}
            set {s_pm = value;}
        }

        #region Constructor

        public ProviderManagerWrapper() 
        {
            // The check runs only at construction; the forwarding methods use s_pm directly on
            // each call, with no further check.
            if (s_pm == null)
            {
                s_log.Error("Attempt to use unitinialized instance fo provider manager");
                throw new ApplicationException("ProviderManagerWrapper not initialized");
            }
        }

        #endregion
        #region Public Methods

        public bool SaveProviderConfig(string providerId, ProviderConfig config)
        {
            // The IsDebugEnabled guard means the format string is only built when debug logging is
            // on, so the extra cost is paid only then.
            if (s_log.IsDebugEnabled)
            {
                s_log.Debug(String.Format("SaveProviderConfig( '{0}', {1} )", providerId, config.GetType()));
            }
            // The save result from the wrapped manager is returned as is, so true or false means
            // whatever the target decides.
            return s_pm.SaveProviderConfig(providerId, config);
        }

        public IEnumerable EnumSyncProviders(string systemType, string classType) 
        {
            if (s_log.IsDebugEnabled)
            {
                s_log.Debug(String.Format("EnumSyncProviders( '{0} {1}' )", systemType, classType));
            }
            // The enumerable comes straight from the wrapped manager, with no filtering or copying
            // here.
            return s_pm.EnumSyncProviders(systemType, classType);
        }

        public ProviderDesc GetProviderDesc(string providerID)
        {
            if (s_log.IsDebugEnabled)
            {
                s_log.Debug(String.Format("GetProviderDesc( '{0}' )", providerID));
            }
            return s_pm.GetProviderDesc(providerID);
        }

        public ISyncProvider GetProvider(string providerID)
        {
            if (s_log.IsDebugEnabled)
            {
                s_log.Debug(String.Format("GetProvider( '{0}' )", providerID));
            }
            return s_pm.GetProvider(providerID);
        }
            
        public StringCollection EnumSystemTypes()
        {
            if (s_log.IsDebugEnabled)
            {
                s_log.Debug(String.Format("EnumSystemTypes()"));
            }
            return s_pm.EnumSystemTypes();
        }

        public StringCollection EnumSystemTypes(string classType)
        {
            if (s_log.IsDebugEnabled)
            {
                s_log.Debug(String.Format("EnumSystemTypes(clasType)"));
            }
            return s_pm.EnumSystemTypes(classType);
        }

        public StringCollection EnumClassTypes()
        {
            if (s_log.IsDebugEnabled)
            {
                s_log.Debug(String.Format("EnumClassTypes()"));
            }
            return s_pm.EnumClassTypes();
        }


        public IList EnumConfiguredProviders()
        {
            if (s_log.IsDebugEnabled)
            {
                s_log.Debug(String.Format("EnumConfiguredProviders()"));
            }
            return s_pm.EnumConfiguredProviders();
        }

        public ISyncProvider GetCompatibleProvider(string providerId, SyncType syncType)
        {
            if (s_log.IsDebugEnabled)
            {
                s_log.Debug(String.Format("GetCompatibleProvider( '{0}', {1} )", providerId, syncType));
            }
            // Picking a compatible provider for the sync type is left entirely to the wrapped
            // manager.
            return s_pm.GetCompatibleProvider(providerId, syncType);
        }

        public ProviderDesc GetCompatibleProviderDesc(string providerId, SyncType syncType)
        {
            if (s_log.IsDebugEnabled)
            {
                s_log.Debug(String.Format("GetCompatibleProviderDesc( '{0}', {1} )", providerId, syncType));
            }
            return s_pm.GetCompatibleProviderDesc(providerId, syncType);
        }

        public ProviderConfig LoadProviderConfig(string providerId)
        {
            if (s_log.IsDebugEnabled)
            {
                s_log.Debug(String.Format("LoadProviderConfig( '{0}' )", providerId));
            }
            return s_pm.LoadProviderConfig(providerId);
        }

        public ProviderConfig CreateProviderConfig(string providerId)
        {
            if (s_log.IsDebugEnabled)
            {
                s_log.Debug(String.Format("CreateProviderConfig( '{0}' )", providerId));
            }
            return s_pm.CreateProviderConfig(providerId);
        }

        public string ValidateProviderConfig(string providerId, ProviderConfig config)
        {
            if (s_log.IsDebugEnabled)
            {
                s_log.Debug(String.Format("ValidateProviderConfig( '{0}' )", providerId));
            }
            // Null or an error message is passed back unchanged; ProviderConfigUtils treats a
            // non-null string as a validation failure.
            return s_pm.ValidateProviderConfig(providerId, config);
        }

        public void DeleteProviderConfig(string providerId)
        {
            if (s_log.IsDebugEnabled)
            {
                s_log.Debug(String.Format("DeleteProviderConfig( '{0}' )", providerId));
            }
            // Deletion returns nothing, so a failure can only surface as an exception from the
            // wrapped manager.
            s_pm.DeleteProviderConfig(providerId);
        }

        #endregion
    }
}
