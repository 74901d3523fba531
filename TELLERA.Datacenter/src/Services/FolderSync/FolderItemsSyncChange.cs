/*
 * Holds one folder's item-level sync result: identifying fields, sync flags and state, and a list
 * of item changes that the constructor starts empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TELLERA.Datacenter.Services.FolderSync
{
    public class FolderItemsSyncChange
    {
        public string DisplayName;
        public string FolderId;
        public bool FullSync;
        public bool MoreChangesAvailable;
        public string SyncDateTime;
        public string SyncState;

        public FolderItemsSyncChange()
        {
            ItemChangeList = new List<FolderItemSyncChange>();
        }

        public List<FolderItemSyncChange> ItemChangeList { get; set; }
    }
}
