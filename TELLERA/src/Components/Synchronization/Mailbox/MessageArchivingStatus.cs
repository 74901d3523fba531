namespace TELLERA.Components.Synchronization.Mailbox
{
    /// <summary>
    /// Archiving mark of a message (IArchivableMessage): a message without the mark reads as not
    /// archived.
    /// </summary>
    public enum MessageArchivingStatus
    {
        NotArchived = 0,
        Archived = 1,
    }
}
