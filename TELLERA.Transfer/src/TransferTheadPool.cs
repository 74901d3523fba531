using System;
using System.Threading;

using TELLERA.Components.Replication;

namespace TELLERA.Transfer
{
    /// <summary>
    /// The transfer thread pool manages the thread pool to send the data via a transport.
    /// Different transport types can be used (i.e., HTTP, SFTP, FTP, etc.
    /// </summary>
    public class TransferTheadPool : IDisposable
    {
        /// <summary>
        /// Only sizes the arrays; workers and threads are created in Start, so Dispose before Start
        /// sees null slots.
        /// </summary>
        public TransferTheadPool(int size)
        {
            m_threads = new Thread[size];
            m_workers = new TransferWorkerThread[size];
        }

        public void Start(IFileQueue queue, Type transportType, TransferParameters parameters, BandwidthManager bwmgr)
        {
            // setup the thread pool to run the specified number of thread each running a transport instance.
            for (int i = 0; i < m_workers.Length; ++i)
            {
                // setup the transport to communicate with the server via a transport
                var transport = (ITransport)Activator.CreateInstance(transportType);
                // Each worker gets its own transport instance, created from a type that must have
                // a public parameterless constructor.
                transport.Init(parameters);

                m_workers[i] = new TransferWorkerThread("[transfer:" + i + "]", transport, queue, bwmgr);
                m_threads[i] = new Thread(m_workers[i].Run);
                m_threads[i].Name = m_workers[i].Name;
            }

            // start the worker threads
            foreach (var thr in m_threads)
            {
                thr.Start();
                // Starts are spaced 500 ms apart, so Start blocks for about size × 0.5 s, e.g. 4
                // threads take 2 s.
                Thread.Sleep(THREAD_START_STAGGER);
            }
        }

        /// <summary>
        /// Stop only flags running workers; Join then waits for each worker to finish its current
        /// file set or its current sleep, which can last up to a minute for bandwidth or 90 s for a
        /// reconnect.
        /// </summary>
        public void Dispose()
        {
            // let the workers know they should shutdown
            foreach (var wrk in m_workers)
                if (wrk != null)
                    wrk.Stop();

            // attempt to shut down gracefully
            foreach (var thr in m_threads)
                if (thr != null && thr.IsAlive)
                    thr.Join();
        }

        private const int THREAD_START_STAGGER = 500;
        
        private Thread[] m_threads;
        private TransferWorkerThread[] m_workers;
    }
}
