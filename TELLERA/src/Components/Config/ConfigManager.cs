/*
 * Routes configuration reads and writes, keyed by component name, to the IConfig object that owns
 * that component. The single shared instance builds a RegistryConfig at start-up and maps each
 * name in its OwnedComponents to it. Every public accessor then looks up the owner through
 * GetComponentConfig and forwards the call, passing the component name along so one IConfig can
 * serve several components. Registry clean-up and the serializable RegistryConfigParams holder sit
 * beside the routing.
 */
using System;
using System.Collections.Generic;
using TELLERA.Components.Utils;

namespace TELLERA.Components.Config
{
    /// <summary>
    /// A singleton class that is used to get and set configuration parameters.
    /// 
    /// The schema used is as follows:
    /// component is the name of the component where the parameter belongs to
    /// key is key where the value of the configuration parameter will be stored.
    /// </summary>
    public class ConfigManager
    {
        /// <summary>
        /// Names accepted as the component argument; a name resolves only if the registered
        /// configuration lists it among its owned components, otherwise the accessors throw.
        /// LYNC_ARCHIVE_SERVICE_COMPONENT holds the string LYNC_ARCHIVE_COMPONENT, and that string
        /// is what gets looked up.
        /// </summary>
        public const string TELLERA_COMPONENT = "TELLERA_COMPONENT";
        public const string LOGGING_COMPONENT = "LOGGING_COMPONENT";
        public const string PROVIDERS_COMPONENT = "PROVIDERS_COMPONENT";
        public const string SYNC_MANAGER_COMPONENT = "SYNC_MANAGER_COMPONENT";
        public const string SYNC_SERVER_COMPONENT = "SYNC_SERVER_COMPONENT";
        public const string SYNC_TASKS_COMPONENT = "SYNC_TASKS_COMPONENT";
        public const string SYNC_REGISTRATION_COMPONENT = "SYNC_REGISTRATION_COMPONENT";
        public const string CAPTURE_POLICY_SEARCH_COMPONENT = "CAPTURE_POLICY_SEARCH_COMPONENT";
        public const string TELLERA_EWS_COMPONENT = "TELLERA_EWS_COMPONENT";
        public const string FOLDER_SYNC_COMPONENT = "FOLDER_SYNC_COMPONENT";
        public const string UPLOADER_FOLDER_SYNC_COMPONENT = "UPLOADER_FOLDER_SYNC_COMPONENT";
        public const string LYNC_ARCHIVE_SERVICE_COMPONENT = "LYNC_ARCHIVE_COMPONENT";
        public const string TRANSFORM_LYNC_ARCHIVE_COMPONENT = "TRANSFORM_LYNC_ARCHIVE_COMPONENT";
        public const string MEASUREMENT_COMPONENT = "MEASUREMENT_COMPONENT";
        public const string VB_COMPONENT = "VB_COMPONENT";
        public const string VBMONITOR_COMPONENT = "VBMONITOR_COMPONENT";
        public const string STORE_DRIVER_COMPONENT = "STORE_DRIVER_COMPONENT";
        public const string VALDERA_COMPONENT = "VALDERA_COMPONENT";
        public const string AUTH_COMPONENT = "AUTH_COMPONENT";
        public const string TRANSFER_SERVICE_COMPONENT = "TRANSFER_SERVICE_COMPONENT";
        public const string RECOVERY_COMPONENT = "RECOVERY_COMPONENT";
        public const string TASK_RUN_COMPONENT = "TASK_RUN_COMPONENT";
        public const string REDIRECTOR_MANAGER_COMPONENT = "REDIRECTOR_MANAGER_COMPONENT";
        public const string HARVESTER_COMPONENT = "HARVESTER_COMPONENT";
        public const string HARVESTER_SERVER_COMPONENT = "HARVESTER_SERVER_COMPONENT";
        public const string HARVESTER_ACTIVE_TASK_COMPONENT = "HARVESTER_ACTIVE_TASK_COMPONENT";
        public const string HARVESTER_DATABASE_COMPONENT = "HARVESTER_DATABASE_COMPONENT";
        public const string HARVESTER_CONFIG_DEBUG_COMPONENT = "HARVESTER_CONFIG_DEBUG_COMPONENT";
        public const string AGENT_INFO_COMPONENT = "AGENT_INFO_COMPONENT";
        public const string CONFIGURATION_COMPONENT = "CONFIGURATION_COMPONENT";
        public const string SINK_INFO_COMPONENT = "SINK_INFO_COMPONENT";
        public const string SINK_CONFIGURATION_COMPONENT = "SINK_CONFIGURATION_COMPONENT";
        public const string TRACKING_CONFIGURATION_COMPONENT = "TRACKING_CONFIGURATION_COMPONENT";
        public const string TRACKINGCLIENT_CONFIGURATION_COMPONENT = "TRACKINGCLIENT_CONFIGURATION_COMPONENT";

        private RegistryConfig m_registryConfig;

        /// <summary>
        /// Maps a component name to the configuration object that handles it; several names can
        /// point at the same object.
        /// </summary>
        private Dictionary<string, IConfig> m_componentMap;

        /// <summary>
        /// Built during type initialization, so an exception thrown by the constructor surfaces as
        /// a TypeInitializationException on first access to the class.
        /// </summary>
        private static readonly ConfigManager instance = new ConfigManager();

