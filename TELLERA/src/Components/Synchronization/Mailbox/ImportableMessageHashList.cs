/*
 * Collects MD5 digests for a message, in the order they are added. A digest is taken either of
 * text reduced to ASCII letters and digits or of a stream's content. ToString joins the digests as
 * comma-separated Base64 for logging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TELLERA.Components.Synchronization.Mailbox
{
    public class ImportableMessageHashList : IMessageHashList
    {
        private const int HASH_LIST_STRING_SIZE = 40;
        private readonly List<byte[]> _hashes = new List<byte[]>();

        #region Implementation of IMessageHashList

        public ICollection<byte[]> Hashes
        {
            get { return _hashes; }
        }

        #endregion

        public void AddHashOfString(string text)
        {
            // clean text
            StringBuilder cleanText = CleanText(text);

            // hash the clean text
            _hashes.Add(HashText(cleanText.ToString()));
        }

        /// <summary>
        /// Keeps only ASCII letters and digits, dropping spaces, punctuation and non-ASCII
        /// characters. For example, "Re: Hello, World!" becomes "ReHelloWorld", so texts that
        /// differ only in those characters hash alike.
        /// </summary>
        private static StringBuilder CleanText(string text)
        {
            StringBuilder clean = new StringBuilder();

            char letter;
            foreach (char t in text)
            {
                letter = t;
                if (((letter >= 'a') && (letter <= 'z')) || ((letter >= 'A') && (letter <= 'Z')) ||
                    ((letter >= '0') && (letter <= '9')))
                {
                    clean.Append(letter);
                }
            }
            return clean;
        }

        public void AddHashOfStream(Stream input)
        {
            // ComputeHash reads from the stream's current position to its end. The caller's
            // position therefore affects the digest, and the stream is left at its end.
            MD5 hasher = new MD5CryptoServiceProvider();
            _hashes.Add(hasher.ComputeHash(input));
        }

        public static byte[] HashText(string text)
        {
            ASCIIEncoding encoder = new ASCIIEncoding();
            MD5 hasher = new MD5CryptoServiceProvider();
            return hasher.ComputeHash(encoder.GetBytes(text));
        }

        public override string ToString()
        {
            // Each 16-byte MD5 digest is 24 Base64 characters, so 40 per hash is only an initial
            // capacity with room for separators.
            StringBuilder builder = new StringBuilder(HASH_LIST_STRING_SIZE * _hashes.Count);
            foreach (byte[] hash in _hashes)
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
