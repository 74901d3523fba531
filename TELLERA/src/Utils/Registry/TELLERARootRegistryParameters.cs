/*
 * Holds the root registry values read under the TELLERA_COMPONENT key, such as the customer ID,
 * the service URLs and the zone prefix. LoadConfiguration returns them all at once and throws
 * ArgumentException when ConfigManager returns null; the other parameter classes call it to fill
 * their CustomerId. The web services URL can also be written on its own as a single string value,
 * without loading or saving the whole object.
 */
namespace TELLERA.Utils.Registry
{
    using log4net;
    using System;

    using TELLERA.Utils.Registry.Serialization;
    using TELLERA.Components.Config;

    /// <summary>
    /// Class to hold TELLERA Root Registry values
    /// </summary>
    public class TELLERARootRegistryParameters
    {
        #region registry parameters
        [RegistryElement("Capabilities")]
        public string Capabilities { get; set; }
        [RegistryElement("WebservicesUrl")]
        public string WebservicesUrl { get; set; }
        [RegistryElement("tellera-customer-id")]
        public string TelleraCustomerId { get; set; }
        [RegistryElement("UserName")]
        public string UserName { get; set; }
        [RegistryElement("Zone Prefix")]
        public string ZonePrefix { get; set; }
        [RegistryElement("CustomerID")]
        public int CustomerID { get; set; }
        [RegistryElement("DiscoveryServiceUrl")]
        public string DiscoveryServiceUrl { get; set; }
        #endregion

        #region member variables
        /// <summary>
        /// Matches the RegistryElement name on WebservicesUrl; SaveWebservicesUrl writes through
        /// this name.
        /// </summary>
        private const string WebservicesUrlRegistryName = "WebservicesUrl";
        #endregion

        #region public methods
        public static TELLERARootRegistryParameters LoadConfiguration()
        {
            TELLERARootRegistryParameters registry = ConfigManager.Instance.LoadObject<TELLERARootRegistryParameters>("TELLERA_COMPONENT", typeof(TELLERARootRegistryParameters));
            if (registry == null)
            {
                throw new ArgumentException("Unable to load TELLERA root parameters from the registry");
            }

            return registry;
        }

        public static void SaveWebservicesUrl(Uri webservicesUrl)
        {
            // A null webservicesUrl throws a NullReferenceException here, from the ToString call.
            SaveWebservicesUrl(webservicesUrl.ToString());
        }

        public static void SaveWebservicesUrl(string webservicesUrl)
        {
            ConfigManager.Instance.SetValue<string>("TELLERA_COMPONENT", WebservicesUrlRegistryName, webservicesUrl);
        }
        #endregion
    }
}
