using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// Bound folders kept per mailbox and key (FolderCache).
    /// </summary>
    public interface IFolderCache
    {
        Folder GetFolder(string mailbox, string key);
        void PutFolder(string mailbox, string key, Folder folder);
        bool ContainsFolder(string mailbox, string key);
    }
}
