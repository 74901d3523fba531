namespace TELLERA.Recovery.Archive
{
    /// <summary>
    /// Journaling of a mailbox store or mailbox: to a journal mailbox, none, or as its parent.
    /// </summary>
    public enum JournalSetting
    {
        None,
        Mailbox,
        Inherit
    }
}
