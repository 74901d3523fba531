namespace TELLERA.Components.Synchronization.MailScan
{
    using System;
    using System.Collections.Generic;

    using TELLERA.Datacenter.Legacy.DirectoryService;

    /// <summary>
    /// UserList is the full set to scan and CurrentUser is the one in progress. Subscribers follow
    /// the scan through the events below, and MailboxError covers failures inside one mailbox.
    /// </summary>
    public interface IMailScanMailboxService
    {
        #region Properities

        /// <summary>
        /// this list contains the mailboxinfo for each user that should be scanned.
        /// </summary>
        List<MailScanUser> UserList { get; }

        /// <summary>
        /// this is the current mailbox being processed
        /// </summary>
        MailScanUser CurrentUser { get; }

        #endregion

        #region Events

        /// <summary>
        /// the scan framework fires this event just before opening the current mailbox. The active mailbox property is not
        /// yet set and it will not be until after the event fires.
        /// </summary>
        event EventHandler<MailboxChangingEventArgs> MailboxChanging;

        /// <summary>
        /// the scan framework fires this event after ALL the folders in the current mailbox have been processed.  
        /// </summary>
        event EventHandler<MailboxScanEventArgs> MailboxChanged;

        /// <summary>
        /// the scan framework fires this event after all the mailboxes in the UserList have been scanned.
        /// </summary>
        event EventHandler<MailboxScanEventArgs> MailboxFinished;

        /// <summary>
        /// the scan framework fires this event after the current mailbox has been closed.
        /// </summary>
        event EventHandler<MailboxScanEventArgs> MailboxClosed;

        /// <summary>
        /// the scan framework fires this event when an exception occurs within a mailbox processing.
        /// </summary>
        event EventHandler<MailboxErrorEventArgs> MailboxError;

        #endregion
    }
}
