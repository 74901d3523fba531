/*
 * Holds registry-tagged settings for EWS connections and loads or saves them under the
 * TELLERA_EWS_COMPONENT key through ConfigManager. No setter here checks or clamps its value.
 * Defaults come from the field initializers: SCP lookup, autodiscover redirect and SSL detail
 * logging are on, and the two auto-properties are off. The timeout defaults to 100000, and the
 * user agent is built from the brand's full product name.
 */
namespace TELLERA.Utils.Registry
{
    using log4net;
    using System;

    using TELLERA.Utils.Registry.Serialization;
    using TELLERA.Components.Config;

    public class TELLERAEwsParameters
    {
        #region registry parameters
        [RegistryElement("EnableScpLookup")]
        public bool EnableScpLookup
        {
            get
            {
                return _enableScpLookUp;
            }
            set
            {
                _enableScpLookUp = value;
            }
        }

        [RegistryElement("UserAgent")]
        public string UserAgent
        {
            get
            {
                return _userAgent;
            }
            set
            {
                _userAgent = value;
            }
        }

        [RegistryElement("AllowAutodiscoverRedirect")]
        public bool AllowAutodiscoverRedirect
        {
            get
            {
                return _allowAutodiscoverRedirect;
            }
            set
            {
                _allowAutodiscoverRedirect = value;
            }
        }

        [RegistryElement("EnableSslDetailLogging")]
        public bool EnableSslDetailLogging
        {
            get
            {
                return _enableSslDetailLogging;
            }
            set
            {
                _enableSslDetailLogging = value;
            }
        }

        /// <summary>
        /// Auto-properties, so both start as false until assigned.
        /// </summary>
        [RegistryElement("OverrideCertValidation")]
        public bool OverrideCertValidation
        {
            get;
            set;
        }

        [RegistryElement("EnableEWSTrace")]
        public bool EnableEWSTrace
        {
            get;
            set;
        }

        [RegistryElement("EWSTimeOut")]
        public int EWSTimeOut
        {
            get
            {
                return _timeOut;
            }
            set
            {
                // Stored as given, with no bounds, unlike the timeouts in the other parameter
                // classes.
                _timeOut = value;
            }
        }
        #endregion

        #region member variables
        /// <summary>
        /// Evaluated once per instance, when the instance is constructed.
        /// </summary>
        private string _userAgent = TELLERA.Components.Utils.Brander.GetBrandFullProductName();
        private bool _enableSslDetailLogging = true;
        private bool _allowAutodiscoverRedirect = true;
        private bool _enableScpLookUp = true;
        private int _timeOut = 100000;
        /// <summary>
        /// Used only by LoadConfiguration.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(typeof(TELLERAEwsParameters));
        #endregion
        #region public methods
        /// <summary>
        /// Returns the loaded object unchanged; unlike the other loaders, it copies nothing in from
        /// other configuration. A null from ConfigManager becomes an ArgumentException.
        /// </summary>
        public static TELLERAEwsParameters LoadConfiguration()
        {
            _logger.Debug("Going to retrieve EWS configuration from the registry");
            TELLERAEwsParameters registry = ConfigManager.Instance.LoadObject<TELLERAEwsParameters>("TELLERA_EWS_COMPONENT", typeof(TELLERAEwsParameters));
            if (registry == null)
            {
                throw new ArgumentException("Unable to load EWS parameters from the registry");
            }

            return registry;
        }

        /// <summary>
        /// Saves under the same key the load uses and returns the instance passed in.
        /// </summary>
        public static TELLERAEwsParameters SaveConfiguration(TELLERAEwsParameters info)
        {
            ConfigManager.Instance.SaveObject("TELLERA_EWS_COMPONENT", info, typeof(TELLERAEwsParameters));
            return info;
        }
        #endregion
    }
}
