/*
 * Holds the rule by which a calendar entry repeats: a recurrence type, the day, weekday mask,
 * ordinal, interval, month and end date fields each type reads, and a list of removed occurrences.
 * GetRecurranceDays packs the weekday fields into one number string, adding 1000 for ordinal 5 or
 * 10000 times the ordinal when several days are set. DecodeDayOfWeek strips those offsets again to
 * list day names. ToString builds a readable sentence from the same fields, worded by type and
 * ending with the end date and any exceptions.
 */
using System;
using System.Collections;
using System.Text;

namespace TELLERA.Components.Synchronization.Mailbox
{
	public class RecurrencePattern 
	{
		#region Data Members
		private CalendarEntry m_ownerEntry = null;
		private RecurrenceType m_recurrenceType;
		// INT: 1-31
		private int m_dayOfMonth = 0;
		// INT: a bit for each day of the week starting with Sunday;
		// For MonthlyDayOfWeek add 1000 and for YearlyDayOfWeek multiply by (10,000 * DayOrdinal)
		private int m_dayOfWeekMask = 0;
		// INT: 1-5
		private int m_dayOrdinal = 0;
		// INT: every Interval weeks etc, not used for Daily pattern
		private int m_interval = 0;
		// INT: 0-11, January is 0
		private int m_monthOfYear = 0;
		// DATETIME: DateTime.Max means forever
		private DateTime m_patternEndDate = DateTime.MaxValue;
		// COLLECTION of EntryID: entries coinciding with the recurrence pattern but removed
		private IList m_exceptions = null;
		#endregion

		#region Constructors
		public RecurrencePattern(CalendarEntry parent)
		{
			m_ownerEntry = parent;
		}
		#endregion

		#region Properties
		public CalendarEntry Owner
		{
			get { return m_ownerEntry; }
		}

		public RecurrenceType RecurrenceType
		{
			get { return m_recurrenceType; }
			set { m_recurrenceType = value;
			}
		}

		public int DayOfMonth
		{
			get { return m_dayOfMonth; }
			set { m_dayOfMonth = value; }
		}

		public int DayOfWeekMask
		{
			get { return m_dayOfWeekMask; }
			set { m_dayOfWeekMask = value; }
		}

		public int DayOrdinal
		{
			get { return m_dayOrdinal; }
			set { m_dayOrdinal = value; }
		}

		/// <summary>
		/// utility method to return decoded version of m_dayOfWeekMask for any
		/// MonthlyDayOfWeek or YearlyDayOfWeek pattern.  
		/// </summary>
		public string GetRecurranceDays() 
		{
			// Daily gives an empty string, the fixed types give the day of month, and Weekly gives
			// the raw mask. For the day-of-week types, ordinal 5 with Monday only (mask 2) gives
			// "1002", and ordinal 2 with Monday and Wednesday (mask 10, two bits set) gives
			// "20010". With a single day and an ordinal of 1 to 4 the mask is returned unchanged,
			// so the ordinal is not carried.
			switch (m_recurrenceType) 
			{
				case Synchronization.Mailbox.RecurrenceType.Daily : return "";
				case Synchronization.Mailbox.RecurrenceType.MonthlyFixed: 
				case Synchronization.Mailbox.RecurrenceType.YearlyFixed: return DayOfMonth.ToString();
				case Synchronization.Mailbox.RecurrenceType.MonthlyDayOfWeek:
				case Synchronization.Mailbox.RecurrenceType.YearlyDayOfWeek:
				{
					int dayOfWeekMask = DayOfWeekMask;
					if (DayOrdinal == 5) 
						dayOfWeekMask += 1000;
					else if (DayOrdinal > 0 && CountSetDays(DayOfWeekMask) > 1) 
						dayOfWeekMask += 10000* DayOrdinal;
					return dayOfWeekMask.ToString();
				}
				case Synchronization.Mailbox.RecurrenceType.Weekly : return DayOfWeekMask.ToString();
				default : return "Recurrence pattern of " + RecurrenceType.ToString() + " not recognized.";
			}
		}

		public int Interval
		{
			// For YearlyFixed and every type ordered after it in RecurrenceType the getter reports
			// 1 whatever was stored, so ToString prints such a pattern as "yearly".
			get { return (RecurrenceType < RecurrenceType.YearlyFixed) ? m_interval : 1; }
			set { m_interval = value; }
		}

		public int MonthOfYear
		{
			get { return m_monthOfYear; }
			set { m_monthOfYear = value; }
		}

		public DateTime PatternEndDate
		{
			get { return m_patternEndDate; }
			set { m_patternEndDate = value; }
		}

		public IList Exceptions
		{
			get { return m_exceptions; }
			set { m_exceptions = value; }
		}
		#endregion


		#region Overrides
		/// <summary>
		/// Indexed by MonthOfYear, so that value must be 0 to 11 or the yearly branches of ToString
		/// throw IndexOutOfRangeException.
		/// </summary>
		private static readonly string[] s_monthsOfYear = 
			new String[] {"Jan","Feb","Mar","Apr","May","Jun",
							 "Jul","Aug","Sep","Oct","Nov","Dec"};

