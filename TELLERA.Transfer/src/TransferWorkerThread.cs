/*
 * Runs one transfer loop on its own thread. Each pass waits for bandwidth, claims a file set from
 * the shared queue, sends it through this worker's transport, and releases the claim with the
 * outcome. Run and Stop share a plain bool flag: Run sets it on entry, Stop clears it, and the
 * loop checks it between steps. A failure during a pass is logged and the transport is
 * disconnected, so the next pass reconnects with a randomized delay. The loop ends when Stop is
 * called or when the queue hands out no file set.
 */
using System;
using System.Threading;
using System.Diagnostics;

using log4net;

using TELLERA.Components.Logging;
using TELLERA.Components.Replication;

namespace TELLERA.Transfer
{
    public class TransferWorkerThread
    {
        public TransferWorkerThread(string name, ITransport transport, IFileQueue queue, BandwidthManager bandwidthManager)
        {
            m_name = name;
            m_transport = transport;
            m_queue = queue;
            m_bandwidthMgr = bandwidthManager;
        }

        /// <summary>
        /// While Run is active, Stop only clears the flag, and Run's using block disposes the
        /// transport on exit. Otherwise Stop disposes the transport itself.
        /// </summary>
        public void Stop()
        {
            // If the thread is currently running, mark it for stopping and return.
            // The thread will stop as soon as it completes the work it is currently doing.
            if (m_running)
            {
                m_running = false;
                return;
            }

            if (m_transport != null)
            {
                m_transport.Dispose();
                m_transport = null;
            }
        }

        public string Name { get { return m_name; } }
        public ITransport Transport { get { return m_transport; } }

        public void Run()
        {
            try
            {
                m_running = true;

                s_logger.Info("Thread " + m_name + " running.");
                // The using block captures the transport at entry and disposes it however the loop
                // ends.
                using (m_transport)
                {
                    while (EnsureTransportConnected())
                    {
                        try
                        {
                            // Bandwidth is polled once a minute, so a Stop request can take up to
                            // a minute to be noticed here.
                            while (!m_bandwidthMgr.BandwidthAvailable())
                            {
                                Thread.Sleep(DELAY_FOR_BANDWIDTH);
                                if (!m_running) break;
                            }

                            // The break inside the wait loop only leaves that loop; this check
                            // leaves the main loop.
                            if (!m_running) break;

                            var rfs = m_queue.ClaimFileSet();
                            // An empty queue ends the thread instead of waiting for more work.
                            if (rfs == null) break;

                            var successful = false;
                            try
                            {
                                // The connection is checked again because the bandwidth wait can
                                // be long. Breaking here still runs the finally block, which
                                // releases the claim as unsuccessful.
                                if (!EnsureTransportConnected()) break;

                                m_transport.Send(rfs);
                                // This flag is set right after Send, so if the reporting calls
                                // below throw, the claim is still released as successful.
                                successful = true;

                                var size = rfs.TotalSize;
                                m_bandwidthMgr.ReportTransfer(size);
                                PerfCounters.IncrementMessagesProcessed();
                                PerfCounters.AddBytesTransferred(size);
                            }
                            finally
                            {
                                // make the file available again if the an exception occurred
                                m_queue.ReleaseFileSetClaim(rfs, successful);
                            }
                        }
                        catch( Exception ex )
                        {
                            // Any failure in the pass, including one from claiming or releasing,
                            // lands here. After the transport is disconnected, the outer loop's
                            // EnsureTransportConnected reconnects it.
                            s_logger.Error("Exception in transfer thread " + m_name, ex);
                            try
                            {
                                m_transport.Disconnect();
                            }
                            catch( Exception ex2 )
                            {
                                s_logger.Debug("Exception disconnecting transport at thread " + m_name, ex2);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                s_logger.Error("Error occured in thread " + m_name, ex);
            }
            finally
            {
                s_logger.Info("Thread " + m_name + " finished working.");
                // The field is cleared after the using block has disposed the transport, so a
                // later Stop has nothing to dispose.
                m_transport = null;
            }
        }

        /// <summary>
        /// Retries Connect until the transport is connected or the worker is stopped. It returns
        /// true only when connected and still running, and false makes Run's loop end.
        /// </summary>
        private bool EnsureTransportConnected()
        {
            while (!m_transport.IsConnected && m_running)
            {
                try
                {
                    m_transport.Connect();
                }
                catch (Exception ex)
                {
                    s_logger.Error("Exception connecting thread " + m_name, ex);
                    // Random.Next excludes its upper bound, so each retry waits from 30000 to
                    // 89999 ms, spreading reconnect attempts across workers.
                    Thread.Sleep(s_rand.Next(MIN_CONNECTION_RETRY_TIME_MS, MAX_CONNECTION_RETRY_TIME_MS));
                }
            }

            return m_running;
        }

        private ITransport m_transport;
        private readonly IFileQueue m_queue;
        private readonly string m_name;
        private bool m_running = false;
        private BandwidthManager m_bandwidthMgr;
        private TimeSpan DELAY_FOR_BANDWIDTH = TimeSpan.FromMinutes(1);

        private const int MIN_CONNECTION_RETRY_TIME_MS = 30000;
        private const int MAX_CONNECTION_RETRY_TIME_MS = 90000;

        private static readonly ILog s_logger = LogManager.GetLogger(typeof(TransferWorkerThread));
        private static readonly Random s_rand = new Random();
    }
}
