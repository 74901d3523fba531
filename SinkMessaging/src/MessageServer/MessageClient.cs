using System;
using System.Net;
using System.Net.Sockets;
using SinkMessaging;
using log4net;

namespace MessageServer
{
    public class MessageClient : IDisposable
    {
        private const int BUFFER_SIZE = 1024;
        private const int RAW_HEADER_SIZE = 8;
        readonly ILog m_logger; 
        #region Fields

        static readonly byte[] messageSignature = new byte[] { (byte)'E', (byte)'M', (byte)'S', (byte)'1' };

        static readonly int headerSize = RAW_HEADER_SIZE + messageSignature.Length;

        readonly byte[] _buffer = new byte[BUFFER_SIZE];

        readonly MessageServer _server;

        int _bufferOffset;

        RawMessage _currentMessage;

        int _messageOffset;

        int _messageSize;

        Socket _clientSocket;

        bool _isDisposed;

        #endregion

        #region Properties

        public IPEndPoint RemoteEndPoint
        {
            get
            {
                return (IPEndPoint)_clientSocket.RemoteEndPoint;
            }
        }

        public object StateObject { get; set; }

        #endregion

        #region Construction and Lifetime Management

        internal MessageClient(MessageServer server, Socket s)
        {
            m_logger = LogManager.GetLogger(typeof(MessageClient));
            _server = server;
            

            _clientSocket = s;
            _bufferOffset = 0;
            _clientSocket.BeginReceive(_buffer, _bufferOffset, BUFFER_SIZE, SocketFlags.None, ReceiveCallback, null);
        }

        public void Disconnect(string reason)
        {
            _server.Disconnect(this, reason);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (_isDisposed)
                return;

            if (isDisposing)
                Shutdown();

            _isDisposed = true;
        }

        ~MessageClient()
        {
            Dispose(false);
        }

        #endregion

        #region Public Methods

        public void SendMessage(RawMessage msg)
        {
            if (_clientSocket != null && _clientSocket.Connected)
            {
                var tmpBuffer = new byte[RAW_HEADER_SIZE];
                RawMessage.WriteInt(tmpBuffer, 0, msg.MessageType);
                RawMessage.WriteInt(tmpBuffer, 4, (uint)msg.Payload.Length);

                try
                {
                    _clientSocket.Send(messageSignature);
                    _clientSocket.Send(tmpBuffer);
                    _clientSocket.Send(msg.Payload);
                }catch(Exception ex)
                {
                    _server.OnMessageError(this, ex.Message);
                }
            }
        }
        #endregion

        #region Internal (within MessageServer) methods

        /// <summary>
        /// Shuts down the client.
        /// </summary>
        internal void Shutdown()
        {
            if (_clientSocket != null)
            {
                try
                {
                    _clientSocket.Shutdown(SocketShutdown.Both);
                    _clientSocket.Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Caught exception in Shutdown(): {0}", ex);
                }
                finally
                {
                    _clientSocket = null;
                }
            }
        }

        #endregion

        #region Private Methods

        int ConsumeMessageData(int offset, int length)
        {
            int consume = _messageSize - _messageOffset;

            if (consume > length)
                consume = length;

            EnsurePayloadCapacity(_messageOffset + consume);

            Array.Copy(_buffer, offset, _currentMessage.Payload, _messageOffset, consume);

            _messageOffset += consume;

            if (_messageOffset == _messageSize)
            {
                _server.OnMessageReceived(this, _currentMessage);
                _currentMessage = null;
            }

            return consume;
        }

        void EnsurePayloadCapacity(int required)
        {
            byte[] payload = _currentMessage.Payload;
            if (required <= payload.Length)
                return;

            long grown = Math.Max((long)payload.Length * 2, required);
            var newPayload = new byte[(int)Math.Min(grown, _messageSize)];
            Array.Copy(payload, newPayload, _messageOffset);
            _currentMessage = new RawMessage(_currentMessage.MessageType, newPayload);
        }

        internal void LogMessage(string s)
        {
            Console.WriteLine(s);
            m_logger.Debug(s);
        }

        RawMessage ConsumeMessageHeader(int offset)
        {
            int i = 0;
            while (i < messageSignature.Length)
            {
                if (_buffer[offset] != messageSignature[i])
                    throw new InvalidMessageException("Signature doesn't match");

                i++;
                offset++;
            }

            uint messageType = GetIntFromBuffer(offset);
            offset += 4;
            if (messageType > 0x800)
            {
                throw new InvalidMessageException("Invalid message type " + messageType);
            }

            uint messageDataSize = GetIntFromBuffer(offset);

            if (messageDataSize > 0x7FFFFFFF)
            {
                throw new InvalidMessageException("Invalid message data size " + messageDataSize);
            }

            _messageOffset = 0;
            _messageSize = (int)messageDataSize;
            return new RawMessage(messageType, new byte[Math.Min(messageDataSize, BUFFER_SIZE)]);
        }

        uint GetIntFromBuffer(int offset)
        {
            return RawMessage.ReadInt(_buffer, _bufferOffset + offset);
        }

        /// <summary>
        /// Callback for socket BeginReceive.
        /// </summary>
        /// <param name="result">The asynchronous data as an <see cref="System.IAsyncResult"/>.</param>
        /// <remarks>This method processes all data from a particular read, then queues another read.</remarks>
        void ReceiveCallback(IAsyncResult result)
        {
            int readLength;

            if (_clientSocket == null)
                return;

            try
            {
                readLength = _clientSocket.EndReceive(result);
            }
            catch (Exception ex)
            {
                _server.OnMessageError(this, ex.Message);
                return;
            }

            if (readLength == 0)
            {
                _server.OnClientDisconnect(this, null);
                return;
            }

            int remainingLength = readLength + _bufferOffset;

            try
            {
                _bufferOffset = 0;
                int offset = 0;

                while (remainingLength > 0)
                {
                    if (_currentMessage == null)
                    {
                        if (remainingLength < headerSize)
                        {
                            if (offset > 0)
                                Array.Copy(_buffer, offset, _buffer, 0, remainingLength);
                            _bufferOffset = remainingLength;

                            break;
                        }

                        LogMessage(String.Format("Message Client: TELLERA Header returned by Redirector Agent in Hex: {0}", BitConverter.ToString(_buffer, offset, messageSignature.Length)));
                        _currentMessage = ConsumeMessageHeader(offset);
                        offset += headerSize;
                        remainingLength -= headerSize;
                    }

                    int consumed = ConsumeMessageData(offset, remainingLength);

                    offset += consumed;
                    remainingLength -= consumed;
                }

                if (_clientSocket != null)
                    _clientSocket.BeginReceive(_buffer, _bufferOffset, BUFFER_SIZE - _bufferOffset, SocketFlags.None, ReceiveCallback, null);
            }
            catch (Exception ex)
            {
                _server.OnMessageError(this, ex.Message);
            }
        }

        #endregion
    }
}
