/*
 * Converts a greeting, made of an implementation name and version, to and from a raw message of
 * type 256. Its payload is a fixed signature followed by the two encoded strings. toRawMessage
 * writes them in the same order that the parsing constructor reads them back.
 */
using System;

namespace SinkMessaging.ValderaMessages
{
    public class GreetingMessage : AbstractValderaMessage
    {
        public const UInt32 TYPE = 256; // Type of greeting message

        /// <summary>
        /// Every greeting payload starts with these bytes, and the parsing constructor rejects any
        /// payload whose first bytes differ.
        /// </summary>
        private static readonly byte[] SIGNATURE = {
            69,  // 'E'
            77,  // 'M'
            83,  // 'S'
            32,  // ' '
            85,  // 'U'
            83,  // 'S'
            80,  // 'P'
            83   // 'S'
        };  // Signature of greeting message payload

        private String m_valderaName;
        private String m_valderaVersion;

        /**
         * Creates the greeting message.
         * @param valderaName name of VALDERA implementation
         * @param valderaVersion version of VALDERA implementation
         */
        public GreetingMessage(String valderaName, String valderaVersion)
        {
            m_valderaName = valderaName;
            m_valderaVersion = valderaVersion;
        }

        public GreetingMessage(RawMessage msg)
        {
            byte[] payload = msg.Payload;
            byte[] msgSig = new byte[SIGNATURE.Length];
            // Array.Copy throws if the payload is shorter than the signature, so a truncated
            // message fails here before the comparison.
            Array.Copy(payload, 0, msgSig, 0, SIGNATURE.Length);
            if (!TELLERA.Utils.Collections.Algorithms.IsEqual(msgSig, SIGNATURE))
            {
                throw new ArgumentException("Can't create GreetingMessage: signature doesn't match expected.");
            }

            this.m_valderaName = RawMessage.ReadString(payload, SIGNATURE.Length);
            // The version offset assumes the encoded name takes its character count plus one byte;
            // for example, a 5-character name read at offset 8 puts the version at 8 + 5 + 1 = 14.
            this.m_valderaVersion = RawMessage.ReadString(payload, SIGNATURE.Length + m_valderaName.Length + 1);
        }

        public string valderaName
        {
            get
            {
                return m_valderaName;
            }
        }

        public string valderaVersion
        {
            get
            {
                return m_valderaVersion;
            }
        }

        /**
         * Converts the message to the raw message.
         * @return converted raw message
         */
        public override RawMessage toRawMessage()
        {
            var valderaName = RawMessage.StringToBytes(m_valderaName);
            var valderaVersion = RawMessage.StringToBytes(m_valderaVersion);
            // The payload is only the signature, name and version joined together, so any boundary
            // between the two strings comes from the bytes that StringToBytes returns.
            var payload = new byte[valderaName.Length + valderaVersion.Length + SIGNATURE.Length];
            Array.Copy(SIGNATURE, 0, payload, 0, SIGNATURE.Length);
            Array.Copy(valderaName, 0, payload, SIGNATURE.Length, valderaName.Length);
            Array.Copy(valderaVersion, 0, payload, SIGNATURE.Length + valderaName.Length, valderaVersion.Length);
            return new RawMessage(TYPE, payload);
        }
    }
}
