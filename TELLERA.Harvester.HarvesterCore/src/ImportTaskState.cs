/*
 * Serializable mail-scan import task state that hands a session state and retry count to its base
 * and clones as its own type.
 */
#region Using Directives

using System;

using TELLERA.Components.Synchronization.MailScan;

#endregion

namespace TELLERA.Harvester.HarvesterCore
{
    [Serializable]
    public class ImportTaskState : MailScanTaskState
    {
        public ImportTaskState()
            : base(null, 0)
        {
        }

        public ImportTaskState(IMailScanSessionState scanState, int retryCount)
            : base(scanState, retryCount)
        {
        }

        public override object Clone()
        {
            // Builds the copy from CloneScanSessionState's result and the current RetryCount, so
            // the clone stays an ImportTaskState.
            return new ImportTaskState(this.CloneScanSessionState(), RetryCount);
        }
    }
}
