#region Using Directives

using System;

using TELLERA.Components.Synchronization.MailScan;

#endregion

namespace TELLERA.Harvester.HarvesterCore
{
    /// <summary>
    /// Saved progress of a mail scan task: the scan session's own state and the retries since the
    /// last success. Each task's state derives from it and clones into its own type.
    /// </summary>
    [Serializable]
    public abstract class MailScanTaskState : ICloneable
    {
        protected MailScanTaskState(IMailScanSessionState scanState, int retryCount)
        {
            ScanSessionState = scanState;
            RetryCount = retryCount;
        }

        public IMailScanSessionState ScanSessionState { get; set; }

        public int RetryCount { get; set; }

        /// <summary>
        /// A session state that cannot be cloned is shared with the copy.
        /// </summary>
        protected IMailScanSessionState CloneScanSessionState()
        {
            ICloneable cloneable = ScanSessionState as ICloneable;
            return cloneable != null ? (IMailScanSessionState)cloneable.Clone() : ScanSessionState;
        }

        public abstract object Clone();
    }
}
