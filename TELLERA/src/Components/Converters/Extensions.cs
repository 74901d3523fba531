/*
 * Converts between a Guid and a 32-character hex string whose characters are reordered relative to
 * the standard hyphenated form. FromMemoryStyle reverses the characters of each of the first three
 * groups and swaps adjacent character pairs in the last two groups. ToMemoryStyle takes the hex
 * text of the Guid's byte array from Hex.ToString and swaps each adjacent pair among its first 32
 * characters. Both methods index fixed positions, so input shorter than 32 characters throws
 * IndexOutOfRangeException.
 */
using System;
using System.Text;

namespace TELLERA.Components.Converters
{
    public static class Extensions
    {
        /// <summary>
        /// If memoryStyleGuid is null this will throw a null reference exception.
        /// </summary>
        public static Guid FromMemoryStyle(this string memoryStyleGuid)
        {
            // An empty string is rejected here with the same NullReferenceException as null.
            if (string.IsNullOrEmpty(memoryStyleGuid))
            {
                throw new NullReferenceException("The FromMemoryStyle function requires a non-null String to function.");
            }

            // Builds the braced, hyphenated text that the Guid constructor parses; e.g.
            // "0123456789abcdef0123456789abcdef" becomes "{76543210-ba98-fedc-1032-547698badcfe}".
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("{");

            // The first three groups are copied with their characters fully reversed: 0..7 gives
            // eight characters, 8..11 gives four and 12..15 gives four.
            stringBuilder.Append(memoryStyleGuid[7]);
            stringBuilder.Append(memoryStyleGuid[6]);
            stringBuilder.Append(memoryStyleGuid[5]);
            stringBuilder.Append(memoryStyleGuid[4]);
            stringBuilder.Append(memoryStyleGuid[3]);
            stringBuilder.Append(memoryStyleGuid[2]);
            stringBuilder.Append(memoryStyleGuid[1]);
            stringBuilder.Append(memoryStyleGuid[0]);

            stringBuilder.Append("-");
            stringBuilder.Append(memoryStyleGuid[11]);
            stringBuilder.Append(memoryStyleGuid[10]);
            stringBuilder.Append(memoryStyleGuid[9]);
            stringBuilder.Append(memoryStyleGuid[8]);

            stringBuilder.Append("-");
            stringBuilder.Append(memoryStyleGuid[15]);
            stringBuilder.Append(memoryStyleGuid[14]);
            stringBuilder.Append(memoryStyleGuid[13]);
            stringBuilder.Append(memoryStyleGuid[12]);

            stringBuilder.Append("-");
            // From here on, the two characters of each pair swap places while the pairs keep their
            // order, e.g. 16..19 "0123" becomes "1032".
            stringBuilder.Append(memoryStyleGuid[17]);
            stringBuilder.Append(memoryStyleGuid[16]);
            stringBuilder.Append(memoryStyleGuid[19]);
            stringBuilder.Append(memoryStyleGuid[18]);

            stringBuilder.Append("-");
            stringBuilder.Append(memoryStyleGuid[21]);
            stringBuilder.Append(memoryStyleGuid[20]);
            stringBuilder.Append(memoryStyleGuid[23]);
            stringBuilder.Append(memoryStyleGuid[22]);
            stringBuilder.Append(memoryStyleGuid[25]);
            stringBuilder.Append(memoryStyleGuid[24]);
            stringBuilder.Append(memoryStyleGuid[27]);
            stringBuilder.Append(memoryStyleGuid[26]);
            stringBuilder.Append(memoryStyleGuid[29]);
            stringBuilder.Append(memoryStyleGuid[28]);
            stringBuilder.Append(memoryStyleGuid[31]);
            stringBuilder.Append(memoryStyleGuid[30]);

            stringBuilder.Append("}");

            // Writes the rebuilt text to the console on every call before parsing it.
            Console.WriteLine(@"Resulting Guid: {0}", stringBuilder.ToString());
            return new Guid(stringBuilder.ToString());
        }

        public static string ToMemoryStyle(this Guid originalGuid)
        {
            // Only the first 32 characters of this text are read, each adjacent pair in swapped
            // order, so "0123..." becomes "1032..."; the text is also written to the console.
            string guid = Hex.ToString(originalGuid.ToByteArray());
            Console.WriteLine(@"guidString = ""{0}""", guid);

            var stringBuilder = new StringBuilder(32);

            stringBuilder.Append(guid[1]);
            stringBuilder.Append(guid[0]);
            stringBuilder.Append(guid[3]);
            stringBuilder.Append(guid[2]);
            stringBuilder.Append(guid[5]);
            stringBuilder.Append(guid[4]);
            stringBuilder.Append(guid[7]);
            stringBuilder.Append(guid[6]);
            stringBuilder.Append(guid[9]);
            stringBuilder.Append(guid[8]);
            stringBuilder.Append(guid[11]);
            stringBuilder.Append(guid[10]);
            stringBuilder.Append(guid[13]);
            stringBuilder.Append(guid[12]);
            stringBuilder.Append(guid[15]);
            stringBuilder.Append(guid[14]);
            stringBuilder.Append(guid[17]);
            stringBuilder.Append(guid[16]);
            stringBuilder.Append(guid[19]);
            stringBuilder.Append(guid[18]);
            stringBuilder.Append(guid[21]);
            stringBuilder.Append(guid[20]);
            stringBuilder.Append(guid[23]);
            stringBuilder.Append(guid[22]);
            stringBuilder.Append(guid[25]);
            stringBuilder.Append(guid[24]);
            stringBuilder.Append(guid[27]);
            stringBuilder.Append(guid[26]);
            stringBuilder.Append(guid[29]);
            stringBuilder.Append(guid[28]);
            stringBuilder.Append(guid[31]);
            stringBuilder.Append(guid[30]);

            // The result has no braces or hyphens and is always 32 characters long.
            return stringBuilder.ToString();
        }
    }
}