		/// <summary>
		/// Index i names bit i of the mask, with Sunday at bit 0.
		/// </summary>
		private static readonly string[] s_daysOfWeek =
			new String[] {"Sun","Mon","Tue","Wed","Thu","Fri","Sat"};
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			// Example: Weekly, Interval 2, mask 10 and no end date gives "every 2 weeks on Mon,
			// Wed forever". A type not matched below adds no text, so the result starts with the
			// end date part.
			switch (RecurrenceType) 
			{
				case Synchronization.Mailbox.RecurrenceType.Daily : 
					builder.Append("daily");
					break;
				case Synchronization.Mailbox.RecurrenceType.Weekly : 
					if (Interval > 1)
						builder.Append("every ").Append(Interval).Append(" weeks ");
					else
						builder.Append("weekly ");
					builder.Append("on ").Append(DecodeDayOfWeek(DayOfWeekMask));
					break;
				case Synchronization.Mailbox.RecurrenceType.MonthlyFixed : 
					if (Interval > 1)
						builder.Append("every ").Append(Interval).Append(" months ");
					else
						builder.Append("monthly ");
					builder.Append("on the ").Append(DayOfMonth).Append(GetOrdinalSuffix(DayOfMonth));
					break;
				case Synchronization.Mailbox.RecurrenceType.MonthlyDayOfWeek : 
					if (Interval > 1)
						builder.Append("every ").Append(Interval).Append(" months ");
					else
						builder.Append("monthly ");
					builder.Append("on the ").Append(DayOrdinal).Append(GetOrdinalSuffix(DayOrdinal)).Append(DecodeDayOfWeek(DayOfWeekMask));
					break;
				case Synchronization.Mailbox.RecurrenceType.YearlyFixed : 
					if (Interval > 1)
						builder.Append("every ").Append(Interval).Append(" years ");
					else
						builder.Append("yearly ");
					builder.Append("on ").Append(s_monthsOfYear[MonthOfYear]).Append(" ").Append(DayOfMonth);
					break;
				case Synchronization.Mailbox.RecurrenceType.YearlyDayOfWeek : 
					if (Interval > 1)
						builder.Append("every ").Append(Interval).Append(" years ");
					else
						builder.Append("yearly ");
					builder.Append("on the ").Append(DayOrdinal).Append(GetOrdinalSuffix(DayOrdinal)).Append(DecodeDayOfWeek(DayOfWeekMask)).Append(" in ").Append(s_monthsOfYear[MonthOfYear]);
					break;
			}
			// DateTime.MaxValue marks an open-ended pattern; any other end date is appended in its
			// default string form.
			if (PatternEndDate == DateTime.MaxValue)
				builder.Append(" forever");
			else
				builder.Append(" until ").Append(PatternEndDate);
			// A null list and an empty one both leave out the exception clause; the foreach casts
			// each element to RecurrenceException.
			if (m_exceptions!= null && m_exceptions.Count > 0) 
			{
				builder.Append(", except for ");
				foreach (RecurrenceException e in m_exceptions)
					builder.Append("\n").Append(String.Format("{0}", e.ExceptionTime)).Append("-> (").
						Append(e.ReplacementEntry).Append("), ");
			}
			return builder.ToString();
		}

		/// <summary>
		/// Adds the correct suffix to ordinals
		/// </summary>
		private string GetOrdinalSuffix(int ordinal) 
		{
			// Every value other than 1, 2 and 3 gets "th ", and the trailing space lets day names
			// follow directly, as in "2nd Mon".
			switch (ordinal) 
			{
				case 1: return "st ";
				case 2 : return "nd ";
				case 3 : return "rd ";
				default : return "th ";
			}
		}

		private int CountSetDays(int dayOfWeekMask) 
		{
			int result = 0;
			// Only the low seven bits, one per weekday, are counted, so the value passed must not
			// carry the 1000 or 10000 offsets; mask 10 counts 2.
			for (int i = 0; i < 7; i++) 
			{
				if ((dayOfWeekMask & (1 << i)) != 0)
					result++;
			}
			return result;
		}
		
		/// <summary>
		/// Undoes an encoding such as GetRecurranceDays returns before listing the days. Example:
		/// 20010 minus 10000*2 gives 10, which lists "Mon, Wed".
		/// </summary>
		private string DecodeDayOfWeek(int dayOfWeekMask)
		{
			
			// strip off the parts we're not using here.
			if (dayOfWeekMask > 10000)
				dayOfWeekMask -= 10000 * DayOrdinal;
			// With ordinal 5, "1002" loses its 1000 here and leaves 2, listed as "Mon".
			if (dayOfWeekMask > 1000)
				dayOfWeekMask -= 1000;

			StringBuilder result = new StringBuilder();
			for (int i = 0; i < 7; i++)
			{
				if ((dayOfWeekMask & (1 << i)) != 0)
				{
					if (result.Length > 0)
						result.Append(", ");
					result.Append(s_daysOfWeek[i]);
				}
			}
			return result.ToString();
		}
		#endregion
	}
}
