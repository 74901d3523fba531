/*
 * Holds read-only details of a recovery archive: mailbox and message counts, message size, total
 * size, name and two URLs. The internal constructor copies them from the legacy recovery service
 * record. The protected constructors let subclasses supply the values directly, and the Uri
 * overloads convert to strings before chaining to the string constructor.
 */
using System;

namespace TELLERA.Components.Recovery
{
    public class RecoveryArchive
    {
        private long m_mailboxCount;
        private long m_messageCount;
        private long m_messageSize;
        private long m_size;
        private string m_name;
        private string m_url;
        private string m_contentUrl;

        /// <summary>
        /// The legacy record supplies no message size here, so MessageSize stays 0 for archives
        /// built this way, and sizeInBytes goes to Size.
        /// </summary>
        internal RecoveryArchive(TELLERA.Datacenter.Legacy.RecoveryService.RecoveryArchive ra)
        {
            this.m_mailboxCount = ra.mailboxCount;
            this.m_messageCount = ra.messageCount;
            this.m_name         = ra.name;
            this.m_size         = ra.sizeInBytes;
            this.m_url          = ra.url;
            this.m_contentUrl   = ra.contentUrl;
        }

        /// <summary>
        /// Converts only the URL with Uri.ToString; contentUrl is kept as given.
        /// </summary>
        protected RecoveryArchive(long mailBoxCount,
            long messageCount, long messageSize, long size, string name, Uri url, string contentUrl)
            : this(mailBoxCount, messageCount, messageSize, size, name, url.ToString(), contentUrl)
        {
        }

        /// <summary>
        /// Converts both Uri arguments with ToString before chaining.
        /// </summary>
        protected RecoveryArchive(long mailBoxCount,
            long messageCount, long messageSize, long size, string name, Uri url, Uri contentUrl)
            : this(mailBoxCount, messageCount, messageSize, size, name, url.ToString(), contentUrl.ToString())
        {
        }

        /// <summary>
        /// Stores each argument as given, without checking any value.
        /// </summary>
        protected RecoveryArchive(long mailBoxCount,
            long messageCount, long messageSize, long size, string name, string url, string contentUrl)
        {
            this.m_mailboxCount = mailBoxCount;
            this.m_messageCount = messageCount;
            this.m_messageSize  = messageSize;
            this.m_name         = name;
            this.m_size         = size;
            this.m_url          = url;
            this.m_contentUrl   = contentUrl;
        }

        public long MailboxCount
        {
            get { return this.m_mailboxCount; }
        }

        public long MessageCount
        {
            get { return this.m_messageCount; }
        }

        /// <summary>
        /// Zero for instances built with the legacy record constructor.
        /// </summary>
        public long MessageSize
        {
            get { return this.m_messageSize; }
        }

        public long Size
        {
            get { return this.m_size; }
        }

        public string Name
        {
            get { return this.m_name; }
        }

        public string URL
        {
            get { return this.m_url; }
        }

        public string ContentURL
        {
            get { return this.m_contentUrl; }
        }
    }
}
