/*
 * Supplies the discovery URL, the web services URL and the IgnoreSslErrors flag for the datacenter
 * client. Values can come from the constructors or FromDiscoveryUrl. Any value still unset is read
 * lazily from HKLM under a company/product key built from assembly branding, using the Wow6432Node
 * path in a 64-bit process, and is then cached per instance. The URL readers throw
 * ApplicationException when the key or value is missing, and CanLoadFromRegistry turns that into
 * false. Default is one lazily created shared instance; Blank returns a fresh one each time.
 */
using System;
using Microsoft.Win32;
using System.Reflection;
using TELLERA.Datacenter.Utils;
using TELLERA.Components.Utils;
using TELLERA.Datacenter.Legacy.RegistrationService;
using System.Diagnostics;

namespace TELLERA.Datacenter
{
    public class ServicesConfiguration : IServicesConfiguration
    {
        /// <summary>
        /// Backing field for Default; created on first access and then shared by every caller.
        /// </summary>
        private static ServicesConfiguration defaultConfig = null;
        /// <summary>
        /// Cached result of GetAssemblyFileVersion, kept for the process lifetime.
        /// </summary>
        private static string assemblyFileVersion = null;
        /// <summary>
        /// Both roots are built once, at type initialization, from branding on this assembly;
        /// GetHklmRegistryRoot picks between them.
        /// </summary>
        private static readonly string BASE6432_REGISTRY_LOCATION =
            string.Format(@"Software\Wow6432Node\{0}\{1}",
                          ReflectionUtil.GetBrandCompanyNameFromAssemblyOfThisType(typeof (ServicesConfiguration)),
                          ReflectionUtil.GetBrandProductNameFromAssemblyOfThisType(typeof (ServicesConfiguration)));
        private static readonly string BASE_REGISTRY_LOCATION =
            string.Format(@"Software\{0}\{1}",
                          ReflectionUtil.GetBrandCompanyNameFromAssemblyOfThisType(typeof(ServicesConfiguration)),
                          ReflectionUtil.GetBrandProductNameFromAssemblyOfThisType(typeof(ServicesConfiguration)));

        private const string DISCOVERY_URL_NAME = "DiscoveryServiceUrl";
        private const string WEBSERVICE_URL_NAME = "WebservicesUrl";
        private const string IGNORE_SSL_ERRORS_NAME = "IgnoreSslErrors";

        /// <summary>
        /// Kept as strings; null means not yet set or read, which makes the matching getter read
        /// the registry.
        /// </summary>
        private string discoveryServiceUrl;
        private string webservicesUrl;

        /// <summary>
        /// Three-state cache: null until IgnoreSslErrors is first read, then the registry result.
        /// </summary>
        private bool? ignoreSslErrors = null;

        /// <summary>
        /// Every access returns a new instance with nothing set, so its URL getters fall back to
        /// the registry.
        /// </summary>
        public static ServicesConfiguration Blank
        {
            get
            {
                return new ServicesConfiguration();
            }
        }

        public string ClientVersion { get; private set; }

