using System;
using System.Collections.Generic;
using System.Xml;
using log4net;

namespace TELLERA.Components.Replication
{
    /// <summary>
    /// The index (.xml) written beside each compressed replication message: one element per
    /// MessageMetaDataFiled field that has a value, named after it, the recipients and principals
    /// as lists. Dates are written in UTC.
    /// </summary>
    public class MessageInfo
    {
        private const MessageMetaDataFiled MINIMUM_FIELDS = MessageMetaDataFiled.MessageID | MessageMetaDataFiled.RegistrationKey
            | MessageMetaDataFiled.ReceivedDate | MessageMetaDataFiled.Size | MessageMetaDataFiled.Sender
            | MessageMetaDataFiled.Recipients | MessageMetaDataFiled.ReplicationFormat;
        private const MessageMetaDataFiled JOURNAL_FIELDS = MessageMetaDataFiled.MessageID | MessageMetaDataFiled.RegistrationKey
            | MessageMetaDataFiled.Size | MessageMetaDataFiled.CompressedSize | MessageMetaDataFiled.CompressEncryptTimeMS
            | MessageMetaDataFiled.SourceName | MessageMetaDataFiled.SourceVersion | MessageMetaDataFiled.ExtractorName
            | MessageMetaDataFiled.ExtractorVersion;

        private static readonly ILog s_logger = LogManager.GetLogger(typeof(MessageInfo));
        private readonly List<ReplicationPrincipal> m_principals = new List<ReplicationPrincipal>();

        /// <summary>
        /// canReplicateSender is false for a message the product itself sent: its sender is then
        /// no principal of it.
        /// </summary>
        public MessageInfo(string messageId, bool canReplicateSender)
        {
            MessageID = messageId;
            SenderCopyAllowed = canReplicateSender;
            Recipients = new List<string>();
        }

        public string MessageID { get; private set; }
        public bool SenderCopyAllowed { get; private set; }
        public string RegistrationKey { get; set; }
        public string Sender { get; set; }
        public string HeaderBasedSender { get; set; }
        public DateTime SentDate { get; set; }
        public DateTime ReceivedDate { get; set; }
        public string Subject { get; set; }
        public string ReplicationFormat { get; set; }
        public string MailServerKey { get; set; }
        public int PolicyTag { get; set; }
        public string SourceName { get; set; }
        public string SourceVersion { get; set; }
        public string ExtractorName { get; set; }
        public string ExtractorVersion { get; set; }
        public string JournalGUID { get; set; }
        public long Size { get; set; }
        public long CompressedSize { get; set; }
        public int CompressEncryptTimeMS { get; set; }

        /// <summary>
        /// The message key, encrypted with the vault box's public key, Base64; null when the
        /// message is not encrypted.
        /// </summary>
        public string Key { get; set; }

        public IList<string> Recipients { get; private set; }

        public IList<ReplicationPrincipal> Principals
        {
            get { return m_principals.AsReadOnly(); }
        }

        /// <summary>
        /// A sender principal is left out when the sender may not be replicated, and a principal
        /// already added is not added twice.
        /// </summary>
        public void AddPrincipal(ReplicationPrincipal principal)
        {
            if ((principal.IsSender && !SenderCopyAllowed) || m_principals.Contains(principal))
            {
                return;
            }
            m_principals.Add(principal);
        }

        /// <summary>
        /// Null when the index can be written, else what is missing.
        /// </summary>
        public string CheckForWriting()
        {
            if (string.IsNullOrEmpty(MessageID))
                return "MessageID is not set.";
            if (string.IsNullOrEmpty(RegistrationKey))
                return "RegistrationKey is not set.";
            if (string.IsNullOrEmpty(ReplicationFormat))
                return "ReplicationFormat is not set.";
            if (Size <= 0 || CompressedSize <= 0)
                return "Size is not set.";
            if (m_principals.Count == 0)
                return "The message has no principals.";
            return null;
        }

