using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TELLERA.Components.Synchronization.Mailbox
{
    /// <summary>
    /// Keyed attachment hashes; the order of Hashes follows the dictionary and is not guaranteed.
    /// </summary>
    public class StubbableMessageHashList : IMessageHashList
    {
        private const int HASH_LIST_STRING_SIZE = 40;
        
        /// <summary>
        /// The key references the hashed item, the value is the MD5 hash of its data.
        /// </summary>
        private Dictionary<string, byte[]> m_attachmentHashTable = new Dictionary<string, byte[]>();

        public ICollection<byte[]> Hashes
        {
            get { return m_attachmentHashTable.Values; }
        }

        // Hash stream with its reference key and then stored it into table
        public void AddHashOfStream(String key, Stream input)
        {
            // Dictionary.Add throws on a duplicate or null key, so each key can be hashed only
            // once.
            this.AttachmentHashTable.Add(key, new MD5CryptoServiceProvider().ComputeHash(input));
        }

        public Dictionary<string, byte[]> AttachmentHashTable
        {
            get { return m_attachmentHashTable; }
        }

        public override String ToString()
        {
            // Same comma-separated Base64 format as ImportableMessageHashList, so the two can be
            // compared as text.
            ICollection<byte[]> hashes = m_attachmentHashTable.Values;

            StringBuilder builder = new StringBuilder(HASH_LIST_STRING_SIZE * hashes.Count);
            foreach (byte[] hash in hashes)
            {
                if (builder.Length != 0)
                {
                    builder.Append(',');
                }
                builder.Append(Convert.ToBase64String(hash));
            }
            return builder.ToString();
        }
    }
}
