namespace TELLERA.Components.Synchronization.Mailbox
{
    /// <summary>
    /// A mail message that can be marked as archived.
    /// </summary>
    public interface IArchivableMessage : IMailMessage
    {
        /// <summary>
        /// WasMarkedAsArchived lets callers skip messages that were already marked.
        /// </summary>
        void MarkAsArchived();
        bool WasMarkedAsArchived();
    }
}
