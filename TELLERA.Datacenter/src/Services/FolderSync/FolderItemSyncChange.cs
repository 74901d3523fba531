/*
 * Holds one changed mail item as plain public string fields: the change kind, three identifiers
 * and the sent time.
 */
namespace TELLERA.Datacenter.Services.FolderSync
{
    public class FolderItemSyncChange
    {
        public string ChangeType;
        public string ItemId;
        public string EntryId;
        public string MessageId;
        public string SentDateTime;
    }
}
