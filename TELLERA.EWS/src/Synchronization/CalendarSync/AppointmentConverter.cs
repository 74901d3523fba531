/*
 * Converts an EWS Appointment into a CalendarEntry. ConvertAppointment wraps the item in an
 * AppointmentAdapter, which loads a fixed set of extended properties keyed by CalendarPropIndex.
 * ConvertObject then copies the simple fields. For a recurring item it calls DecodeRecurrence,
 * which reads the binary recurrence state with one decoder per frequency. Each decoder fills a
 * RecurrencePattern and passes a computed offset to DecodeExceptions, which turns stored
 * occurrence dates after _baseDate into exceptions and overrides them with modified occurrences
 * fetched from the folder. Errors are logged: a failed conversion yields null, while a failed
 * exception list only leaves pattern.Exceptions unassigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TELLERA.Components.Synchronization.Mailbox;
using log4net;
using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Synchronization.CalendarSync
{
    public class AppointmentConverter
    {
        #region Fields

        /// <summary>
        /// One-based position of the frequency byte in the recurrence state, so the fallback reads
        /// data[4] and needs at least five bytes.
        /// </summary>
        const int RecurrenceFrequencyPosition = 5;
        /// <summary>
        /// Cutoff instant for exceptions: dates not later than this are dropped, both from the
        /// stored list and in the modified-occurrence pass.
        /// </summary>
        private readonly DateTime _baseDate;
        private static readonly ILog _logger = LogManager.GetLogger(typeof (AppointmentConverter));

        /// <summary>
        /// Ordinal values serve as keys into AppointmentAdapter's property map. Every member except
        /// NUM_PROPS is mapped in LoadProperties, so reading with NUM_PROPS would throw
        /// KeyNotFoundException.
        /// </summary>
        internal enum CalendarPropIndex
        {
            RECORD_KEY,
            ENTRYID,
            LAST_MODIFICATION_TIME,
            CREATION_TIME,
            SUBJECT,
            DISPLAY_TO,
            DISPLAY_CC,
            SENDER_NAME,
            SENT_REPRESENTING_NAME,
            BODY,
            LOCATION,
            SERIES_END_TIME,
            ALL_DAY_EVENT,
            IS_RECURRING,
            RECURRENCE_TYPE,
            RECURRENCE_STATE_DATA,
            START,
            END,
            TIMEZONE,
            ORIGINAL_START,
            REMINDER_MINUTES_BEFORE_START,
            REMINDER_SET,
            NUM_PROPS
        } ;
        #endregion

        #region Public methods

        /// <summary>
        /// Returns the converted entry, or null when conversion fails at any stage. ConvertObject
        /// already returns null on its own errors, so this catch only sees failures outside it,
        /// such as loading properties in the adapter constructor.
        /// </summary>
        public static CalendarEntry ConvertAppointment(
            Appointment      appointment, 
            DateTime         baseDate ,
            CalendarFolder   calendarFolder
        )

        {
            try
            {
                var converter = new AppointmentConverter( baseDate );
                return converter.ConvertObject( new AppointmentAdapter( appointment, calendarFolder ) ) as CalendarEntry;
            }
            catch (Exception x)
            {
                var errorMessage = "Error during appointment convertion";
                // Loads only the subject so the log can name the item; a failure of this extra
                // load is swallowed so the original error is still logged.
                try { appointment.Load( new PropertySet( ItemSchema.Subject ) ); errorMessage = string.Format( "Error during appointment '{0}' convertion", appointment.Subject ); }
                catch {}
                _logger.Error( errorMessage,  x );
                return null;
            }
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Instances exist only for the duration of one ConvertAppointment call and carry the
        /// cutoff date into DecodeExceptions.
        /// </summary>
        AppointmentConverter( DateTime baseDate )
        {
            _baseDate = baseDate;
        }

        /// <summary>
        /// Builds the entry field by field. Missing properties come back from the adapter getters
        /// as empty strings, false, 0 or DateTime.MaxValue instead of throwing.
        /// </summary>
        private object ConvertObject( AppointmentAdapter adapter )
        {

            string  appointmentSubject = "Unknown";
            try
            {
                appointmentSubject = adapter.GetString( (int)CalendarPropIndex.SUBJECT );
                var calendarEntry = new CalendarEntry();

                StringBuilder allAttendees = new StringBuilder();
                // Attendees are the To names followed by the Cc names, joined with "; " only when
                // both parts are non-empty.
                allAttendees.Append( adapter.GetString( (int)CalendarPropIndex.DISPLAY_TO ) );
                AppendNames( allAttendees, "; ", adapter.GetString( (int)CalendarPropIndex.DISPLAY_CC ) );

                calendarEntry.AllAttendees = allAttendees.ToString();
                calendarEntry.CreatedTime = adapter.GetDateTime( (int)CalendarPropIndex.CREATION_TIME );
                calendarEntry.EndTime = adapter.GetDateTime( (int)CalendarPropIndex.END );
                calendarEntry.EntryID = adapter.GetString( (int)CalendarPropIndex.ENTRYID );
                calendarEntry.IsAllDayEvent = adapter.GetBool( (int)CalendarPropIndex.ALL_DAY_EVENT );
                calendarEntry.LastModifiedTime = adapter.GetDateTime( (int)CalendarPropIndex.LAST_MODIFICATION_TIME );
                calendarEntry.Location = adapter.GetString( (int)CalendarPropIndex.LOCATION );
                calendarEntry.Notes = adapter.GetBody();
                calendarEntry.Organizer = adapter.GetString( (int)CalendarPropIndex.SENT_REPRESENTING_NAME );
                // Falls back to the sender name when the represented-sender property is missing or
                // empty.
                if ( calendarEntry.Organizer.Length == 0 )
                {
                    calendarEntry.Organizer = adapter.GetString( (int)CalendarPropIndex.SENDER_NAME );
                }
                if ( adapter.GetBool( (int)CalendarPropIndex.REMINDER_SET ) )
                {
                    calendarEntry.ReminderMinutesBeforeStart = adapter.GetInteger( (int)CalendarPropIndex.REMINDER_MINUTES_BEFORE_START );
                }
                else
                {
                    // -1 marks "no reminder". A set reminder whose minutes are missing gets 0 from
                    // GetInteger.
                    calendarEntry.ReminderMinutesBeforeStart = -1;
                }
                calendarEntry.StartTime = adapter.GetDateTime( (int)CalendarPropIndex.START );
                calendarEntry.Subject = appointmentSubject;

                bool isRecurring = adapter.GetBool( (int)CalendarPropIndex.IS_RECURRING );
                int  recurrenceType = 0;
                try
                {
                    // When the property is missing the indexer gives null, and unboxing null to
                    // int throws, which sends control to the fallback below.
                    recurrenceType = (int)adapter[(int)CalendarPropIndex.RECURRENCE_TYPE];
                }
                catch
                {
                    // RECURRENCE_TYPE property might be absent when provider does not support it.
                    // Check if it is possible to get recurrence type from recurrence state
                    // RECURRENCE_STATE_DATA:
                    //  0x0A - Daily
                    //  0x0B - Weekly
                    //  0x0C - Monthly
                    //  0x0D - Yearly
                    try
                    {
                        var data = adapter.GetByteArray( (int)CalendarPropIndex.RECURRENCE_STATE_DATA );
                        // Absent data, or data shorter than five bytes, leaves recurrenceType at 0
                        // without reaching the switch.
                        if ( null != data && data.Length >= RecurrenceFrequencyPosition )
                        {
                            switch( data[ RecurrenceFrequencyPosition - 1 ] )
                            {
                                case 10:
                                    recurrenceType = (int)OutlookCalendarExtendedProps.RecurrenceType.Day;
                                    break;
                                case 11:
                                    recurrenceType = (int)OutlookCalendarExtendedProps.RecurrenceType.Week;
                                    break;
                                case 12:
                                    recurrenceType = (int)OutlookCalendarExtendedProps.RecurrenceType.Month;
                                    break;
                                case 13:
                                    recurrenceType = (int)OutlookCalendarExtendedProps.RecurrenceType.Year;
                                    break;
                                default:
                                    recurrenceType = (int)OutlookCalendarExtendedProps.RecurrenceType.NonRecurring;
                                    break;
                            }
                        }
                    }
                    catch
                    {
                        // Reached only if reading the state data itself throws; the entry is then
                        // treated as non-recurring.
                        _logger.Warn( "Failed to parse both Recurrence Type and Recurrence State..default the calendar entry '" + appointmentSubject + "' to non recurrence" );
                        recurrenceType = (int)OutlookCalendarExtendedProps.RecurrenceType.NonRecurring;
                    }
                }
                // Both the recurring flag and a known frequency are needed; otherwise the entry is
                // kept as a single event with no pattern.
                if ( isRecurring && recurrenceType != (int)OutlookCalendarExtendedProps.RecurrenceType.NonRecurring )
                {
                    calendarEntry.IsRecurringEvent = true;

                    // A missing series end reads as DateTime.MaxValue, which is then stored as the
                    // pattern end.
                    DateTime endDate = adapter.GetDateTime( (int)CalendarPropIndex.SERIES_END_TIME );
                    // Any decode error thrown here reaches the outer catch, so the whole entry is
                    // discarded instead of being kept without its pattern.
                    calendarEntry.RecurrencePattern = DecodeRecurrence( calendarEntry, adapter, recurrenceType );
                    if ( calendarEntry.RecurrencePattern != null )
                        calendarEntry.RecurrencePattern.PatternEndDate = endDate;
                }
                else
                {
                    calendarEntry.IsRecurringEvent = false;
                }
                return calendarEntry;
            }
            catch( Exception x )
            {
                _logger.Warn( "Unable to parse calendar entry '" + appointmentSubject + "'" , x );
            }
            return null;
        }

        /// <summary>
        /// Picks the decoder for the frequency. The daily and weekly cases set RecurrenceType here,
        /// while the monthly and yearly decoders choose between the fixed-day and day-of-week
        /// variants themselves. Errors are logged with the raw data in Base64 and rethrown wrapped,
        /// with the original as the inner exception.
        /// </summary>
        RecurrencePattern DecodeRecurrence( CalendarEntry entry, AppointmentAdapter adapter,
            int   iRecurrenceType
        )
        {
            RecurrencePattern recurrencePattern = new RecurrencePattern( entry );

            byte [] sbMysteryData = adapter.GetByteArray( (int) CalendarPropIndex.RECURRENCE_STATE_DATA );
            try
            {
                switch( iRecurrenceType )
                {
                    // Returns null for a non-recurring type, though ConvertObject already filters
                    // out that case before calling.
                    case (int)OutlookCalendarExtendedProps.RecurrenceType.NonRecurring:
                        return null;
                    case (int)OutlookCalendarExtendedProps.RecurrenceType.Day:
                        recurrencePattern.RecurrenceType = TELLERA.Components.Synchronization.Mailbox.RecurrenceType.Daily;
                        DecodeDailyRecurrence( sbMysteryData, adapter, recurrencePattern );
                        break;
                    case (int)OutlookCalendarExtendedProps.RecurrenceType.Week:
                        recurrencePattern.RecurrenceType = TELLERA.Components.Synchronization.Mailbox.RecurrenceType.Weekly;
                        DecodeWeeklyRecurrence( sbMysteryData, adapter, recurrencePattern );
                        break;
                    case (int)OutlookCalendarExtendedProps.RecurrenceType.Month:
                        DecodeMonthlyRecurrence( sbMysteryData, adapter, recurrencePattern );
                        break;
                    case (int)OutlookCalendarExtendedProps.RecurrenceType.Year:
                        DecodeYearlyRecurrence( sbMysteryData, adapter, recurrencePattern );
                        break;
                    default:
                        // The unknown-type exception is caught by the catch below and rethrown
                        // wrapped like any decode error.
                        throw new ApplicationException("Unknown recurrence type." + iRecurrenceType );
                }
                return recurrencePattern;
            }
            catch( Exception x )
            {
                _logger.Error( "Can't parse recurrence data of type " + iRecurrenceType + " in '" + entry.Subject + "'\n" + Convert.ToBase64String( sbMysteryData ) );
                throw new ApplicationException( "Unable to decode recurrence of type " + iRecurrenceType + " in entry '" + entry.Subject + "'" , x );
            }
        }

        /// <summary>Handles daily appointments.</summary>
        /// <param name="sbMysteryData">The offset MysteryData to start at.</param>
        /// <param name="adapter">The row to add the data to</param>
        /// <param name="pattern">Pattern to set.</param>
        void DecodeDailyRecurrence( byte [] sbMysteryData, AppointmentAdapter adapter,
            RecurrencePattern pattern
        )
        {
            // NB!!! below actually are not offsets but seems like 
            // nubmer of bytes to be skipped
            const int  iPatternOffset          = 14;
            // Not const because the every-weekday form is four bytes longer. DecodeExceptions
            // receives 34 for plain daily and 38 for every weekday.
            int        iExceptionOffset        = 26;
            
            // Read as the period in minutes, except that the value 1 flags the every-weekday form.
            uint minutes = BitConverter.ToUInt32( sbMysteryData, iPatternOffset );
            if( minutes == 1 )   // We DO have Every Weekday, NOT Daily
            {
                pattern.RecurrenceType = TELLERA.Components.Synchronization.Mailbox.RecurrenceType.Weekly;
                pattern.DayOfWeekMask  = 0x3E;  // Binary 111110 Mon-Fri
                pattern.Interval       = 1;
            
                // conveniently these two are 4 bytes apart, so we simply shift
                // everything by 4 bytes.
                iExceptionOffset      += 4;
            }
            else  // Normal Daily
            {
                // Integer division by 1440: 2880 minutes gives Interval 2, and 4320 gives 3.
                pattern.Interval = (int) ( minutes / 1440 ); // minutes in a day.
            }
            DecodeExceptions( sbMysteryData, iExceptionOffset + 8, adapter, pattern );
        }

        /// <summary>Decode Outlooks weekly recurrence pattern.</summary>
        /// <param name="sbMysteryData">Data to decode.</param>
        /// <param name="adapter">Active database row..</param>
        /// <param name="pattern">Pattern to set.</param>
        void DecodeWeeklyRecurrence( byte [] sbMysteryData, AppointmentAdapter adapter,
            RecurrencePattern pattern
        )
        {
            // NB!!! below actually are not offsets but seems like 
            // nubmer of bytes to be skipped
            const int     iPatternOffset       = 22;
            const int     iFrequencyOffset     = 14;
            const int     iExceptionOffset     = 30;

            // Only the single byte at offset 22 is taken as the day mask, while the interval is a
            // full 32-bit value at 14. Exceptions are read starting at 38.
            pattern.DayOfWeekMask = sbMysteryData[ iPatternOffset ];
            pattern.Interval = (int) BitConverter.ToUInt32( sbMysteryData, iFrequencyOffset );

            DecodeExceptions( sbMysteryData, iExceptionOffset + 8, adapter, pattern );
        }


        /// <summary>Handle Outlooks weird monthly recurrence definition.</summary>
        /// <param name="sbMysteryData">Data to decode.</param>
        /// <param name="adapter">Adapter..</param>
        /// <param name="pattern">Pattern to set.</param>
        void DecodeMonthlyRecurrence( byte [] sbMysteryData, AppointmentAdapter adapter,
            RecurrencePattern pattern
        )
        {
            // NBNBNB!!! below actually are not offsets but seems like 
            // nubmer of bytes to be skipped
            const int iMonthOfQuarterOffset = 14;
            const int iSimpleDayOffset      = 22;
            const int iPatternTypeOffset    = 26;
            const int iOrdinalDayOffset     = iSimpleDayOffset;
            int       iExceptionOffset      = 30;

            // The pattern type selects fixed day or nth weekday. Every value from 8225 upward
            // counts as a fixed day, not just 8225 itself.
            uint patternType = BitConverter.ToUInt32( sbMysteryData, iPatternTypeOffset );
            // The 32-bit value at offset 14 becomes the interval in both branches.
            pattern.Interval = (int) BitConverter.ToUInt32( sbMysteryData, iMonthOfQuarterOffset );

            // PatternType of  8225  = 0x2021 (8225 = 0x2020+1) means day
            // PatternType of -8240  = 0xdff0 (65296 = 0x10000-0x2020+0x10) means weeks.
            if( patternType >= 8225 ) // Treat this as a day..
            {
                pattern.RecurrenceType = TELLERA.Components.Synchronization.Mailbox.RecurrenceType.MonthlyFixed;
                pattern.DayOfMonth = (int) BitConverter.ToUInt32( sbMysteryData, iSimpleDayOffset );
            }
            else  // Hmmm...probably a week then...
            {
                pattern.RecurrenceType = TELLERA.Components.Synchronization.Mailbox.RecurrenceType.MonthlyDayOfWeek;
                // The raw pattern type doubles as the ordinal. The same offset 22 that holds the
                // day number in the fixed branch is read here as the weekday mask.
                pattern.DayOrdinal = (int) patternType;
                pattern.DayOfWeekMask = (int) BitConverter.ToUInt32( sbMysteryData, iOrdinalDayOffset );

                // conveniently these two are 4 bytes apart, so we can simply
                // shift everything 4 bytes.
                iExceptionOffset += 4;
            }

            // Exceptions are read starting at 38 for the fixed-day form and at 42 for the
            // day-of-week form.
            DecodeExceptions( sbMysteryData, iExceptionOffset + 8, adapter, pattern );
        }


        /// <summary>Handle Outlooks weird yearly recurrence definition.</summary>
        /// <param name="sbMysteryData">Data to handle.</param>
        /// <param name="adapter">Adapter..</param>
        /// <param name="pattern">Pattern to set.</param>
        void DecodeYearlyRecurrence( byte [] sbMysteryData, AppointmentAdapter adapter,
            RecurrencePattern pattern
        )
        {
            // NB!!! below actually are not offsets but seems like 
            // nubmer of bytes to be skipped
            const int iMonthOfYearOffset    = 10;
            const int iMonthSimpleDayOffset = 22;
            const int iPatternTypeOffset    = 26;
            const int iWeekSimpleDayOffset  = iMonthSimpleDayOffset;
            int       iOrdinalDayOffset     = 30;

            // The month is matched against minute counts at which each month starts, summed over
            // non-leap month lengths. For example, 0 gives 0 (January), 44640 (31 × 1440) gives 1
            // (February), and 84960 gives 2 (March).
            uint monthOfYear = BitConverter.ToUInt32( sbMysteryData, iMonthOfYearOffset );
            uint[] aMonthDays =
            {
                31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31
            };

            // Translate month into 0-11 order.
            uint rangeStart = 0;
            uint month = UInt32.MaxValue;

            for( uint i = 0; i < 12; i++ )
            {
                if( monthOfYear == rangeStart )
                {
                    month = i;
                    break;
                }
                rangeStart += aMonthDays[ i ] * 24 * 60;
            }
            // A value that matches no month start falls back to January rather than failing.
            if ( month == UInt32.MaxValue )
                month = 0;
            pattern.MonthOfYear = (int) month;

            // As in the monthly decoder, any value from 8225 upward selects the fixed-day form and
            // smaller values become the ordinal.
            uint patternType = BitConverter.ToUInt32( sbMysteryData, iPatternTypeOffset );

            // PatternType of  8225  = 0x2021 (8225 = 0x2020+1) means day
            // PatternType of -8240  = 0xdff0 (65296 = 0x10000-0x2020+0x10) means weeks.
            if( patternType >= 8225 ) // Treat this as a day..
            {
                pattern.RecurrenceType = TELLERA.Components.Synchronization.Mailbox.RecurrenceType.YearlyFixed;
                pattern.DayOfMonth     = (int) BitConverter.ToUInt32( sbMysteryData, iMonthSimpleDayOffset );
            }
            else  // Hmmm...probably a week then...
            {
                pattern.RecurrenceType    = TELLERA.Components.Synchronization.Mailbox.RecurrenceType.YearlyDayOfWeek;
                pattern.DayOrdinal        = (int) patternType;
                pattern.DayOfWeekMask     = (int) BitConverter.ToUInt32( sbMysteryData, iWeekSimpleDayOffset );

                // conveniently week day and day indexes are the same.
                iOrdinalDayOffset += 4;
            }
            // Exceptions are read starting at 38 for the fixed-day form and at 42 for the
            // day-of-week form.
            DecodeExceptions( sbMysteryData, iOrdinalDayOffset + 8, adapter, pattern );
        }


        /// <summary>
        /// Reads a 32-bit exception count at offset, then that many 32-bit minute values. Each
        /// value is turned into an exception date, and where the series has a matching modified
        /// occurrence, an overriding entry is attached. Any failure is logged and leaves
        /// pattern.Exceptions as it was.
        /// </summary>
        void DecodeExceptions( byte [] sbMysteryData, int offset, AppointmentAdapter adapter,
                RecurrencePattern pattern
        )
        {
            try
            {
                // An offset at or past the end means no count is present, so the pattern keeps no
                // exception list.
                if( offset >= sbMysteryData.Length )  // Hmmm..no exceptions
                    return;
                var reader =
                    new BinaryReader(new MemoryStream(sbMysteryData));

                // seek to our starting point and see if we have any exceptions.
                reader.BaseStream.Seek ( offset, SeekOrigin.Begin );
                int iExceptionCount = (int) reader.ReadUInt32();

                if( iExceptionCount == 0 )
                    return;

                // Keys are exception dates, so duplicates collapse into one key and the final list
                // comes out in ascending date order.
                SortedList exceptionList = new SortedList( iExceptionCount + 1 );
                TimeSpan tzBias = ParseTimeZone ( adapter.GetString ( (int) CalendarPropIndex.TIMEZONE ) );

                // The start is moved into the item's zone and only its time of day is kept, then
                // the bias is removed again. With start 20:00 UTC and bias +05:30, baseTime is
                // 01:30 and entryTime is -04:00, so a stored local date plus entryTime lands on
                // 20:00 UTC of the previous day.
                DateTime baseTime = pattern.Owner.StartTime.Add ( tzBias );
                TimeSpan entryTime = new TimeSpan ( baseTime.Hour, baseTime.Minute, baseTime.Second );
                entryTime = entryTime.Subtract ( tzBias );

                // Read in exception offsets.
                for( int index = 0; index < iExceptionCount; index++ )
                {
                    // Each value is decoded as minutes by DecodeMysteryTime and then shifted by
                    // entryTime to get the occurrence's instant.
                    DateTime exDateTime = DecodeMysteryTime( reader.ReadUInt32() ).Add ( entryTime );
                    // Only dates after _baseDate are kept; their value stays null until a modified
                    // occurrence overrides them.
                    if ( exDateTime.CompareTo ( _baseDate) > 0 )
                        exceptionList[ exDateTime ] = null;
                }
                exceptionList.TrimToSize();

                // exceptions won't be in any priority order.
                if( adapter.ModifiedOccurrences != null )
                {
                    int index = -1;
                    foreach ( var occurrence in adapter.ModifiedOccurrences )
                    {
                        index++;
                        var occurrenceTime = occurrence.Start;
                        // Occurrences whose start year is above 4500 are skipped without a folder
                        // lookup.
                        if ( occurrenceTime.Year > 4500 )
                        {
                            continue;
                        }
                        // Each lookup queries the folder over the occurrence's time window and
                        // loads the match's properties, costing server calls per occurrence.
                        var tuple = adapter.GetRowAdapterForOccurence( occurrence );
                        if ( tuple == null )
                        {
                            _logger.WarnFormat( "Can't find modified occurrence with index {0} for appointment '{1}'", index, adapter.GetString( (int)CalendarPropIndex.SUBJECT) );
                            continue;
                        }
                        // Only dates already kept from the stored list are overridden, and only
                        // when the read end time is after _baseDate. Other modified occurrences
                        // are ignored.
                        DateTime originalTime = tuple.GetDateTime( (int) CalendarPropIndex.ORIGINAL_START);
                        DateTime exDateTime = tuple.GetDateTime( (int) CalendarPropIndex.END );

                        // Store EXdate+SOMETHING or EXdate+EXtime as key.
                        if( exceptionList.ContainsKey ( originalTime )
                            && exDateTime.CompareTo ( _baseDate) > 0
                        )
                        {
                            // The clone supplies series values for any field the occurrence lacks.
                            // Appending the original start ticks gives each exception an id
                            // distinct from the series id and from the other exceptions.
                            CalendarEntry  ex = (CalendarEntry) pattern.Owner.Clone();
                            ex.EntryID = pattern.Owner.EntryID  + "." + originalTime.Ticks;
                            ex.LastModifiedTime = tuple.GetDateTime( (int) CalendarPropIndex.LAST_MODIFICATION_TIME );
                            ex.CreatedTime = tuple.GetDateTime( (int) CalendarPropIndex.CREATION_TIME );
                            exceptionList[ originalTime ] = OverrideEntry( tuple, ex );
                        }
                    }
                }
                // Each exception pairs its date with the overriding entry, or with null where no
                // modified occurrence matched.
                ArrayList exceptions = new ArrayList( exceptionList.Count );
                foreach( DictionaryEntry entry in exceptionList )
                    exceptions.Add ( new RecurrenceException ( (DateTime) entry.Key, (CalendarEntry) entry.Value ) );
                pattern.Exceptions = exceptions;
            }
            catch( Exception x )
            {
                // The pattern is still returned without exceptions, so the entry itself survives
                // this failure.
                _logger.Warn( "Unable to decode exceptions for entry '" + pattern.Owner.Subject + "'. Exception list dropped.", x );
            }
        }

        /// <summary>
        /// Adds the separator only when both sides are non-empty. "Ann" plus "Bob" gives "Ann;
        /// Bob", "" plus "Bob" gives "Bob", and "Ann" plus "" leaves "Ann".
        /// </summary>
        void AppendNames(StringBuilder sb, string separator, string names)
        {
            if ( ! string.IsNullOrEmpty(names) && sb.Length > 0)
                sb.Append ( separator );
            sb.Append ( names );
        }


        /// <summary>
        /// Copies the occurrence's own values over the cloned series entry. Start and end are
        /// always overwritten. Every other field changes only when the property is present with the
        /// expected type, so absent values keep the series values.
        /// </summary>
        CalendarEntry OverrideEntry( 
                AppointmentAdapter propVals, CalendarEntry      entry 
        )
        {
            entry.StartTime = propVals.GetDateTime( (int)CalendarPropIndex.START );
            entry.EndTime = propVals.GetDateTime( (int)CalendarPropIndex.END );

            StringBuilder allAttendees = new StringBuilder();
            allAttendees.Append( propVals.GetString( (int)CalendarPropIndex.DISPLAY_TO ) );
            AppendNames( allAttendees, "; ", propVals.GetString( (int)CalendarPropIndex.DISPLAY_CC ) );
            // An empty attendee string keeps the series attendees.
            if ( allAttendees.Length > 0 )
                entry.AllAttendees = allAttendees.ToString();

            object o = propVals[ (int)CalendarPropIndex.ALL_DAY_EVENT];

            if( o is bool )
                entry.IsAllDayEvent = (bool)o;

            o  = propVals[ (int)CalendarPropIndex.LOCATION];
            string s = o as string;
            if ( s != null )
                entry.Location = s;

            o  = propVals[ (int)CalendarPropIndex.BODY];
                s = o as string;
            if ( s != null )
                entry.Notes = s;

            // REMINDER_SET true puts 0 as a placeholder that the minutes below may replace. False
            // gives -1, which blocks the minutes. If the flag is absent, the cloned value stays.
            o  = propVals[ (int)CalendarPropIndex.REMINDER_SET];
            if ( o is bool )
            {
                if ( (bool) o )
                    entry.ReminderMinutesBeforeStart = 0;
                else
                    entry.ReminderMinutesBeforeStart = -1;
            }
            o  = propVals[ (int)CalendarPropIndex.REMINDER_MINUTES_BEFORE_START];
            // Minutes apply only when a reminder is on, whether that was decided by REMINDER_SET
            // just above or inherited from the clone.
            if (entry.ReminderMinutesBeforeStart >= 0 && o is int)
                entry.ReminderMinutesBeforeStart = (int) o;

            o  = propVals[ (int)CalendarPropIndex.SUBJECT ];
            s  = o as string;
            if ( s != null )
                entry.Subject = s;

            return entry;
        }

        /// <summary>
        /// Treats the value as minutes since the Windows file-time epoch. Multiplying by 60 and
        /// then by 10,000,000 gives the 100-nanosecond units FromFileTimeUtc expects; the long
        /// factors keep the uint from overflowing.
        /// </summary>
        DateTime DecodeMysteryTime( uint ticks )
        {
            return DateTime.FromFileTimeUtc( ticks * 60L * 10000000L );
        }

        /// <summary>
        /// A missing property arrives from GetString as "", which gives zero bias.
        /// </summary>
        TimeSpan ParseTimeZone ( string tzStr )
        {
            // Expects hours at chars 5–6 and minutes at 8–9. For example, "(GMT+05:30)" gives
            // +5:30. Strings without a sign right after "(GMT" give a zero bias.
            if ( tzStr.StartsWith("(GMT+") || tzStr.StartsWith("(GMT-") )
            {
                // int.Parse throws on non-digit characters, and DecodeExceptions then catches this
                // and drops the exception list.
                int hr = int.Parse ( tzStr.Substring ( 5, 2 ) );
                int mm = int.Parse ( tzStr.Substring ( 8, 2 ) );
                TimeSpan ts = new TimeSpan ( hr, mm, 0 );
                return (tzStr[4] == '+' ) ? ts : ts.Negate ();
            }
            return TimeSpan.Zero;
        }
        #endregion

        /// <summary>
        /// Wraps one Appointment and its folder, exposing properties by CalendarPropIndex. The
        /// constructor loads every mapped property from the server, so the getters only read
        /// already-loaded values.
        /// </summary>
        internal class AppointmentAdapter : IDisposable
        {
            private readonly Appointment _item;
            private readonly CalendarFolder _folder;
            public IEnumerable<OccurrenceInfo> ModifiedOccurrences
            {
                get { return _item.ModifiedOccurrences; }
            }
            /// <summary>
            /// Returns null when no appointment in the occurrence's time window has the
            /// occurrence's item id.
            /// </summary>
            public AppointmentAdapter GetRowAdapterForOccurence( OccurrenceInfo occurrence )
            {
                // The maximum item count is raised so that matches are not cut off by a default
                // result limit.
                var view = new CalendarView( occurrence.Start, occurrence.End ) { MaxItemsReturned = Int32.MaxValue };
                var foundOccurrences = _folder.FindAppointments( view );
                foreach (var foundOccurrence in foundOccurrences)
                {
                    if ( foundOccurrence.Id.Equals( occurrence.ItemId ) )
                        return new AppointmentAdapter( foundOccurrence, _folder );
                }
                return null;
            }
            readonly Dictionary<int,ExtendedPropertyDefinition> _extendedProperties = new Dictionary<int, ExtendedPropertyDefinition>(); 

            public AppointmentAdapter( Appointment item, CalendarFolder folder )
            {
                _folder = folder;
                _item = item;
                LoadProperties();
            }

            private object GetExtendedPropertyValue( int propIndex )
            {
                object value;
                // TryGetProperty yields false when the property was not returned, which becomes
                // null here.
                return _item.TryGetProperty( _extendedProperties[ propIndex ], out value ) ? value : null;
            }

            private T GetExtendedPropertyValueOrDefault<T>(int propIndex )
            {
                object value;
                // A present value of the wrong type is treated like a missing one and gives
                // default(T), for example 0 or false.
                return _item.TryGetProperty( _extendedProperties[ propIndex ], out value ) && value is T ? (T) value : default( T );
            }

            /// <summary>
            /// Byte-array values are converted through ConvertHelper.ByteArrayToString; any other
            /// non-string value, or a missing one, gives "".
            /// </summary>
            public string GetString( int propIndex )
            {
                var value = GetExtendedPropertyValue( propIndex );
                var bytes = value as byte[];
                if ( bytes != null )
                {
                    return ConvertHelper.ByteArrayToString( bytes );
                }
                return value as String ?? "";
            }

            public byte[] GetByteArray( int propIndex ) { return GetExtendedPropertyValue( propIndex ) as byte[]; }
            public int GetInteger( int propIndex ) { return GetExtendedPropertyValueOrDefault<int>( propIndex ); }
            public DateTime GetDateTime( int propIndex )
            {
                var p = GetExtendedPropertyValue( propIndex );
                // A missing or non-DateTime value gives DateTime.MaxValue rather than
                // DateTime.MinValue.
                return p is DateTime ? (DateTime) p : DateTime.MaxValue;
            }
            public bool GetBool( int propIndex ) { return GetExtendedPropertyValueOrDefault<bool>( propIndex ); }

            public string GetBody()
            {
                // Returns "" when the body or its text is missing.
                return ( _item.Body != null ? _item.Body.Text : null ) ?? "";
            }

            public object this[int propIndex]
            {
                get
                {
                    return GetExtendedPropertyValue( propIndex );
                }
            }

            /// <summary>
            /// Called by the constructor. Calling it a second time would throw, because
            /// Dictionary.Add rejects duplicate keys. The property set also asks for the body as
            /// plain text, which GetBody then reads.
            /// </summary>
            public void LoadProperties()
            {
                _extendedProperties.Add( (int)CalendarPropIndex.RECORD_KEY                     , ExtendedProperties.PR_RECORD_KEY );
                _extendedProperties.Add( (int)CalendarPropIndex.ENTRYID                        , ExtendedProperties.PR_ENTRYID );
                _extendedProperties.Add( (int)CalendarPropIndex.LAST_MODIFICATION_TIME         , ExtendedProperties.PR_LAST_MODIFICATION_TIME );
                _extendedProperties.Add( (int)CalendarPropIndex.CREATION_TIME                  , ExtendedProperties.PR_CREATION_TIME );
                _extendedProperties.Add( (int)CalendarPropIndex.SUBJECT                        , ExtendedProperties.PR_SUBJECT );
                _extendedProperties.Add( (int)CalendarPropIndex.DISPLAY_TO                     , ExtendedProperties.PR_DISPLAY_TO );
                _extendedProperties.Add( (int)CalendarPropIndex.DISPLAY_CC                     , ExtendedProperties.PR_DISPLAY_CC );
                _extendedProperties.Add( (int)CalendarPropIndex.SENDER_NAME                    , ExtendedProperties.PR_SENDER_NAME );
                _extendedProperties.Add( (int)CalendarPropIndex.SENT_REPRESENTING_NAME         , ExtendedProperties.PR_SENT_REPRESENTING_NAME );
                _extendedProperties.Add( (int)CalendarPropIndex.BODY                           , ExtendedProperties.PR_BODY );
                _extendedProperties.Add( (int)CalendarPropIndex.START                          , ExtendedProperties.PR_START_DATE );
                _extendedProperties.Add( (int)CalendarPropIndex.LOCATION                       , OutlookCalendarExtendedProps.LOCATION );
                _extendedProperties.Add( (int)CalendarPropIndex.SERIES_END_TIME                , OutlookCalendarExtendedProps.SERIES_END_TIME );
                _extendedProperties.Add( (int)CalendarPropIndex.ALL_DAY_EVENT                  , OutlookCalendarExtendedProps.ALL_DAY_EVENT );
                _extendedProperties.Add( (int)CalendarPropIndex.IS_RECURRING                   , OutlookCalendarExtendedProps.IS_RECURRING );
                _extendedProperties.Add( (int)CalendarPropIndex.RECURRENCE_TYPE                , OutlookCalendarExtendedProps.RECURRENCE_TYPE );
                _extendedProperties.Add( (int)CalendarPropIndex.RECURRENCE_STATE_DATA          , OutlookCalendarExtendedProps.RECURRENCE_STATE_DATA );
                _extendedProperties.Add( (int)CalendarPropIndex.END                            , OutlookCalendarExtendedProps.END );
                _extendedProperties.Add( (int)CalendarPropIndex.TIMEZONE                       , OutlookCalendarExtendedProps.TIMEZONE );
                _extendedProperties.Add( (int)CalendarPropIndex.ORIGINAL_START                 , OutlookCalendarExtendedProps.ORIGINAL_START );
                _extendedProperties.Add( (int)CalendarPropIndex.REMINDER_MINUTES_BEFORE_START  , OutlookCommonExtendedProps.REMINDER_MINUTES_BEFORE_START );
                _extendedProperties.Add( (int)CalendarPropIndex.REMINDER_SET                   , OutlookCommonExtendedProps.REMINDER_SET );
                var propertySet = new PropertySet( BasePropertySet.FirstClassProperties, _extendedProperties.Values )
                    {
                        ItemSchema.Body,
                    };
                propertySet.RequestedBodyType = BodyType.Text;
                _item.Load ( propertySet );
            }

            public void Dispose()
            {
            }
        }
    }
}
