namespace TELLERA.Components.Replication
{
    using System.IO;

    /// <summary>
    /// One replicated message as the transfer service sends it: its index file and its encrypted
    /// (compressed) data file.
    /// </summary>
    public class ReplicationFileSet
    {
        public ReplicationFileSet(string indexFileName, string encryptedFileName)
        {
            IndexFileName = indexFileName;
            EncryptedFileName = encryptedFileName;
        }

        public string IndexFileName { get; private set; }

        public string EncryptedFileName { get; private set; }

        /// <summary>
        /// Bytes of both files, as counted against the bandwidth limit.
        /// </summary>
        public long TotalSize
        {
            get { return new FileInfo(IndexFileName).Length + new FileInfo(EncryptedFileName).Length; }
        }
    }
}
