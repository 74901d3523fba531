/*
 * Carries only a rewrite-state version, encoded as a 4-byte payload of message type 0x0102 in both
 * directions.
 */
namespace SinkMessaging.ValderaMessages
{
    public class RewriteStateUpdateMessage : AbstractValderaMessage
    {
        public const uint TYPE = 0x0102;

        public RewriteStateUpdateMessage(int version)
        {
            m_version = version;
        }

        public RewriteStateUpdateMessage(RawMessage msg)
        {
            byte[] buf = msg.Payload;
            m_version = (int) RawMessage.ReadInt(buf, 0);
        }

        public int version
        {
            get { return m_version; }
        }

        public override RawMessage toRawMessage()
        {
            byte[] buf = new byte[4];
            RawMessage.WriteInt(buf, 0, (uint) m_version);
            return new RawMessage(TYPE, buf);
        }

        private int m_version;
    }
}
