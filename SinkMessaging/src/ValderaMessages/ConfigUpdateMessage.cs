/*
 * Holds a config version, a rewrite suffix and a list of VALDERA name, address and port entries,
 * and converts them to and from a RawMessage payload. The layout is a 4-byte version, the suffix
 * string, a 4-byte entry count, then for each entry a name string, an address string and a 4-byte
 * port. The RawMessage constructor and toRawMessage must keep this order. The decoder advances
 * Length + 1 bytes per string, so it assumes one byte per character plus one terminator, which
 * StringToBytes must produce.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using log4net;

namespace SinkMessaging.ValderaMessages
{
    public class ConfigUpdateMessage : AbstractValderaMessage
    {
        private int  m_configVersion;
        private string m_rewriteSuffix;
        private IList<ValderaInfo> m_valderaList = new List<ValderaInfo>();

        public  const uint TYPE = 257u;

        private log4net.ILog s_logger = log4net.LogManager.GetLogger(typeof(ConfigUpdateMessage));

        protected ConfigUpdateMessage()
            : base()
        { }

        /// <summary>
        /// Copies the entries into this message's own list, so later changes to the caller's list
        /// do not show here. A null list throws NullReferenceException.
        /// </summary>
        internal ConfigUpdateMessage(int cfgVersion, string rewriteSuffix, IList<ValderaInfo> valderaList)
        {
            m_configVersion = cfgVersion;
            m_rewriteSuffix = rewriteSuffix;
            foreach (ValderaInfo valdera in valderaList) {
                m_valderaList.Add(valdera);
            }
        }

        public ConfigUpdateMessage(RawMessage msg)
        {
            byte[] data = msg.Payload;
            m_configVersion = (int) RawMessage.ReadInt(data, 0);
            m_rewriteSuffix = RawMessage.ReadString(data, 4);
            // With suffix "abc", the suffix and its terminator fill bytes 4 to 7, so the count
            // starts at offset 8.
            int offset = 4 + m_rewriteSuffix.Length + 1;
            int ct     = (int) RawMessage.ReadInt(data, offset);
            offset += 4;

            // Each entry takes at least two string terminators and a port.
            if (ct > (data.Length - offset) / 6) {
                throw new ArgumentException("VALDERA count " + ct + " exceeds message payload length " + data.Length + ".");
            }

            for (int i = 0; i < ct; ++i ) {
                // Checks again for each entry, because non-empty names and addresses use more than
                // the 6-byte minimum.
                if (offset + 6 > data.Length) {
                    throw new ArgumentException("VALDERA entry " + i + " exceeds message payload length " + data.Length + ".");
                }
                string name = RawMessage.ReadString(data, offset);
                offset += name.Length + 1;
                string addr = RawMessage.ReadString(data, offset);
                offset += addr.Length + 1;
                int    port = (int) RawMessage.ReadInt(data, offset);
                offset += 4;

                m_valderaList.Add(new ValderaInfo(name, addr, port));
            }
        }

        public int ConfigVersion {
            get {
                return m_configVersion;
            }
            protected set {
                m_configVersion = value;
            }
        }

        public string RewriteSuffix {
            get {
                return m_rewriteSuffix;
            }
            protected set {
                m_rewriteSuffix = value;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy. ClientConfigData's constructor replaces the whole
        /// list through the protected setter.
        /// </summary>
        public IList<ValderaInfo> ValderaList {
            get {
                return m_valderaList;
            }
            protected set {
                m_valderaList = value;
            }
        }

        public override RawMessage toRawMessage()
        {
            byte[] suffixBytes = RawMessage.StringToBytes(m_rewriteSuffix);

            // This list accumulates buffers until the total message length is known.
            IList bufferList = new ArrayList(m_valderaList.Count * 3);

            // Extra length includes the config version and the ct
            // of Valdera structures.
            int      length = 4 + suffixBytes.Length + 4;

            // length counts each entry's bytes exactly as they are added to bufferList, so the
            // payload allocated below fits them all.
            foreach (ValderaInfo valdera in m_valderaList) {
                byte[] nameBytes = RawMessage.StringToBytes(valdera.name);
                bufferList.Add(nameBytes);
                length += nameBytes.Length;

                byte[] addrBytes = RawMessage.StringToBytes(valdera.address);
                bufferList.Add(addrBytes);
                length += addrBytes.Length;

                byte[] portBytes = new byte[4];
                RawMessage.WriteInt(portBytes, 0, (uint)valdera.port);
                bufferList.Add(portBytes);
                length += 4;
            }

            // At last we know the overall structure size, fill it in.
            byte[] payload = new byte[length];
            int offset = 0;
            // Writes fields in the order the RawMessage constructor reads them: version, suffix,
            // count, then the buffered name, address and port of each entry.
            RawMessage.WriteInt(payload, offset, (uint)m_configVersion);
            offset += 4;
            System.Array.Copy(suffixBytes, 0, payload, offset, suffixBytes.Length);
            offset += suffixBytes.Length;
            RawMessage.WriteInt(payload, offset, (uint)m_valderaList.Count);
            offset += 4;

            // Builds the whole buffer.
            foreach (byte[] buf in bufferList) {
                System.Array.Copy(buf, 0, payload, offset, buf.Length);
                offset += buf.Length;
            }

            return new RawMessage(TYPE, payload);
        }

        /// <summary>
        /// Writes at Debug level only and leaves the message unchanged.
        /// </summary>
        public void LogContents() {
            s_logger.Debug( string.Format("New config:version={0}, rewriteSuffix={1}",
                m_configVersion, m_rewriteSuffix));
            foreach (ValderaInfo info in m_valderaList) {
                s_logger.Debug( string.Format("     {0} ({1}:{2})", info.name, info.address, info.port));
            }
        }

    }

}
