using System.Collections.Generic;
using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.StorageManagementUtil
{
    /// <summary>
    /// A report ProcessAccounts runs over one mailbox: Init, then Execute, then Result.
    /// </summary>
    public interface IMailboxReport
    {
        void Init(string userAccountSystemID, IMailboxSyncSession mailboxSession, List<MapiFolderInfo> folders);
        void Execute();
        object Result { get; }
    }
}
