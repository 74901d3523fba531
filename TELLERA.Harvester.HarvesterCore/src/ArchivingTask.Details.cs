/*
 * Defines a serializable mail scan task state that hands a scan session state and retry count to
 * its base and can produce a clone of itself.
 */
using TELLERA.Components.Synchronization.MailScan;
using System;

namespace TELLERA.Harvester.HarvesterCore
{
    [Serializable()]
    public class ArchivingTaskState : MailScanTaskState
    {
        #region Constructors
        /// <summary>
        /// Starts with no scan session state and a retry count of 0.
        /// </summary>
        public ArchivingTaskState()
            : base(null, 0)
        { ; }
        public ArchivingTaskState(IMailScanSessionState scanState, int retryCount)
            : base(scanState, retryCount) 
        { ; }
        #endregion
        #region Overrides
        public override object Clone()
        {
            // The clone takes whatever CloneScanSessionState returns, plus the current RetryCount.
            return new ArchivingTaskState(CloneScanSessionState(), RetryCount);
        }
        #endregion
    }
}
