/*
 * Describes a sink by its protocol version, machine name, running version and installed version.
 * It serializes to message type 0x0201 as a 4-byte protocol version followed by the three strings
 * back to back. Parsing reads the fields in the same order, placing each string after the previous
 * one's length plus one terminator byte. The write order and the read order must therefore stay
 * identical.
 */
using System;


namespace SinkMessaging.ValderaMessages
{
    public class SinkInfoMessage : AbstractValderaMessage
    {
        public const uint TYPE = 0x0201;

        public SinkInfoMessage(uint protocolVersion, string machineName,  string runningVersion, string installedVersion)
        {
            m_protocolVersion = protocolVersion;
            m_sinkMachineName = machineName;
            m_runningVersion = runningVersion;
            m_installedVersion = installedVersion;
        }

        public SinkInfoMessage(RawMessage msg)
        {
            byte[] buf = msg.Payload;
            m_protocolVersion = RawMessage.ReadInt(buf, 0);
            m_sinkMachineName = RawMessage.ReadString(buf, 4);
            // Offsets assume one byte per character plus a terminator, e.g. a 5-character name
            // puts the running version at 4 + 5 + 1 = 10.
            m_runningVersion = RawMessage.ReadString(buf, 4 + m_sinkMachineName.Length + 1);
            m_installedVersion = RawMessage.ReadString(buf, 4 + m_sinkMachineName.Length + 1 + m_runningVersion.Length + 1);
        }

        public uint protocolVersion
        {
            get { return m_protocolVersion; }
        }

        public string sinkMachineName
        {
            get { return m_sinkMachineName; }
        }

        public string runningVersion
        {
            get { return m_runningVersion; }
        }
        public string installedVersion
        {
            get { return m_installedVersion; }
        }

        public override RawMessage toRawMessage()
        {
            byte[] nameBuffer = RawMessage.StringToBytes(m_sinkMachineName);
            byte[] runningVersionBuffer = RawMessage.StringToBytes(m_runningVersion);
            byte[] installedVersionBuffer = RawMessage.StringToBytes(m_installedVersion);
            // The size is the 4-byte protocol version plus the three encoded strings, copied in
            // the order the parsing constructor reads them.
            byte[] buff = new byte[nameBuffer.Length + runningVersionBuffer.Length + installedVersionBuffer.Length + 4];
            RawMessage.WriteInt(buff, 0, m_protocolVersion);
            System.Array.Copy(nameBuffer, 0, buff, 4, nameBuffer.Length);
            System.Array.Copy(runningVersionBuffer, 0, buff, 4 + nameBuffer.Length, runningVersionBuffer.Length);
            System.Array.Copy(installedVersionBuffer, 0, buff, 4 + nameBuffer.Length + runningVersionBuffer.Length, installedVersionBuffer.Length);
            return new RawMessage(TYPE, buff);
        }

        private uint m_protocolVersion;
        private string m_sinkMachineName;
        private string m_runningVersion;
        private string m_installedVersion;
    }
}
