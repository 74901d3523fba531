using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace TELLERA.Components.Replication
{
    /// <summary>
    /// This is simple class that handles writing and
    /// formatting IMInfo file, which is used as a wrapper
    /// around messageContent.
    /// </summary>
    public class IMMessageInfo
    {
        private const string DELIMITER = ":";
        private const string NEW_LINE = "\n";

        /// <summary>
        /// Token to check for when customer in Archive service
        /// </summary>
        public const string CUSTOMER_REGISTRATION_KEY = "regkey";
        public const string MESSAGE_SENT_DATE_FIELD = "sent";
        public const string CONTENT_TYPE = "contenttype";
        public const string CONTENT_SUB_TYPE = "contentsubtype";
        public const string MESSAGE_SIZE_FIELD = "size";
        public const string MESSAGE_SUBJECT = "subject";
        public const string SENDER_FIELD = "sender";
        public const string SR_RECIPIENTS_FIELD = "srrecipients";
        public const string LYNC_INSTANCE_ID = "lyncinstanceid";   //basically the index of the MCX mailbox
        public const string LYNC_SESSION_ID = "lyncsessionid";      //each conversation window in MCX is a session, it is shown in the yyyyMMddHHmm format
        public const string LYNC_MESSAGE_ID = "lyncmessageid";    //each message gets a unique ID within the client
        public const string SOURCE_NAME = "source";
        public const string SOURCE_VERSION = "sourceversion";
        public const string EXTRACTOR_NAME = "extractor";
        public const string EXTRACTOR_VERSION = "extractorversion";

        public string RegistrationKey { get; set; }

        public DateTime SentDate { get; set; }

        public string ContentType { get; set; }
        public string ContentSubType { get; set; }

        public long Size { get; set; }

        public string Subject { get; set; }


        /// <summary>
        /// This is the LYNC instance ID associated with the message 
        /// </summary>
        public string LyncInstanceId { get; set; }

        /// <summary>
        /// This is the LYNC session ID for where the message was sent/received within the client. (Check with LYNC for format)
        /// </summary>
        public string LyncSessionId { get; set; }

        /// <summary>
        /// This is the LYNC message ID for the Message.
        /// </summary>
        public string LyncMessageId { get; set; }

        private string _sender;
        public string Sender
        {
            get { return _sender; }
            set
            {
                // Make sure that we always use lower case sender and
                // recipient addresses.
                if (value != null)
                    _sender = value.ToLower();
                else
                    _sender = null;
            }
        }

        public IList<string> Recipients { get; set; }

        public string SourceName { get; set; }
        public string SourceVersion { get; set; }
        public string ExtractorName { get; set; }
        public string ExtractorVersion { get; set; }

        /// <summary>
        /// Write requires these fields. Recipients in particular must be non-null, or the loop in
        /// Write throws. Checks run in a fixed order and stop at the first failure, so errorMessage
        /// names only one missing field.
        /// </summary>
        public bool CheckForWriting(out string errorMessage)
        {
            errorMessage = string.Empty;

            if (string.IsNullOrEmpty(RegistrationKey))
            {
                errorMessage = "RegistrationKey is not set.";
                return false;
            }

            if (string.IsNullOrEmpty(ContentSubType))
            {
                errorMessage = "ContentSubType is not set.";
                return false;
            }

            // DateTime.MinValue, the default of an unassigned DateTime, is treated as "not set".
            if (SentDate == DateTime.MinValue)
            {
                errorMessage = "Sent date is not set.";
                return false;
            }

            if (Size <= 0)
            {
                errorMessage = "Size is not set.";
                return false;
            }

            if (string.IsNullOrEmpty(Sender))
            {
                errorMessage = "Sender is not set.";
                return false;
            }

            if (Recipients == null || Recipients.Count <= 0)
            {
                errorMessage = "Recipients is not set.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// The output is one "name:value" line per field, ended with "\n" and not the platform
        /// newline. The fixed fields are always written, even when null, which gives "name:" with
        /// an empty value. Optional fields are written only when non-empty.
        /// </summary>
        public void Write(string fileName)
        {
            using (var writer = new StreamWriter(fileName))
            {
                // initial guess of buffer size is 80 chars for predefined fields,
                // plus length of Sender (don't know about recipients) and Subject (no limit in schema, but they'll be long only very rarely).
                var len = 80;
                if (Sender != null)
                    len += Sender.Length;
                if (Subject != null)
                    len += Subject.Length;

                var sb = new StringBuilder(len);
                AppendProperty(sb, CUSTOMER_REGISTRATION_KEY, RegistrationKey);
                AppendProperty(sb, MESSAGE_SENT_DATE_FIELD, FormatDate(SentDate));
                AppendProperty(sb, CONTENT_TYPE, ContentType);
                AppendProperty(sb, CONTENT_SUB_TYPE, ContentSubType);
                AppendProperty(sb, MESSAGE_SIZE_FIELD, Size);
                AppendProperty(sb, MESSAGE_SUBJECT, Subject);
                AppendProperty(sb, SENDER_FIELD, Sender);
                // No space between arguments: delimiter follows immediately after name:
                sb.Append(SR_RECIPIENTS_FIELD).Append(DELIMITER);
                // Each recipient is followed by ';', including the last one. For example, two
                // recipients give "srrecipients:a@x;b@y;".
                foreach (var recipient in Recipients)
                    sb.Append(recipient).Append(';');
                sb.Append(NEW_LINE);

                if (!string.IsNullOrEmpty(LyncSessionId))
                    AppendProperty(sb, LYNC_SESSION_ID, LyncSessionId);

                if (!string.IsNullOrEmpty(LyncInstanceId))
                    AppendProperty(sb, LYNC_INSTANCE_ID, LyncInstanceId);

                if (!string.IsNullOrEmpty(LyncMessageId))
                    AppendProperty(sb, LYNC_MESSAGE_ID, LyncMessageId);

                if (!string.IsNullOrEmpty(SourceName))
                    AppendProperty(sb, SOURCE_NAME, SourceName);

                if (!string.IsNullOrEmpty(SourceVersion))
                    AppendProperty(sb, SOURCE_VERSION, SourceVersion);

                if (!string.IsNullOrEmpty(ExtractorName))
                    AppendProperty(sb, EXTRACTOR_NAME, ExtractorName);

                if (!string.IsNullOrEmpty(ExtractorVersion))
                    AppendProperty(sb, EXTRACTOR_VERSION, ExtractorVersion);

                writer.Write(sb.ToString());
                writer.Flush();
                writer.Close();
            }
        }

        private string FormatDate(DateTime date)
        {
            // The date is printed as stored and labelled GMT without any conversion, so SentDate
            // must already hold UTC. For example, 5 Mar 2021 14:07:09 gives "2021/03/05 14:07:09
            // GMT".
            return date.ToString("yyyy/MM/dd HH:mm:ss 'GMT'", CultureInfo.InvariantCulture);
        }

        private void AppendProperty(StringBuilder sb, string name, object val)
        {
            // No escaping is done. A value that contains "\n", such as a multi-line subject,
            // breaks the line-per-field format.
            sb.Append(name).Append(DELIMITER).Append(val).Append(NEW_LINE);
        }
    }
}
