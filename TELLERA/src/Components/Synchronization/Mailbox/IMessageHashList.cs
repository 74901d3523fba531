namespace TELLERA.Components.Synchronization.Mailbox
{
    using System.Collections.Generic;

    /// <summary>
    /// A collection of message hashes.
    /// </summary>
    public interface IMessageHashList
    {
        /// <summary>
        /// Each hash is a raw byte[], and arrays compare by reference, so compare their contents
        /// instead.
        /// </summary>
        ICollection<byte[]> Hashes { get; }
    }
}
