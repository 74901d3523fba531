/*
 * Turns archiving setting text into ExchangeArchivingPolicyEnum and EnableArchivingEnum values.
 * Matching ignores case, and unknown text is logged as an error and mapped to a fallback value. It
 * also provides a quoted tenant id constant.
 */
using log4net;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TELLERA.Powershell.Lync
{
    public static class LyncPowershellHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(LyncPowershellHelper));

        /// <summary>
        /// The double quotes are part of the string, so it goes into script text as a quoted
        /// literal but will not equal the bare id in a comparison.
        /// </summary>
        public const string ExchangeOnPremiseTenantId = "\"00000000-0000-0000-0000-000000000000\"";

        public static ExchangeArchivingPolicyEnum GetExchangeArchivingPolicyType(string exchangeArchivingPolicy)
        {
            ExchangeArchivingPolicyEnum ret = ExchangeArchivingPolicyEnum.Uninitialized;
            // Lowercasing makes matching case-insensitive: "ArchivingToExchange" becomes
            // "archivingtoexchange" and returns ArchivingToExchange. A null input throws
            // NullReferenceException here, and spaces are not trimmed, so " NoArchiving" falls to
            // the default.
            switch (exchangeArchivingPolicy.ToLower())
            {
                case "uninitialized":
                    ret = ExchangeArchivingPolicyEnum.Uninitialized;
                    break;
                case "noarchiving":
                    ret = ExchangeArchivingPolicyEnum.NoArchiving;
                    break;
                case "uselyncarchivingpolicy":
                    ret = ExchangeArchivingPolicyEnum.UseLyncArchivingPolicy;
                    break;
                case "archivingtoexchange":
                    ret = ExchangeArchivingPolicyEnum.ArchivingToExchange;
                    break;
                default:
                    // Unknown text returns Uninitialized, the same result as an explicit
                    // "uninitialized", so only this log entry shows the difference.
                    _logger.Error("Unknown ExchangeArchivingPolicy: " + exchangeArchivingPolicy);
                    break;
            }
            return ret;
        }

        public static EnableArchivingEnum GetEnableArchivingEnum(string enableArchiving)
        {
            EnableArchivingEnum ret = EnableArchivingEnum.None;
            switch (enableArchiving.ToLower())
            {
                case "none":
                    ret = EnableArchivingEnum.None;
                    break;
                case "imonly":
                    ret = EnableArchivingEnum.ImOnly;
                    break;
                case "imandwebconf":
                    ret = EnableArchivingEnum.ImAndWebConf;
                    break;
                default:
                    // Unknown text yields None, which the result cannot tell apart from "none";
                    // only this log entry marks it.
                    _logger.Error("Unknown EnableArchiving: " + enableArchiving);
                    break;
            }
            return ret;
        }
    }
}
