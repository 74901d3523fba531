/*
 * Wraps four Windows performance counters in one single-instance category: queue size, total
 * messages, messages per second and bytes per second. A writer instance (readOnly false) creates
 * the category if it is absent, opens the counters writable and zeroes them, while a reader
 * instance only opens them for reading. A counter that fails to open stays null, so every read and
 * write checks for null, and the write methods throw on a read-only instance. Dispose releases
 * whichever counters were opened.
 */
using System;
using System.Diagnostics;
using log4net;

namespace TELLERA.Components.Replication
{
    public class TransferPerformanceCounters : IDisposable
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(TransferPerformanceCounters));

        private const string PERF_CATEGORY_NAME = "TELLERA Transfer Service";
        private const string PERF_COUNTER_QUEUE_SIZE = "Message Queue Size";
        private const string PERF_COUNTER_TOTAL_MESSAGES = "Total Messages Transferred";
        private const string PERF_COUNTER_MESSAGES_PER_SECOND = "Messages Transferred/sec";
        private const string PERF_COUNTER_MESSAGE_SIZE_PER_SECOND = "Bytes Transferred/sec";

        private PerformanceCounter m_queueLengthCounter;
        private PerformanceCounter m_totalMessagesProcessedCounter;
        private PerformanceCounter m_messagesPerSecondCounter;
        private PerformanceCounter m_sizePerSecondCounter;

        /// <summary>
        /// Fixed at construction; it decides whether the write methods throw.
        /// </summary>
        private bool m_isReadOnly;

        public TransferPerformanceCounters(bool readOnly)
        {
            m_isReadOnly = readOnly;

            // Only a writer creates the category, so a reader started before any writer has run
            // cannot open its counters, and they stay null.
            if (!readOnly)
            {
                SetupPerformanceCounters();
            }

            // The category must exist before CreateCounter opens counters in it, which is why
            // setup runs first.
            m_queueLengthCounter = CreateCounter(PERF_COUNTER_QUEUE_SIZE, readOnly);
            m_totalMessagesProcessedCounter = CreateCounter(PERF_COUNTER_TOTAL_MESSAGES, readOnly);
            m_messagesPerSecondCounter = CreateCounter(PERF_COUNTER_MESSAGES_PER_SECOND, readOnly);
            m_sizePerSecondCounter = CreateCounter(PERF_COUNTER_MESSAGE_SIZE_PER_SECOND, readOnly);
        }

        private static PerformanceCounter CreateCounter(string name, bool readOnly)
        {
            try
            {
                var pc = new PerformanceCounter(PERF_CATEGORY_NAME, name, readOnly);
                if (!readOnly)
                {
                    // Zeroing the shared raw value on each writable open also resets what readers
                    // see, so the totals count from the latest writer start.
                    pc.RawValue = 0;
                }
                return pc;
            }
            catch (Exception e)
            {
                // Any failure is logged and gives a null counter. The read properties treat null
                // as 0, and the write methods skip a null counter.
                s_logger.Error("Could not open performance counter " + name + ".", e);
                return null;
            }
        }

        private void SetupPerformanceCounters()
        {
            try
            {
                // An existing category is left untouched, so changing a counter's type or help
                // text below has no effect on a machine where the category already exists.
                if (!PerformanceCounterCategory.Exists(PERF_CATEGORY_NAME))
                {
                    s_logger.Debug("Setting up performance counters.");

                    var counters = new CounterCreationDataCollection();

                    // counter to track the queue length of the MsgTrackLogTransferItemProcessor
                    var messageQueueSizeCounter = new CounterCreationData();
                    // NumberOfItems32 reports the raw value as it is, which suits a gauge that
                    // goes up and down through Increment and Decrement.
                    messageQueueSizeCounter.CounterType = PerformanceCounterType.NumberOfItems32;
                    messageQueueSizeCounter.CounterName = PERF_COUNTER_QUEUE_SIZE;
                    messageQueueSizeCounter.CounterHelp = "Number of messages currently waiting to be transferred to the TELLERA backend.";
                    counters.Add(messageQueueSizeCounter);

                    // counter to track the total number of messages processed since the service started
                    var totalMessagesProcessedCounter = new CounterCreationData();
                    totalMessagesProcessedCounter.CounterType = PerformanceCounterType.NumberOfItems32;
                    totalMessagesProcessedCounter.CounterName = PERF_COUNTER_TOTAL_MESSAGES;
                    totalMessagesProcessedCounter.CounterHelp = "Total number of messages transferred to the TELLERA backend since the service started.";
                    counters.Add(totalMessagesProcessedCounter);

                    // counter that tracks the average number of messages processed per second in the current session
                    var messagesPerSecondCounter = new CounterCreationData();
                    // RateOfCountsPerSecond32 reports the change in the raw value between two
                    // samples divided by the elapsed time, so writers only increment and never
                    // track time.
                    messagesPerSecondCounter.CounterType = PerformanceCounterType.RateOfCountsPerSecond32;
                    messagesPerSecondCounter.CounterName = PERF_COUNTER_MESSAGES_PER_SECOND;
                    messagesPerSecondCounter.CounterHelp = "Number of messages transferred to TELLERA per second.";
                    counters.Add(messagesPerSecondCounter);

                    // counter that tracks the average number of bytes of message data transferred per second
                    var messageSizePerSecondCounter = new CounterCreationData();
                    messageSizePerSecondCounter.CounterType = PerformanceCounterType.RateOfCountsPerSecond32;
                    messageSizePerSecondCounter.CounterName = PERF_COUNTER_MESSAGE_SIZE_PER_SECOND;
                    messageSizePerSecondCounter.CounterHelp = "Number of bytes of message data transferred to TELLERA per second.";
                    counters.Add(messageSizePerSecondCounter);

                    // SingleInstance means one set of values per machine, shared by every process
                    // that opens these counters.
                    PerformanceCounterCategory.Create(PERF_CATEGORY_NAME, 
                        "Performance data pertaining to the TELLERA ActiveMailbox Transfer Service.", 
                        PerformanceCounterCategoryType.SingleInstance, counters);
                }
            }
            catch (Exception e)
            {
                // A failure here is only logged; the constructor goes on, and CreateCounter then
                // logs each counter it cannot open.
                s_logger.Error("Could not setup performance counters.", e);
            }
        }


        public void IncrementQueueLength()
        {
            // The mode is checked before the null test, so a read-only instance throws even when
            // its counter failed to open.
            if (m_isReadOnly) { throw new InvalidOperationException("Can't modify readonly counter"); }
            if (m_queueLengthCounter != null) { m_queueLengthCounter.Increment(); }
        }

        public void DecrementQueueLength()
        {
            if (m_isReadOnly) { throw new InvalidOperationException("Can't modify readonly counter"); }
            if (m_queueLengthCounter != null) { m_queueLengthCounter.Decrement(); }
        }

        public void IncrementMessagesProcessed()
        {
            if (m_isReadOnly) { throw new InvalidOperationException("Can't modify readonly counter"); }
            if (m_totalMessagesProcessedCounter != null) { m_totalMessagesProcessedCounter.Increment(); }
            // One processed message feeds both the running total and the per-second rate.
            if (m_messagesPerSecondCounter != null) { m_messagesPerSecondCounter.Increment(); }
        }

        public void AddBytesTransferred(long size)
        {
            if (m_isReadOnly) { throw new InvalidOperationException("Can't modify readonly counter"); }
            // Bytes feed only the rate counter; no running byte total is kept.
            if (m_sizePerSecondCounter != null) { m_sizePerSecondCounter.IncrementBy(size); }
        }


        public int QueueLength
        {
            // NextValue returns a float, and the cast truncates it toward zero.
            get { return m_queueLengthCounter != null ? (int)m_queueLengthCounter.NextValue() : 0; }
        }

        public long TotalMessagesProcessed
        {
            get { return m_totalMessagesProcessedCounter != null ? (long)m_totalMessagesProcessedCounter.NextValue() : 0; }
        }

        public float MessagesPerSecond
        {
            // For a rate counter the first NextValue call on a new instance returns 0, because a
            // rate needs two samples; it must be polled repeatedly to give real values.
            get { return m_messagesPerSecondCounter != null ? m_messagesPerSecondCounter.NextValue() : 0; }
        }

        public float SizePerSecond
        {
            get { return m_sizePerSecondCounter != null ? m_sizePerSecondCounter.NextValue() : 0; }
        }


        /// <summary>
        /// This releases only the local counter handles; the category and its shared values stay on
        /// the machine.
        /// </summary>
        public void Dispose()
        {
            if (m_queueLengthCounter != null)
            {
                m_queueLengthCounter.Dispose();
            }
            if (m_totalMessagesProcessedCounter != null)
            {
                m_totalMessagesProcessedCounter.Dispose();
            }
            if (m_messagesPerSecondCounter != null)
            {
                m_messagesPerSecondCounter.Dispose();
            }
            if (m_sizePerSecondCounter != null)
            {
                m_sizePerSecondCounter.Dispose();
            }
        }
    }
}
