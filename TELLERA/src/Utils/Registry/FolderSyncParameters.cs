/*
 * Holds registry-tagged folder sync settings and loads or saves them as a whole under the
 * FOLDER_SYNC_COMPONENT key through ConfigManager. Count settings are clamped in their setters
 * with warnings, a few have only a lower bound, and the rest are stored as given.
 * LoadConfiguration then fills two properties that have no registry tags. The customer ID comes
 * from the root registry parameters and the client registration from the vault box parameters.
 * SaveConfiguration hands the object back under the same key and returns the instance it was
 * given.
 */
namespace TELLERA.Utils.Registry
{
    using log4net;
    using System;

    using TELLERA.Utils.Registry.Serialization;
    using TELLERA.Components.Config;
    using TELLERA.Components.Replication;

    public class FolderSyncParameters
    {
        #region registry parameters
        /// <summary>
        /// Bounds: parallel folder syncs 2..16 per CPU, change items returned 1..512, items per
        /// folder 500..5000. The free disk margin and the sync interval have only a lower bound.
        /// </summary>
        private const int MAX_NUM_PARALLEL_FOLDERSYNC_PER_CPU = 16;
        private const int MIN_NUM_PARALLEL_FOLDERSYNC_PER_CPU = 2;
        private const int MAX_ITEMS_CHANGES_RETURNED = 512;
        private const int MIN_ITEMS_CHANGES_RETURNED = 1;
        private const int MAX_SYNC_ITEMS_NUM_PER_FOLDER = 5000;
        private const int MIN_SYNC_ITEMS_NUM_PER_FOLDER = 500;
        private const int MIN_FREE_DISK_SPACE_MARGIN_IN_MB = 64;
        private const int MIN_SYNC_INTERVAL = 1;

        /// <summary>
        /// Backing fields for the excluded-hour pair; both default to 0 and are stored exactly as
        /// assigned.
        /// </summary>
        private int _excludedStartHour;
        private int _excludedEndHour;
        /// <summary>
        /// Defaults to 0 and has no bounds, unlike the other counts in this class.
        /// </summary>
        private int _fileProcessingStatesDownloadMaxChunkSize;

        [RegistryElement("FileProcessingStatesDownloadMaxChunkSize")]
        public int FileProcessingStatesDownloadMaxChunkSize
        {
            get
            {
                return _fileProcessingStatesDownloadMaxChunkSize;
            }
            set
            {
                _fileProcessingStatesDownloadMaxChunkSize = value;
            }
        }

        [RegistryElement("EnableDownloadUsersFromDatacenter")]
        public bool EnableDownloadUsersFromDatacenter
        {
            get
            {
                return _enableDownloadUsersFromDatacenter;
            }
            set
            {
                _enableDownloadUsersFromDatacenter = value;
            }
        }

        /// <summary>
        /// Defaults to true through its backing field; like the other switches, it takes any value.
        /// </summary>
        [RegistryElement("EnableParallelFolderSync")]
        public bool EnableParallelFolderSync
        {
            get
            {
                return _enableParallelFolderSync;
            }
            set
            {
                _enableParallelFolderSync = value;
            }
        }

        [RegistryElement("NumParallelFolderSyncPerCPU")]
        public int NumParallelFolderSyncPerCPU
        {
            get
            {
                return _numParallelFolderSyncPerCPU;
            }
            set
            {
                // The minimum here is 2 rather than 1, so assigning 1 stores 2 and logs a warning.
                if (value < MIN_NUM_PARALLEL_FOLDERSYNC_PER_CPU)
                {
                    _numParallelFolderSyncPerCPU = MIN_NUM_PARALLEL_FOLDERSYNC_PER_CPU;
                    _logger.Warn("NumParallelFolderSyncPerCPU is set to minimum of " + MIN_NUM_PARALLEL_FOLDERSYNC_PER_CPU.ToString());
                }
                else if (value > MAX_NUM_PARALLEL_FOLDERSYNC_PER_CPU)
                {
                    _numParallelFolderSyncPerCPU = MAX_NUM_PARALLEL_FOLDERSYNC_PER_CPU;
                    _logger.Warn("NumParallelFolderSyncPerCPU is set to maximum of " + MAX_NUM_PARALLEL_FOLDERSYNC_PER_CPU.ToString());
                }
                else
                {
                    _numParallelFolderSyncPerCPU = value;
                    _logger.Debug("NumParallelFolderSyncPerCPU is set to " + _numParallelFolderSyncPerCPU.ToString());
                }
            }
        }

