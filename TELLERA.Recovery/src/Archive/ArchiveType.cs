namespace TELLERA.Recovery.Archive
{
    /// <summary>
    /// What a recovery archive holds: mailboxes, a discovery search, or a TELLERA or national XML export.
    /// </summary>
    public enum ArchiveType
    {
        MAILBOX,
        DISCOVERY,
        TELLERA,
        NATIONAL_XML
    }
}
