/*
 * Extends the inherited upload settings with a directory scan interval and loads the combined set
 * from the UPLOADER_FOLDER_SYNC_COMPONENT key. After the load, the client registration comes from
 * the vault box parameters and the customer ID from the root registry parameters. These fill two
 * properties that have no registry tags.
 */
namespace TELLERA.Utils.Registry
{
    using log4net;
    using System;

    using TELLERA.Utils.Registry.Serialization;
    using TELLERA.Components.Config;
    using TELLERA.Components.Replication;

    public class FolderSyncUploaderParameters : FileUploaderParameters
    {
        #region registry parameters
        /// <summary>
        /// Scan interval bounds: 3 stores 5, 90 stores 60, and the default of 30 lies between them.
        /// </summary>
        private const int MAX_DIR_SCAN_INTERVAL = 60;
        private const int MIN_DIR_SCAN_INTERVAL = 5;

        [RegistryElement("DirectoryScanInterval")]
        public int DirectoryScanInterval
        {
            get
            {
                return _directoryScanInterval;
            }
            set
            {
                if (value < MIN_DIR_SCAN_INTERVAL)
                {
                    _directoryScanInterval = MIN_DIR_SCAN_INTERVAL;
                    _logger.Warn("DirectoryScanInterval is set to minimum of " + MIN_DIR_SCAN_INTERVAL.ToString());
                }
                else if (value > MAX_DIR_SCAN_INTERVAL)
                {
                    _directoryScanInterval = MAX_DIR_SCAN_INTERVAL;
                    _logger.Warn("DirectoryScanInterval is set to maximum of " + MAX_DIR_SCAN_INTERVAL.ToString());
                }
                else
                {
                    _directoryScanInterval = value;
                    _logger.Debug("DirectoryScanInterval is set to " + _directoryScanInterval.ToString());
                }
            }
        }
        /// <summary>
        /// Untagged properties set by LoadConfiguration. They are independent of the same-named
        /// properties on FolderSyncParameters, which is not related to this class.
        /// </summary>
        public string ClientRegistration { get; set; }
        public int CustomerId { get; set; }
        #endregion
        #region member variables
        private int _directoryScanInterval = 30;

        /// <summary>
        /// Separate from the base class's private logger. Messages from this class's setter and
        /// load therefore carry this type's name, while the inherited setters still log under the
        /// base type.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(typeof(FolderSyncUploaderParameters));
        #endregion

        #region public methods
        public static FolderSyncUploaderParameters LoadConfiguration()
        {
            _logger.Debug("Going to retrieve folder sync uploader configuration from the registry");
            FolderSyncUploaderParameters registry = ConfigManager.Instance.LoadObject<FolderSyncUploaderParameters>("UPLOADER_FOLDER_SYNC_COMPONENT", typeof(FolderSyncUploaderParameters));
            // A null result from ConfigManager becomes an ArgumentException; the vault box and
            // root lookups run only after this check.
            if (registry == null)
            {
                throw new ArgumentException("Unable to load folder sync uploader parameters from the registry");
            }
            // The vault box is read first, then the root. FolderSyncParameters uses the opposite
            // order, which matters only when one of the two lookups fails.
            VaultBoxParameters vaultBoxParameters = VaultBoxParameters.LoadVaultBoxConfigurationData();
            registry.ClientRegistration = vaultBoxParameters.VBRegistration;

            TELLERARootRegistryParameters rootRegistry = TELLERARootRegistryParameters.LoadConfiguration();
            registry.CustomerId = rootRegistry.CustomerID;
 
            return registry;
        }
        #endregion
    }
}
