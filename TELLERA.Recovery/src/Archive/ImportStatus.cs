namespace TELLERA.Recovery.Archive
{
    /// <summary>
    /// Import state of a mailbox (saved as its number in the status files: append new members).
    /// </summary>
    public enum ImportStatus
    {
        Ready,
        Importing,
        ImportedOk,
        ImportedWithErrors,
        ImportFailed,
        ImportCompleted,
        ImportCompletedWithErrors,
        DataNotAvailable,
        SourceMailboxMissing
    }
}
