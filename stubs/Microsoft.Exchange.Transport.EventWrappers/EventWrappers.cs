// Stand-in for Microsoft.Exchange.Transport.EventWrappers, the managed view of the SMTP service's
// mail messages: the envelope, the RFC 822 headers and the content of a MailMsg (EventInterop's
// stand-in), and the delivery status the driver sets on it and its recipients.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Exchange.Transport.EventInterop;

namespace Microsoft.Exchange.Transport.EventWrappers
{
    public class Message : IDisposable
    {
        public enum MessageStatusEnum
        {
            NoError = 0,
            RetryPersist = 1,
        }

        private readonly string m_headers;

        public Message(MailMsg msg)
        {
            MailMsg = msg;
            string text = Encoding.ASCII.GetString(msg.Content);
            int end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            m_headers = end < 0 ? text : text.Substring(0, end);
            msg.RecipientFlags = new uint[msg.Recipients.Length];
            Recips = msg.Recipients.Select((address, index) => new Recip(msg, index)).ToList();
        }

        public MailMsg MailMsg { get; private set; }
        public IList<Recip> Recips { get; private set; }
        public string SenderAddressSMTP { get { return MailMsg.Sender; } }
        public string Rfc822FromAddress { get { return Header("From"); } }
        public string Rfc822MsgSubject { get { return Header("Subject"); } }
        public string Rfc822MsgId { get { return Header("Message-ID"); } }

        public MessageStatusEnum MessageStatus
        {
            get { return (MessageStatusEnum) MailMsg.Status; }
            set { MailMsg.Status = (int) value; }
        }

        public uint GetContentSize()
        {
            return (uint) MailMsg.Content.Length;
        }

        public byte[] ReadContent(uint offset, uint length)
        {
            byte[] content = MailMsg.Content;
            byte[] chunk = new byte[Math.Min(length, content.Length - offset)];
            Array.Copy(content, offset, chunk, 0, chunk.Length);
            return chunk;
        }

        /// <summary>The header's value with its folding kept, or null.</summary>
        private string Header(string name)
        {
            Match match = Regex.Match(m_headers, "^" + name + ":[ \t]*(.*(\r\n[ \t].*)*)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            return match.Success ? match.Groups[1].Value.TrimEnd('\r') : null;
        }

        public void Dispose()
        {
        }
    }

    public class Recip
    {
        public const uint RP_DELIVERED = 0x1;
        public const uint RP_DSN_NOTIFY_NEVER = 0x2;

        private readonly MailMsg m_msg;
        private readonly int m_index;

        internal Recip(MailMsg msg, int index)
        {
            m_msg = msg;
            m_index = index;
        }

        public string SMTPAddress { get { return m_msg.Recipients[m_index]; } }

        public uint RecipientFlags
        {
            get { return m_msg.RecipientFlags[m_index]; }
            set { m_msg.RecipientFlags[m_index] = value; }
        }
    }

    /// <summary>Reads a message's content.</summary>
    public class MessageStream : MemoryStream
    {
        public MessageStream(Message msg) : base(msg.MailMsg.Content, false)
        {
        }
    }
}
