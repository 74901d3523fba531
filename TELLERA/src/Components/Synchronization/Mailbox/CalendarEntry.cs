/*
 * Holds one calendar item as plain properties: times, subject, people, location, notes, reminder
 * and an optional recurrence pattern. Clone makes a shallow copy of the descriptive fields, and
 * ToString builds a one-line text summary.
 */
namespace TELLERA.Components.Synchronization.Mailbox
{
   using System;
   using System.Text;

   public class CalendarEntry : ICloneable
   {
      public string EntryID
      {
         get { return(m_entryId); }
         set { m_entryId = value; }
      }

      public DateTime LastModifiedTime
      {
         get { return(m_lastModifiedTime); }
         set { m_lastModifiedTime = value; }
      }

      public DateTime CreatedTime
      {
         get { return(m_createdTime); }
         set { m_createdTime = value; }
      }

      public string Subject
      {
         get { return(m_subject); }
         set { m_subject = value; }
      }

      public string Organizer
      {
         get { return(m_organizer); }
         set { m_organizer = value; }
      }

      /// <summary>
      /// All attendees are held as one string, not a list, in m_recipients.
      /// </summary>
      public string AllAttendees
      {
         get { return(m_recipients); }
         set { m_recipients = value; }
      }

      public string Location
      {
         get { return(m_location); }
         set { m_location = value; }
      }

      public string Notes
      {
         get { return(m_notes); }
         set { m_notes = value; }
      }

      public DateTime StartTime
      {
         get { return(m_startTime); }
         set { m_startTime = value; }
      }

      public DateTime EndTime
      {
         get { return(m_endTime); }
         set { m_endTime = value; }
      }

      public bool IsAllDayEvent
      {
         get { return(m_isAllDayEvent); }
         set { m_isAllDayEvent = value; }
      }

      /// <summary>
      /// Set independently of RecurrencePattern, but ToString needs the pattern to be non-null
      /// whenever this is true.
      /// </summary>
      public bool IsRecurringEvent
      {
         get { return(m_isRecurring); }
         set { m_isRecurring = value; }
      }

      public RecurrencePattern RecurrencePattern
      {
         get { return(m_recurrence); }
         set { m_recurrence = value; }
      }

      public int ReminderMinutesBeforeStart
      {
         get { return(m_reminderMinutesBeforeStart); }
         set { m_reminderMinutesBeforeStart = value; }
      }

      /// <summary>
      /// Copies the subject, people, location, notes, start and end times, all-day flag and
      /// reminder. EntryID, the created and modified times, the recurring flag and
      /// RecurrencePattern keep their defaults in the copy.
      /// </summary>
      public Object Clone()
      {
         CalendarEntry entry = new CalendarEntry() {
            m_subject = m_subject,
            m_organizer = m_organizer,
            m_recipients = m_recipients,
            m_location = m_location,
            m_notes = m_notes,
            m_startTime = m_startTime,
            m_endTime = m_endTime,
            m_isAllDayEvent = m_isAllDayEvent,
            m_reminderMinutesBeforeStart = m_reminderMinutesBeforeStart,
         };
         return (entry);
      }

      /// <summary>
      /// Shows "all day" in place of the start-end range for all-day items, and appends the pattern
      /// only for recurring ones. E.g. CalendarEntry[ 'Review', all day @'Room 2', by 'organizer',
      /// with 'attendees', remind 15 min before].
      /// </summary>
      public override string ToString()
      {
         StringBuilder sb = new StringBuilder();
         sb.Append("CalendarEntry[ '").Append(Subject).Append("', ");
         if (IsAllDayEvent) {
            sb.Append("all day");
         } else {
            sb.Append(this.StartTime).Append('-').Append(this.EndTime);
         }
         sb.Append(" @'").Append(Location).Append("', by '").Append(Organizer).Append("', with '").Append(AllAttendees).Append("', remind ").Append(ReminderMinutesBeforeStart).Append(" min before");
         if (IsRecurringEvent) {
            sb.Append(", repeats ");
            // Throws NullReferenceException if IsRecurringEvent is true but no pattern was set.
            sb.Append(this.RecurrencePattern.ToString());
         }
         sb.Append("]");
         return (sb.ToString());
      }

      private string m_entryId = null;
      private DateTime m_createdTime;
      private DateTime m_lastModifiedTime;
      private string m_subject = null;
      private string m_organizer = null;
      private string m_recipients = null;
      private string m_location = null;
      private string m_notes = null;
      private DateTime m_startTime;
      private DateTime m_endTime;
      private bool m_isAllDayEvent = false;
      private RecurrencePattern m_recurrence = null;
      private bool m_isRecurring = false;
      private int m_reminderMinutesBeforeStart = -1; //unset
   }
}
