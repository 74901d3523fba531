namespace TELLERA.Components.Replication
{
    using System;
    using System.IO;

    using TELLERA.Components.Config;
    using TELLERA.Utils.Registry.Serialization;

    /// <summary>
    /// Store driver settings kept in the registry (STORE_DRIVER_COMPONENT), and the names of the
    /// files it writes for the transfer service.
    /// </summary>
    public class StoreDriverParameters
    {
        public const string ZIP_FILE_NAME_SUFFIX = ".gz";
        public const string INDEX_FILE_NAME_SUFFIX = ".xml";
        public const string JOURNAL_ZIP_FILE_NAME_SUFFIX = ".journal.gz";
        public const string JOURNAL_INDEX_FILE_NAME_SUFFIX = ".journal.xml";
        public const string FILE_DONE_SUFFIX = ".done";
        public const string PERSIST_SUBDIRECTORY = "Persist";

        /// <summary>
        /// The compression directory when the registry names none.
        /// </summary>
        public static readonly string DefaultCompressionString = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Transfer");

        private const int DefaultBufferSize = 65536;

        [RegistryElement("CompressionDirectory")]
        public string CompressionDirectory { get; set; }

        [RegistryElement("BufferSize")]
        public int BufferSize { get; set; }

        public static StoreDriverParameters LoadStoreDriverConfigurationData()
        {
            StoreDriverParameters parameters = ConfigManager.Instance.LoadObject<StoreDriverParameters>(
                ConfigManager.STORE_DRIVER_COMPONENT, typeof(StoreDriverParameters));
            if (parameters != null && parameters.BufferSize <= 0)
            {
                parameters.BufferSize = DefaultBufferSize;
            }
            return parameters;
        }
    }
}
