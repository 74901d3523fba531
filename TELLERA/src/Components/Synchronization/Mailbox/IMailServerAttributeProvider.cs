namespace TELLERA.Components.Synchronization.Mailbox
{
    using TELLERA.Components.Mail;

    /// <summary>
    /// Provides the attributes of the mail server.
    /// </summary>
    public interface IMailServerAttributeProvider
    {
        /// <summary>
        /// Gives callers the server name and Version of the mail source.
        /// </summary>
        IMailServerAttribute MailServerAttribute { get; }
    }
}
