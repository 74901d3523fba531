/*
 * Carries the exception raised while scanning one mailbox, together with a Response that handlers
 * can set to tell the scanner how to continue.
 */
using System;

using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Components.Utils;


namespace TELLERA.Components.Synchronization
{
    /// <summary>
    /// Arguments for the scanner mailbox error event.
    /// </summary>
    public class MailboxErrorEventArgs : MailboxScanEventArgs
    {
        private Exception m_exception;
        /// <summary>
        /// Handlers that leave Response untouched get EndMailbox.
        /// </summary>
        private MailScanIterationStep m_response = MailScanIterationStep.EndMailbox;

        public MailboxErrorEventArgs(MailScanUser mailbox, Range<DateTime> scanRange, MailScanType scanType, Exception exception)
            : base(mailbox, scanRange, scanType)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }
            m_exception = exception;
        }

        public Exception Exception { get { return m_exception; } }

        public MailScanIterationStep Response { get { return m_response; } set { m_response = value; } }
    }
}
