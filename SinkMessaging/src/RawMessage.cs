using System;

namespace SinkMessaging
{
    /// <summary>
    /// Defines a SinkMessaging-protocol over-the-wire message.
    /// </summary>
    public class RawMessage
    {
        /// <summary>
        /// Allow message types of 0 - 2,048
        /// </summary>
        public const uint MIN_MESSAGE_TYPE = 0;

        /// <summary>
        /// Allow message types of 0 - 2,048
        /// </summary>
        public const uint MAX_MESSAGE_TYPE = 2048;

        /// <summary>
        /// For reading a new RawMessage. Allocates space for the 
        /// MessageType and payload, but not for the length because we already know it.
        /// </summary>
        /// <param name="type">The MessageType.</param>
        /// <param name="length">length of the message</param>
        public RawMessage(uint type, uint length)
        {
            MessageType = type;
            // Allocates the full payload at once; AddBytes then fills it until IsComplete is true.
            Payload = new byte[length];
            _bytesWritten = 0;
        }

        /// <summary>
        /// For writing a new RawMessage.
        /// </summary>
        /// <param name="type">The MessageType.</param>
        /// <param name="payload">The payload.</param>
        public RawMessage(uint type, byte[] payload)
        {
            MessageType = type;
            Payload = payload;
            // A payload given for writing counts as already full.
            _bytesWritten = payload.Length;
        }
        
        /// <summary>
        /// Add bytes to Payload
        /// </summary>
        /// <param name="dataSource">data source</param>
        /// <param name="offset">offset into data source</param>
        /// <param name="length">number of bytes</param>
        /// <returns>the number of bytes actually written</returns>
        public int AddBytes(byte[] dataSource, int offset, int length)
        {
            // Copies no more than the remaining space and returns the count, so the caller keeps
            // the extra bytes for the next message.
            int freeSpace = Payload.Length - _bytesWritten;
            int bytesToWrite = Math.Min(length, freeSpace);

            if (bytesToWrite > 0)
            {
                Array.Copy(dataSource, offset, Payload, _bytesWritten, bytesToWrite);
                _bytesWritten += bytesToWrite;
            }

            return bytesToWrite;
        }

        /// <summary>
        /// Reads an unsigned 4-byte value (stored big-endian of course)
        /// from a buffer and returns it as an uint.
        /// </summary>
        /// <param name="buffer">the buffer to read the value from</param>
        /// <param name="offset">the offset to start reading at</param>
        /// <returns></returns>
        public static uint ReadInt(byte[] buffer, int offset)
        {
            // Big-endian: bytes 00 00 02 03 read as 515.
            uint val = (uint)buffer[offset++] << 24;
            val |= (uint)buffer[offset++] << 16;
            val |= (uint)buffer[offset++] << 8;
            val |= (uint)buffer[offset];
            return val;
        }

        /// <summary>
        /// Writes an unsigned 4-byte value (big-endian of course) to a buffer.
        /// </summary>
        /// <param name="buffer">The buffer to write to.</param>
        /// <param name="offset">The offset to start writing at.</param>
        /// <param name="val">The value to write. NOTE: Must be 0 to 4,294,967,295.</param>
        public static void WriteInt(byte[] buffer, int offset, uint val)
        {
            buffer[offset++] = (byte)((val >> 24) & 0xff);
            buffer[offset++] = (byte)((val >> 16) & 0xff);
            buffer[offset++] = (byte)((val >> 8) & 0xff);
            buffer[offset] = (byte)(val & 0xff);
        }

        /// <summary>
        /// Read a 8-bit clean String from a buffer, but don't
        /// read past the first nul terminator.
        /// </summary>
        /// <param name="buffer">the buffer to read from</param>
        /// <param name="offset">the offset to start reading at</param>
        /// <returns>The String, or null if there was no nul terminator. The nul, if found, is not part of the String.</returns>
        public static String ReadString(byte[] buffer, int offset)
        {
            // Converted to a length from offset; -1 from IndexOf becomes negative and means no
            // terminator.
            int zeroIdx = IndexOf(0, buffer, offset) - offset;
            if (zeroIdx < 0)
                return null;
            char[] chars = new char[zeroIdx];
            for (int i = 0; i < zeroIdx; i++)
            {
                // Each byte maps straight to the char of the same code, 0 to 255, with no
                // encoding.
                chars[i] = (char) buffer[i + offset];
            }
            return new String(chars);
        }

        /// <summary>
        /// Finds the index of a byte in the given buffer.
        /// </summary>
        /// <param name="lookFor">The byte to search for.</param>
        /// <param name="buf">The buffer to search it.</param>
        /// <param name="offset">The offset to start searching.</param>
        /// <returns>Index in the buffer of the byte of interest, or -1 if not found.</returns>
        public static int IndexOf(byte lookFor, byte[] buf, int offset)
        {
            int maxIdx = buf.Length;
            for (int i = offset; i < maxIdx; i++)
            {
                if (lookFor == buf[i])
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Translates a String into an 8-bit-clean translation appropriate for over-the-wire messages
        /// and appends a nul terminator as required by protocol
        /// </summary>
        /// <param name="s">the String to translate</param>
        /// <returns></returns>
        public static byte[] StringToBytes(String s)
        {
            int len = s.Length;
            byte[] bytes = new byte[len + 1];
            //This performs an 8-bit-clean conversion of the String to a byte array.
            char[] characters = s.ToCharArray();
            for (int i = 0; i < len; i++)
            {
                // Only the low 8 bits of each char are kept, so chars above 255 lose data.
                bytes[i] = (byte)(characters[i]);
            }
            bytes[len] = 0;
            return bytes;
        }
        #region Getters/Setters
        /// <summary>
        /// Gets the type of the message.
        /// </summary>
        public uint MessageType { get; private set; }

        /// <summary>
        /// Gets the payload.
        /// </summary>
        public byte[] Payload { get; private set; }

        /// <summary>
        /// True once AddBytes has filled the whole payload.
        /// </summary>
        public bool IsComplete { get { return _bytesWritten == Payload.Length; } }
        #endregion
        #region Member Variables

        private int _bytesWritten;

        #endregion
    }
}
