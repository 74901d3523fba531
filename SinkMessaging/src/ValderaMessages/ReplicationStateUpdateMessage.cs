namespace SinkMessaging.ValderaMessages
{
    /// <summary>
    /// version of the replication state data that the sender currently contains.
    /// </summary>
    public class ReplicationStateUpdateMessage : AbstractValderaMessage
    {
        /// <summary>
        /// Used when serializing or deserializing this message
        /// </summary>
        public const uint TYPE = 262; // 0x00000106;

        /// <summary>
        /// Create a new ReplicationStateUpdateMessage.
        /// </summary>
        /// <param name="version">version of the replication state data</param>
        public ReplicationStateUpdateMessage(int version)
        {
            m_version = version;
        }

        /// <summary>
        /// The constructor for a message read over the wire.
        /// </summary>
        /// <param name="msg">the payload without message type or length</param>
        public ReplicationStateUpdateMessage(RawMessage msg)
        {
            byte[] payload = msg.Payload;
            // The payload must hold at least the 4-byte version.
            if (payload == null || payload.Length < 4)
                throw new System.IO.InvalidDataException("Replication state update message is too short");
            m_version = (int)RawMessage.ReadInt(payload, 0);
        }
 
        /// <summary>
        /// the version received in this ReplicationStateUpdateMessage.
        /// </summary>
        public int version
        {
            get { return m_version; }
        }

        /// <summary>
        /// Get a RawMessage to send over the wire.
        /// </summary>
        /// <returns>a new RawMessage</returns>
        public override RawMessage toRawMessage()
        {
            byte[] payload = new byte[4];
            RawMessage.WriteInt(payload, 0, (uint)m_version);
            return new RawMessage(TYPE, payload);
        }

        #region Member variables

        /// <summary>
        /// Replication config Version
        /// </summary>
        private int m_version;
        #endregion
    }
}
