/*
 * Holds the Lync transform settings, loaded from the TRANSFORM_LYNC_ARCHIVE_COMPONENT
 * configuration section through ConfigManager. LoadConfiguration first loads that section and
 * throws if nothing comes back. It then fills ClientRegistration from the vault-box configuration
 * and TargetDirectory from the store-driver configuration. DirectoryScanInterval is clamped to
 * 5..60 whenever it is set, with 30 kept if it is never set.
 */
using System;
using System.Linq;
using TELLERA.Utils.Registry;
using TELLERA.Utils.Registry.Serialization;
using TELLERA.Components.Config;
using TELLERA.Components.Replication;

namespace TELLERA.Utils.Registry
{
    /// <summary>
    /// LyncTransformParameters is a POCO that exposes all of the LYNC specific configuration
    /// values within the TRANSFORM_LYNC_ARCHIVE_COMPONENT section in the registry
    /// </summary>
    public class LyncTransformParameters : FileTransformParameters
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(
            typeof(LyncTransformParameters));

        /// <summary>
        /// Inclusive bounds for DirectoryScanInterval.
        /// </summary>
        private const int MAX_DIR_SCAN_INTERVAL = 60;
        private const int MIN_DIR_SCAN_INTERVAL = 5;

        /// <summary>
        /// Default used when the loaded section never assigns the property.
        /// </summary>
        private int _directoryScanInterval = 30;

        #region SelfArchive Properties

        /// <summary>
        /// The polling frequency of the transform component task
        /// </summary>
        [RegistryElement("DirectoryScanInterval")]
        public int DirectoryScanInterval
        {
            get
            {
                return _directoryScanInterval;
            }
            set
            {
                // Out-of-range values are clamped, not rejected. Example: 2 becomes 5, 90 becomes
                // 60 and 45 stays 45.
                if (value < MIN_DIR_SCAN_INTERVAL)
                {
                    _directoryScanInterval = MIN_DIR_SCAN_INTERVAL;
                    _logger.Warn("DirectoryScanInterval is set to minimum of " +
                        MIN_DIR_SCAN_INTERVAL.ToString());
                }
                else if (value > MAX_DIR_SCAN_INTERVAL)
                {
                    _directoryScanInterval = MAX_DIR_SCAN_INTERVAL;
                    _logger.Warn("DirectoryScanInterval is set to maximum of " + 
                        MAX_DIR_SCAN_INTERVAL.ToString());
                }
                else
                {
                    _directoryScanInterval = value;
                    _logger.Debug("DirectoryScanInterval is set to " + _directoryScanInterval.ToString());
                }
            }
        }

        [RegistryElement("WorkingDirectory")]
        public String WorkingDirectory
        {
            get; set;
        }

        /// <summary>
        /// Has no RegistryElement name; LoadConfiguration assigns it after loading, replacing any
        /// loaded value.
        /// </summary>
        public String ClientRegistration
        {
            get; set;
        }

        /// <summary>
        /// Assigned in LoadConfiguration from the store driver's compression directory after the
        /// section is loaded.
        /// </summary>
        public String TargetDirectory
        {
            get; set;
        }
        #endregion

        /// <summary>
        /// Retrieve the configuration for the Lync transform component from the registry.
        /// </summary>
        /// <returns>LyncTransformParameters representing values from the registry</returns>
        public static LyncTransformParameters LoadConfiguration()
        {
            _logger.Debug("Going to retrieve Lync transform configuration from the registry");

            LyncTransformParameters retConfiguration = ConfigManager.Instance.
                LoadObject<LyncTransformParameters>(
                "TRANSFORM_LYNC_ARCHIVE_COMPONENT",
                typeof(LyncTransformParameters));

            // A null result means the section could not be loaded, which is reported as an
            // ArgumentException.
            if(null == retConfiguration)
            {
                throw new ArgumentException("Unable to load Lync transform configuration from the registry");
            }

            // Loaded only after the Lync section succeeded; exceptions from this or the
            // store-driver load propagate to the caller.
            VaultBoxParameters vbConfiguration = 
                VaultBoxParameters.LoadVaultBoxConfigurationData();

            retConfiguration.ClientRegistration = vbConfiguration.VBRegistration;

            StoreDriverParameters sdConfiguration =
                StoreDriverParameters.LoadStoreDriverConfigurationData();

            retConfiguration.TargetDirectory = sdConfiguration.CompressionDirectory;

            return retConfiguration;
        }
    }
}
