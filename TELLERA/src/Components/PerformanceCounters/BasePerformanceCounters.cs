using System;
using System.Diagnostics;

namespace TELLERA.Components.PerformanceCounters
{
    /// <summary>
    /// Base Class for all Performance Counters.
    /// </summary>
    public abstract class BasePerformanceCounters : IDisposable
    {
        private bool disposed;

        protected abstract void DisposeManagedResources();

        /// <summary>
        /// Creates a Base Performance Counters.
        /// </summary>
        /// <param name="performanceCategoryName">PerformanceCategoryName</param>
        /// <param name="readOnly">read or write mode</param>
        protected BasePerformanceCounters(string performanceCategoryName, bool readOnly)
        {
            // Empty names are rejected too, still as ArgumentNullException.
            if (string.IsNullOrEmpty(performanceCategoryName))
            {
                throw new ArgumentNullException("performanceCategoryName", "performanceCategoryName is either null or empty");
            }

            PerformanceCategoryName = performanceCategoryName;
            ReadOnlyMode = readOnly;
        }

        /// <summary>
        /// PerformanceCategoryName of the performance counters.
        /// </summary>
        public string PerformanceCategoryName { get; private set; }

        /// <summary>
        /// Is Performance counter in Read-Only or write mode.
        /// </summary>
        public bool ReadOnlyMode { get; private set; }

        /// <summary>
        /// Create a PerformanceCounter. 
        /// </summary>
        /// <param name="name">name of the PerformanceCounter</param>
        /// <returns>PerformanceCounter</returns>
        public PerformanceCounter CreateCounter(string name)
        {
            try
            {
                var counter = new PerformanceCounter(PerformanceCategoryName, name, ReadOnlyMode);

                // Only writable counters are reset to zero; setting RawValue on a read-only
                // counter throws.
                if (!ReadOnlyMode)
                {
                    counter.RawValue = 0;
                }
                return counter;
            }
            catch (Exception)
            {
                // Any failure opening the counter is swallowed, so callers must check for null
                // before use.
                return null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls release the counters only once.
            if (disposed) return;

            // Managed counters are released only on explicit Dispose; from the finalizer they may
            // already be finalized.
            if (disposing)
            {
                DisposeManagedResources();
            }
            disposed = true;
        }

        ~BasePerformanceCounters()
        {
            Dispose(false);
        }
    }
}
