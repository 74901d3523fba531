using System.Collections.Generic;
using log4net;

namespace SinkMessaging.ValderaMessages
{
    /// <summary>
    /// State data that the replication requester sends to the replication replier.
    /// </summary>
    public class ReplicationStateDataMessage : AbstractValderaMessage
    {
        /// <summary>
        /// Class logger.
        /// </summary>
        private ILog s_logger = LogManager.GetLogger(typeof (ReplicationStateDataMessage));

        /// <summary>
        /// Used when serializing or deserializing this message
        /// </summary>
        public const uint TYPE = 263; // 0x00000107;

        /// <summary>
        /// Create a new replicationstatedata message.
        /// </summary>
        /// <param name="version">the version number of the data</param>
        /// <param name="replicationUsers">list of users for replication</param>
        /// <param name="address">replication address</param>
        public ReplicationStateDataMessage(int version, System.Collections.IList replicationUsers, string address)
        {
            m_version = version;
            m_address = address;
            foreach (string replicationUser in replicationUsers)
                m_users.Add(replicationUser);
        }

        /// <summary>
        /// The constructor for a message read over the wire.
        /// </summary>
        /// <param name="msg">the payload without message type or length</param>
        public ReplicationStateDataMessage(RawMessage msg)
        {
            byte[] payload = msg.Payload;
            // The header needs 8 bytes: version, then the string count.
            if (payload == null || payload.Length < 8)
                throw new System.IO.InvalidDataException("Replication state data message is too short");
            m_version = (int)RawMessage.ReadInt(payload, 0);
            int numEmails = (int)RawMessage.ReadInt(payload, 4);
            int readOffset = 8;
            // The address is always the first string after the header.
            m_address = RawMessage.ReadString(payload, readOffset);
            if (m_address == null)
                throw new System.IO.InvalidDataException("Replication state data message has an unterminated address");
            readOffset += m_address.Length + 1;
            //The string count includes the address, so the users start at index 1.
            for (int i = 1; i < numEmails; i++)
            {
                string email = RawMessage.ReadString(payload, readOffset);
                if (email == null)
                    throw new System.IO.InvalidDataException("Replication state data message has fewer users than its count");
                // Users are stored lowercase on read; the other constructor keeps their case.
                m_users.Add(email.ToLower());
                readOffset += email.Length + 1;
            }
        }

        /// <summary>
        /// Get a RawMessage to send over the wire.
        /// </summary>
        /// <returns>a new RawMessage</returns>
        public override RawMessage toRawMessage()
        {
            // The string count written below includes the address; for example an address and 2
            // users give 3.
            System.Collections.IList pieces = new System.Collections.ArrayList(m_users.Count + 1);
            int totalLength = 0;
            //The first entry in the pieces list is the 8-bit-translated address PLUS nul
            if (m_address == null)
            {
                // With no address only a single nul is written and the users are left out, so the
                // count is 1.
                byte[] aBuf = new byte [1];
                aBuf[0] = 0;
                pieces.Add(aBuf);
                totalLength += aBuf.Length;
            }
            else
            {
                byte[] aBuf = RawMessage.StringToBytes(m_address);
                pieces.Add(aBuf);
                totalLength += aBuf.Length;
                //The remaining pieces are replication users.
                foreach (string user in m_users)
                {
                    byte[] userBuf = RawMessage.StringToBytes(user);
                    pieces.Add(userBuf);
                    totalLength += userBuf.Length;
                }
            }

            //Now create the actual payload and copy all the pieces, including the
            //Version and number of strings, into the payload.
            byte[] payload = new byte[totalLength + 8];
            RawMessage.WriteInt(payload, 0, (uint)m_version);
            RawMessage.WriteInt(payload, 4, (uint)pieces.Count);
            int offset = 8;
            foreach (byte[] piece in pieces)
            {
                System.Array.Copy(piece, 0, payload, offset, piece.Length);
                offset += piece.Length;
            }
            return new RawMessage(TYPE, payload);
        }

        #region Member variables

        /// <summary>
        /// Version of the data
        /// </summary>
        private int m_version;

        /// <summary>
        /// Replication address that the rewrite user addresses should replicate to
        /// </summary>
        private string m_address;

        /// <summary>
        /// List of replicating users
        /// </summary>
        private IList<string> m_users = new List<string>();


        #endregion

        #region Getters/setters

        /// <summary>
        /// replication address
        /// </summary>
        public string Address
        {
            get { return m_address; }
        }

        /// <summary>
        /// version of this replication config
        /// </summary>
        public int Version
        {
            get { return m_version; }
        }

        /// <summary>
        /// List of replicated users
        /// </summary>
        public IList<string> Users
        {
            get { return m_users; }
        }
        #endregion

        #region debug

        /// <summary>
        ///  Log contents of ReplicationStateData to debug log in a nice format
        /// </summary>
        public void LogContents()
        {
            s_logger.Debug(string.Format("Version {0} with {1} addresses", m_version, Users.Count));
            foreach (string user in Users)
            {
                s_logger.Debug(string.Format("   {0}", user));
            }
        }
        #endregion

    }
}
