namespace TELLERA.FolderSync.Core
{
    /// <summary>
    /// How much of a user's kept folder sync data is dropped before the next sync, as the
    /// datacenter's processing state of the last payload asks.
    /// </summary>
    public enum FolderSyncDataResetMode
    {
        None,
        ResetFolderSyncDataErrorOnly,
        ResetFolderSyncDataFully
    }
}
