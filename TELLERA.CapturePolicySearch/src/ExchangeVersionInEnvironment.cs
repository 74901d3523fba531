/*
 * Answers which Exchange versions a combined ExchangeVersions flag value holds. Every check rests
 * on HasExchangeVersion, a bitmask test. The multi-version checks walk Enum.GetValues, which
 * yields None, 2003, 2007, 2010, 2013 in ascending order. Each loop skips None, because its zero
 * mask would match any environment.
 */
using System;

namespace TELLERA.CapturePolicySearch
{
    public static class ExchangeVersionInEnvironment
    {
        /// <summary>
        /// True: Exchange {2003, 2007, 2010, 2013} are found.
        /// </summary>
        public static bool IsAllExchangeVersionsFound(ExchangeVersions environment)
        {
            // Fails at the first missing version; for example 2003|2007|2010 (value 7) passes
            // three checks, then returns false at Exchange2013.
            foreach (ExchangeVersions value in Enum.GetValues(typeof(ExchangeVersions)))
            {
                if (value == ExchangeVersions.None)
                    continue;
                if (!HasExchangeVersion(environment, value))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True: Exchange 2003 and other Exchange versions {2007, 2010, 2013} are found.
        /// </summary>
        public static bool IsEnvironmentExchangeMixedWithExchange2003(ExchangeVersions environment)
        {
            if (!HasExchangeVersion(environment, ExchangeVersions.Exchange2003))
                return false;
            // One newer version is enough: 2003|2013 (value 9) returns true at Exchange2013, while
            // 2003 alone runs out the loop and returns false.
            foreach (ExchangeVersions value in Enum.GetValues(typeof(ExchangeVersions)))
            {
                if (value == ExchangeVersions.None || value == ExchangeVersions.Exchange2003)
                    continue;
                if (HasExchangeVersion(environment, value))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True: Exchange versions {2007, 2010, 2013} are found, while Exchange 2003 is not found.
        /// </summary>
        public static bool IsEnvironmentExchangeMixedWithExchange2007AndAboveOnly(ExchangeVersions environment)
        {
            if (HasExchangeVersion(environment, ExchangeVersions.Exchange2003))
                return false;
            if (!HasExchangeVersion(environment, ExchangeVersions.Exchange2007))
                return false;
            // Exchange2007 is already known present, so it counts itself, and one more of 2010 or
            // 2013 reaches two; 2007|2010 (value 6) returns true at Exchange2010, while 2007 alone
            // returns false.
            int foundExchangeVersionCount = 0;
            foreach (ExchangeVersions value in Enum.GetValues(typeof(ExchangeVersions)))
            {
                if (value == ExchangeVersions.None || value == ExchangeVersions.Exchange2003)
                    continue;
                if (HasExchangeVersion(environment, value))
                    foundExchangeVersionCount++;
                // Checked after every value, so the loop stops as soon as the second version is
                // counted.
                if (foundExchangeVersionCount >= 2)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True: Exchange versions {2010, 2013} are found, while Exchange 2007 and below are not found
        /// </summary>
        public static bool IsEnvironmentExchangeMixedWithExchange2010AndAboveOnly(ExchangeVersions environment)
        {
            if (HasExchangeVersion(environment, ExchangeVersions.Exchange2003))
                return false;
            if (HasExchangeVersion(environment, ExchangeVersions.Exchange2007))
                return false;
            // Only Exchange2010 and Exchange2013 remain to count, so reaching two means both are
            // present: 2010|2013 (value 12) is true, while 2013 alone (value 8) is false.
            int foundExchangeVersionCount = 0;
            foreach (ExchangeVersions value in Enum.GetValues(typeof(ExchangeVersions)))
            {
                if (value == ExchangeVersions.None || value == ExchangeVersions.Exchange2003 || value == ExchangeVersions.Exchange2007)
                    continue;
                if (HasExchangeVersion(environment, value))
                    foundExchangeVersionCount++;
                if (foundExchangeVersionCount >= 2)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True: given environment contains given value.
        /// </summary>
        public static bool HasExchangeVersion(ExchangeVersions environment, ExchangeVersions value)
        {
            // A multi-bit value needs all its bits present, and None always yields true, since any
            // value masked with zero equals zero.
            return (environment & value) == value;
        }

        /// <summary>
        /// True: given environment is only one value
        /// </summary>
        public static bool IsEnvironmentContainedExchangeSpecificVersionOnly(ExchangeVersions environment, ExchangeVersions value)
        {
            // Exact equality, so any extra version fails: 2007|2010 compared with Exchange2007
            // returns false.
            return environment == value;
        }
    }
}