        /// <summary>
        /// True only if both URL values can be read; any exception from either read, such as a
        /// missing key, gives false. It reads the registry every time and caches nothing.
        /// </summary>
        public static bool CanLoadFromRegistry
        {
            get
            {
                try
                {
                    ServicesConfiguration.GetStoredDiscoveryServiceUrl();
                    ServicesConfiguration.GetStoredWebservicesUrl();
                }
                catch
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Leaves both URLs null, so they are loaded from the registry on first use.
        /// </summary>
        public ServicesConfiguration()
        {
            ClientVersion = null;
        }
        public ServicesConfiguration(string webServicesUrl)
        {
            this.ClientVersion = null;
            // new Uri throws for a null or malformed string, so bad input fails at construction.
            this.WebServicesBaseURL = new Uri(webServicesUrl);
        }

        public ServicesConfiguration(Uri webServicesUrl)
        {
            this.ClientVersion = null;
            this.WebServicesBaseURL = webServicesUrl;
        }

        public ServicesConfiguration(string webServicesUrl, string clientVersion)
        {
            this.ClientVersion = clientVersion;
            WebServicesBaseURL = new Uri(webServicesUrl);
        }

        public ServicesConfiguration(Uri webServicesUrl, string clientVersion)
        {
            this.ClientVersion = clientVersion;
            WebServicesBaseURL = webServicesUrl;
        }

        public static ServicesConfiguration FromDiscoveryUrl(string discoveryUrl)
        {
            return FromDiscoveryUrl(new Uri(discoveryUrl));
        }

        /// <summary>
        /// Resolves the web services URL relative to the discovery URL. A path "/svc/discovery"
        /// becomes "/svc/tellera" because the last segment is replaced, while "/svc/discovery/"
        /// becomes "/svc/discovery/tellera".
        /// </summary>
        public static ServicesConfiguration FromDiscoveryUrl(Uri discoveryUrl)
        {
            return new ServicesConfiguration()
                                     {
                                         DiscoveryServiceURL = discoveryUrl,
                                         WebServicesBaseURL = new Uri(discoveryUrl, @"tellera")
                                     };
        }

        public Uri DiscoveryServiceURL
        {
            get
            {
                // The first read of an unset URL goes to the registry and may throw
                // ApplicationException. The value is kept, so later reads skip the registry, but a
                // new Uri is built on every get.
                if (discoveryServiceUrl == null)
                    discoveryServiceUrl = GetStoredDiscoveryServiceUrl();
                return new Uri(discoveryServiceUrl);
            }
            set
            {
                // Setting the URL overrides the registry; the registry is not read for it
                // afterwards on this instance.
                discoveryServiceUrl = value.ToString();
            }
        }

        public static ServicesConfiguration Default
        {
            get
            {
                // Lazy singleton: every later call returns the same object, so any URLs it loads
                // are shared.
                if (defaultConfig == null)
                    defaultConfig = new ServicesConfiguration();
                return defaultConfig;
            }
        }

        public Uri WebServicesBaseURL
        {
            get
            {
                if (webservicesUrl == null)
                    webservicesUrl = GetStoredWebservicesUrl();
                return new Uri(webservicesUrl);
            }
            set
            {
                webservicesUrl = value.ToString();
            }
        }

        public bool IgnoreSslErrors
        {
            get
            {
                // The registry is read once, and a false result is cached as well. If parsing
                // throws, nothing is cached and the next read retries.
                if (!ignoreSslErrors.HasValue)
                {
                    ignoreSslErrors = GetIgnoreSslErrorsValueFromRegistry();
                }

                return ignoreSslErrors.Value;
            }
        }

        /// <summary>
        /// Caches the file version of the assembly holding this class, not of the host executable.
        /// </summary>
        private static string GetAssemblyFileVersion()
        {
            // A null FileVersion is not cached, so in that case the file is read again on the next
            // call.
            if (assemblyFileVersion != null)
                return assemblyFileVersion;

            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            var versionInfo = FileVersionInfo.GetVersionInfo(thisAssembly.Location);
            assemblyFileVersion = versionInfo.FileVersion;
            return assemblyFileVersion;
        }

        private static string GetHklmRegistryRoot()
        {
            // A 64-bit process reads HKLM\Software\Wow6432Node\<company>\<product>; a 32-bit one
            // reads HKLM\Software\<company>\<product>.
            return SystemConfiguration.Is64BitProcess ? BASE6432_REGISTRY_LOCATION : BASE_REGISTRY_LOCATION;
        }

        /// <summary>
        /// Reads the DiscoveryServiceUrl string value. It throws ApplicationException if the root
        /// is empty, the key can't be opened, or the value is missing or empty.
        /// </summary>
        public static string GetStoredDiscoveryServiceUrl()
        {
            string registryRoot = GetHklmRegistryRoot();

            if (String.IsNullOrEmpty(registryRoot))
                throw new ApplicationException("Could not determine the proper registry root.");

            // The key is opened read-only (false).
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(registryRoot, false);

            if (regKey == null)
                throw new ApplicationException(
                    string.Format("Could not open HKLM\\{0} for reading", registryRoot));

            var regDiscoveryUrlValue = (String)regKey.GetValue(DISCOVERY_URL_NAME);
            if (String.IsNullOrEmpty(regDiscoveryUrlValue))
                throw new ApplicationException(
                    string.Format("Could not read HKLM\\{0}[{1}]", registryRoot, DISCOVERY_URL_NAME));

            return regDiscoveryUrlValue;
        }

        /// <summary>
        /// Same steps as GetStoredDiscoveryServiceUrl, but for the WebservicesUrl value.
        /// </summary>
        public static string GetStoredWebservicesUrl()
        {
            string registryRoot = GetHklmRegistryRoot();

            if (String.IsNullOrEmpty(registryRoot))
                throw new ApplicationException("Could not determine the proper registry root.");

            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(registryRoot, false);

            if (regKey == null)
                throw new ApplicationException(
                    string.Format("Could not open HKLM\\{0} for reading", registryRoot));

            var regWebservicesUrlValue = (String)regKey.GetValue(WEBSERVICE_URL_NAME);
            if (String.IsNullOrEmpty(regWebservicesUrlValue))
                throw new ApplicationException(
                    string.Format("Could not read HKLM\\{0}[{1}]", registryRoot, WEBSERVICE_URL_NAME));

            return regWebservicesUrlValue;
        }

        /// <summary>
        /// Unlike the URL readers, a missing root, key or value gives false instead of an
        /// exception; only a present but unparseable value throws.
        /// </summary>
        public static bool GetIgnoreSslErrorsValueFromRegistry()
        {
            string registryRoot = GetHklmRegistryRoot();

            if (String.IsNullOrEmpty(registryRoot))
            {
                return false;
            }

            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(registryRoot, false);

            if (regKey == null)
            {
                return false;
            }

            var regIgnoreSslErrorsValue = (String)regKey.GetValue(IGNORE_SSL_ERRORS_NAME);
            if (String.IsNullOrEmpty(regIgnoreSslErrorsValue))
            {
                return false;
            }
            else
            {
                bool validRegValue;
                // bool.TryParse accepts "True" or "false" in any letter case, with or without
                // surrounding whitespace; "1" or "yes" fails and throws below.
                if (!bool.TryParse(regIgnoreSslErrorsValue, out validRegValue))
                {
                    throw new ApplicationException(
                        string.Format(
                            "Could not parse boolean value '{0}' of registry key HKLM\\{1}[{2}]",
                            regIgnoreSslErrorsValue,
                            registryRoot,
                            IGNORE_SSL_ERRORS_NAME));
                }
                else
                {
                    return validRegValue;
                }
            }
        }

        /// <summary>
        /// Passes the ClientVersion given to a constructor, or this assembly's file version when
        /// none was given, to regService.checkClientVersion; nothing on this object changes.
        /// </summary>
        public void GetUpdatedURL(RegistrationService regService)
        {
            string versionToUse;
            if (!String.IsNullOrEmpty(this.ClientVersion))
                versionToUse = this.ClientVersion;
            else
                versionToUse = GetAssemblyFileVersion();

            regService.checkClientVersion(versionToUse);
        }
    }
}
