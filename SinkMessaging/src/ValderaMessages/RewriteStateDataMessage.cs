/*
 * Converts a rewrite-state snapshot, a version plus a list of addresses, to and from a raw message
 * of type 0x0103. The payload holds a 4-byte version, then a 4-byte address count, then the
 * addresses back to back. Parsing checks the count against the payload size, walks the addresses
 * in order and lower-cases each one. Serialization writes the stored addresses unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using log4net;

namespace SinkMessaging.ValderaMessages
{
    public class RewriteStateDataMessage : AbstractValderaMessage
    {
        public const uint TYPE = 0x0103;
        
        public RewriteStateDataMessage(int version, IList addrs)
        {
            m_version = version;
            foreach (string addr in addrs)
            {
                m_addrs.Add(addr);
            }
        }

        /// <summary>
        /// Reading advances by each string's length plus one terminator byte, so one byte per
        /// character is assumed.
        /// </summary>
        public RewriteStateDataMessage(RawMessage msg)
        {
            byte[] buf = msg.Payload;
            m_version = (int) RawMessage.ReadInt(buf, 0);
            int count = (int) RawMessage.ReadInt(buf, 4);
            int offset = 8;
            // every address occupies at least its terminating byte
            if (count < 0 || count > buf.Length - offset)
            {
                throw new ArgumentException(string.Format("Rewrite state payload of {0} bytes cannot hold {1} addresses", buf.Length, count));
            }
            for(int i=0;i<count;i++)
            {
                // Stops with an error when the payload runs out before the declared number of
                // addresses has been read.
                if (offset >= buf.Length)
                {
                    throw new ArgumentException(string.Format("Rewrite state payload of {0} bytes ends before address {1} of {2}", buf.Length, i, count));
                }
                string str = RawMessage.ReadString(buf, offset);
                offset += str.Length + 1;
                // Lower-casing uses the current culture, so parsed addresses can differ in case
                // from those that were sent.
                m_addrs.Add(str.ToLower());
            }
        }

        private ILog s_logger = LogManager.GetLogger(typeof(RewriteStateDataMessage));
        
        public int version
        {
            get { return m_version; }
        }

        public IList<string> addresses
        {
            get { return m_addrs; }
        }

        /// <summary>
        /// The payload length is 8 plus the encoded length of every address, with the version and
        /// count written before the addresses are copied in.
        /// </summary>
        public override RawMessage toRawMessage()
        {
            IList bufs = new ArrayList(m_addrs.Count);
            int len = 0;
            foreach(string addr in m_addrs)
            {
                byte[] buf = RawMessage.StringToBytes(addr);
                bufs.Add(buf);
                len += buf.Length;
            }
            byte[] payload = new byte[len + 4 + 4];
            RawMessage.WriteInt(payload, 0, (uint) m_version);
            RawMessage.WriteInt(payload, 4, (uint) m_addrs.Count);
            
            int offset = 4+4;
            foreach(byte[] buf in bufs)
            {
                System.Array.Copy(buf, 0, payload, offset, buf.Length);
                offset += buf.Length;
            }
            
            return new RawMessage(TYPE, payload);
        }

        public void LogContents()
        {
            s_logger.Debug(string.Format("Version {0} with {1} addresses", m_version, m_addrs.Count));
            foreach (string s in m_addrs)
            {
                s_logger.Debug(string.Format("   {0}", s));
            }
        }
        
        private int m_version;
        private IList<string> m_addrs = new List<string>();
    }
}
