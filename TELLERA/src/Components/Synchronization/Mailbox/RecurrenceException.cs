/*
 * Pairs a point in time with a replacement CalendarEntry for an exception in a recurring series.
 * The parameterless constructor leaves the time at its default and the entry null.
 */
namespace TELLERA.Components.Synchronization.Mailbox
{
   using System;
   using System.Xml.Serialization;

   public class RecurrenceException
   {
      public RecurrenceException()
      {
      }

      public RecurrenceException(DateTime exceptionTime, CalendarEntry replacement)
      {
         m_exceptionTime = exceptionTime;
         m_entry = replacement;
      }

      public DateTime ExceptionTime
      {
         get { return (m_exceptionTime); }
         set { m_exceptionTime = value; }
      }

      public CalendarEntry ReplacementEntry
      {
         get { return (m_entry); }
         set { m_entry = value; }
      }

      /// <summary>
      /// Prints the raw tick count; e.g. "0" for an instance built with the parameterless
      /// constructor.
      /// </summary>
      public override string ToString()
      {
         return (m_exceptionTime.Ticks.ToString());
      }

      private DateTime m_exceptionTime;
      private CalendarEntry m_entry;
   }
}
