/*
 * Maintains the transform service's Windows performance counters: a total and a per-second rate
 * for messages transformed successfully from Lync SQL and from Exchange, plus one total for failed
 * transforms. Construction registers the category when the instance is writable and the category
 * is missing, then binds the five counter fields by name through the base class's CreateCounter.
 * Every increment method adds one and throws in read-only mode. Each reader returns 0 when its
 * field is null, and DisposeManagedResources releases the bound counters.
 */
using System;
using System.Diagnostics;
using log4net;

namespace TELLERA.Components.PerformanceCounters
{
    public class TransformPerformanceCounters : BasePerformanceCounters
    {
        #region fields

        private static readonly ILog logger = LogManager.GetLogger(typeof (TransformPerformanceCounters));
        /// <summary>
        /// Passed to the base constructor as the category name. Its value differs from the archive
        /// counters' category, so the two classes register separate categories.
        /// </summary>
        private const string LyncArchivePerformanceCategoryName = "TELLERA Transform Service";

        /// <summary>
        /// Each name constant is used for both creation and binding, so the two stay in step. A
        /// renamed counter is still missing on machines where the category already exists, because
        /// setup creates only a missing category.
        /// </summary>
        private const string PERF_COUNTER_TOTAL_MESSAGES_FROM_LYNC_SQL_TRANSFORMED =
            "Total Messages From Lync SQL Successfully Transformed";

        private PerformanceCounter _totalMessagesFromLyncSQLSuccessfullyTransformedCounter;

        private const string PERF_COUNTER_MESSAGES_FROM_LYNC_SQL_TRANSFORMED_PER_SECOND =
            "Messages from Lync SQL Successfully Transformed/sec";

        private PerformanceCounter _messagesFromLyncSQLSuccessfullyTransformedPerSecondCounter;

        private const string PERF_COUNTER_TOTAL_MESSAGES_FROM_EXCHANGE_TRANSFORMED =
            "Total Messages Exported From Exchange Successfully Transformed";

        private PerformanceCounter _totalMessagesFromExchangeSuccessfullyTransformedCounter;

        private const string PERF_COUNTER_MESSAGES_FROM_EXCHANGE_TRANSFORMED_PER_SECOND =
            "Messages from Exchange Successfully Transformed/sec";

        private PerformanceCounter _messagesFromExchangeSuccessfullyTransformedPerSecondCounter;

        private const string PERF_COUNTER_TOTAL_MESSAGES_TRANSFORM_FAILED =
            "Total Messages Failed Transformed";

        private PerformanceCounter _totalMessagesFailedTransformedCounter;

        #endregion

        #region constructors

        /// <summary>
        /// Order matters: a writable instance must create the category before CreateCounters looks
        /// up counters in it. A read-only instance goes straight to binding.
        /// </summary>
        public TransformPerformanceCounters(bool readOnly)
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
        /// Adds one to both the total and the rate counter, so each transformed message counts once
        /// in each. No batch amount is accepted.
        /// </summary>
        public void IncrementMessagesFromLyncSQLSuccessfullyTransformed()
        {
            // Read-only instances throw here instead of writing; they are meant only for reading
            // values.
            if (ReadOnlyMode)
            {
                throw new InvalidOperationException(
                    "Can't modify readonly counter");
            }

            _totalMessagesFromLyncSQLSuccessfullyTransformedCounter.Increment();
            _messagesFromLyncSQLSuccessfullyTransformedPerSecondCounter.Increment();
        }

        /// <summary>
        /// The raw count comes back from NextValue as a float and is cast to long; an unbound
        /// counter reads as 0.
        /// </summary>
        public long TotalMessagesFromLyncSQLSuccessfullyTransformed
        {
            get
            {
                return _totalMessagesFromLyncSQLSuccessfullyTransformedCounter != null
                    ? (long) _totalMessagesFromLyncSQLSuccessfullyTransformedCounter.NextValue()
                    : 0;
            }
        }


        /// <summary>
        /// Rate counters are computed between successive samples, so the first read usually returns
        /// 0. Later reads give the rate since the previous read.
        /// </summary>
        public float MessagesFromLyncSQLSuccessfullyTransformedPerSecond
        {
            get
            {
                return _messagesFromLyncSQLSuccessfullyTransformedPerSecondCounter != null
                    ? _messagesFromLyncSQLSuccessfullyTransformedPerSecondCounter.NextValue()
                    : 0;
            }
        }

