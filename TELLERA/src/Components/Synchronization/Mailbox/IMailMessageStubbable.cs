/*
 * Adds stubbing to a mail message: status, identity, hashing with attachment and embedded
 * thresholds, stubbing into a partition and storage id, and unstubbing from a string map.
 * StubAttachments takes the same two thresholds plus a StubbableMessageHashCriteria, the type
 * CalculateStubbableHashes returns, and yields a list of longs.
 */
namespace TELLERA.Components.Synchronization.Mailbox
{
    using System.Collections.Generic;

    /// <summary>
    /// A mail message whose attachments can be stubbed and unstubbed.
    /// </summary>
    public interface IMailMessageStubbable : IMailMessage
    {
        StubStatus StubbingStatus { get; }
        bool KeepLocal { get; }
        bool IsStubbableMessageType { get; }
        TELLERA.Components.Synchronization.MailScan.StubbedMessageInfo GetStubIdentity { get; }
        StubbableMessageHashCriteria CalculateStubbableHashes(int attachThreshold, int embeddedThreshold, bool recurseEmbeddedMessages);
        IList<long> StubAttachments(int partitionID, long storageID, int attachThreshold, int embeddedThreshold, string server, StubbableMessageHashCriteria hashes);
        UnstubResult UnstubAttachments(IDictionary<string, string> files);
        bool MigrateStubbing();
    }
}
