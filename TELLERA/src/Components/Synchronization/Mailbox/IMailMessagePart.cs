namespace TELLERA.Components.Synchronization.Mailbox
{
    using System;
    using System.Collections;
    using System.IO;

    /// <summary>
    /// A MIME part of a mail message.
    /// </summary>
    public interface IMailMessagePart : IDisposable
    {
        string MimeType { get; }
        /// <summary>
        /// Holds child parts, so the part tree is walked recursively from RootPart.
        /// </summary>
        IList MessageParts { get; }
        string FileName { get; }
        string ContentId { get; }
        Stream GetContentStream();
    }
}