        #endregion Lync SQL

        #region Exchange

        /// <summary>
        /// Same pattern as the Lync SQL method: plus one on the total and on the rate counter, and
        /// a throw in read-only mode.
        /// </summary>
        public void IncrementMessagesFromExchangeSuccessfullyTransformed()
        {
            if (ReadOnlyMode)
            {
                throw new InvalidOperationException(
                    "Can't modify readonly counter");
            }

            _totalMessagesFromExchangeSuccessfullyTransformedCounter.Increment();
            _messagesFromExchangeSuccessfullyTransformedPerSecondCounter.Increment();
        }

        /// <summary>
        /// Raw Exchange success count cast to long, or 0 when the counter is unbound.
        /// </summary>
        public long TotalMessagesFromExchangeSuccessfullyTransformed
        {
            get
            {
                return _totalMessagesFromExchangeSuccessfullyTransformedCounter != null
                    ? (long) _totalMessagesFromExchangeSuccessfullyTransformedCounter.NextValue()
                    : 0;
            }
        }

        /// <summary>
        /// Sampled rate for Exchange successes; the first read is usually 0.
        /// </summary>
        public float MessagesFromExchangeSuccessfullyTransformedPerSecond
        {
            get
            {
                return _messagesFromExchangeSuccessfullyTransformedPerSecondCounter != null
                    ? _messagesFromExchangeSuccessfullyTransformedPerSecondCounter.NextValue()
                    : 0;
            }
        }
        #endregion

        /// <summary>
        /// Failed transforms have only a total, with no per-second rate and no split by source.
        /// </summary>
        public void IncrementMessagesFailedTransformed()
        {
            if (ReadOnlyMode)
            {
                throw new InvalidOperationException(
                    "Can't modify readonly counter");
            }

            _totalMessagesFailedTransformedCounter.Increment();
        }

        /// <summary>
        /// Unlike the other totals, this returns the float from NextValue without casting it to
        /// long.
        /// </summary>
        public float TotalMessagesFailedTransformedCounter
        {
            get
            {
                return _totalMessagesFailedTransformedCounter != null
                    ? _totalMessagesFailedTransformedCounter.NextValue()
                    : 0;
            }
        }

        #region interface members

