/*
 * Converts a log entry, made of a numeric level and a text, to and from a raw message of type 512.
 * Its payload is the level in four bytes followed by the encoded text, and the parsing constructor
 * reads the same offsets that toRawMessage writes.
 */
using System;

namespace SinkMessaging.ValderaMessages
{
    public class LogMessage : AbstractValderaMessage
    {
        public const UInt32 TYPE = 512; //Type of log message

        private int m_level;
        private String m_message;

        public LogMessage(int level, String message)
        {
            m_level = level;
            m_message = message;
        }

        public LogMessage(RawMessage msg)
        {
            byte[] payload = msg.Payload;
            // The level round-trips through UInt32: a level of -1 is written as 4294967295, and
            // the unchecked cast back to int restores -1.
            m_level = (int)RawMessage.ReadInt(payload, 0);
            m_message = RawMessage.ReadString(payload, 4);
        }

        public int level
        {
            get
            {
                return m_level;
            }
        }

        public String message
        {
            get
            {
                return m_message;
            }
        }

        /**
         * Converts the message to the raw message.
         * @return converted raw message
         */
        public override RawMessage toRawMessage()
        {
            byte[] message = RawMessage.StringToBytes(m_message);

            byte[] payload = new byte[message.Length + 4];
            RawMessage.WriteInt(payload, 0, (UInt32)m_level);
            Array.Copy(message, 0, payload, 4, message.Length);

            return new RawMessage(TYPE, payload);
        }
    }
}
