using TELLERA.Components.Replication;

namespace TELLERA.Transfer
{
    /// <summary>
    /// The transfer service's writable performance counters, shared by all worker threads.
    /// </summary>
    public static class PerfCounters
    {
        private static readonly TransferPerformanceCounters s_counters = new TransferPerformanceCounters(false);

        public static void IncrementMessagesProcessed()
        {
            s_counters.IncrementMessagesProcessed();
        }

        public static void AddBytesTransferred(long size)
        {
            s_counters.AddBytesTransferred(size);
        }
    }
}
