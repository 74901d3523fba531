using System;
using System.Collections.Generic;

using devBiz.Groupware;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
	/// <summary>
	/// The exception part of the recurrence blob, read from a calendar's events: the series (the
	/// event without a RECURRENCE-ID) with its EXDATEs, and one event per changed occurrence. Dates
	/// are local days as minutes since 1601; a changed occurrence counts as deleted on its original
	/// day and modified on its new day.
	/// </summary>
	public class RecurrenceExceptionStructure
	{
		private static readonly DateTime FileTimeEpoch = new DateTime( 1601, 1, 1 );

		public Int32 DeletedInstanceCounts		{ get { return DeletedInstanceDates.Count; } }
		public List<Int32> DeletedInstanceDates	{ get; } = new List<Int32>();
		public Int32 ModifiedInstanceCounts		{ get { return ModifiedInstanceDates.Count; } }
		public List<Int32> ModifiedInstanceDates	{ get; } = new List<Int32>();
		public List<Byte[]> ExceptionInfoList		{ get; } = new List<Byte[]>();
		public List<Byte[]> ExtendedExceptionList	{ get; } = new List<Byte[]>();

		public RecurrenceExceptionStructure( vEvent[] events, vTimeZone[] timeZones )
		{
			vTimeZone timeZone = ( timeZones != null && timeZones.Length > 0 ) ? timeZones[0] : null;
			if( events == null || events.Length == 0 )
				return;

			vEvent series = Array.Find( events, e => String.IsNullOrEmpty( e.RecurrenceId.Value ) ) ?? events[0];

			foreach( PDIDateTime deleted in series.ExceptionDates )
				DeletedInstanceDates.Add( ToDayMinutes( timeZone, deleted ) );

			var changed = new List<vEvent>( Array.FindAll( events, e => e != series && !String.IsNullOrEmpty( e.RecurrenceId.Value ) ) );
			changed.Sort( ( a, b ) => AppointmentInfo.ToDateTimeLocal( timeZone, a.DateTimeStart ).CompareTo( AppointmentInfo.ToDateTimeLocal( timeZone, b.DateTimeStart ) ) );
			foreach( vEvent occurrence in changed )
			{
				DeletedInstanceDates.Add( ToDayMinutes( timeZone, occurrence.RecurrenceId ) );
				ModifiedInstanceDates.Add( ToDayMinutes( timeZone, occurrence.DateTimeStart ) );

				var exceptionInfo = new ExceptionInfo( series, occurrence, timeZone );
				ExceptionInfoList.Add( exceptionInfo.GetExceptionInfoStructure() );
				ExtendedExceptionList.Add( new ExtendedExceptionInfo( exceptionInfo ).GetExtendedExceptionInfoStructure() );
			}

			DeletedInstanceDates.Sort();
			ModifiedInstanceDates.Sort();
		}

		/// <summary>Minutes from 1601-01-01 to the given local time, with no time zone shift.</summary>
		public static Int32 ConvertLocalDateTimeToMinutes( vTimeZone timeZone, DateTime localDateTime )
		{
			return (Int32)( localDateTime - FileTimeEpoch ).TotalMinutes;
		}

		private static Int32 ToDayMinutes( vTimeZone timeZone, PDIDateTime dateTime )
		{
			return ConvertLocalDateTimeToMinutes( timeZone, AppointmentInfo.ToDateTimeLocal( timeZone, dateTime ).Date );
		}
	}
}