        [RegistryElement("MaxItemsChangesReturnedFromExchange")]
        public int MaxItemsChangesReturnedFromExchange
        {
            get
            {
                return _maxItemsChangesReturnedFromExchange;
            }
            set
            {
                // Example: 0 stores 1, 1000 stores 512, and 200, the default, is kept.
                if (value < MIN_ITEMS_CHANGES_RETURNED)
                {
                    _maxItemsChangesReturnedFromExchange = MIN_ITEMS_CHANGES_RETURNED;
                    _logger.Warn("MaxItemsChangesReturnedFromExchange is set to minimum of " + MIN_ITEMS_CHANGES_RETURNED.ToString());
                }
                else if (value > MAX_ITEMS_CHANGES_RETURNED)
                {
                    _maxItemsChangesReturnedFromExchange = MAX_ITEMS_CHANGES_RETURNED;
                    _logger.Warn("MaxItemsChangesReturnedFromExchange is set to maximum of " + MAX_ITEMS_CHANGES_RETURNED.ToString());
                }
                else
                {
                    _maxItemsChangesReturnedFromExchange = value;
                    _logger.Debug("MaxItemsChangesReturnedFromExchange is set to " + _maxItemsChangesReturnedFromExchange.ToString());
                }
            }
        }

        [RegistryElement("MaxSyncItemsPerFolder")]
        public int MaxSyncItemsPerFolder
        {
            get
            {
                return _maxSyncItemsPerFolder;
            }
            set
            {
                // Assigning 100 stores 500, and assigning 10000 stores 5000.
                if (value < MIN_SYNC_ITEMS_NUM_PER_FOLDER)
                {
                    _maxSyncItemsPerFolder = MIN_SYNC_ITEMS_NUM_PER_FOLDER;
                    _logger.Warn("MaxSyncItemsPerFolder is set to minimum of " + MIN_SYNC_ITEMS_NUM_PER_FOLDER.ToString());
                }
                else if (value > MAX_SYNC_ITEMS_NUM_PER_FOLDER)
                {
                    _maxSyncItemsPerFolder = MAX_SYNC_ITEMS_NUM_PER_FOLDER;
                    _logger.Warn("MaxSyncItemsPerFolder is set to maximum of " + MAX_SYNC_ITEMS_NUM_PER_FOLDER.ToString());
                }
                else
                {
                    _maxSyncItemsPerFolder = value;
                    _logger.Debug("MaxSyncItemsPerFolder is set to " + _maxSyncItemsPerFolder.ToString());
                }
            }
        }

        [RegistryElement("FreeDiskSpaceMarginInMB")]
        public int FreeDiskSpaceMarginInMB
        {
            get
            {
                return _freeDiskSpaceMarginInMB;
            }
            set
            {
                // There is only a floor of 64: 10 becomes 64 with a warning, while any larger
                // value, however big, is stored without a log line.
                if (value < MIN_FREE_DISK_SPACE_MARGIN_IN_MB)
                {
                    _freeDiskSpaceMarginInMB = MIN_FREE_DISK_SPACE_MARGIN_IN_MB;
                    _logger.Warn("FreeDiskSpaceMarginInMB is set to minimum of " + MIN_FREE_DISK_SPACE_MARGIN_IN_MB.ToString());
                }
                else
                {
                    _freeDiskSpaceMarginInMB = value;
                }
            }
        }

