using System;
using TELLERA.Components.Utils;
using log4net;
using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// Class that represents the configuration for EWS provider.
    /// </summary>
    [Serializable]
    public class EWSProviderConfig : TELLERA.Components.Synchronization.ProviderConfig
    {
        /// <summary>
        /// Represents the directory information.
        /// </summary>
        public string ProviderDirectory;

        /// <summary>
        /// Gets or sets with allow autodiscover redirect.
        /// </summary>
        public bool AllowAutodiscoverRedirect { get; set; }

        /// <summary>
        /// Gets or sets EnableScpLookup.
        /// </summary>
        public bool EnableScpLookup { get; set; }
        
        /// <summary>
        /// Gets or sets EnableSslDetailLogging.
        /// </summary>
        public bool EnableSslDetailLogging { get; set; }
        
        /// <summary>
        /// Gets or sets OverrideCertValidation.
        /// </summary>
        public bool OverrideCertValidation { get; set; }

        /// <summary>
        /// Timeout for requests to EWS (miliseconds).
        /// </summary>
        public int EWSTimeOut { get; set; }

        /// <summary>
        /// Gets or sets with true is EWS trace enable.
        /// </summary>
        public bool EnableEWSTrace { get; set; }

        /// <summary>
        /// Gets or sets trace flags.
        /// </summary>
        public string TraceFlags { get; set; }

        /// <summary>
        /// Gets or sets clients product name.
        /// </summary>
        public string UserAgent { get; set; }

        /// <summary>
        /// Create new instance of class <see cref="EWSProviderConfig"/>.
        /// </summary>
        public EWSProviderConfig()
        {
            AllowAutodiscoverRedirect = true;
            EnableEWSTrace = false;
            TraceFlags = null;
            EnableScpLookup = true;
            EnableSslDetailLogging = true;
            // Milliseconds, so the default is 100 seconds.
            EWSTimeOut = 100000;
            OverrideCertValidation = true;
            UserAgent = Brander.GetBrandFullProductName();
        }

        /// <summary>
        /// Method for parsing trace flags.
        /// </summary>
        /// <param name="rawTraceFlags">raw text which will be parsed.</param>
        /// <returns>enumeration with flags.</returns>
        public static TraceFlags ParseTraceFlags(string rawTraceFlags)
        {
            // Default
            var result = Microsoft.Exchange.WebServices.Data.TraceFlags.EwsRequest | Microsoft.Exchange.WebServices.Data.TraceFlags.EwsResponse;

            // Null, empty or blank input keeps the EwsRequest|EwsResponse default.
            if (string.IsNullOrWhiteSpace(rawTraceFlags))
            {
                return result;
            }

            try
            {
                var parsed = Microsoft.Exchange.WebServices.Data.TraceFlags.None;
                // Empty segments are dropped. "|" alone therefore yields no flags and returns
                // None, not the default.
                var flags = rawTraceFlags.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var flag in flags)
                {
                    // Names are trimmed and matched case-insensitively, so "ewsrequest |
                    // EwsResponse" parses. One unknown name makes Enum.Parse throw, and then the
                    // whole string falls back to the default rather than keeping the flags already
                    // parsed.
                    parsed |= (TraceFlags) Enum.Parse(typeof(TraceFlags), flag.Trim(), true);
                }
                return parsed;
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Can't parse TraceFlags '{0}' so default 'EwsRequest|EwsResponse' will be used", rawTraceFlags), ex);
                return result;
            }
        }

        /// <summary>
        /// Errors are logged under the EwsGlobalSettings logger name, not this class's name.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(typeof(EwsGlobalSettings));
    }
}
