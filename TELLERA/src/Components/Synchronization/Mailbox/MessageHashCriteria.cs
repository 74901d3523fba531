/*
 * Base for message match criteria. It holds a settable mail server key, sender, sent date, subject
 * and SMTP key, plus a hash list that each subclass must supply. ToString renders all of them, one
 * per line, for logging.
 */
using System;
using System.Text;

namespace TELLERA.Components.Synchronization.Mailbox 
{
    public abstract class MessageHashCriteria 
    {
		private string m_mailServerKey;
		private string m_sender;
		private DateTime m_sentDate;
		private string m_subject;
        private string m_smtpKey;

		public string MailServerKey
		{
			get
			{
				return m_mailServerKey;
			}
			set
			{
				m_mailServerKey = value;
			}
		}

		public string Sender
		{
			get
			{
				return m_sender;
			}
			set
			{
				m_sender = value;
			}
		}

		public DateTime SentDate
		{
			get
			{
				return m_sentDate;
			}
			set
			{
				m_sentDate = value;
			}
		}

		public string Subject
		{
			get
			{
				return m_subject;
			}
			set
			{
				m_subject = value;
			}
		}

        public string SmtpKey
        {
            get
            {
                return m_smtpKey;
            }
            set
            {
                m_smtpKey = value;
            }
        }

        public abstract IMessageHashList HashList { get; }

        public override String ToString()
        {
            // base.ToString is object.ToString, so the dump starts with the runtime type's full
            // name followed by a colon.
            StringBuilder b = new StringBuilder(base.ToString() + ":\n");

            b.Append("MailServerKey:" + MailServerKey + "\n");
            b.Append("Sender:" + Sender + "\n");
            b.Append("SentDate:" + SentDate + "\n");
            b.Append("Subject:" + Subject + "\n");
            b.Append("SmtpKey:" + SmtpKey + "\n");
            // The hash list is appended through its own ToString; the list classes render their
            // hashes as comma-separated Base64 strings.
            b.Append("Hashes:" + HashList + "\n");
            return b.ToString();
        }
    }
}
