using System.IO;
using System.Text;

namespace TELLERA.Components.IO
{
    /// <summary>
    /// Stream helpers for reading replies of HTTP servers (BlackBerry push servers).
    /// </summary>
    public static class StreamUtils
    {
        /// <summary>
        /// Reads the stream as ASCII up to its end or maxChars characters, whichever comes first.
        /// </summary>
        public static string ReadLimitedAscii(Stream stream, int maxChars)
        {
            if (stream == null)
            {
                return string.Empty;
            }
            char[] buffer = new char[maxChars];
            int read = 0, count;
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            while (read < maxChars && (count = reader.Read(buffer, read, maxChars - read)) > 0)
            {
                read += count;
            }
            return new string(buffer, 0, read);
        }
    }
}
