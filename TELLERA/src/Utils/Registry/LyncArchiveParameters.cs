/*
 * Holds registry-tagged settings for Lync archiving and loads or saves them under the
 * LYNC_ARCHIVE_COMPONENT key through ConfigManager. Page size and per-CPU parallelism are clamped
 * at both ends, and trailing export, archive range and archive interval have only a floor of 1.
 * The rest are stored as given. LoadConfiguration adds three values from other configuration: the
 * customer ID from the root parameters, the client registration from the vault box parameters and
 * the disk margin from the transfer parameters. ClientRegistration and DiskMarginMB have private
 * setters, so only this class can assign them.
 */
namespace TELLERA.Utils.Registry
{
    using log4net;
    using System;

    using TELLERA.Utils.Registry.Serialization;
    using TELLERA.Components.Config;
    using TELLERA.Components.Replication;

    public class LyncArchiveParameters
    {
        #region registry parameters
        /// <summary>
        /// Parallel archiving is bounded to 2..16 per CPU and the Exchange search page size to
        /// 50..5000. The three time settings have only a minimum of 1.
        /// </summary>
        private const int MAX_NUM_PARALLEL_LYNCARCHIVING_PER_CPU = 16;
        private const int MIN_NUM_PARALLEL_LYNCARCHIVING_PER_CPU = 2;
        private const int MIN_EXCHANGE_SEARCH_PAGE_SIZE = 50;
        private const int MAX_EXCHANGE_SEARCH_PAGE_SIZE = 5000;
        private const int MIN_ARCHIVE_RANGE = 1;
        private const int MIN_ARCHIVE_INTERVAL = 1;
        private const int MIN_TRAILING_EXPORT = 1;

        /// <summary>
        /// The excluded hours and both flags default to 0 or false and are stored unchanged.
        /// </summary>
        private int _excludedStartHour;
        private int _excludedEndHour;
        private bool _enableMarkToBePurged;
        private bool _disableExchangeLyncEnabledUsersIdentification;

        [RegistryElement("TrailingExportInHours")]
        public int TrailingExportInHours
        {
            get
            {
                return _trailingExportInHours;
            }
            set
            {
                // Example: 0 stores 1 with a warning, while 48 is stored as is because there is no
                // upper bound.
                if (value < MIN_TRAILING_EXPORT)
                {
                    _trailingExportInHours = MIN_TRAILING_EXPORT;
                    _logger.Warn("The TrailingExportInHours value is less than minimum trailing export. The TrailingExportInHours is set to minimum value of " + MIN_TRAILING_EXPORT);
                }
                else
                {
                    _trailingExportInHours = value;
                }
            }
        }

        [RegistryElement("ArchiveRangeInDays")]
        public int ArchiveRangeInDays
        {
            get
            {
                return _archiveRangeInDays;
            }
            set
            {
                // Any value below 1 day becomes 1; larger values are kept without limit.
                if (value < MIN_ARCHIVE_RANGE)
                {
                    _archiveRangeInDays = MIN_ARCHIVE_RANGE;
                    _logger.Warn("ArchiveRangeInDays value is less than minimum archive interval. The ArchiveRangeInDays is set to minimum value of " + MIN_ARCHIVE_RANGE);
                }
                else
                {
                    _archiveRangeInDays = value;
                }
            }
        }

        [RegistryElement("ArchiveIntervalInHours")]
        public int ArchiveIntervalInHours
        {
            get
            {
                return _archiveIntervalInHours;
            }
            set
            {
                // The same floor of 1 hour applies, with no maximum; assigning 0 stores 1.
                if (value < MIN_ARCHIVE_INTERVAL)
                {
                    _archiveIntervalInHours = MIN_ARCHIVE_INTERVAL;
                    _logger.Warn("The ArchiveIntervalInHours value is less than minimum archive interval. The ArchiveIntervalInHours is set to minimum value of " + MIN_ARCHIVE_INTERVAL);
                }
                else
                {
                    _archiveIntervalInHours = value;
                }
            }
        }

        /// <summary>
        /// Defaults to true through _enableParallelLyncArchiving.
        /// </summary>
        [RegistryElement("EnableParallelLyncArchiving")]
        public bool EnableParallelLyncArchiving
        {
            get
            {
                return _enableParallelLyncArchiving;
            }
            set
            {
                _enableParallelLyncArchiving = value;
            }
        }

        [RegistryElement("DisableExchangeLyncEnabledUsersIdentification")]
        public bool DisableExchangeLyncEnabledUsersIdentification
        {
            get
            {
                return _disableExchangeLyncEnabledUsersIdentification;
            }
            set
            {
                // Stored as given; it defaults to false because the backing field has no
                // initializer.
                _disableExchangeLyncEnabledUsersIdentification = value;
            }
        }

        [RegistryElement("ExchangeSearchPageSize")]
        public int ExchangeSearchPageSize
        {
            get
            {
                return _exchangeSearchPageSize;
            }
            set
            {
                // Example: 10 stores 50, 9000 stores 5000, and the default of 500 is kept.
                if (value < MIN_EXCHANGE_SEARCH_PAGE_SIZE)
                {
                    _exchangeSearchPageSize = MIN_EXCHANGE_SEARCH_PAGE_SIZE;
                    _logger.Warn("ExchangeSearchPageSize is set to minimum of " + MIN_EXCHANGE_SEARCH_PAGE_SIZE.ToString());
                }
                else if (value > MAX_EXCHANGE_SEARCH_PAGE_SIZE)
                {
                    _exchangeSearchPageSize = MAX_EXCHANGE_SEARCH_PAGE_SIZE;
                    _logger.Warn("ExchangeSearchPageSize is set to maximum of " + MAX_EXCHANGE_SEARCH_PAGE_SIZE.ToString());
                }
                else
                {
                    _exchangeSearchPageSize = value;
                    _logger.Debug("ExchangeSearchPageSize is set to " + _exchangeSearchPageSize.ToString());
                }
            }
        }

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


