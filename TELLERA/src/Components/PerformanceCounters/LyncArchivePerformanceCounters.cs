/*
 * Maintains the archive service's Windows performance counters: a total and a per-second rate for
 * messages exported from Lync SQL and from Exchange, plus a failure total for each source. The
 * constructor first registers the counter category when the instance is writable and the category
 * is missing, then binds the six counter fields by name through the base class's CreateCounter.
 * Increment methods throw in read-only mode, each reading property returns 0 when its field is
 * null, and DisposeManagedResources releases whichever counters were bound.
 */
using System;
using System.Diagnostics;
using log4net;

namespace TELLERA.Components.PerformanceCounters
{
    public class LyncArchivePerformanceCounters : BasePerformanceCounters
    {
        #region fields

        private static readonly ILog logger = LogManager.GetLogger(typeof (LyncArchivePerformanceCounters));
        /// <summary>
        /// Category name handed to the base constructor; its value keeps these counters apart from
        /// the transform service's category.
        /// </summary>
        private const string LyncArchivePerformanceCategoryName = "TELLERA Lync Archive Service";

        /// <summary>
        /// Each name constant is used both when the category is created and when the counter is
        /// bound, so the two sides always agree. A renamed or added counter still will not appear
        /// on a machine where the category already exists, because setup only creates a missing
        /// category.
        /// </summary>
        private const string PERF_COUNTER_TOTAL_MESSAGES_EXPORTED_FROM_LYNC_SQL = "Total Messages Exported From Lync SQL";
        private PerformanceCounter _totalMessagesExportedFromLyncSQLCounter;

        private const string PERF_COUNTER_MESSAGES_EXPORTED_PER_SECOND_FROM_LYNC_SQL =
            "Messages Exported from Lync SQL/sec";

        private PerformanceCounter _messagesExportedFromLyncSQLPerSecondCounter;

        private const string PERF_COUNTER_TOTAL_MESSAGES_EXPORTED_FROM_EXCHANGE = "Total Messages Exported From Exchange";
        private PerformanceCounter _totalMessagesExportedFromExchangeCounter;

        private const string PERF_COUNTER_MESSAGES_EXPORTED_PER_SECOND_FROM_EXCHANGE =
            "Messages Exported from Exchange/sec";

        private PerformanceCounter _messagesExportedFromExchangePerSecondCounter;

        private const string PERF_COUNTER_TOTAL_MESSAGES_FAILED_FROM_LYNC_SQL = "Total Messages Failed From Lync SQL";
        private PerformanceCounter _totalMessagesFailedFromLyncSQLCounter;

        private const string PERF_COUNTER_TOTAL_MESSAGES_FAILED_FROM_EXCHANGE = "Total Messages Failed From Exchange";
        private PerformanceCounter _totalMessagesFailedFromExchangeCounter;

        #endregion

        #region constructors

        /// <summary>
        /// Setup has to run before CreateCounters so that a writable instance can register the
        /// category before its counters are looked up. A read-only instance skips setup and only
        /// binds to the named counters.
        /// </summary>
        public LyncArchivePerformanceCounters(bool readOnly)
            : base(LyncArchivePerformanceCategoryName, readOnly)
        {
            if (!ReadOnlyMode)
            {
                SetupPerformanceCounters();
            }

            CreateCounters();
        }

        #endregion

        #region Lync SQL

        /// <summary>
        /// Adds value to both the running total and the rate counter. A call with 5 raises the
        /// total by 5 and counts 5 events toward the per-second rate.
        /// </summary>
        public void IncrementMessagesExportedFromLyncSQL(long value)
        {
            // Read-only instances refuse to write, so only the static LyncArchiveCounters
            // wrapper's writable instance can change these counters.
            if (ReadOnlyMode)
            {
                throw new InvalidOperationException(
                    "Can't modify readonly counter");
            }

            _totalMessagesExportedFromLyncSQLCounter.IncrementBy(value);
            _messagesExportedFromLyncSQLPerSecondCounter.IncrementBy(value);
        }

        /// <summary>
        /// For a NumberOfItems32 counter, NextValue returns the raw current count as a float, which
        /// is cast to long here. An unbound counter reads as 0.
        /// </summary>
        public long TotalMessagesExportedFromLyncSQL
        {
            get
            {
                return _totalMessagesExportedFromLyncSQLCounter != null
                    ? (long) _totalMessagesExportedFromLyncSQLCounter.NextValue()
                    : 0;
            }
        }


        /// <summary>
        /// A rate counter's NextValue is computed against the previous sample, so the first read
        /// usually returns 0. Later reads give the rate over the interval since the last read.
        /// </summary>
        public float MessagesExportedFromLyncSQLPerSecond
        {
            get
            {
                return _messagesExportedFromLyncSQLPerSecondCounter != null
                    ? _messagesExportedFromLyncSQLPerSecondCounter.NextValue()
                    : 0;
            }
        }

