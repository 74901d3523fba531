/*
 * Exchanges framed messages with a server over one blocking TCP socket. Each outgoing frame is a
 * fixed signature, a big-endian message id, a big-endian payload length, and then the payload.
 * Incoming bytes collect in a fixed receive buffer that is tracked by a read index and an
 * unconsumed-byte count. ReceiveMessage loops: it parses a header once enough bytes are buffered,
 * feeds payload bytes into a RawMessage until it is complete, and compacts and refills the buffer
 * whenever it needs more. Connect must succeed before sending or receiving, and bytes left over
 * after a complete message stay buffered for the next ReceiveMessage call.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using SinkMessaging.Client;
using SinkMessaging.ValderaMessages;
using System.IO;
using System.Text;
using log4net;
using System.Diagnostics;

namespace SinkMessaging.Client
{
	public class MessageClient : IDisposable
	{
		private readonly ILog _logger = LogManager.GetLogger(typeof(MessageClient));

		private const int BUFFER_SIZE = 4096;

		static readonly byte[] signature = new byte[] { 0x45, 0x4d, 0x53, 0x31 }; // "TELLERA1"

		/// <summary>
		/// The header is the signature followed by two 4-byte unsigned integers (id and length), so
		/// with the 4-byte signature it is 12 bytes.
		/// </summary>
		static readonly int headerSize = 8 + signature.Length;

		readonly byte[] _rcvBuffer = new byte[BUFFER_SIZE];
		Socket _socket;
		/// <summary>
		/// The count of unread bytes, starting at _rcvBufferCurrentByteIndex.
		/// </summary>
		int _rcvBufferUncomsumedByteCount;
		/// <summary>
		/// The position in _rcvBuffer where unread data begins.
		/// </summary>
		int _rcvBufferCurrentByteIndex;

		private bool _isDisposed;

		public MessageClient()
		{
		}

		public bool Connect(string server, int port)
		{
			// An already connected client is left as is, and the call reports false.
			if (_socket != null && _socket.Connected)
			{
				_logger.Debug("Socket already open ...\r\n");
				return false;
			}

			try
			{
				_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				_socket.Connect(server, port);

				_socket.Blocking = true;
				// Resetting both counters keeps bytes left from an earlier connection from being
				// parsed as part of a new frame.
				_rcvBufferUncomsumedByteCount = 0;
				_rcvBufferCurrentByteIndex = 0;
			}
			catch (Exception exception)
			{
				_logger.Error("Cannot connect to " + server + ":" + port, exception);
				return false;
			}
			return true;
		}


		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool isDisposing)
		{
			if (_isDisposed)
			{
				return;
			}

			if (isDisposing)
			{
				// free other managed objects that implement
				// IDisposable only
				if (_socket != null)
				{
					Disconnect();
					_socket = null;
				}
			}

			_isDisposed = true;
		}

		~MessageClient()
		{
			Dispose(false);
		}

		public void Disconnect()
		{
			try
			{
				if (_socket.Connected)
				{
					_socket.Shutdown(SocketShutdown.Both);
					_socket.Close();
					_socket = null;
				}
			}
			catch (Exception exception)
			{
				_logger.Error("Error disconnecting socket", exception);
			}
		}


		/// <summary>
		/// Writes a value into the buffer in big-endian byte order.
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="offset"></param>
		/// <param name="val"></param>
		private static void SetUIntInBuffer(byte[] buffer, int offset, uint val)
		{
			// For example, writing 0x01020304 at offset 4 stores bytes 01 02 03 04 at indices 4 to
			// 7.
			buffer[offset++] = (byte)((val >> 24) & 0xFF);
			buffer[offset++] = (byte)((val >> 16) & 0xFF);
			buffer[offset++] = (byte)((val >> 8) & 0xFF);
			buffer[offset] = (byte)(val & 0xFF);
		}

		public bool SendMessage(AbstractValderaMessage msg)
		{
			var rawMsg = msg.toRawMessage();

			return SendMessage(rawMsg.MessageType, rawMsg.Payload);
		}

		bool SendMessage(uint id, byte[] data)
		{
			byte[] pkt = null;
			try
			{
				// For example, a 10-byte payload gives a 4 + 8 + 10 = 22-byte packet.
				int total = signature.Length + 8 + data.Length;
				pkt = new byte[total];
				signature.CopyTo(pkt, 0);
				SetUIntInBuffer(pkt, signature.Length, id);
				SetUIntInBuffer(pkt, signature.Length + 4, (uint)data.Length);
				data.CopyTo(pkt, signature.Length + 8);
				var bytesSent = _socket.Send(pkt);
				// A partial send is reported as a failure.
				if (bytesSent != total)
					return false;
			}
			catch (Exception exception)
			{
				_logger.Error("Could not write packet to VALDERA.", exception);
				if (pkt != null)
					_logger.Error("Message was " + BitConverter.ToString(pkt));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Receives a message.
		/// </summary>
		/// <returns>The constructed message, or NULL if an error occurs (in which case the message stream is likely corrupted).</returns>
		public RawMessage ReceiveMessage()
		{
			RawMessage msg = null;
			int count;

			while (true)
			{
				if (_rcvBufferUncomsumedByteCount > 0)
				{
					if (msg == null)
					{
						// consume header
						if (_rcvBufferUncomsumedByteCount >= headerSize)
						{
							msg = ConsumeMessageHeader();
							if (msg == null)
								return null; // error parsing header
							// One read can carry the header and some or all of the payload, so
							// payload consumption is tried at once.
							if (ConsumeMessageData(msg))
								return msg; // short message
						}
					}
					else
					{
						if (ConsumeMessageData(msg))
							return msg;
					}
				}

				// Compacting first moves unread bytes to index 0, so the receive below appends
				// directly after them and gets the largest free space.
				NormalizeReceiveBuffer();
				try
				{
					count = _socket.Receive(_rcvBuffer, _rcvBufferUncomsumedByteCount, _rcvBuffer.Length - _rcvBufferUncomsumedByteCount, SocketFlags.None);
					// Zero bytes from a blocking receive means the peer closed the connection.
					if (count == 0)
					{
						_logger.Error("Connection returned no data.");
						return null; // error
					}
					_rcvBufferUncomsumedByteCount += count;
				}
				catch (Exception exception)
				{
					_logger.Error("Error receiving message.", exception);
					return null; // error
				}
			}
		}

		/// <summary>
		/// Moves uncomsumed bytes in the receive buffer to the beginning of the buffer and resets the current byte index to zero.
		/// </summary>
		void NormalizeReceiveBuffer()
		{
			// The copy is skipped when nothing is unread or the data already starts at index 0.
			if (_rcvBufferUncomsumedByteCount > 0 && _rcvBufferCurrentByteIndex > 0)
				Array.Copy(_rcvBuffer, _rcvBufferCurrentByteIndex, _rcvBuffer, 0, _rcvBufferUncomsumedByteCount);
			_rcvBufferCurrentByteIndex = 0;
		}

		RawMessage ConsumeMessageHeader()
		{
			var startIndex = _rcvBufferCurrentByteIndex;
			var count = _rcvBufferUncomsumedByteCount;
			for (var i = 0; i < signature.Length; i++)
			{
				if (signature[i] != _rcvBuffer[_rcvBufferCurrentByteIndex])
				{
					_logger.Error("Signature mismatch. Expected:" + new string(Encoding.ASCII.GetChars(signature)) +
					                     " Received:" + new string(Encoding.ASCII.GetChars(_rcvBuffer, startIndex, count)));
					return null;
				}
				_rcvBufferCurrentByteIndex++;
				_rcvBufferUncomsumedByteCount--;
			}

			var id = ConsumeUInt();
			// Returning null here leaves the read position past the signature and id, so the
			// stream is no longer aligned on a frame.
			if (id > 0x800)
			{
				_logger.Error("invalid message id " + id);
				return null;
			}

			var len = ConsumeUInt();
			if (len > 0x7fffffff)
			{
				_logger.Error("Invalid message length " + len + " bytes");
				return null;
			}

			var msg = new RawMessage(id, len);
			// Subclasses are notified after the header is parsed and before any payload bytes are
			// added.
			OnMessageHeaderReceived(msg);
			return msg;
		}

		uint ConsumeUInt()
		{
			uint val;
			// Reads big-endian, mirroring SetUIntInBuffer, and advances the index by 4 in step
			// with the count.
			val = (uint)_rcvBuffer[_rcvBufferCurrentByteIndex++] << 24;
			val |= (uint)_rcvBuffer[_rcvBufferCurrentByteIndex++] << 16;
			val |= (uint)_rcvBuffer[_rcvBufferCurrentByteIndex++] << 8;
			val |= _rcvBuffer[_rcvBufferCurrentByteIndex++];
			_rcvBufferUncomsumedByteCount -= 4;
			return val;
		}

		bool ConsumeMessageData(RawMessage msg)
		{
			if (_rcvBufferUncomsumedByteCount > 0)
			{
				// Only the bytes AddBytes reports as taken are consumed; any remainder stays
				// buffered as the start of the next frame.
				int bytesCopied = msg.AddBytes(_rcvBuffer, _rcvBufferCurrentByteIndex, _rcvBufferUncomsumedByteCount);
				_rcvBufferUncomsumedByteCount -= bytesCopied;
				if (_rcvBufferUncomsumedByteCount > 0)
					_rcvBufferCurrentByteIndex += bytesCopied;
				else
					_rcvBufferCurrentByteIndex = 0;
			}
			return msg.IsComplete;
		}

		/// <summary>
		/// The default does nothing; subclasses can override it to react to a message's id and
		/// length before its payload arrives.
		/// </summary>
		public virtual void OnMessageHeaderReceived(RawMessage msg)
		{
		}
	}
}