        public static ConfigManager Instance
        {
            get { return ConfigManager.instance; }
        }

        /// <summary>
        /// Constructor.
        /// After constructing we create a registry configuration class.
        /// This class will go read all the parameters to be used.
        /// </summary>
        private ConfigManager()
        {
            m_componentMap = new Dictionary<string, IConfig>();

            m_registryConfig = new RegistryConfig();

            foreach (string comp in m_registryConfig.OwnedComponents)
            {
                // Dictionary.Add throws ArgumentException if OwnedComponents repeats a name, which
                // would abort construction.
                m_componentMap.Add(comp, m_registryConfig);
            }
        }

        /// <summary>
        /// Wrapper function to attempt to delete a registry tree
        /// </summary>
        /// <param name="rootHiveKey"></param>
        /// <param name="subKey"></param>
        /// <returns></returns>
        public bool TryDeleteRegKey(Microsoft.Win32.RegistryKey rootHiveKey, string subKey)
        {
            try
            {
                rootHiveKey.DeleteSubKeyTree(subKey);
                return true;
            }
            catch
            {
                // Any exception becomes false, including the ArgumentException DeleteSubKeyTree
                // throws when the subkey does not exist, so a missing key also counts as a
                // failure.
                return false;
            }
        }
        public bool CleanUpRegistry()
        {
            // Starts true and is ANDed with each delete result, so it ends false if either delete
            // fails; the non-short-circuit &= still runs the second delete after a first failure.
            bool status = true;
            String registryKeyWOW = "Software\\Wow6432Node\\" +TELLERA.Components.Utils.Brander.GetBrandCompanyName();
            String registryKey = "Software\\" + TELLERA.Components.Utils.Brander.GetBrandProductName();
            // A pointer size of 8 bytes means a 64-bit process, the only case in which the
            // Wow6432Node path, built from the brand company name, is also deleted.
            if (IntPtr.Size == 8)
            {
                //this is OS is 64 bit
                status &= TryDeleteRegKey(Microsoft.Win32.Registry.LocalMachine, registryKeyWOW);
            }           
    
            status &= TryDeleteRegKey(Microsoft.Win32.Registry.LocalMachine, registryKey);
            return status;
        }

        private IConfig GetComponentConfig(string component)
        {
            try
            {
                return m_componentMap[component];
            }
            catch (KeyNotFoundException ex)
            {
                // A name missing from the map is reported as a general Exception naming the
                // component, with the lookup failure kept as the inner exception.
                throw new Exception("Component " + component + " not registered for configuration", ex);
            }
        }

        public T GetValue<T>(string component, string key)
        {
            // Every accessor below follows the same pattern: resolve the owner, then pass the
            // component name through unchanged so the owner receives which component the call is
            // for; behavior on missing keys or values is up to the IConfig implementation.
            return GetComponentConfig(component).GetValue<T>(component, key);
        }

        public T GetValue<T>(string component, string key, T defaultValue)
        {
            return GetComponentConfig(component).GetValue<T>(component, key, defaultValue);
        }

        public Dictionary<string, T> GetValues<T>(string component, List<string> keys)
        {
            return GetComponentConfig(component).GetValues<T>(component, keys);
        }

        public Dictionary<string, object> GetValues(string component, List<string> keys)
        {
            return GetComponentConfig(component).GetValues(component, keys);
        }

        public void SetValue<T>(string component, string key, T value)
        {
            GetComponentConfig(component).SetValue<T>(component, key, value);
        }

        public void SetValues<T>(string component, Dictionary<string, T> values)
        {
            GetComponentConfig(component).SetValues<T>(component, values);
        }

        public void DeleteValue(string component, string key)
        {
            GetComponentConfig(component).DeleteValue(component, key);
        }

        public void SaveObject(string component, object obj, System.Type type)
        {
            GetComponentConfig(component).SaveObject(component, obj, type);
        }

        public void SaveObject(string component, string id, object obj, System.Type type)
        {
            GetComponentConfig(component).SaveObject(component, id, obj, type);
        }

        public T LoadObject<T>(string component, System.Type type)
        {
            return GetComponentConfig(component).LoadObject<T>(component, type);
        }

        public T LoadObject<T>(string component, string id, System.Type type)
        {
               return GetComponentConfig(component).LoadObject<T>(component, id, type);
        }

        public List<string> ListObjects(string component)
        {
            return GetComponentConfig(component).ListObjects(component);
        }
        public List<string> ListValueNames(string component)
        {
            return GetComponentConfig(component).ListValueNames(component);
        }

        public void DeleteObject(string component)
        {
            GetComponentConfig(component).DeleteObject(component);
        }

        public void DeleteObject(string component, string id)
        {
            GetComponentConfig(component).DeleteObject(component, id);
        }

        public void DeleteComponent(string component)
        {
            // Forwards a whole-component delete; the name stays in this map afterward, so later
            // calls still reach the same IConfig.
            GetComponentConfig(component).DeleteComponent(component);
        }
    }

    /// <summary>
    /// Plain serializable settings holder with public get/set properties and no behavior of its
    /// own: two base path strings, a brand string and a CreateRoot flag.
    /// </summary>
    [Serializable]
    public class RegistryConfigParams
    {
        public string Base { get; set; }
        public string Base64 { get; set; }
        public string Brand { get; set; }
        public bool CreateRoot { get; set; }
    }
}