        // Creates the performance counter category if it doesn't exist yet.
        private void SetupPerformanceCounters()
        {
            try
            {
                // Create throws for an existing category, so this check lets every later
                // construction pass quietly. It also means counters added to this list later never
                // reach a machine that already has the category.
                if (!PerformanceCounterCategory.Exists(PerformanceCategoryName))
                {
                    logger.Debug("Setting up performance counters for: " + PerformanceCategoryName);
                    // The five entries must use the same name constants that CreateCounters binds
                    // with. A counter left out here cannot be bound afterwards.
                    var counters = new CounterCreationDataCollection();

                    // From Lync SQL

                    var totalMessagesFromLyncSQLSuccMsgFilesCounter = new CounterCreationData
                    {
                        CounterType = PerformanceCounterType.NumberOfItems32,
                        CounterName = PERF_COUNTER_TOTAL_MESSAGES_FROM_LYNC_SQL_TRANSFORMED,
                        CounterHelp = "Total number of messages from Lync SQL database(s) that are successfully transformed since the service started."
                    };
                    counters.Add(totalMessagesFromLyncSQLSuccMsgFilesCounter);
                    
                    // The rate type turns raw increments into counts per second between two
                    // samples.
                    var messagesFromLyncSQLSuccMsgFilesPerSecondCounter = new CounterCreationData
                    {
                        CounterType = PerformanceCounterType.RateOfCountsPerSecond32,
                        CounterName = PERF_COUNTER_MESSAGES_FROM_LYNC_SQL_TRANSFORMED_PER_SECOND,
                        CounterHelp = "Number of messages from Lync SQL database(s) that are successfully transformed per second."
                    };
                    counters.Add(messagesFromLyncSQLSuccMsgFilesPerSecondCounter);

                    // From Exchange

                    var totalMessagesFromExchangeSuccMsgFilesCounter = new CounterCreationData
                    {
                        CounterType = PerformanceCounterType.NumberOfItems32,
                        CounterName = PERF_COUNTER_TOTAL_MESSAGES_FROM_EXCHANGE_TRANSFORMED,
                        CounterHelp = "Total number of messages from Exchange user(s) that are successfully transformed since the service started."
                    };
                    counters.Add(totalMessagesFromExchangeSuccMsgFilesCounter);

                    var messagesFromExchangeSuccMsgFilesPerSecondCounter = new CounterCreationData
                    {
                        CounterType = PerformanceCounterType.RateOfCountsPerSecond32,
                        CounterName = PERF_COUNTER_MESSAGES_FROM_EXCHANGE_TRANSFORMED_PER_SECOND,
                        CounterHelp = "Number of messages from Exchange user(s) that are successfully transformed per second."
                    };
                    counters.Add(messagesFromExchangeSuccMsgFilesPerSecondCounter);

                    // Failed

                    var totalMessagesFailedTransformCounter = new CounterCreationData
                    {
                        CounterType = PerformanceCounterType.NumberOfItems32,
                        CounterName = PERF_COUNTER_TOTAL_MESSAGES_TRANSFORM_FAILED,
                        CounterHelp = "Total number of messages failed the transformation since the service started."
                    };
                    counters.Add(totalMessagesFailedTransformCounter);

                    // One SingleInstance category holds all five counters as machine-wide values
                    // shared by every process.
                    PerformanceCounterCategory.Create(PerformanceCategoryName,
                        "Performance data pertaining to the TELLERA Transform Service",
                        PerformanceCounterCategoryType.SingleInstance, counters);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed; construction continues to CreateCounters
                // either way.
                logger.Error("Could not setup performance counters for " + PerformanceCategoryName, e);
            }
        }

        /// <summary>
        /// Binds the fields by counter name through the base class. A field that stays null reads
        /// as 0 and is skipped on dispose.
        /// </summary>
        private void CreateCounters()
        {
            _totalMessagesFromLyncSQLSuccessfullyTransformedCounter =
                CreateCounter(
                    PERF_COUNTER_TOTAL_MESSAGES_FROM_LYNC_SQL_TRANSFORMED);
            _messagesFromLyncSQLSuccessfullyTransformedPerSecondCounter =
                CreateCounter(
                    PERF_COUNTER_MESSAGES_FROM_LYNC_SQL_TRANSFORMED_PER_SECOND);

            _totalMessagesFromExchangeSuccessfullyTransformedCounter =
                CreateCounter(PERF_COUNTER_TOTAL_MESSAGES_FROM_EXCHANGE_TRANSFORMED);
            _messagesFromExchangeSuccessfullyTransformedPerSecondCounter =
                CreateCounter(PERF_COUNTER_MESSAGES_FROM_EXCHANGE_TRANSFORMED_PER_SECOND);

            _totalMessagesFailedTransformedCounter =                 
                CreateCounter(PERF_COUNTER_TOTAL_MESSAGES_TRANSFORM_FAILED);
        }

        /// <summary>
        /// Disposes each bound counter and skips null fields; the registered category stays on the
        /// machine.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            if (_totalMessagesFromLyncSQLSuccessfullyTransformedCounter != null)
            {
                _totalMessagesFromLyncSQLSuccessfullyTransformedCounter.Dispose();
            }

            if (_messagesFromLyncSQLSuccessfullyTransformedPerSecondCounter != null)
            {
                _messagesFromLyncSQLSuccessfullyTransformedPerSecondCounter.Dispose();
            }

            if (_totalMessagesFromExchangeSuccessfullyTransformedCounter != null)
            {
                _totalMessagesFromExchangeSuccessfullyTransformedCounter.Dispose();
            }

            if (_messagesFromExchangeSuccessfullyTransformedPerSecondCounter != null)
            {
                _messagesFromExchangeSuccessfullyTransformedPerSecondCounter.Dispose();
            }

            if (_totalMessagesFailedTransformedCounter != null)
            {
                _totalMessagesFailedTransformedCounter.Dispose();
            }
        }

        #endregion interface members
    }
}
