/*
 * The account's system ID, its open mailbox session and its folder list, which every report reads.
 * Init only stores the three references; RunReport calls Init, then Execute, then reads Result,
 * and the session is disposed by its caller.
 */
using System.Collections.Generic;
using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.StorageManagementUtil
{
    public abstract class BaseMailboxReport : IMailboxReport
    {
        protected string _userAccountSystemID;
        protected IMailboxSyncSession _mailboxSession;
        protected List<MapiFolderInfo> _folders;

        abstract public void Execute();

        abstract public object Result
        {
            get;
        }

        public void Init(string userAccountSystemID, IMailboxSyncSession mailboxSession, List<MapiFolderInfo> folders)
        {
            _userAccountSystemID = userAccountSystemID;
            _mailboxSession = mailboxSession;
            _folders = folders;
        }
    }
}
