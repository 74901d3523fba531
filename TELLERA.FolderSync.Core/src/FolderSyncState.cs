using TELLERA.Datacenter.Services.FolderSync;

namespace TELLERA.FolderSync.Core
{
    /// <summary>
    /// One folder of a user enabled for items sync, with the Exchange sync state its items sync
    /// resumes from.
    /// </summary>
    public class FolderSyncState
    {
        public string DisplayName;
        public string FolderId;
        public string FolderPath;
        public string ParentFolderId;
        public string EntryId;
        public string ParentEntryId;
        public string SyncState;
        public string LastSyncDateTime;

        public static FolderSyncState CreateNew(FolderHierarchySyncChange change, string folderPath)
        {
            return new FolderSyncState
            {
                DisplayName = change.DisplayName,
                FolderId = change.FolderId,
                FolderPath = folderPath,
                ParentFolderId = change.ParentFolderId,
                EntryId = change.EntryId,
                ParentEntryId = change.ParentEntryId
            };
        }
    }
}
