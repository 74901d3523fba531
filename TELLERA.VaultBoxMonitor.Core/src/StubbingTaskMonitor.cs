/*
 * Reports on the monitor's own timer whether a stubbing task is active and still pending, by
 * asking a Harvester client. A new client is created and disposed on each read. Every failure path
 * returns false: client initialization, no active task, a null status and any exception.
 */
namespace TELLERA.VaultBoxMonitor.Core
{
    using System;
    using TELLERA.Harvester.HarvesterCore;
    using TELLERA.Harvester.HarvesterCore.Client;
    using log4net;

    internal class StubbingTaskMonitor : SelfClockedMonitor
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(StubbingTaskMonitor));

        public StubbingTaskMonitor(VaultBoxMonitorServer server)
            : base("Stubbing Task", server)
        {
            // Check task status every 10 minutes (starting in 1 minute)
            StartTimer(60, 600);
        }

        protected override bool ReadCurrentValue()
        {
            try
            {
                // The client is built for each sample and released by the using block even on an
                // early return, so no connection state is kept between samples.
                using (HarvesterClient harvester = new HarvesterClient())
                {
                    if (!harvester.Initialize())
                    {
                        s_logger.Debug("Unable to initialize Harvester client");
                        return false;
                    }

                    string taskId = harvester.TaskManager.GetActiveTask("Stubbing");
                    // An empty or null task id leaves nothing to inspect, so the check fails
                    // without querying the task status.
                    if (string.IsNullOrEmpty(taskId))
                    {
                        s_logger.Debug("No active stubbing task");
                        return false;
                    }

                    TaskStatus status = harvester.TaskManager.GetTaskStatus(taskId);
                    // A null status or any completion state other than Pending counts as not
                    // healthy.
                    return status != null && status.Completion == TaskStatus.CompletionStatus.Pending;
                }
            }
            catch (Exception e)
            {
                s_logger.Warn("Unable to monitor stubbing task", e);
                return false;
            }
        }
    }
}
