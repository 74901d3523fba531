/*
 * Watches the transfer Windows service and its performance counters on its own timer. It restarts
 * the service when the service is not running, or when the queue grows while no messages are
 * processed. Each sample is compared with values recorded at the previous sample, so the fields
 * carry state between timer ticks and are cleared after a successful restart. A separate
 * queue-full state follows a queue that stays above the full threshold and keeps setting new
 * highs, and raises one warning after a set number of such samples. Restart outcomes go through
 * the server together with a snapshot of this state.
 */
namespace TELLERA.VaultBoxMonitor.Core
{
    using System;
    using System.ServiceProcess;
    using TELLERA.Components;
    using TELLERA.Components.Config;
    using TELLERA.Components.Logging;
    using TELLERA.Components.Replication;
    using log4net;

    internal class TransferServiceMonitor : SelfClockedMonitor
    {
        /// <summary>
        /// Newline plus two spaces, so each line of a notification is indented under its heading.
        /// </summary>
        private static readonly string SMTP_LINE_BREAK = Environment.NewLine + "  ";
        private readonly ILog m_logger;
        private ServiceController m_srts;
        private TransferPerformanceCounters m_counters;

        /// <summary>
        /// Defaults for these four settings are assigned in LoadMonitorParameters; m_monitorPeriod
        /// is in milliseconds.
        /// </summary>
        private int m_queueThreshold;
        private int m_queueFullThreshold;
        private int m_monitorPeriod;
        private int m_sampleThreshold;
        /// <summary>
        /// m_queueSize and m_totalTransferred hold the values from the previous sample. Both are
        /// zero after construction or a successful restart, so the stall check cannot fire on the
        /// first sample.
        /// </summary>
        private int m_queueSize;
        /// <summary>
        /// Largest queue length seen since entering the queue-full state; zero while not in that
        /// state.
        /// </summary>
        private int m_queueSizeHighWaterMark;
        private long m_totalTransferred;
        /// <summary>
        /// Zero means the monitor is not in the queue-full state; otherwise it counts the samples
        /// at which the queue reached a new high, starting at 1.
        /// </summary>
        private int m_queueFullCounter;

        private VaultBoxMonitorServer m_server;

        /// <summary>
        /// Builds the state snapshot appended to notifications. It reads m_server and
        /// m_srts.Status, which is the status cached by the last Refresh, so it can only run after
        /// the constructor has assigned both.
        /// </summary>
        private string StateDescription()
        {
            return "Vault Box Registration: " + m_server.VaultBoxParameters.VBRegistration + SMTP_LINE_BREAK +
                    "Vault Box Name: " + m_server.VaultBoxParameters.Address + SMTP_LINE_BREAK +
                    "Version: " + VersionStamp.thisVersion + SMTP_LINE_BREAK +
                    "Transfer Service State: " + m_srts.Status + SMTP_LINE_BREAK +
                    "Recorded Queue size: " + m_queueSize + SMTP_LINE_BREAK +
                    "Recorded Total Transfers: " + m_totalTransferred + SMTP_LINE_BREAK +
                    "Queue Full Counter: " + m_queueFullCounter + SMTP_LINE_BREAK +
                    "Queue Threshold: " + m_queueThreshold + SMTP_LINE_BREAK +
                    "Queue Full Threshold: " + m_queueFullThreshold + SMTP_LINE_BREAK +
                    "Monitor Period: " + m_monitorPeriod + SMTP_LINE_BREAK +
                    "Sample Threshold: " + m_sampleThreshold + SMTP_LINE_BREAK;
        }

        /// <summary>
        /// Clears the per-sample history and leaves the queue-full state; used at construction and
        /// after a successful restart.
        /// </summary>
        private void ResetHealthMetrics()
        {
            // reset to zero
            m_queueSize = 0;
            m_totalTransferred = 0;
            m_queueFullCounter = 0;
            m_queueSizeHighWaterMark = 0;
        }


        /// <summary>
        /// Order matters: parameters load first so m_monitorPeriod is set before StartTimer, and
        /// the controller and counters exist before the timer starts. The period is divided by
        /// 1000, so the default of 3,600,000 ms becomes 3600.
        /// </summary>
        public TransferServiceMonitor(VaultBoxMonitorServer server)
            : base("Transfer Service", server)
        {
            m_logger = LogManager.GetLogger(typeof(TransferServiceMonitor));
            m_logger.Debug("Initializing core fields");
            LoadMonitorParameters();
            m_server = server;

            m_srts = new ServiceController("srtransfersvc");
            m_logger.Info("Connected to SR Transfer Service");
            m_counters = new TransferPerformanceCounters(true);

            // Create state monitoring data structures
            ResetHealthMetrics();
            // Check the transfer service once per monitor period (starting in 1 minute).
            StartTimer(60, (m_monitorPeriod / 1000));
        }

