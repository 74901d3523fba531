/*
 * Tracks on a timer whether a ManualRetention task in the Harvester is still running. Each tick
 * opens a new Harvester client, fetches the active task's token, and then reads that task's
 * status. A failed client initialization, no active task or any exception yields false.
 */
using TELLERA.Harvester.HarvesterCore.Client;
using log4net;
using System;

namespace TELLERA.VaultBoxMonitor.Core
{
    /// <summary>
    /// Reports true only while a ManualRetention task exists and its status is Pending (not finished).
    /// </summary>
    internal class ManualRetentionTaskMonitor : SelfClockedMonitor
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof (ManualRetentionTaskMonitor));

        public ManualRetentionTaskMonitor(VaultBoxMonitorServer server)
            : base("User Classification Task", server)
        {
            // Sampling starts 71 seconds after construction and repeats every 600 seconds. Until
            // the first tick, CurrentValue is false.
            StartTimer(71, 600);
        }

        protected override bool ReadCurrentValue()
        {
            try
            {
                using (HarvesterClient client = new HarvesterClient())
                {
                    if (!client.Initialize())
                    {
                        s_logger.Debug("Unable to initialize Harvester client");
                        return false;
                    }
                    string taskToken = client.TaskManager.GetActiveTask("ManualRetention");
                    if (String.IsNullOrEmpty(taskToken))
                    {
                        s_logger.Debug("No active user classification task");
                        return false;
                    }
                    var status = client.TaskManager.GetTaskStatus(taskToken);
                    // A null status or any completion other than Pending gives false.
                    return (status != null)
                        && (status.Completion == Harvester.HarvesterCore.TaskStatus.CompletionStatus.Pending);
                }
            }
            catch (Exception ex)
            {
                // The exception is caught here, so the timer callback sees a plain false. It is
                // not reported to the server as unhandled.
                s_logger.Warn("Unable to monitor user classification task", ex);
                return false;
            }
        }
    }
}
