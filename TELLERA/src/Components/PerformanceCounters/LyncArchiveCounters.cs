/*
 * Gives static access to one writable LyncArchivePerformanceCounters instance, created by the
 * static constructor before first use. Each method forwards directly to that instance, so category
 * setup and counter binding happen once per application domain.
 */
namespace TELLERA.Components.PerformanceCounters
{
    public class LyncArchiveCounters
    {
        private static readonly LyncArchivePerformanceCounters _counters;

        #region Lync SQL

        static LyncArchiveCounters()
        {
            // Passing false makes the instance writable; with true, every forwarded increment
            // would throw InvalidOperationException.
            _counters = new LyncArchivePerformanceCounters(false);
        }

        public static void IncrementMessagesExportedFromLyncSQL(long value)
        {
            _counters.IncrementMessagesExportedFromLyncSQL(value);
        }

        #endregion Lync SQL

        #region Exchange

        public static void IncrementMessagesExportedFromExchange()
        {
            _counters.IncrementMessagesExportedFromExchange();
        }

        #endregion Exchange

        #region Messages failed

        public static void IncrementMessagesFailedFromLyncSQL(long value)
        {
            _counters.IncrementMessagesFailedFromLyncSQL(value);
        }

        public static void IncrementMessagesFailedFromExchange(long value)
        {
            _counters.IncrementMessagesFailedFromExchange(value);
        }

        #endregion Messages failed
    }
}
