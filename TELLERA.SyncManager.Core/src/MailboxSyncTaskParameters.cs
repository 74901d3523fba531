/*
 * Adds the directory provider ID and the threading and error-threshold settings to the base task
 * parameters. Each is stored under its registry element name, and the constructor sets Editor to
 * an empty string.
 */
using System;

using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.SyncManager.Core
{
    [Serializable]
	public class MailboxSyncTaskParameters : TaskParameters
	{
	    /// <summary>
	    /// Defaults: three threads, one server worker thread and a five percent error threshold.
	    /// </summary>
	    private const int DEFAULT_THREAD_COUNT              = 3;
	    private const int DEFAULT_SERVER_WORKER_THREADS     = 1;
        private const int DEFAULT_ERROR_THRESHOLD_PERCENT   = 5;

        /// <summary>
        /// Has no default, so DirectoryProviderID stays null until it is set or loaded.
        /// </summary>
        private string  m_directoryProviderId;
        private int     m_threadCount           = DEFAULT_THREAD_COUNT;
        private int     m_serverWorkerThreads   = DEFAULT_SERVER_WORKER_THREADS;
        private int     m_errorThresholdPercent = DEFAULT_ERROR_THRESHOLD_PERCENT;

        public MailboxSyncTaskParameters()
        {
            Editor = "";
        }

        [RegistryElement("DirectoryProvider")]
        public string DirectoryProviderID
        {
            get { return m_directoryProviderId; }
            set { m_directoryProviderId = value; }
        }

        [RegistryElement("ThreadCount")]
        public int ThreadCount
        {
            get { return m_threadCount; }
            set { m_threadCount = value; }
        }

        [RegistryElement("ServerWorkerThreads")]
        public int ServerWorkerThreads
        {
            get { return m_serverWorkerThreads; }
            set { m_serverWorkerThreads = value; }
        }

        /// <summary>
        /// Holds a whole percent, 5 by default; the setter stores any int without a range check.
        /// </summary>
        [RegistryElement("ErrorThresholdPercent")]
        public int ErrorThresholdPercent
        {
            get { return m_errorThresholdPercent; }
            set { m_errorThresholdPercent = value; }
        }
	}
}
