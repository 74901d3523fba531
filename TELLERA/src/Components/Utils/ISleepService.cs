using System;

namespace TELLERA.Components.Utils
{
	/// <summary>
	/// Code that sleeps through this interface can have the real delay replaced by another
	/// implementation.
	/// </summary>
	public interface ISleepService
	{
        /// <summary>
        /// Suspends the current thread for the specified number of milliseconds.
        /// </summary>
        /// <param name="millisecondsTimeout"></param>
		void Sleep(int millisecondsTimeout);

        /// <summary>
        /// Suspends the current thread for the specified TimeSpan.
        /// </summary>
        /// <param name="timeout">The TimeSpan to sleep for.</param>
		void Sleep(TimeSpan timeout);
	}
}
