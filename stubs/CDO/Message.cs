// Stand-in for CDO (cdosys): the message object and its body parts over a MIME stream, parsed by
// MimeKit. Only the members the recovery's CDOMailMessage, CDOMailMessagePart and CDOAttachment call
// are here. Where CDO's DataSource.OpenObject takes an ADODB stream, this one takes a .NET stream,
// and GetDecodedContentStream gives one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using MimeKit;
using MimeKit.Utils;

namespace CDO
{
    public interface IBodyPart
    {
        string ContentMediaType { get; }
        string FileName { get; }
        string Charset { get; }
        Fields Fields { get; }
        /// <summary>The parts of a multipart part; none for any other.</summary>
        IBodyParts BodyParts { get; }
        Stream GetDecodedContentStream();
        void SaveToFile(string FileName);
    }

    public interface IBodyParts : IEnumerable
    {
        int Count { get; }
        /// <summary>1-based, as in CDO.</summary>
        IBodyPart this[int Index] { get; }
    }

    public interface IDataSource
    {
        /// <summary>Loads the message from the MIME stream; interfaceName is "_Stream".</summary>
        void OpenObject(object Source, string InterfaceName);
    }

    public class Field
    {
        internal Field(object value) { Value = value; }
        public object Value { get; private set; }
    }

    /// <summary>A message's or body part's header fields, named "urn:schemas:mailheader:&lt;header&gt;".</summary>
    public class Fields
    {
        private readonly HeaderList m_headers;
        internal Fields(HeaderList headers) { m_headers = headers; }

        public Field this[string Name]
        {
            get
            {
                const string prefix = "urn:schemas:mailheader:";
                string header = Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? Name.Substring(prefix.Length) : Name;
                return new Field(m_headers[header]);
            }
        }
    }

    public interface IMessage
    {
        IDataSource DataSource { get; }
        Fields Fields { get; }
        string Subject { get; }
        string From { get; }
        string Sender { get; }
        string ReplyTo { get; }
        string To { get; }
        string CC { get; }
        string BCC { get; }
        string TextBody { get; }
        string HTMLBody { get; }
        IBodyPart TextBodyPart { get; }
        /// <summary>The root of the message's MIME part tree.</summary>
        IBodyPart BodyPart { get; }
        DateTime SentOn { get; }
        DateTime ReceivedTime { get; }
        IBodyParts Attachments { get; }
    }

    public class Message : IMessage, IDataSource
    {
        internal MimeMessage Mime = new MimeMessage();

        public IDataSource DataSource { get { return this; } }

        public void OpenObject(object Source, string InterfaceName)
        {
            Mime = MimeMessage.Load((Stream) Source);
        }

        public Fields Fields { get { return new Fields(Mime.Headers); } }
        public IBodyPart BodyPart { get { return new BodyPart(Mime.Body); } }
        public string Subject { get { return Mime.Subject ?? ""; } }
        public string From { get { return Mime.From.ToString(); } }
        public string Sender { get { return Mime.Sender != null ? Mime.Sender.ToString() : From; } }
        public string ReplyTo { get { return Mime.ReplyTo.ToString(); } }
        public string To { get { return Mime.To.ToString(); } }
        public string CC { get { return Mime.Cc.ToString(); } }
        public string BCC { get { return Mime.Bcc.ToString(); } }
        public string TextBody { get { return Mime.TextBody ?? ""; } }
        public string HTMLBody { get { return Mime.HtmlBody ?? ""; } }

        public IBodyPart TextBodyPart
        {
            get
            {
                MimeEntity text = Mime.BodyParts.OfType<TextPart>().FirstOrDefault();
                return text == null ? null : new BodyPart(text);
            }
        }

        public DateTime SentOn { get { return Mime.Date.LocalDateTime; } }

        /// <summary>The date of the topmost Received header, else the sent date.</summary>
        public DateTime ReceivedTime
        {
            get
            {
                string received = Mime.Headers[HeaderId.Received];
                DateTimeOffset date;
                if (received != null && received.Contains(";") && DateUtils.TryParse(received.Substring(received.LastIndexOf(';') + 1), out date))
                    return date.LocalDateTime;
                return SentOn;
            }
        }

        public IBodyParts Attachments
        {
            get { return new BodyParts(Mime.Attachments.Select(a => (IBodyPart) new BodyPart(a)).ToList()); }
        }
    }

    internal class BodyParts : IBodyParts
    {
        private readonly IList<IBodyPart> m_parts;
        internal BodyParts(IList<IBodyPart> parts) { m_parts = parts; }
        public int Count { get { return m_parts.Count; } }
        public IBodyPart this[int Index] { get { return m_parts[Index - 1]; } }
        public IEnumerator GetEnumerator() { return m_parts.GetEnumerator(); }
    }

    internal class BodyPart : IBodyPart
    {
        private readonly MimeEntity m_entity;
        internal BodyPart(MimeEntity entity) { m_entity = entity; }

        public string ContentMediaType { get { return m_entity.ContentType.MimeType; } }

        public string FileName
        {
            get
            {
                MimePart part = m_entity as MimePart;
                return part != null ? part.FileName : m_entity.ContentType.Name;
            }
        }

        public string Charset { get { return m_entity.ContentType.Charset; } }
        public Fields Fields { get { return new Fields(m_entity.Headers); } }

        public IBodyParts BodyParts
        {
            get
            {
                Multipart multipart = m_entity as Multipart;
                return new BodyParts(multipart == null ? new List<IBodyPart>() : multipart.Select(e => (IBodyPart) new BodyPart(e)).ToList());
            }
        }

        public Stream GetDecodedContentStream()
        {
            var content = new MemoryStream();
            Decode(content);
            content.Position = 0;
            return content;
        }

        /// <summary>Saves the decoded content (an attached message as its MIME).</summary>
        public void SaveToFile(string FileName)
        {
            using (FileStream file = File.Create(FileName))
            {
                Decode(file);
            }
        }

        private void Decode(Stream stream)
        {
            MessagePart message = m_entity as MessagePart;
            if (message != null)
                message.Message.WriteTo(stream);
            else
                ((MimePart) m_entity).Content.DecodeTo(stream);
        }
    }
}
