namespace SinkMessaging.ValderaMessages
{
    /// <summary>
    /// Agent informing the requester whether to send a replicationstatedatamessage.
    /// </summary>
    public class ReplicationStateResponseMessage : AbstractValderaMessage
    {
        /// <summary>
        /// Used when serializing or deserializing this message
        /// </summary>
        public const uint TYPE = 516; // 0x00000204;

        /// <summary>
        /// The agent already has this version of the config and doesn't need another one.
        /// </summary>
        public const int CODE_DONT_SEND = 0;

        /// <summary>
        /// The requester should send replicationstatedatamessage.
        /// </summary>
        public const int CODE_SEND = 1;

        /// <summary>
        /// The requster should try again, after some sleep.
        /// </summary>
        public const int CODE_TRY_LATER = 2;

        /// <summary>
        /// Create a new replicationstateresponse message.
        /// </summary>
        /// <param name="code">what the replication requester should do</param>
        public ReplicationStateResponseMessage(int code)
        {
            m_code = code;
        }

        /// <summary>
        /// The constructor for a message read over the wire.
        /// </summary>
        /// <param name="msg">the payload without message type or length</param>
        public ReplicationStateResponseMessage(RawMessage msg)
        {
            byte[] payload = msg.Payload;
            // The payload must hold at least the 4-byte code.
            if (payload == null || payload.Length < 4)
                throw new System.IO.InvalidDataException("Replication state response message is too short");
            m_code = (int)RawMessage.ReadInt(payload, 0);
        }

        /// <summary>
        /// the code sent by the replication replier to the requester
        /// </summary>
        public int code
        {
            get { return m_code; }
        }

        /// <summary>
        /// Get a RawMessage to send over the wire.
        /// </summary>
        /// <returns>a new RawMessage</returns>
        public override RawMessage toRawMessage()
        {
            byte[] payload = new byte[4];
            RawMessage.WriteInt(payload, 0, (uint)m_code);
            return new RawMessage(TYPE, payload);
        }

        #region Member variables

        /// <summary>
        /// Response code
        /// </summary>
        private int m_code;

        #endregion
    }
}
