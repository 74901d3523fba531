namespace SinkMessaging.ValderaMessages
{
    /// <summary>
    /// Message sent from a listener in response to a PingRequestMessage.
    /// </summary>
    public class PingResponseMessage : AbstractValderaMessage
    {
        /// <summary>
        /// Used when serializing or deserializing this message
        /// </summary>
        public const uint TYPE = 261; // 0x00000105;

        /// <summary>
        /// The default constructor.
        /// </summary>
        public PingResponseMessage() { }

        /// <summary>
        /// The constructor for a message read over the wire.
        /// </summary>
        /// <param name="msg">the payload without message type or length</param>
        public PingResponseMessage(RawMessage msg)
        {
        }

        /// <summary>
        /// Get a RawMessage to send over the wire.
        /// </summary>
        /// <returns>a new RawMessage</returns>
        public override RawMessage toRawMessage()
        {
            // A ping response carries no payload; one shared empty array serves every instance.
            return new RawMessage(TYPE, EMPTY_BYTES);
        }

        #region Member variables

        private static readonly byte[] EMPTY_BYTES = new byte[0];

        #endregion
    }
}
