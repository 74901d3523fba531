using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TELLERA.Components.IO
{
    /// <summary>
    /// Copies one stream into another through a buffer and returns the number of bytes copied.
    /// </summary>
    public class StreamCopier
    {
        private const int DefaultBufferSize = 65536;

        private readonly int m_bufferSize;

        public StreamCopier() : this(DefaultBufferSize)
        {
        }

        public StreamCopier(int bufferSize)
        {
            m_bufferSize = bufferSize;
        }

        /// <summary>
        /// Copies until the input ends.
        /// </summary>
        public long Copy(Stream input, Stream output)
        {
            return CopyAndHash(input, output, long.MaxValue, null);
        }

        /// <summary>
        /// Copies at most count bytes, adding each to the hash when one is given; the hash is
        /// finished when the copy ends.
        /// </summary>
        public long CopyAndHash(Stream input, Stream output, long count, HashAlgorithm hash)
        {
            byte[] buffer = new byte[m_bufferSize];
            long copied = 0;
            int read;
            while (copied < count && (read = input.Read(buffer, 0, (int)Math.Min(buffer.Length, count - copied))) > 0)
            {
                output.Write(buffer, 0, read);
                if (hash != null)
                {
                    hash.TransformBlock(buffer, 0, read, null, 0);
                }
                copied += read;
            }
            if (hash != null)
            {
                hash.TransformFinalBlock(buffer, 0, 0);
            }
            return copied;
        }

        /// <summary>
        /// Copies the input line by line, keeping each line's own ending, and writes only the lines
        /// that lineFilter keeps; the filter sees a line without its ending. Bytes are taken as
        /// Latin-1, so every byte is copied unchanged.
        /// </summary>
        public static long Copy(Stream input, Stream output, int bufferSize, Func<string, bool> lineFilter)
        {
            Encoding latin1 = Encoding.GetEncoding(28591);
            StreamReader reader = new StreamReader(input, latin1, false, bufferSize);
            StringBuilder line = new StringBuilder();
            long written = 0;
            int c;
            do
            {
                c = reader.Read();
                if (c >= 0)
                {
                    line.Append((char)c);
                }
                if ((c == '\n' || c < 0) && line.Length > 0)
                {
                    string text = line.ToString();
                    if (lineFilter(text.TrimEnd('\r', '\n')))
                    {
                        byte[] bytes = latin1.GetBytes(text);
                        output.Write(bytes, 0, bytes.Length);
                        written += bytes.Length;
                    }
                    line.Length = 0;
                }
            } while (c >= 0);
            return written;
        }
    }
}
