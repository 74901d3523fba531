/*
 * Declares a read-only, disposable mail message: recipients as untyped lists, sender addresses,
 * flags, bodies, times and headers, a MIME part tree from RootPart, and its attachments.
 * WriteMimeMessage writes the whole message as MIME into a caller's stream.
 */
namespace TELLERA.Components.Synchronization.Mailbox
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// A mail message read from a mailbox.
    /// </summary>
    public interface IMailMessage : IDisposable, IServiceProvider
    {
        IList To { get; }
        IList CC { get; }
        IList BCC { get; }
        Address From { get; }
        string FromUserName { get; }
        Address Sender { get; }
        Address ReplyTo { get; }
        Importance Importance { get; }
        Sensitivity Sensitivity { get; }
        string Subject { get; }
        string BodyText { get; }
        string HTMLBodyText { get; }
        string BodyCharset { get; }
        DateTime TimeSent { get; }
        DateTime TimeReceived { get; }
        string AllHeaders { get; }
        bool IsRead { get; }
        bool IsRepliedTo { get; }
        bool IsFlagged { get; }
        bool IsForwarded { get; }
        bool IsSMIMEMessage { get; }
        IMailMessagePart RootPart { get; }
        IEnumerable<IAttachment> Attachments { get; }
        void WriteMimeMessage(Stream stream);
        string UniqueID { get; }
        string SMTPID { get; }
        /// <summary>
        /// Returns a new hash criteria object, whereas AddKeysToHash adds this message's keys to
        /// one the caller passes in.
        /// </summary>
        MessageHashCriteria CalculateHash();
        void AddKeysToHash(MessageHashCriteria hash);
    }
}
