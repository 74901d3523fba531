/*
 * Holds a user to sync with its reset mode, datacenter sequence id and continue-sync flag.
 */
using TELLERA.Datacenter.Services.FolderSync;

namespace TELLERA.FolderSync.Core
{
    public class TELLERAUserToSync
    {
        public TELLERAFolderSyncUser FolderSyncUser;

        public FolderSyncDataResetMode FolderSyncDataResetMode;

        public int SequenceIdFromDatacenter;

        public bool ContinueSync;
    }
}