        /// <summary>
        /// Failures raise only a total; no per-second rate is kept for them.
        /// </summary>
        public void IncrementMessagesFailedFromLyncSQL(long value)
        {
            if (ReadOnlyMode)
            {
                throw new InvalidOperationException(
                    "Can't modify readonly counter");
            }

            _totalMessagesFailedFromLyncSQLCounter.IncrementBy(value);
        }

        /// <summary>
        /// Reads the raw failure count, cast from float to long, and reads 0 when the counter is
        /// unbound.
        /// </summary>
        public long TotalMessagesFailedFromLyncSQLCounter
        {
            get
            {
                return _totalMessagesFailedFromLyncSQLCounter != null
                    ? (long) _totalMessagesFailedFromLyncSQLCounter.NextValue()
                    : 0;
            }
        }

        #endregion Lync SQL

        #region Exchange

        /// <summary>
        /// Unlike the Lync SQL method, this takes no amount and adds exactly one per call, to both
        /// the total and the rate counter.
        /// </summary>
        public void IncrementMessagesExportedFromExchange()
        {
            if (ReadOnlyMode)
            {
                throw new InvalidOperationException(
                    "Can't modify readonly counter");
            }

            _totalMessagesExportedFromExchangeCounter.Increment();
            _messagesExportedFromExchangePerSecondCounter.Increment();
        }

        /// <summary>
        /// The same float-to-long read as the Lync SQL total, and 0 when the counter is unbound.
        /// </summary>
        public long TotalMessagesExportedFromExchange
        {
            get
            {
                return _totalMessagesExportedFromExchangeCounter != null
                    ? (long) _totalMessagesExportedFromExchangeCounter.NextValue()
                    : 0;
            }
        }

        /// <summary>
        /// Shares the rate counter's sampling behaviour: the first read is usually 0, and later
        /// reads cover the interval since the previous read.
        /// </summary>
        public float MessagesExportedFromExchangePerSecond
        {
            get
            {
                return _messagesExportedFromExchangePerSecondCounter != null
                    ? _messagesExportedFromExchangePerSecondCounter.NextValue()
                    : 0;
            }
        }

        /// <summary>
        /// Takes an amount even though the Exchange export increment does not, so a batch of
        /// failures can be added with one call.
        /// </summary>
        public void IncrementMessagesFailedFromExchange(long value)
        {
            if (ReadOnlyMode)
            {
                throw new InvalidOperationException(
                    "Can't modify readonly counter");
            }

            _totalMessagesFailedFromExchangeCounter.IncrementBy(value);
        }

        /// <summary>
        /// Raw Exchange failure count cast to long, or 0 when the counter is unbound.
        /// </summary>
        public long TotalMessagesFailedFromExchangeCounter
        {
            get
            {
                return _totalMessagesFailedFromExchangeCounter != null
                    ? (long) _totalMessagesFailedFromExchangeCounter.NextValue()
                    : 0;
            }
        }

        #endregion Exchange

        #region interface members

