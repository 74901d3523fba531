/*
 * Carries the mailbox user, date range and scan type for an event raised before a mailbox changes.
 * Because it derives from CancelEventArgs, a handler can set Cancel for the raiser to read.
 */
using System;
using System.ComponentModel;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Components.Utils;

namespace TELLERA.Components.Synchronization
{
    public class MailboxChangingEventArgs : CancelEventArgs
    {
        private readonly MailScanType m_scanType;
        private readonly Range<DateTime> m_dateRange;
        private readonly MailScanUser m_user;

        public MailboxChangingEventArgs(MailScanUser mailbox, Range<DateTime> dateRange, MailScanType scanType)
        {
            // A null mailbox throws ArgumentNullException; the range and scan type are stored as
            // given.
            if (mailbox == null)
            {
                throw new ArgumentNullException("mailbox");
            }

            this.m_user = mailbox;
            this.m_dateRange = dateRange;
            this.m_scanType = scanType;
        }

        public MailScanUser User
        {
            get { return m_user; }
        }

        public Range<DateTime> DateRange
        {
            get { return m_dateRange; }
        }

        public MailScanType ScanType
        {
            get { return m_scanType; }
        }
    }
}
