/*
 * Calendar sync settings layered on the mailbox sync parameters. Each property reads and writes
 * one backing field and is tagged with the registry element name it is stored under, so the
 * defaults below hold until a stored value replaces them.
 */
using System;

using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.SyncManager.Core
{
	#region class CalendarTaskParameters
    [Serializable]
	public class CalendarTaskParameters : MailboxSyncTaskParameters
	{
	    /// <summary>
	    /// Same value, 1000, as the SEND_THRESHOLD default in MailboxSyncTask.
	    /// </summary>
	    private const int CALENDAR_SEND_THRESHOLD = 1000;

        private int m_queueCalendar = 1;
        private int m_calendarSendThreshold = CALENDAR_SEND_THRESHOLD;
        private int m_clockSkewMinutes = 15;
        private int m_daysToLookBack = 7;
				
		/// <summary>
		/// Default Constructor
		/// </summary>
		public CalendarTaskParameters()
		{}

        /// <summary>
        /// None of these setters check range, so zero or negative values are stored unchanged.
        /// </summary>
        [RegistryElement("QueueCalendar")]
		public int QueueCalendar
        {
            get { return m_queueCalendar; }
            set { m_queueCalendar = value; }
        }

        [RegistryElement("CalendarSendThreshold")]
		public int CalendarSendThreshold
        {
            get { return m_calendarSendThreshold; }
            set { m_calendarSendThreshold = value; }
        }

        [RegistryElement("DaysToLookBack")]
		public int DaysToLookBack
        {
            get { return m_daysToLookBack; }
            set { m_daysToLookBack = value; }
        }

        [RegistryElement("ClockSkewMinutes")]
		public int ClockSkewMinutes
        {
            get { return m_clockSkewMinutes; }
            set { m_clockSkewMinutes = value; }
        }
      }
	#endregion
}