        // The Working directory is where all the files dealt with those file will be stored for a very short period of time
        [RegistryElement("WorkingDirectory")]
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Any int is stored, including values outside 0..23.
        /// </summary>
        [RegistryElement("ExcludedStartHour")]
        public int ExcludedStartHour
        {
            get
            {
                return _excludedStartHour;
            }
            set
            {
                _excludedStartHour = value;
            }
        }

        [RegistryElement("ExcludedEndHour")]
        public int ExcludedEndHour
        {
            get
            {
                return _excludedEndHour;
            }
            set
            {
                _excludedEndHour = value;
            }
        }

        [RegistryElement("SyncInterval")]
        public int SyncInterval
        {
            get
            {
                return _syncInterval;
            }
            set
            {
                // The literal 1 equals MIN_SYNC_INTERVAL, which the warning reports; an interval
                // of 0 or less becomes 1.
                if (value < 1)
                {
                    _syncInterval = 1;
                    _logger.Warn("The SyncInterval value is less than minimum sync interval. The SyncInterval is set to minimum value of " + MIN_SYNC_INTERVAL);
                }
                else
                {
                    _syncInterval = value;
                }
            }
        }
        /// <summary>
        /// Has no registry tag; LoadConfiguration fills it from the vault box registration.
        /// </summary>
        public string ClientRegistration { get; set; }
        /// <summary>
        /// Also untagged; LoadConfiguration copies it from the root registry's CustomerID.
        /// </summary>
        public int CustomerId { get; set; }
        #endregion

        #region member variables
        /// <summary>
        /// Defaults, each within its setter's range: 4 per CPU, 200 changes, 2000 items, a 1024 MB
        /// margin and an interval of 4. Both switches are on.
        /// </summary>
        private int _numParallelFolderSyncPerCPU = 4;
        private int _maxItemsChangesReturnedFromExchange = 200;
        private int _maxSyncItemsPerFolder = 2000;
        private int _freeDiskSpaceMarginInMB = 1024;
        private bool _enableParallelFolderSync = true;
        private bool _enableDownloadUsersFromDatacenter = true;
        private int _syncInterval = 4;

        /// <summary>
        /// Static, so the static LoadConfiguration can log through it.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(typeof(FolderSyncParameters));

        #endregion
        #region public methods
        /// <summary>
        /// Loads the tagged settings, then overwrites CustomerId and ClientRegistration from the
        /// root and vault box configuration. The returned object is never null, because a null load
        /// throws first.
        /// </summary>
        public static FolderSyncParameters LoadConfiguration()
        {
            _logger.Debug("Going to retrieve folder sync configuration from the registry");
            FolderSyncParameters registry = ConfigManager.Instance.LoadObject<FolderSyncParameters>("FOLDER_SYNC_COMPONENT", typeof(FolderSyncParameters));
            // A null result from ConfigManager is turned into an ArgumentException, so callers get
            // an exception rather than null.
            if (registry == null)
            {
                throw new ArgumentException("Unable to load folder sync parameters from the registry");
            }

            // The root load throws its own ArgumentException when its settings cannot be loaded,
            // which also ends this call.
            TELLERARootRegistryParameters rootRegistry = TELLERARootRegistryParameters.LoadConfiguration();
            registry.CustomerId = rootRegistry.CustomerID;
            VaultBoxParameters vaultBoxParameters = VaultBoxParameters.LoadVaultBoxConfigurationData();
            registry.ClientRegistration = vaultBoxParameters.VBRegistration;
            return registry;
        }

        /// <summary>
        /// Hands the object to ConfigManager under FOLDER_SYNC_COMPONENT and returns the same
        /// instance, so the call can be chained.
        /// </summary>
        public static FolderSyncParameters SaveConfiguration(FolderSyncParameters info)
        {
            ConfigManager.Instance.SaveObject("FOLDER_SYNC_COMPONENT", info, typeof(FolderSyncParameters));
            return info;
        }

        #endregion
    }
}
