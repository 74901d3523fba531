using System.Threading;

namespace TELLERA.Recovery.Archive
{
    /// <summary>
    /// An opened recovery archive's content: the users' archives, fetched chunk by chunk.
    /// </summary>
    public interface IArchiveImage
    {
        RSAPrivateKey PrivateKey { get; }

        IUserArchive GetUserArchive(MailboxDesc mailbox);

        IUserArchive GetUserArchiveChunk(MailboxDesc mailbox, string chunkId, CancellationToken ct);

        bool HasMoreChunks(MailboxDesc mailbox);

        string GetChunkHint(MailboxDesc mailbox);

        void SetChunkHint(MailboxDesc mailbox, string chunkHint);
    }
}
