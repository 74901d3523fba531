using System;

using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.Components.Synchronization.MailScan
{
    /// <summary>
    /// Location of a stubbed message, given as a partition id and a storage id.
    /// </summary>
    public class StubbedMessageInfo
    {
        public StubbedMessageInfo(int partitionId, long messageId)
        {
            m_partitionId = partitionId;
            // The messageId argument is stored as StorageId.
            m_storageId = messageId;
        }

        public int PartitionId
        {
            get { return m_partitionId; }
        }

        public long StorageId
        {
            get { return m_storageId; }
        }

        private int m_partitionId;
        private long m_storageId;
    }

    /// <summary>
    /// A stubbed message returned by a mail scan.
    /// </summary>
    /// <remarks>
    /// Exchange server locks these locations to the email address assigned at the time of
    /// the stubbing.  Even if a mail address is changed in Active Directory, this location
    /// is still the original Exchange mailbox.
    /// </remarks>
    public class StubbedMessageItem : StubbedMessageInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StubbedMessageItem" /> class.
        /// </summary>
        public StubbedMessageItem(MailScanUser user, int partitionId, long messageId)
            : base(partitionId,messageId)
        {
            // The user is stored without a null check.
            m_user = user;
        }

        /// <summary>
        /// The user object for this message item.
        /// </summary>
        public MailScanUser User
        {
            get { return m_user; }
        }


        #region Member Variables

        private MailScanUser m_user;
        #endregion
    }

    /// <summary>
    /// A stubbed message returned by a mail scan.
    /// </summary>
    /// <remarks>
    /// Exchange server locks these locations to the email address assigned at the time of
    /// the stubbing.  Even if a mail address is changed in Active Directory, this location
    /// is still the original Exchange mailbox.
    /// </remarks>
    public class StubbableMessageItem : StubbedMessageItem, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StubbableMessageItem" /> class.
        /// </summary>
        public StubbableMessageItem(MailScanUser user, int partitionId, long messageId, IMailMessageStubbable message)
            : base(user,partitionId,messageId)
        {
            // The message is owned by this item and released in Dispose.
            m_message = message;
        }

        /// <summary>
        /// Object containing the MAPI message that can be stubbed.
        /// </summary>
        public IMailMessage Message
        {
            get { return m_message; }
        }

        /// <summary>
        /// Perform necessary cleanup.
        /// </summary>
        public void Dispose()
        {
            // Setting the field to null makes repeated Dispose calls do nothing.
            if (m_message != null)
            {
                m_message.Dispose();
                m_message = null;
            }
        }


        #region Member Variables

        private IMailMessage m_message;
        #endregion
    }
}