        public void Write(string fileName)
        {
            Write(fileName, MessageMetaDataFiled.All);
        }

        public void WriteJournalIndex(string fileName)
        {
            Write(fileName, JOURNAL_FIELDS);
        }

        /// <summary>
        /// The index of a message persisted on delivery, before its principals are known; false
        /// when it could not be written.
        /// </summary>
        public bool WriteMinimumInfo(string fileName)
        {
            try
            {
                Write(fileName, MINIMUM_FIELDS);
                return true;
            }
            catch (Exception e)
            {
                s_logger.Error("Unable to write the index file " + fileName, e);
                return false;
            }
        }

        private void Write(string fileName, MessageMetaDataFiled fields)
        {
            using (XmlWriter writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("message");
                foreach (MessageMetaDataFiled field in Enum.GetValues(typeof(MessageMetaDataFiled)))
                {
                    if (field != MessageMetaDataFiled.All && (fields & field) != 0)
                    {
                        WriteField(writer, field);
                    }
                }
                if (JournalGUID != null)
                {
                    writer.WriteElementString("JournalGUID", JournalGUID);
                }
                if (fields == MessageMetaDataFiled.All)
                {
                    writer.WriteStartElement("Principals");
                    foreach (ReplicationPrincipal principal in m_principals)
                    {
                        writer.WriteStartElement(principal.IsSender ? "Sender" : "Recipient");
                        writer.WriteAttributeString("id", principal.ID);
                        writer.WriteAttributeString("address", principal.SMTPAddress);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        private void WriteField(XmlWriter writer, MessageMetaDataFiled field)
        {
            object value;
            switch (field)
            {
                case MessageMetaDataFiled.SourceName: value = SourceName; break;
                case MessageMetaDataFiled.SourceVersion: value = SourceVersion; break;
                case MessageMetaDataFiled.ExtractorName: value = ExtractorName; break;
                case MessageMetaDataFiled.ExtractorVersion: value = ExtractorVersion; break;
                case MessageMetaDataFiled.MessageID: value = MessageID; break;
                case MessageMetaDataFiled.Subject: value = Subject; break;
                case MessageMetaDataFiled.RegistrationKey: value = RegistrationKey; break;
                case MessageMetaDataFiled.SentDate: value = Date(SentDate); break;
                case MessageMetaDataFiled.ReceivedDate: value = Date(ReceivedDate); break;
                case MessageMetaDataFiled.Size: value = Size; break;
                case MessageMetaDataFiled.CompressedSize: value = CompressedSize; break;
                case MessageMetaDataFiled.CompressEncryptTimeMS: value = CompressEncryptTimeMS; break;
                case MessageMetaDataFiled.Key: value = Key; break;
                case MessageMetaDataFiled.HeaderBasedSender: value = HeaderBasedSender; break;
                case MessageMetaDataFiled.Sender: value = Sender; break;
                case MessageMetaDataFiled.ReplicationFormat: value = ReplicationFormat; break;
                case MessageMetaDataFiled.MailServerKey: value = MailServerKey; break;
                case MessageMetaDataFiled.PolicyTag: value = PolicyTag; break;
                case MessageMetaDataFiled.SenderCopyAllowed: value = SenderCopyAllowed ? "true" : "false"; break;
                case MessageMetaDataFiled.Recipients:
                    writer.WriteStartElement(field.ToString());
                    foreach (string recipient in Recipients)
                    {
                        writer.WriteElementString("Recipient", recipient);
                    }
                    writer.WriteEndElement();
                    return;
                default: value = null; break; // TrackingID, ImportID and SftpTime are set further on
            }
            if (value != null)
            {
                writer.WriteElementString(field.ToString(), Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        private static string Date(DateTime date)
        {
            return date == DateTime.MinValue ? null : XmlConvert.ToString(date, XmlDateTimeSerializationMode.Utc);
        }
    }
}
