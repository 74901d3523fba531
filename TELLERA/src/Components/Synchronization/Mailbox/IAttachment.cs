namespace TELLERA.Components.Synchronization.Mailbox
{
    /// <summary>
    /// An attachment of a mail message.
    /// </summary>
    public interface IAttachment
    {
        void SaveToFile(string fileName);
        /// <summary>
        /// Check IsMessage before treating an attachment as a message.
        /// </summary>
        IMailMessage GetAsMessage();
        bool IsMessage { get; }
        string MimeType { get; }
        string Name { get; }
        StubStatus StubbingStatus();
        string StubbingHash { get; }
    }
}
