namespace TELLERA.Recovery.Archive
{
    /// <summary>
    /// Layout of a recovery archive's index, found from its header.
    /// </summary>
    public enum ArchiveFormat
    {
        UNKNOWN,
        RECOVERY_ARCHIVE_25,
        RECOVERY_ARCHIVE_55,
        RECOVERY_ARCHIVE_60,
        PST
    }
}
