using System;

using log4net;

namespace TELLERA.CapturePolicySearch
{
    /// <summary>
    /// Shared cancellation flag: one thread calls Cancel, the worker polls it.
    /// </summary>
    public class WorkCanceler
    {
        private readonly ILog m_logger = LogManager.GetLogger(typeof(WorkCanceler));

        /// <summary>
        /// The lock makes the flag write visible to the polling thread.
        /// </summary>
        private object m_cancelLocker = new object();
        private bool m_cancelRequest;

        public bool IsCancellationRequested
        {
            get
            {
                lock (m_cancelLocker)
                {
                    return m_cancelRequest;
                }
            }
        }

        public void Cancel()
        {
            lock (m_cancelLocker)
            {
                // Once set, the flag is never cleared; a new instance is needed for new work.
                m_cancelRequest = true;
            }
        }

        /// <summary>
        /// If work cancellation is requested, throws <see cref="OperationCanceledException"/>.
        /// </summary>
        /// <param name="stageMessage">A message displayed with <see cref="m_logger"/> describes current cancelling stage(it helps track what point the work cancellation happen).</param>
        public void ThrowIfCancellationRequested(string stageMessage)
        {
            if (IsCancellationRequested)
            {
                m_logger.Error(stageMessage);
                // Logs the stage before throwing so the stopping point shows in the log.
                throw new OperationCanceledException();
            }
        }
    }
}
