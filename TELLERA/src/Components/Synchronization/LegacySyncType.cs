namespace TELLERA.Components.Synchronization
{
    /// <summary>
    /// Data type numbers of the Datacenter's sync calls (BeginDataSend, FinishDataSend,
    /// GetSyncStatus) for the kinds sent by the contact sync. Directory (0), calendar (2) and
    /// distribution lists (5) are passed as numbers by their tasks.
    /// </summary>
    public enum LegacySyncType
    {
        Contacts = 1,
        PDLs = 4,
    }
}