        // Creates the performance counter category if it doesn't exist yet.
        private void SetupPerformanceCounters()
        {
            try
            {
                // PerformanceCounterCategory.Create throws for a category that already exists, so
                // this check lets repeated construction pass quietly. It also means setup never
                // updates an existing category's counter list.
                if (PerformanceCounterCategory.Exists(PerformanceCategoryName) == false)
                {
                    logger.Debug("Setting up performance counters for: " + PerformanceCategoryName);
                    // The six entries added here must use the same names that CreateCounters binds
                    // with, or that counter cannot be bound.
                    var counters = new CounterCreationDataCollection();

                    // Lync

                    var totalExportedFromLyncSQLCounter = new CounterCreationData
                    {
                        CounterType = PerformanceCounterType.NumberOfItems32,
                        CounterName = PERF_COUNTER_TOTAL_MESSAGES_EXPORTED_FROM_LYNC_SQL,
                        CounterHelp = "Total number of messages exported from Lync SQL database(s) since the service started."
                    };
                    counters.Add(totalExportedFromLyncSQLCounter);

                    // RateOfCountsPerSecond32 reports how much the raw count grew between two
                    // samples divided by the elapsed time, unlike NumberOfItems32, which reports
                    // the raw value.
                    var exportedFromLyncSQLPerSecondCounter = new CounterCreationData
                    {
                        CounterType = PerformanceCounterType.RateOfCountsPerSecond32,
                        CounterName = PERF_COUNTER_MESSAGES_EXPORTED_PER_SECOND_FROM_LYNC_SQL,
                        CounterHelp = "Number of messages exported from Lync SQL database(s) per second."
                    };
                    counters.Add(exportedFromLyncSQLPerSecondCounter);

                    // Exchange

                    var totalFromExchangeCounter = new CounterCreationData
                    {
                        CounterType = PerformanceCounterType.NumberOfItems32,
                        CounterName = PERF_COUNTER_TOTAL_MESSAGES_EXPORTED_FROM_EXCHANGE,
                        CounterHelp = "Total number of messages exported from Exchange user(s) since the service started."
                    };
                    counters.Add(totalFromExchangeCounter);

                    var exportedFromExchangePerSecondCounter = new CounterCreationData
                    {
                        CounterType = PerformanceCounterType.RateOfCountsPerSecond32,
                        CounterName = PERF_COUNTER_MESSAGES_EXPORTED_PER_SECOND_FROM_EXCHANGE,
                        CounterHelp = "Number of messages exported from Exchange user(s) per second."
                    };
                    counters.Add(exportedFromExchangePerSecondCounter);

                    // Failed

                    var totalFailedFromExchangeCounter = new CounterCreationData
                    {
                        CounterType = PerformanceCounterType.NumberOfItems32,
                        CounterName = PERF_COUNTER_TOTAL_MESSAGES_FAILED_FROM_EXCHANGE,
                        CounterHelp = "Total number of messages failed from Exchange user(s) since the service started."
                    };
                    counters.Add(totalFailedFromExchangeCounter);

                    var totalFailedFromLyncSQLCounter = new CounterCreationData
                    {
                        CounterType = PerformanceCounterType.NumberOfItems32,
                        CounterName = PERF_COUNTER_TOTAL_MESSAGES_FAILED_FROM_LYNC_SQL,
                        CounterHelp = "Total number of messages failed from Lync SQL database(s) since the service started."
                    };
                    counters.Add(totalFailedFromLyncSQLCounter);

                    // SingleInstance gives the category no named instances, so each counter is one
                    // machine-wide value shared by every process that opens it.
                    PerformanceCounterCategory.Create(PerformanceCategoryName,
                        "Performance data pertaining to the TELLERA Lync Archive Service",
                        PerformanceCounterCategoryType.SingleInstance, counters);
                }
            }
            catch (Exception e)
            {
                // Setup errors, such as lacking the rights to create a category, are logged and
                // swallowed, and the constructor still continues to CreateCounters.
                logger.Error("Could not setup performance counters for " + PerformanceCategoryName, e);
            }
        }

        /// <summary>
        /// Binds each field through the base class by counter name. Any field left null reads as 0
        /// in the properties and is skipped by DisposeManagedResources.
        /// </summary>
        private void CreateCounters()
        {
            _totalMessagesExportedFromLyncSQLCounter = CreateCounter(PERF_COUNTER_TOTAL_MESSAGES_EXPORTED_FROM_LYNC_SQL);
            _messagesExportedFromLyncSQLPerSecondCounter =
                CreateCounter(PERF_COUNTER_MESSAGES_EXPORTED_PER_SECOND_FROM_LYNC_SQL);

            _totalMessagesExportedFromExchangeCounter =
                CreateCounter(PERF_COUNTER_TOTAL_MESSAGES_EXPORTED_FROM_EXCHANGE);
            _messagesExportedFromExchangePerSecondCounter =
                CreateCounter(PERF_COUNTER_MESSAGES_EXPORTED_PER_SECOND_FROM_EXCHANGE);

            _totalMessagesFailedFromLyncSQLCounter =
                CreateCounter(PERF_COUNTER_TOTAL_MESSAGES_FAILED_FROM_LYNC_SQL);
            _totalMessagesFailedFromExchangeCounter =
                CreateCounter(PERF_COUNTER_TOTAL_MESSAGES_FAILED_FROM_EXCHANGE);
        }

        /// <summary>
        /// Disposes each bound counter separately and skips null fields. The category itself stays
        /// registered on the machine.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            if (_totalMessagesExportedFromLyncSQLCounter != null)
            {
                _totalMessagesExportedFromLyncSQLCounter.Dispose();
            }

            if (_messagesExportedFromLyncSQLPerSecondCounter != null)
            {
                _messagesExportedFromLyncSQLPerSecondCounter.Dispose();
            }

            if (_totalMessagesExportedFromExchangeCounter != null)
            {
                _totalMessagesExportedFromExchangeCounter.Dispose();
            }

            if (_messagesExportedFromExchangePerSecondCounter != null)
            {
                _messagesExportedFromExchangePerSecondCounter.Dispose();
            }

            if (_totalMessagesFailedFromLyncSQLCounter != null)
            {
                _totalMessagesFailedFromLyncSQLCounter.Dispose();
            }

            if (_totalMessagesFailedFromExchangeCounter != null)
            {
                _totalMessagesFailedFromExchangeCounter.Dispose();
            }
        }

        #endregion interface members
    }
}