        /// <summary>
        /// Sets defaults first, then overrides each one from the VBMONITOR_COMPONENT configuration
        /// section. Each read has its own try, so a bad key keeps its default without affecting the
        /// others. The outer catch covers failure to obtain the configuration instance.
        /// </summary>
        private void LoadMonitorParameters()
        {
            m_queueThreshold = 100;
            m_monitorPeriod = (int)TimeSpan.FromHours(1).TotalMilliseconds;
            m_queueFullThreshold = 10000;
            m_sampleThreshold = 4;

            try
            {
                var config = ConfigManager.Instance;

                try { m_monitorPeriod = config.GetValue<int>("VBMONITOR_COMPONENT", "Monitor Period", m_monitorPeriod); }
                catch (Exception e) { m_logger.Debug("Error reading Monitor Period", e); }
                try { m_queueThreshold = config.GetValue<int>("VBMONITOR_COMPONENT", "Queue Threshold", m_queueThreshold); }
                catch (Exception e) { m_logger.Debug("Error reading Queue Threshold", e); }
                try { m_queueFullThreshold = config.GetValue<int>("VBMONITOR_COMPONENT", "Queue Full Threshold", m_queueFullThreshold); }
                catch (Exception e) { m_logger.Debug("Error reading Queue Full Threshold", e); }
                try { m_sampleThreshold = config.GetValue<int>("VBMONITOR_COMPONENT", "Sample Threshold", m_sampleThreshold); }
                catch (Exception e) { m_logger.Debug("Error reading History", e); }
            }
            catch (Exception e)
            {
                // Cannot read config service...proceed with defaults.
                m_logger.Debug("Error opening Vault Box Monitor registry settings" + e);
            }

            // The effective values are logged whether they came from configuration or from the
            // defaults.
            m_logger.Info("Queue Threshold: " + m_queueThreshold);
            m_logger.Info("Monitor Period: " + m_monitorPeriod + " ms (" + TimeSpan.FromMilliseconds(m_monitorPeriod) + ")");
            m_logger.Info("Queue Full Threshold: " + m_queueFullThreshold);
            m_logger.Info("Sample Threshold: " + m_sampleThreshold);
        }

        /// <summary>
        /// Refreshes the service status, then either restarts a service that is not running or
        /// compares the counters with the previous sample. A restart's result becomes the sample
        /// value, so a successful restart still reports healthy; an exception reports false.
        /// </summary>
        protected override bool ReadCurrentValue()
        {
            try
            {
                m_logger.Debug("Entering periodic task to check Transfer Service activity.");

                m_srts.Refresh();

                // Stopped, paused and every pending state go to a restart; Running and any other
                // value fall through to the counter checks.
                switch (m_srts.Status)
                {
                    case ServiceControllerStatus.Stopped:
                    case ServiceControllerStatus.StartPending:
                    case ServiceControllerStatus.StopPending:
                    case ServiceControllerStatus.ContinuePending:
                    case ServiceControllerStatus.PausePending:
                    case ServiceControllerStatus.Paused:
                        return RestartSRTS("Transfer Service was not running. State was " + m_srts.Status);

                    case ServiceControllerStatus.Running:
                    default:
                        // Stall example with the default threshold of 100: previous queue 150,
                        // current 180 and a processed total unchanged at 5000 trigger a restart.
                        // If the total had moved, or the previous queue were 100 or less, there
                        // would be no restart.
                        int srts_curr_queue_size = m_counters.QueueLength;
                        long total_transferred = m_counters.TotalMessagesProcessed;

                        string restartReason;

                        // check for stalled queue
                        if (m_queueSize > m_queueThreshold && srts_curr_queue_size > m_queueSize && total_transferred == m_totalTransferred)
                        {
                            restartReason =
                                "Transfer Service stalled. Queue length is " + srts_curr_queue_size
                                + ". Total Transferred is " + total_transferred + ".";
                            m_logger.Debug(restartReason);

                            return RestartSRTS(restartReason);
                        }

                        string message;

                        // check queue for unraveling problem
                        if (m_queueFullCounter > 0) // queue is full
                        {
                            // Queue-full trace with the defaults (full threshold 10000, sample
                            // threshold 4): 10500 enters the state with counter 1, and new highs
                            // 11000, 12000 and 12500 bring it to 4 and send the warning. The test
                            // is equality, so the warning is sent once; a later 13000 makes the
                            // counter 5 and sends nothing.
                            if (srts_curr_queue_size > m_queueSizeHighWaterMark)
                            {
                                m_queueFullCounter++;
                                m_logger.Info("Queue is not draining. QueueSize:" + srts_curr_queue_size + " Counter: " + m_queueFullCounter);
                                if (m_queueFullCounter == m_sampleThreshold)
                                {
                                    message = ("Customer Vault Box Queue Warning."
                                            + SMTP_LINE_BREAK + StateDescription());

                                    m_logger.Info(message);
                                    LoggingComponent.error(message);
                                }

                                m_queueSizeHighWaterMark = srts_curr_queue_size;
                            }
                            else if (srts_curr_queue_size < m_queueFullThreshold)
                            {
                                // A sample at or below the high-water mark but not below the full
                                // threshold leaves the state unchanged; only a drop below the full
                                // threshold clears it.
                                m_queueFullCounter = 0;
                                m_queueSizeHighWaterMark = 0;
                                m_logger.Info("Queue drained to a safe level. QueueSize:" + srts_curr_queue_size);
                            }
                        }
                        else if (srts_curr_queue_size > m_queueFullThreshold)  // now we crossed to queue full level
                        {
                            // Entering the state needs a queue strictly above the full threshold,
                            // and leaving it needs one strictly below, so a queue of exactly 10000
                            // neither enters nor leaves.
                            m_queueFullCounter = 1;
                            m_queueSizeHighWaterMark = srts_curr_queue_size;
                            m_logger.Info("Queue is not draining. QueueSize:" + srts_curr_queue_size + " Counter: " + m_queueFullCounter);
                        }

                        // Updating recorded data
                        m_totalTransferred = total_transferred;
                        m_queueSize = srts_curr_queue_size;

                        // Queue warnings do not fail the sample; only a failed restart or an
                        // exception does.
                        return true;
                }
            }
            catch (Exception e)
            {
                m_logger.Warn("Unable to monitor transfer service", e);
                return false;
            }
        }

