/*
 * Signals message type 0x0104 with an empty payload.
 */
namespace SinkMessaging.ValderaMessages
{
    public class ValderaUnconnectedInfoMessage : AbstractValderaMessage
    {
        public const uint TYPE = 0x0104;

        public ValderaUnconnectedInfoMessage()
        {
        }

        /// <summary>
        /// Nothing is read, so any payload bytes received are ignored.
        /// </summary>
        public ValderaUnconnectedInfoMessage(RawMessage msg)
        {
            // nothing
        }

        public override RawMessage toRawMessage()
        {
            return new RawMessage(TYPE, new byte[0]);
        }
    }
}
