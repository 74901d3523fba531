/*
 * Carries one reply code, don't send, send or try later, as a 4-byte payload of message type
 * 0x0202.
 */
namespace SinkMessaging.ValderaMessages
{
    public class RewriteStateResponseMessage : AbstractValderaMessage
    {
        public const uint TYPE = 0x0202;

        public const int CODE_DONT_SEND = 0;
        public const int CODE_SEND = 1;
        public const int CODE_TRY_LATER = 2;

        public RewriteStateResponseMessage(int code)
        {
            m_code = code;
        }

        public RewriteStateResponseMessage(RawMessage msg)
        {
            byte[] buf = msg.Payload;
            // The code is taken as is; values outside the three constants are not rejected.
            m_code = (int) RawMessage.ReadInt(buf, 0);
        }

        public int code
        {
            get { return m_code; }
        }

        public override RawMessage toRawMessage()
        {
            byte[] buf = new byte[4];
            RawMessage.WriteInt(buf, 0, (uint) m_code);
            return new RawMessage(TYPE, buf);
        }

        private int m_code;
    }
}
