using TELLERA.Components.Config;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// Keeps the two MAPI profiles' settings under the Sync Manager's registry key, as
    /// ExchangeEnvironmentData keeps its own. A profile never saved loads as null.
    /// </summary>
    public static class MapiProfileRegistryData
    {
        private const string COMPONENT = "SYNC_MANAGER_COMPONENT";
        private const string ROT_KEY = "MAPIProfileROT";
        private const string ROH_KEY = "MAPIProfileROH";

        public static MAPIProfileROTConfigurationData LoadROTConfigurationFromRegistry()
        {
            return ConfigManager.Instance.LoadObject<MAPIProfileROTConfigurationData>(COMPONENT, ROT_KEY, typeof(MAPIProfileROTConfigurationData));
        }

        public static MAPIProfileROHConfigurationData LoadROHConfigurationFromRegistry()
        {
            return ConfigManager.Instance.LoadObject<MAPIProfileROHConfigurationData>(COMPONENT, ROH_KEY, typeof(MAPIProfileROHConfigurationData));
        }

        public static void SaveROTConfigurationToRegistry(MAPIProfileROTConfigurationData configData)
        {
            ConfigManager.Instance.SaveObject(COMPONENT, ROT_KEY, configData, typeof(MAPIProfileROTConfigurationData));
        }

        public static void SaveROHConfigurationToRegistry(MAPIProfileROHConfigurationData configData)
        {
            ConfigManager.Instance.SaveObject(COMPONENT, ROH_KEY, configData, typeof(MAPIProfileROHConfigurationData));
        }

        /// <summary>Sets the disabled flag of a saved profile; nothing is saved when there is none.</summary>
        public static void DisableROTProfile(bool disable)
        {
            var configData = LoadROTConfigurationFromRegistry();
            if (configData == null)
                return;
            configData.DisableProfile = disable;
            SaveROTConfigurationToRegistry(configData);
        }

        public static void DisableROHProfile(bool disable)
        {
            var configData = LoadROHConfigurationFromRegistry();
            if (configData == null)
                return;
            configData.DisableProfile = disable;
            SaveROHConfigurationToRegistry(configData);
        }
    }
}
