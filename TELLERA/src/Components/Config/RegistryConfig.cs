/*
 * Maps component names to registry key paths under HKEY_LOCAL_MACHINE and reads, writes, deletes,
 * lists and serializes data at those paths. The constructor picks the parameters (base path,
 * 64-bit base path, brand, root creation) and then calls Init, which builds the per-instance
 * component map from path templates. In a 64-bit process, Init also fills a static override table
 * with the 64-bit base path for a subset of components. Every public method resolves its component
 * through GetRegKey, where overrides win over the map, and then opens or creates that subkey of
 * LocalMachine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using TELLERA.Components.Serialization;
using TELLERA.Components.Utils;
using TELLERA.Utils.Registry;
using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.Components.Config
{
    public class RegistryConfig : ConfigBase, IConfig
    {
        public const string REGISTRY_CONFIG_FILE = "registryconfig.xml";
        private static readonly string COMPANY_NAME = Brander.GetBrandCompanyName();
        /// <summary>
        /// Static initializers run in textual order, so these two fields must stay above the
        /// location templates below, which concatenate SHORT_SUITE_NAME once when the type is
        /// initialized.
        /// </summary>
        private static readonly string SHORT_SUITE_NAME = Brander.GetBrandProductName();

        /// <summary>
        /// Every template takes {0} as a base path and {1} as the brand; e.g. Base "Software" and
        /// Brand "B" turn LOGGING_REGISTRY_LOCATION into "Software\B\&lt;suite name&gt;\Logging".
        /// </summary>
        static readonly string BASE_REGISTRY_LOCATION = @"{0}\{1}";
        static readonly string TELLERA_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME;
        static readonly string LOGGING_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Logging";
        static readonly string PROVIDERS_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Providers";
        static readonly string SYNC_MANAGER_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Sync Manager";
        static readonly string SYNC_SERVER_CONFIG_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Sync Manager\Server";
        static readonly string SYNC_TASKS_REGISTRY_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Sync Manager\Tasks";
        static readonly string CAPTURE_POLICY_SEARCH_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Sync Manager\CapturePolicySearch";
        static readonly string TELLERA_EWS_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\EWS";
        static readonly string FOLDER_SYNC_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\FolderSync";
        static readonly string UPLOADER_FOLDER_SYNC_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Uploader\FolderSync";

        static readonly string LYNC_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Lync";
        static readonly string LYNC_ARCHIVE_SERVICE_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Lync\ArchiveService";
        static readonly string TRANSFORM_LYNC_ARCHIVE_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Transform\LyncArchive";

        static readonly string SYNC_REGISTRATION_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Sync Manager\Registration";
        static readonly string MEASUREMENT_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Measurement";
        
        static readonly string VB_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\VaultBox";
        static readonly string VBMONITOR_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\VaultBox\VaultBoxMonitor";
        static readonly string STORE_DRIVER_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\VaultBox\StoreDriver";
        static readonly string VALDERA_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\VALDERA";
        static readonly string AUTH_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\AuthenticationManager";
        static readonly string TRANSFER_SERVICE_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\VaultBox\TransferService";
        static readonly string RECOVERY_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Recovery";
        static readonly string TASK_RUN_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\BDB\TaskRunLog";
        //Harvester
        static readonly string REDIRECTOR_MANAGER_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\ESDM";
        static readonly string HARVESTER_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Harvester";
        static readonly string HARVESTER_SERVER_CONFIG_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Harvester\Server";
        static readonly string HARVESTER_ACTIVATOR_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Harvester\ActiveTasks";

        /// <summary>
        /// Resolves to the same path as HARVESTER_REGISTRY_LOCATION, so both components read and
        /// write one key.
        /// </summary>
        static readonly string HARVESTER_DATABASE_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Harvester";
        static readonly string HARVESTER_CONFIG_DEBUG_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Harvester\Debug";

        static readonly string AGENT_INFO_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Agent";
        static readonly string CONFIGURATION_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Agent\Config";
        static readonly string SINK_INFO_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Sink";
        static readonly string SINK_CONFIGURATION_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\Sink\Config";
        static readonly string TRACKING_CONFIGURATION_REGISTRY_LOCATION = @"{0}\{1}\" + SHORT_SUITE_NAME + @"\TrackingServer";

        /// <summary>
        /// Static, so it is shared by every instance in the process; a later instance built with
        /// other parameters overwrites the entries an earlier one set, and GetRegKey checks this
        /// table before the per-instance map.
        /// </summary>
        static readonly Dictionary<string, string> _override = new Dictionary<string, string>();

        /// <summary>
        /// Component name to registry path under LocalMachine, filled once by Init through
        /// AddMapping.
        /// </summary>
        private readonly Dictionary<string, string> _regKeyMap = new Dictionary<string, string>();
        /// <summary>
        /// Defaults kept when no config file exists or its deserialization yields null; with
        /// CreateRoot false, Init creates no keys.
        /// </summary>
        private readonly RegistryConfigParams _config = new RegistryConfigParams()
        {
            Base = @"Software",
            Base64 = @"Software\Wow6432Node",
            Brand = COMPANY_NAME,
            CreateRoot = false
        };


        /// <summary>
        /// Loads parameters from registryconfig.xml in the application base directory when that
        /// file exists; a missing file leaves the field defaults in place.
        /// </summary>
        public RegistryConfig()
        {
            string cfgFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, REGISTRY_CONFIG_FILE);
            FileInfo file = new FileInfo(cfgFile);
            if (file.Exists)
            {
                var ser = new ComponentSerializer(typeof(RegistryConfigParams));
                using (Stream stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                {
                    // A null result keeps the defaults instead of replacing _config with null.
                    var value = (RegistryConfigParams)ser.Deserialize(stream);
                    if (value != null)
                        _config = value;
                }
            }
            // Must run after _config is settled because every template is formatted from its Base,
            // Base64 and Brand.
            Init();
        }

        /// <summary>
        /// The given parameters are used as is; Init reads their members, so param must not be
        /// null.
        /// </summary>
        public RegistryConfig(RegistryConfigParams param)
        {
            _config = param;
            Init();
        }

        private void Init()
        {
            // NOTE: cheap-n-dirty, always set 64-bit priority for override if installed on 64-bit OS
            if (IntPtr.Size == 8)
            {
                _override["TELLERA_COMPONENT"] = string.Format(TELLERA_REGISTRY_LOCATION, _config.Base64, _config.Brand);
                _override["AGENT_INFO_COMPONENT"] = string.Format(AGENT_INFO_REGISTRY_LOCATION, _config.Base64, _config.Brand);
                _override["CONFIGURATION_COMPONENT"] = string.Format(CONFIGURATION_REGISTRY_LOCATION, _config.Base64, _config.Brand);
                _override["SYNC_MANAGER_COMPONENT"] = string.Format(SYNC_MANAGER_REGISTRY_LOCATION, _config.Base64, _config.Brand);
                _override["SYNC_REGISTRATION_COMPONENT"] = string.Format(SYNC_REGISTRATION_REGISTRY_LOCATION, _config.Base64, _config.Brand);
                _override["LOGGING_COMPONENT"] = string.Format(LOGGING_REGISTRY_LOCATION, _config.Base64, _config.Brand);
                _override["PROVIDERS_COMPONENT"] = string.Format(PROVIDERS_REGISTRY_LOCATION, _config.Base64, _config.Brand);
                _override["MEASUREMENT_COMPONENT"] = string.Format(MEASUREMENT_REGISTRY_LOCATION, _config.Base64, _config.Brand);
                _override["VB_COMPONENT"] = string.Format(VB_REGISTRY_LOCATION, _config.Base64, _config.Brand);
                _override["STORE_DRIVER_COMPONENT"] = string.Format(STORE_DRIVER_REGISTRY_LOCATION, _config.Base64, _config.Brand);
                _override["VALDERA_COMPONENT"] = string.Format(VALDERA_REGISTRY_LOCATION, _config.Base64, _config.Brand);
                
            }

            // AddMapping uses Dictionary.Add, so each component name may be registered only once
            // per instance; a duplicate throws ArgumentException.
            AddMapping("TELLERA_COMPONENT", string.Format(TELLERA_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("LOGGING_COMPONENT", string.Format(LOGGING_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("PROVIDERS_COMPONENT", string.Format(PROVIDERS_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("SYNC_MANAGER_COMPONENT", string.Format(SYNC_MANAGER_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("SYNC_SERVER_COMPONENT", string.Format(SYNC_SERVER_CONFIG_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("SYNC_TASKS_COMPONENT", string.Format(SYNC_TASKS_REGISTRY_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("CAPTURE_POLICY_SEARCH_COMPONENT", string.Format(CAPTURE_POLICY_SEARCH_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("TELLERA_EWS_COMPONENT", string.Format(TELLERA_EWS_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("FOLDER_SYNC_COMPONENT", string.Format(FOLDER_SYNC_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("UPLOADER_FOLDER_SYNC_COMPONENT", string.Format(UPLOADER_FOLDER_SYNC_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("LYNC_ARCHIVE_COMPONENT", string.Format(LYNC_ARCHIVE_SERVICE_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("TRANSFORM_LYNC_ARCHIVE_COMPONENT", string.Format(TRANSFORM_LYNC_ARCHIVE_REGISTRY_LOCATION, _config.Base, _config.Brand));
            
            AddMapping("SYNC_REGISTRATION_COMPONENT", string.Format(SYNC_REGISTRATION_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("MEASUREMENT_COMPONENT", string.Format(MEASUREMENT_REGISTRY_LOCATION, _config.Base, _config.Brand));
            
            AddMapping("VB_COMPONENT", string.Format(VB_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("VBMONITOR_COMPONENT", string.Format(VBMONITOR_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("STORE_DRIVER_COMPONENT", string.Format(STORE_DRIVER_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("VALDERA_COMPONENT", string.Format(VALDERA_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("AUTH_COMPONENT", string.Format(AUTH_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("TRANSFER_SERVICE_COMPONENT", string.Format(TRANSFER_SERVICE_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("RECOVERY_COMPONENT", string.Format(RECOVERY_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("TASK_RUN_COMPONENT", string.Format(TASK_RUN_REGISTRY_LOCATION, _config.Base, _config.Brand));

            AddMapping("REDIRECTOR_MANAGER_COMPONENT", string.Format(REDIRECTOR_MANAGER_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("HARVESTER_COMPONENT", string.Format(HARVESTER_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("HARVESTER_SERVER_COMPONENT", string.Format(HARVESTER_SERVER_CONFIG_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("HARVESTER_ACTIVE_TASK_COMPONENT", string.Format(HARVESTER_ACTIVATOR_REGISTRY_LOCATION, _config.Base, _config.Brand));

            AddMapping("HARVESTER_DATABASE_COMPONENT", string.Format(HARVESTER_DATABASE_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("HARVESTER_CONFIG_DEBUG_COMPONENT", string.Format(HARVESTER_CONFIG_DEBUG_REGISTRY_LOCATION, _config.Base, _config.Brand));
            
            AddMapping("AGENT_INFO_COMPONENT", string.Format(AGENT_INFO_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("CONFIGURATION_COMPONENT", string.Format(CONFIGURATION_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("SINK_INFO_COMPONENT", string.Format(SINK_INFO_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("SINK_CONFIGURATION_COMPONENT", string.Format(SINK_CONFIGURATION_REGISTRY_LOCATION, _config.Base, _config.Brand));
            AddMapping("TRACKING_CONFIGURATION_COMPONENT", string.Format(TRACKING_CONFIGURATION_REGISTRY_LOCATION, _config.Base, _config.Brand));
            // Shares its path with TRACKING_CONFIGURATION_COMPONENT, so the two names address the
            // same key.
            AddMapping("TRACKINGCLIENT_CONFIGURATION_COMPONENT", string.Format(TRACKING_CONFIGURATION_REGISTRY_LOCATION, _config.Base, _config.Brand));
            // Creates the brand key, then the suite key beneath it, only under the Base path; each
            // handle is disposed at once, since only the key's existence matters here.
            if (_config.CreateRoot)
            {
                using (Registry.LocalMachine.CreateSubKey(string.Format(BASE_REGISTRY_LOCATION, _config.Base, _config.Brand)))
                {

                    using (Registry.LocalMachine.CreateSubKey(string.Format(TELLERA_REGISTRY_LOCATION, _config.Base, _config.Brand)))
                    {

                    }
                }
            }
        }

       
        /// <summary>
        /// Adds to the local map first, so a duplicate name throws before AddComponent from
        /// ConfigBase is reached.
        /// </summary>
        private void AddMapping(string component, string regKey)
        {
            _regKeyMap.Add(component, regKey);
            AddComponent(component);
        }

        /// <summary>
        /// Returns the override path if one exists, else the mapped path; an unknown name raises
        /// KeyNotFoundException, which is rethrown wrapped with the component name, and a null name
        /// throws ArgumentNullException from ContainsKey before the try.
        /// </summary>
        private string GetRegKey(string component)
        {
            if (_override.ContainsKey(component))
                return _override[component];

            try
            {
                return _regKeyMap[component];
            }
            catch (Exception e)
            {
                throw new Exception("Could not find registry key for component: " + component, e);
            }
        }

        /// <summary>
        /// Opens the key read-only; a missing key or null name yields default(T); a missing value
        /// comes back null, so the unboxing cast throws NullReferenceException for value types, and
        /// a stored value of another type throws InvalidCastException.
        /// </summary>
        public T GetValue<T>(string component, string key)
        {
            T value;

            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(GetRegKey(component)))
            {
                value = default(T);
                if (regKey != null && key != null)
                    value = (T)regKey.GetValue(key);
            }
            return value;
        }

        /// <summary>
        /// CreateSubKey makes the key if it is absent and opens it writable; RegistryKey.SetValue
        /// picks the registry value kind from the runtime type of value.
        /// </summary>
        public void SetValue<T>(string component, string key, T value)
        {
            using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(GetRegKey(component)))
            {
                if (regKey != null)
                    regKey.SetValue(key, value);
            }
        }

        /// <summary>
        /// Any exception, such as an unknown component, denied access or a failed cast, is
        /// swallowed and defaultValue returned; RegistryKey.GetValue also returns defaultValue when
        /// the value is missing.
        /// </summary>
        public T GetValue<T>(string component, string key, T defaultValue)
        {
            T value = defaultValue;
            
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(GetRegKey(component)))
                {
                    if (regKey != null && key != null)
                        value = (T)regKey.GetValue(key, defaultValue);
                }
            }
            catch (Exception)
            {
            }
            
            return value;
        }

        /// <summary>
        /// Builds the result from one open of the key; a missing key gives an empty dictionary, a
        /// missing value maps to default(T), and a value that fails the cast is left out. With T
        /// int, keys A (5), B (missing) and C (a string) give {A: 5, B: 0}. A duplicate name in
        /// keys makes Add throw.
        /// </summary>
        public Dictionary<string, T> GetValues<T>(string component, List<string> keys)
        {
            var dict = new Dictionary<string, T>(keys.Count);

            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(GetRegKey(component)))
            {
                if (regKey != null)
                {
                    foreach (string key in keys)
                    {
                        object value = regKey.GetValue(key);
                        if (value != null)
                        {
                            try
                            {
                                dict.Add(key, (T)value);
                            }
                            catch (InvalidCastException)
                            {
                                /* NO OP */
                            }
                        }
                        else
                        {
                            dict.Add(key, default(T));
                        }
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Calls GetValue&lt;object&gt; per name, which reopens the key for each one; missing
        /// values map to null, and duplicate names throw from Add.
        /// </summary>
        public Dictionary<string, object> GetValues(string component, List<string> keys)
        {
            var dict = new Dictionary<string, object>(keys.Count);
            foreach (string key in keys)
            {
                dict.Add(key, GetValue<object>(component, key));
            }
            return dict;
        }

        /// <summary>
        /// Writes pair by pair through SetValue; if one write throws, the pairs before it stay
        /// written.
        /// </summary>
        public void SetValues<T>(string component, Dictionary<string, T> values)
        {
            foreach (var valuePair in values)
            {
                SetValue(component, valuePair.Key, valuePair.Value);
            }
        }

        public T LoadObject<T>(string component, System.Type type)
        {
            var ser = new RegistrySerializer(type);
            // The serializer is given LocalMachine and the resolved path rather than an opened
            // key.
            object obj = ser.Deserialize(Registry.LocalMachine, GetRegKey(component));
            return (T)obj;
        }

        public T LoadObject<T>(string component, string id, System.Type type)
        {
            var ser = new RegistrySerializer(type);

            // CreateSubKey creates the component key if it is absent, so loading can leave an
            // empty key behind; the object is read from the child named id.
            using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(GetRegKey(component)))
            {
                if (regKey != null)
                {
                    object obj = ser.Deserialize(regKey, id);
                    return (T)obj;
                }

                // Reached only when CreateSubKey returns null.
                throw new NullReferenceException("Could not load subkey " + GetRegKey(component));
            }
        }

        public void SaveObject(string component, object obj, System.Type type)
        {
            var ser = new RegistrySerializer(type);
            // The serializer receives LocalMachine and the resolved path and opens the path
            // itself.
            ser.Serialize(obj, Registry.LocalMachine, GetRegKey(component));
        }

        public void SaveObject(string component, string id, object obj, System.Type type)
        {
            var ser = new RegistrySerializer(type);
            // Creates the component key if needed, then serializes obj under the child named id.
            using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(GetRegKey(component)))
            {
                ser.Serialize(obj, regKey, id);
            }
        }

        /// <summary>
        /// Creates the key if it is absent; RegistryKey.DeleteValue throws ArgumentException when
        /// the named value does not exist.
        /// </summary>
        public void DeleteValue(string component, string key)
        {
            using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(GetRegKey(component)))
            {
                if (regKey != null)
                {
                    regKey.DeleteValue(key);
                }
            }
        }

        public void DeleteObject(string component)
        {
            // DeleteSubKey throws InvalidOperationException if the key still has subkeys and
            // ArgumentException if it does not exist; DeleteComponent removes the whole tree
            // instead.
            Registry.LocalMachine.DeleteSubKey(GetRegKey(component));
        }

        public void DeleteObject(string component, string id)
        {
            // Opened writable because deleting a child needs write access; a missing component key
            // makes this a no-op, while a missing id throws ArgumentException.
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(GetRegKey(component), true))
            {
                if (regKey != null)
                {
                    regKey.DeleteSubKeyTree(id);
                }
            }
        }

        public void DeleteComponent(string component)
        {
            // Removes the component key with all its subkeys and values; the component stays
            // registered in the map.
            Registry.LocalMachine.DeleteSubKeyTree(GetRegKey(component));
        }

        /// <summary>
        /// Returns only the immediate subkey names, or an empty list when the component key does
        /// not exist.
        /// </summary>
        public List<string> ListObjects(string component)
        {
            var list = new List<string>();
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(GetRegKey(component)))
            {
                if (regKey != null)
                {
                    string[] subKeys = regKey.GetSubKeyNames();
                    list.AddRange(subKeys);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the value names of the component key itself, or an empty list when the key does
        /// not exist.
        /// </summary>
        public List<string> ListValueNames(string component)
        {
            var list = new List<string>();
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(GetRegKey(component)))
            {
                if (regKey != null)
                {
                    list.AddRange(regKey.GetValueNames());
                }
            }
            return list;
        }
    }
}
