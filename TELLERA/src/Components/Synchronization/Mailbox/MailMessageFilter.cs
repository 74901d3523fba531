/*
 * Holds search settings for mail messages: a date range, a minimum and maximum message size, and
 * two flags that limit results to messages with attachments or to the standard message class.
 * Every value is set by the constructor and can be replaced through its property; nothing here
 * applies them.
 */
namespace TELLERA.Components.Synchronization.Mailbox
{
    public class MailMessageFilter
    {
        private Components.Utils.Range<System.DateTime> m_dateRange;
        private int m_minimumMessageSize;
        private int m_maximumMessageSize;
        private bool m_searchOnlyMailWithAttachments;
        private bool m_searchOnlyStandardMessageClass;

        /// <summary>
        /// Values are stored exactly as passed. No check relates the minimum and maximum sizes, so
        /// consumers see whatever combination the caller chose.
        /// </summary>
        public MailMessageFilter(
            Components.Utils.Range<System.DateTime> dateRange, 
            int minimumMessageSize, 
            int maximumMessageSize, 
            bool searchOnlyMailWithAttachments,
            bool searchOnlyStandardMessageClass)
        {
            m_dateRange = dateRange;
            m_minimumMessageSize = minimumMessageSize;
            m_maximumMessageSize = maximumMessageSize;
            m_searchOnlyMailWithAttachments = searchOnlyMailWithAttachments;
            m_searchOnlyStandardMessageClass = searchOnlyStandardMessageClass;
        }

        public Components.Utils.Range<System.DateTime> DateRange
        {
            get { return m_dateRange; }
            set { m_dateRange = value; }
        }

        public int MinimumMessageSize
        {
            get { return m_minimumMessageSize; }
            set { m_minimumMessageSize = value; }
        }

        public int MaximumMessageSize
        {
            get { return m_maximumMessageSize; }
            set { m_maximumMessageSize = value; }
        }

        public bool SearchOnlyMailWithAttachments
        {
            get { return m_searchOnlyMailWithAttachments; }
            set { m_searchOnlyMailWithAttachments = value; }
        }

        public bool SearchOnlyStandardMessageClass
        {
            get { return m_searchOnlyStandardMessageClass; }
            set { m_searchOnlyStandardMessageClass = value; }
        }
    }
}