        /// <summary>
        /// Stops the service if needed, starts it and waits for Running, returning true only when
        /// all of that completes. The snapshot in the message is built before anything changes, so
        /// it shows the metrics that led to the restart.
        /// </summary>
        private bool RestartSRTS(string reason)
        {
            m_logger.Info("Restarting Transfer Service: " + reason);

            string message = "Customer Vault Box Restart Event."
                           + SMTP_LINE_BREAK + "Reason: " + reason
                           + SMTP_LINE_BREAK + StateDescription();
            // The finally block sends one notification per call, whether the restart succeeded or
            // failed.
            try
            {
                try
                {
                    // Uses the status from the caller's Refresh. StopPending waits up to ten
                    // minutes for Stopped; any other state that is not Stopped gets Stop and then
                    // an untimed wait.
                    switch (m_srts.Status)
                    {
                        case ServiceControllerStatus.StopPending:
                            m_srts.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(10));
                            break;

                        case ServiceControllerStatus.Stopped:
                            break;

                        default:
                            m_srts.Stop();
                            m_logger.Info("Waiting for service to stop");
                            m_srts.WaitForStatus(ServiceControllerStatus.Stopped);
                            break;
                    }

                    m_logger.Info("Service Stopped. Starting...");
                    m_srts.Start();
                    m_logger.Info("Waiting for service to start");
                    // If Running is not reached within ten minutes, WaitForStatus throws and the
                    // inner catch turns that into false.
                    m_srts.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(10));
                    m_logger.Info("Transfer Service Restarted");

                    // Reset counters
                    ResetHealthMetrics();
                    // Metrics are cleared only on success, so after a failed restart the next
                    // sample still compares against the old values.
                    message += "Restart Successful" + SMTP_LINE_BREAK;

                    return true;
                }
                catch (Exception e)
                {
                    // The failure text is appended before returning, so the finally block sends it
                    // with the notification.
                    var error = "RestartSRTS couldn't complete. " + e;
                    m_logger.Debug(error);
                    message += error + SMTP_LINE_BREAK;
                    return false;
                }
            }
            finally
            {
                // This has to be sent through the logger
                m_server.LogMessageToTELLERA(message);
            }
        }

        /// <summary>
        /// Releases the counters and the service controller before the base disposal.
        /// </summary>
        public override void Dispose()
        {
            if (m_counters != null)
            {
                m_counters.Dispose();
            }

            if (m_srts != null)
            {
                m_srts.Dispose();
            }

            base.Dispose();
        }
    }
}
