using System;
using System.Text;

namespace TELLERA.EWS
{
    /// <summary>
    /// Converts binary values such as entry ids to and from their hexadecimal string form
    /// ("00000000A1..."), the form MAPI hands out and the mailbox services compare.
    /// </summary>
    public static class ConvertHelper
    {
        /// <summary>Null gives null.</summary>
        public static string ByteArrayToString(byte[] bytes)
        {
            if (bytes == null)
                return null;
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        public static byte[] ConvertByteArray(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }
    }
}
