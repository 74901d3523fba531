/*
 * Carries the mailbox user, date range and scan type for a mailbox scan event. Unlike
 * MailboxChangingEventArgs, it derives from plain EventArgs, so handlers cannot cancel through it.
 * All three values are fixed at construction and read-only.
 */
using System;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Components.Utils;

namespace TELLERA.Components.Synchronization
{
    public class MailboxScanEventArgs : EventArgs
    {
        private readonly MailScanUser m_user;
        private readonly Range<DateTime> m_dateRange;
        private readonly MailScanType m_scanType;

        public MailboxScanEventArgs(MailScanUser mailbox, Range<DateTime> dateRange, MailScanType scanType)
        {
            // A null mailbox throws ArgumentNullException; the range and scan type are stored
            // without checks.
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
            get
            {
                return m_user;
            }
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
