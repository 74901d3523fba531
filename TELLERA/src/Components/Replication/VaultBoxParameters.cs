namespace TELLERA.Components.Replication
{
    using TELLERA.Components.Config;
    using TELLERA.Utils.Registry.Serialization;

    /// <summary>
    /// The VaultBox registration kept in the registry (VB_COMPONENT).
    /// </summary>
    public class VaultBoxParameters
    {
        [RegistryElement("VBRegistration")]
        public string VBRegistration { get; set; }

        [RegistryElement("Address")]
        public string Address { get; set; }

        [RegistryElement("Version")]
        public string Version { get; set; }

        public static VaultBoxParameters LoadVaultBoxConfigurationData()
        {
            return ConfigManager.Instance.LoadObject<VaultBoxParameters>(ConfigManager.VB_COMPONENT, typeof(VaultBoxParameters));
        }

        public static void SaveVaultBoxConfigurationData(VaultBoxParameters parameters)
        {
            ConfigManager.Instance.SaveObject(ConfigManager.VB_COMPONENT, parameters, typeof(VaultBoxParameters));
        }
    }
}
