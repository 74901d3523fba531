using System;
using System.Threading;

namespace TELLERA.Components.Utils
{
    /// <summary>
    /// Thin wrapper so that waits can be replaced through ISleepService.
    /// </summary>
    public class SleepService : ISleepService
    {
        #region Implementation of ISleepService

        /// <summary>
        /// Sleeps the current thread for a given amount of milliseconds
        /// </summary>
        /// <param name="millisecondsTimeout">The amount of milliseconds to sleep</param>
        public void Sleep(Int32 millisecondsTimeout)
        {
            // Blocks the calling thread, and on a UI thread it freezes the form; -1 waits forever,
            // and other negative values throw.
            Thread.Sleep(millisecondsTimeout);
        }

        /// <summary>
        /// Sleeps the current thread for a given amount of time
        /// </summary>
        /// <param name="timeout">The amount of time to sleep</param>
        public void Sleep(TimeSpan timeout)
        {
            Thread.Sleep(timeout);
        }

        #endregion
    }
}
