namespace TELLERA.Components.Replication
{
    using TELLERA.Components.Config;
    using TELLERA.Utils.Registry.Serialization;

    /// <summary>
    /// Transfer service settings kept in the registry (TRANSFER_SERVICE_COMPONENT).
    /// </summary>
    public class TransferParameters
    {
        /// <summary>
        /// Free disk space, in MB, that must remain on the transfer drive.
        /// </summary>
        [RegistryElement("DiskMarginMB")]
        public int DiskMarginMB { get; set; }

        public static TransferParameters LoadTransferConfigurationData()
        {
            return ConfigManager.Instance.LoadObject<TransferParameters>(ConfigManager.TRANSFER_SERVICE_COMPONENT, typeof(TransferParameters));
        }
    }
}
