namespace SinkMessaging.ValderaMessages
{
    /// <summary>
    /// An Agent sends a PingRequestMessage to an up-to-date listener
    /// to prompt it to make a routing decision. Note that because
    /// some sites have firewalls or otherwise inaccessible networks,
    /// the same Ping that prompts a listener to respond to an
    /// Agent will also punch a hole in the firewall or otherwise
    /// establish the network context for that listener to
    /// communicate with the Agent.
    /// </summary>
    public class PingRequestMessage : AbstractValderaMessage
    {
        /// <summary>
        /// Used when serializing or deserializing this message
        /// </summary>
        public const uint TYPE = 515; // 0x00000203;

        /// <summary>
        /// The default constructor.
        /// </summary>
        public PingRequestMessage() {}

        /// <summary>
        /// The constructor for a message read over the wire.
        /// </summary>
        /// <param name="msg">the payload without message type or length</param>
        public PingRequestMessage(RawMessage msg)
        {
        }

        /// <summary>
        /// Get a RawMessage to send over the wire.
        /// </summary>
        /// <returns>a new RawMessage</returns>
        public override RawMessage toRawMessage()
        {
            // A ping carries no payload; one shared empty array serves every instance.
            return new RawMessage(TYPE, EMPTY_BYTES);
        }

        #region Member variables

        private static readonly byte[] EMPTY_BYTES = new byte[0];

        #endregion
    }
}
