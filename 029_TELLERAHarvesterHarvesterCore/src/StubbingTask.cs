using System;

using TELLERA.Components;
using TELLERA.Components.Replication;
using TELLERA.Datacenter.Services;
using TELLERA.Datacenter.Utils;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Harvester.HarvesterCore.MessageMatch;
using System.ServiceModel;
using TELLERA.Utils;
using TELLERA.Utils.Collections;
using TELLERA.Components.Synchronization;
using log4net;



namespace TELLERA.Harvester.HarvesterCore
{
    /// <summary>
    /// Settings for the stubbing job; serializable so they can be saved with the task description
    /// and read back by the host process.
    /// </summary>
    [Serializable]
    public class StubbingTaskParameters : HarvesterTaskParameters
    {
        //magic constants
        private const int DEFAULT_SCAN_INTERVAL = 90; //90 days for search of user data;
        private const int DEFAULT_MAX_ITERATIONS = 8; // 8 batch size 

        /// <summary>
        /// Public so the parameterless StubbingTaskState can seed its first spin cycle date without
        /// a parameters instance.
        /// </summary>
        public const int DEFAULT_SPIN_CYCLE_INTERVAL_DAYS = 60;
        /// <summary>
        /// 1440 minutes is 24 hours, so by default the next cycle waits one day.
        /// </summary>
        const int NEXT_CYCLE_DELAY_MINUTES = 1440; //spin cycle delay 1 day

        int m_scanIntervalDays = DEFAULT_SCAN_INTERVAL;
        int m_scanMaxIterations = DEFAULT_MAX_ITERATIONS;
        int m_spinCycleIntervalDays = DEFAULT_SPIN_CYCLE_INTERVAL_DAYS;
        int m_nextCycleDelayMinutes = NEXT_CYCLE_DELAY_MINUTES;

        #region properities
        public int ScanIntervalDays
        {
            get { return m_scanIntervalDays; }
            set { m_scanIntervalDays = value; }
        }

        public int ScanMaxIterations
        {
            get { return m_scanMaxIterations; }
            set { m_scanMaxIterations = value; }
        }

        public int SpinCycleIntervalDays
        {
            get { return m_spinCycleIntervalDays; }
            set { m_spinCycleIntervalDays = value; }
        }

        public int NextCycleDelayMinutes
        {
            get { return m_nextCycleDelayMinutes; }
            set { m_nextCycleDelayMinutes = value; }
        }

        //hidden properties
        bool m_scanDeletedItems;
        /// <summary>
        /// Defaults to false, so deleted items are left out of the scan unless set.
        /// </summary>
        public bool ScanDeletedItems
        {
            get { return m_scanDeletedItems; }
            set { m_scanDeletedItems = value; }
        }
        #endregion properities
    }


    /// <summary>
    /// Saved job state for stubbing; carries the scan cycle, policy and next spin cycle time on top
    /// of the mail scan state.
    /// </summary>
    [Serializable]
    public class StubbingTaskState : MailScanTaskState
    {
        int m_policyID;
        ScanCycle m_cycle;
        DateTime m_nextSpinCycleTime;

        /// <summary>
        /// The lastSpinCycleTime argument is stored as the next spin cycle time, which is how Clone
        /// carries NextSpinCycleTime across unchanged.
        /// </summary>
        public StubbingTaskState(ScanCycle cycle, int policyID, IMailScanSessionState scanState, DateTime lastSpinCycleTime, int retryCount)
            : base(scanState, retryCount)
        {
            this.m_cycle = cycle;
            this.m_policyID = policyID;
            this.m_nextSpinCycleTime = lastSpinCycleTime;
        }

        /// <summary>
        /// Fresh state starts in the Stub cycle with policy -1 and no scan session state.
        /// </summary>
        public StubbingTaskState()
            : base(null, 0)
        {
            m_cycle = ScanCycle.Stub;
            m_policyID = -1;
            // Uses the default 60-day interval and the local clock, so a new state created on 1
            // March schedules its spin cycle for 30 April, whatever SpinCycleIntervalDays is set
            // to.
            m_nextSpinCycleTime = DateTime.Now.AddDays(StubbingTaskParameters.DEFAULT_SPIN_CYCLE_INTERVAL_DAYS);
        }

        public ScanCycle Cycle
        {
            get { return m_cycle; }
            set { m_cycle = value; }
        }

        public int PolicyID
        {
            get { return m_policyID; }
            set { m_policyID = value; }
        }

        public DateTime NextSpinCycleTime
        {
            get { return m_nextSpinCycleTime; }
            set { m_nextSpinCycleTime = value; }
        }

        /// <summary>
        /// Clone goes through CloneScanSessionState, so the clone's scan session state comes from
        /// that method rather than from this state's reference directly.
        /// </summary>
        public override object Clone()
        {
            return new StubbingTaskState(this.Cycle, this.PolicyID, CloneScanSessionState(), this.NextSpinCycleTime, this.RetryCount);
        }
    }
}
