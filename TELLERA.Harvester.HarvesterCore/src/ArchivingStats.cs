using System;
using TELLERA.Components.Utils;

namespace TELLERA.Harvester.HarvesterCore
{
    /// <summary>
    /// Statistics about the message archiving operation.
    /// </summary>
    [Serializable]
    public class ArchivingStats : MailScanStats, IAccumulator<ArchivingStats>
    {
        private int m_messagesVisited;

        private int m_messageTagged;

        private int m_messagesImported;

        #region IAccumulator<ArchivingStats> Members

        /// <summary>
        /// Only the counters are summed; Status, Name, TaskId and Id keep this instance's values,
        /// and the combined scan status is merged through Add(MailScanStatus). The int counters can
        /// overflow silently, and a null stats argument throws NullReferenceException.
        /// </summary>
        public void Add(ArchivingStats stats)
        {
            Errors += stats.Errors;
            MessagesImported += stats.MessagesImported;
            MessagesMarked += stats.MessagesMarked;
            MessagesVisited += stats.MessagesVisited;
        }

        #endregion

        /// <summary>
        /// Gets or sets the number of messages imported to the datacenter.
        /// </summary>
        /// <value> The messages imported. </value>
        public virtual int MessagesImported
        {
            get { return m_messagesImported; }

            set { m_messagesImported = value; }
        }

        /// <summary>
        /// Gets or sets the number of message(s) that were tagged as a result
        /// of the scan.
        /// </summary>
        /// <value> The messages marked. </value>
        public virtual int MessagesMarked
        {
            // The backing field is named m_messageTagged, but it holds the value exposed as
            // MessagesMarked.
            get { return m_messageTagged; }

            set { m_messageTagged = value; }
        }

        public virtual int MessagesVisited
        {
            get { return m_messagesVisited; }

            set { m_messagesVisited = value; }
        }

        /// <summary>
        /// N0 puts group separators into each count according to formatProvider, e.g. 12345 becomes
        /// "12,345" with an English culture.
        /// </summary>
        protected override string FormatCounts(IFormatProvider formatProvider)
        {
            return String.Format(formatProvider,
                                 "visited {0:N0} messages; marked {1:N0} messages; imported {2:N0} messages to datacenter;",
                                 MessagesVisited, MessagesMarked, MessagesImported);
        }
    }
}
