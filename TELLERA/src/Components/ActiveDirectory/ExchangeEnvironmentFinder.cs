/*
 * Answers which Exchange server versions are present, using the version prefixes and
 * user-attribute values held in the public static fields. The two comparison methods are pure
 * string checks against those fields and do not touch the directory. ExchangeVersionExists queries
 * the configuration naming context, and the four version-specific Exists methods each just pass it
 * one prefix. Query failures are logged and reported as false rather than thrown.
 */
using System;
using System.DirectoryServices;
using log4net;

namespace TELLERA.Components.ActiveDirectory
{
    public static class ExchangeEnvironmentFinder
    {
        private static readonly ILog m_logger = LogManager.GetLogger(typeof(ExchangeEnvironmentFinder));

        /// <summary>
        /// Matches Exchange server objects whose serialNumber fits either of two patterns;
        /// ExchangeVersionExists fills both slots.
        /// </summary>
        private static string EXCHANGE_EXIST_BY_VERSION_FILTER = 
            "( &(objectCategory=msExchExchangeServer)(objectClass=msExchExchangeServer)(|(serialNumber={0})(serialNumber={1})) )";

        public static string EXCHANGE_2003_SERIAL_NUMBER = "Version 6";
        public static string EXCHANGE_2007_SERIAL_NUMBER = "Version 8";
        public static string EXCHANGE_2010_SERIAL_NUMBER = "Version 14";
        public static string EXCHANGE_2013_SERIAL_NUMBER = "Version 15";

        public static string EXCHANGE_2007_SERIAL_NUMBER_IN_USER_AD = "4535486012416";
        public static string EXCHANGE_2010_SERIAL_NUMBER_IN_USER_AD = "44220983382016";

        /// <summary>
        /// Returns true for null or empty input, or for an exact case-insensitive match on either
        /// *_IN_USER_AD value. Any other value returns false.
        /// </summary>
        public static bool IsUserInPreExchange2013Server(string exchangeSerialInUserAD)
        {
            if (string.IsNullOrEmpty(exchangeSerialInUserAD))
            {
                return true;
            }
            if (exchangeSerialInUserAD.Equals(EXCHANGE_2007_SERIAL_NUMBER_IN_USER_AD, StringComparison.InvariantCultureIgnoreCase)
                || exchangeSerialInUserAD.Equals(EXCHANGE_2010_SERIAL_NUMBER_IN_USER_AD, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the user variant, this method matches by prefix and returns null for empty input.
        /// Example: "Version 14.3 (Build 123.4)" starts with EXCHANGE_2010_SERIAL_NUMBER and
        /// returns true, while "Version 15.0 (Build 847.32)" matches none of the three prefixes and
        /// returns false.
        /// </summary>
        public static bool? IsPreExchange2013Server(string exchangeSerialNumber)
        {
            if (string.IsNullOrEmpty(exchangeSerialNumber))
            {
                m_logger.Error("Exchange serial number is null or empty. Unable to determine the Exchange version");
                return null;
            }
            if (exchangeSerialNumber.StartsWith(EXCHANGE_2003_SERIAL_NUMBER, StringComparison.InvariantCultureIgnoreCase)
                || exchangeSerialNumber.StartsWith(EXCHANGE_2007_SERIAL_NUMBER, StringComparison.InvariantCultureIgnoreCase)
                || exchangeSerialNumber.StartsWith(EXCHANGE_2010_SERIAL_NUMBER, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }

        public static bool Exchange2003Exists()
        {
            return ExchangeVersionExists(EXCHANGE_2003_SERIAL_NUMBER);
        }

        public static bool Exchange2007Exists()
        {
            return ExchangeVersionExists(EXCHANGE_2007_SERIAL_NUMBER);
        }

        public static bool Exchange2010Exists()
        {
            return ExchangeVersionExists(EXCHANGE_2010_SERIAL_NUMBER);
        }

        public static bool Exchange2013Exists()
        {
            return ExchangeVersionExists(EXCHANGE_2013_SERIAL_NUMBER);
        }

        /// <summary>
        /// Returns true only when the query finds at least one matching server. False means either
        /// that none was found or that the query threw.
        /// </summary>
        public static bool ExchangeVersionExists(string serialNumber)
        {
            try
            {
                string configurationContainer = "LDAP://" + GeneralADHelper.GetConfigurationNamingContextPerRootDSE();
                DirectoryEntry searchServers = new DirectoryEntry(configurationContainer);
                searchServers.AuthenticationType = GeneralADHelper.DEFAULT_AUTH_TYPE;
                // The trailing * turns each slot into a prefix match, with the lowercased copy as
                // the second alternative. Example: "Version 14" gives (|(serialNumber=Version
                // 14*)(serialNumber=version 14*)).
                string filter = string.Format(EXCHANGE_EXIST_BY_VERSION_FILTER, serialNumber + "*", serialNumber.ToLower() + "*");
                
                m_logger.Info(string.Format("Create DirectoryEntry with url: {0} with filter: {1}", configurationContainer, filter));

                using (DirectorySearcher serverFinder = new DirectorySearcher(searchServers))
                {
                    serverFinder.Filter = filter;
                    serverFinder.PropertiesToLoad.Clear();
                    serverFinder.PropertiesToLoad.AddRange(new string[] { "serialNumber" });
                    // FindOne is enough because only existence matters; the loaded serialNumber is
                    // read just for the log line.
                    SearchResult serverRes = serverFinder.FindOne();
                    if (serverRes == null)
                    {
                        m_logger.Info("Exchange with serial number: " + serialNumber + " is not found");
                        return false;
                    }
                    string invokedSerialNumber = (string)serverRes.Properties["serialNumber"][0];
                    m_logger.Info("Found Exchange with serial number: " + invokedSerialNumber);
                }
                return true;
            }
            catch (Exception ex)
            {
                m_logger.Error("Unable to query AD for Exchange with version number:" + serialNumber + " is in AD", ex);
            }
            return false;
        }
    }
}