        [RegistryElement("EnableMarkToBePurged")]
        public bool EnableMarkToBePurged
        {
            get
            {
                return _enableMarkToBePurged;
            }
            set
            {
                _enableMarkToBePurged = value;
            }
        }

        /// <summary>
        /// Both file names are plain strings with no validation and stay null unless assigned.
        /// </summary>
        [RegistryElement("ExcludeExchangeServersFileName")]
        public string ExcludeExchangeServersFileName { get; set; }
        [RegistryElement("ExcludeLyncSQLArchivingDatabasesFileName")]
        public string ExcludeLyncSQLArchivingDatabasesFileName { get; set; }

        [RegistryElement("NumParallelLyncArchivingPerCPU")]
        public int NumParallelLyncArchivingPerCPU
        {
            get
            {
                return _numParallelLyncArchivingPerCPU;
            }
            set
            {
                // As with the folder sync count, the floor is 2: assigning 1 stores 2.
                if (value < MIN_NUM_PARALLEL_LYNCARCHIVING_PER_CPU)
                {
                    _numParallelLyncArchivingPerCPU = MIN_NUM_PARALLEL_LYNCARCHIVING_PER_CPU;
                    _logger.Warn("NumParallelLyncArchivingPerCPU is set to minimum of " + MIN_NUM_PARALLEL_LYNCARCHIVING_PER_CPU.ToString());
                }
                else if (value > MAX_NUM_PARALLEL_LYNCARCHIVING_PER_CPU)
                {
                    _numParallelLyncArchivingPerCPU = MAX_NUM_PARALLEL_LYNCARCHIVING_PER_CPU;
                    _logger.Warn("NumParallelLyncArchivingPerCPU is set to maximum of " + MAX_NUM_PARALLEL_LYNCARCHIVING_PER_CPU.ToString());
                }
                else
                {
                    _numParallelLyncArchivingPerCPU = value;
                    _logger.Debug("NumParallelLyncArchivingPerCPU is set to " + _numParallelLyncArchivingPerCPU.ToString());
                }
            }
        }

        // The Working directory is where all the files dealt with those file will be stored for a very short period of time
        [RegistryElement("WorkingDirectory")]
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Auto-property, so it defaults to false.
        /// </summary>
        [RegistryElement("EnableLyncArchive")]
        public bool EnableLyncArchive { get; set; }

        #endregion


        #region member variables
        /// <summary>
        /// Defaults, all within their setters' bounds: 4 per CPU, a page size of 500, a 5-day
        /// range, a 5-hour interval and a 12-hour trailing export. Parallel archiving is on.
        /// </summary>
        private int _numParallelLyncArchivingPerCPU = 4;
        private int _exchangeSearchPageSize = 500;
        private int _archiveRangeInDays = 5;
        private int _archiveIntervalInHours = 5;
        private bool _enableParallelLyncArchiving = true;
        private int _trailingExportInHours = 12;
        #endregion

        /// <summary>
        /// Has no registry tag and a private setter; LoadConfiguration copies it from the vault box
        /// registration.
        /// </summary>
        public string ClientRegistration
        {
            get;
            private set;
        }

        /// <summary>
        /// Likewise private; LoadConfiguration copies it from the transfer parameters.
        /// </summary>
        public int DiskMarginMB
        {
            get;
            private set;
        }

        /// <summary>
        /// Static, so the static LoadConfiguration can log through it.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(typeof(LyncArchiveParameters));

        /// <summary>
        /// Has a public setter but no tag; LoadConfiguration copies it from the root CustomerID.
        /// </summary>
        public int CustomerId { get; set; }
   
        #region public methods
        /// <summary>
        /// Loads the tagged settings, then reads the root, vault box and transfer configuration in
        /// that order, copying one value from each. A null load throws ArgumentException, so a
        /// non-null object is always returned.
        /// </summary>
        public static LyncArchiveParameters LoadConfiguration()
        {
            _logger.Debug("Going to retrieve Lync archive configuration from the registry");
            LyncArchiveParameters registry = ConfigManager.Instance.LoadObject<LyncArchiveParameters>("LYNC_ARCHIVE_COMPONENT", typeof(LyncArchiveParameters));
            if (registry == null)
            {
                throw new ArgumentException("Unable to load Lync archive configuration from the registry");
            }

            // The root load throws its own ArgumentException when its settings are missing, which
            // ends this call before the other two lookups.
            TELLERARootRegistryParameters rootRegistry = TELLERARootRegistryParameters.LoadConfiguration();
            registry.CustomerId = rootRegistry.CustomerID;
            VaultBoxParameters vaultBoxParameters = VaultBoxParameters.LoadVaultBoxConfigurationData();
            registry.ClientRegistration = vaultBoxParameters.VBRegistration;
            // DiskMarginMB gets its value only through this copy, since it is not a registry
            // element of this component.
            TransferParameters transferParameters = TransferParameters.LoadTransferConfigurationData();
            registry.DiskMarginMB = transferParameters.DiskMarginMB;

            return registry;
        }

        /// <summary>
        /// Hands the object to ConfigManager under the same key and returns the same instance.
        /// </summary>
        public static LyncArchiveParameters SaveConfiguration(LyncArchiveParameters info)
        {
            ConfigManager.Instance.SaveObject("LYNC_ARCHIVE_COMPONENT", info, typeof(LyncArchiveParameters));
            return info;
        }
        #endregion
    }
}
