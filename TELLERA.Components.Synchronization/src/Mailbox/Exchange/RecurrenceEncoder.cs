/*
 * Converts an appointment's iCalendar recurrence rule into a packed binary recurrence pattern and
 * writes it to a stream in little-endian order. GetEncoder picks a nested subclass from the rule's
 * frequency and its BYDAY or BYMONTHDAY parts. It returns null when no subclass fits or when the
 * chosen one marks itself invalid while it is constructed. Write then emits a fixed preamble, the
 * subclass's own pattern fields, the shared termination, count, exception and range fields, and
 * finally the per-event times and exception blobs. Subclasses supply only a type byte, their
 * pattern fields and a step function that the base class walks lazily to count occurrences or find
 * the last one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using devBiz.Groupware;
using TELLERA.Components.Utils;
using devBiz.Groupware.Contracts;
using System.Windows.Forms;
namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// Abstract base for every pattern encoder. An instance holds one appointment and its calendar
    /// and can be written only once per stream, because Write disposes its BinaryWriter and that
    /// also closes the stream.
    /// </summary>
    public abstract class RecurrenceEncoder
    {
        private static readonly log4net.ILog s_logger = log4net.LogManager.GetLogger(typeof(RecurrenceEncoder));

        /// <summary>
        /// Range end written for patterns that never end, and the bound that stops
        /// GetOccurrencesLocal. It is marked UTC, so ToFileTime applies no local-time shift to it.
        /// </summary>
        private static readonly DateTime NON_TERMINATING_END_TIME = new DateTime(4500, 12, 31, 23, 59, 00, DateTimeKind.Utc);
        /// <summary>
        /// Base for the month arithmetic in CalculateFirstDateTimeForMonthlyAndYearlyRecurrence.
        /// Only its Year and Month and differences from it are used there, so its Unspecified Kind
        /// has no effect.
        /// </summary>
        private static readonly DateTime FIRST_DAY_OF_GREGORIAN_CAL = new DateTime(1601, 1, 1, 0, 0, 0);
        internal enum OutlookVersion : byte
        {
            Outlook2003 = 8,
            OutlookXP = 7,
            Outlook2000 = 6
        }

        /// <summary>
        /// Fixed bytes that WritePreamble writes in this order, with the subclass's recurrence type
        /// byte placed between OFFSET3 and OFFSET5.
        /// </summary>
        private const byte OFFSET0_VALUE = 0x04;
        private const byte OFFSET1_VALUE = 0x30;
        private const byte OFFSET2_VALUE = 0x04;
        private const byte OFFSET3_VALUE = 0x30;
        private const byte OFFSET5_VALUE = 0x20;
        
        /// <summary>
        /// Its byte value opens WriteNonRecurrenceTypeData. GetPatternTerminationType decides which
        /// member applies.
        /// </summary>
        private enum PatternTerminationType : byte
        {
            EndDate = 0x21,
            NumOccurrences = 0x22,
            Never = 0x23
        }
        /// <summary>
        /// Fixed bytes written directly after the termination type byte.
        /// </summary>
        private const byte OFFSET23_VALUE = 0x20;
        private const byte OFFSET24_VALUE = 0x00;
        private const byte OFFSET25_VALUE = 0x00;
        // 26=number of occurrences

        private const byte OFFSET50_VALUE = 0x06;
        /// <summary>
        /// Fixed bytes that open WriteEventData, with a literal byte written between OFFSET53 and
        /// OFFSET55.
        /// </summary>
        private const byte OFFSET51_VALUE = 0x30;
        private const byte OFFSET52_VALUE = 0x00;
        private const byte OFFSET53_VALUE = 0x00;

        private const byte OFFSET55_VALUE = 0x30;
        private const byte OFFSET56_VALUE = 0x00;
        private const byte OFFSET57_VALUE = 0x00;

        /// <summary>
        /// File time counts 100-nanosecond units, so ten million of them make one second.
        /// ConvertRecurrenceDateToMinutes relies on this.
        /// </summary>
        private const long FILE_TIME_UNITS_PER_SECOND = 10000000L;

        private AppointmentInfo m_info;
        private iCalendar m_calendar;
        /// <summary>
        /// Created in WriteNonRecurrenceTypeData and read again in WriteEventData, so within one
        /// Write call those two methods must run in that order.
        /// </summary>
        private RecurrenceExceptionStructure m_exceptionInfo;
		/// <summary>
		/// RecurrenceType supplies the byte in the preamble. WriteRecurrenceTypeData writes the
		/// fields right after it. GetNextOccurrence is the step used to walk the pattern; it has to
		/// return a later date each time, or GetOccurrencesLocal never reaches its bound.
		/// </summary>
		protected abstract ImportRecurrenceType RecurrenceType { get; }
        protected abstract void WriteRecurrenceTypeData(BinaryWriter writer);
        protected abstract DateTime GetNextOccurrence(DateTime fromOccurrence);

		/// <summary>
		/// Starts out valid. Subclass constructors run after this one and may clear IsValid when
		/// the rule cannot be parsed, and GetEncoder checks that flag.
		/// </summary>
		protected RecurrenceEncoder(AppointmentInfo info, iCalendar calendar)
        {
            m_info = info;
            m_calendar = calendar;

            IsValid = true;
        }

        /// <summary>
        /// A daily rule with any BYDAY gets the weekday encoder. A weekly rule whose converted
        /// BYDAY set equals WeekDays also gets it, so FREQ=WEEKLY;BYDAY=MO,TU,WE,TH,FR is written
        /// with the Daily type byte. Monthly and yearly rules prefer BYMONTHDAY over BYDAY. Other
        /// frequencies, monthly or yearly rules with neither part, and invalid encoders all yield
        /// null, so callers must check the result before calling Write.
        /// </summary>
        public static RecurrenceEncoder GetEncoder(AppointmentInfo info, iCalendar calendar)
        {
            RecurrenceEncoder encoder = null;

            switch (info.RecurrenceRule.Freq)
            {
                case FrequencyType.Daily:
                    if(IsDefined(info.RecurrenceRule.ByDay))
                    {
                        encoder = new DailyEveryWeekdayEncoder(info, calendar);
                    }
                    else
                    {
                        encoder = new DailyEveryNDaysEncoder(info, calendar);
                    }
                    break;
                case FrequencyType.Weekly:
                    DaysOfWeek days = DayOfWeekInfo.ConvertRfc2445ToDaysOfWeek(info.RecurrenceRule.ByDay);
                    if(days == DaysOfWeek.WeekDays)
                    {
                        encoder = new DailyEveryWeekdayEncoder(info, calendar);
                    }
                    else
                    {
                        encoder = new WeeklyEveryNWeeksEncoder(info, calendar);
                    }
                    break;
                case FrequencyType.Monthly:
                    if(IsDefined(info.RecurrenceRule.ByMonthDay))
                    {
                        encoder = new MonthlyEveryNMonthsOnDayDEncoder(info, calendar);
                    }
                    else if(IsDefined(info.RecurrenceRule.ByDay))
                    {
                        encoder = new MonthlyEveryNMonthsOnXthYEncoder(info, calendar);
                    }
                    else
                    {
                        s_logger.Warn("Unaccounted monthly recurrence type.");
                    }
                    break;
                case FrequencyType.Yearly:
                    if(IsDefined(info.RecurrenceRule.ByMonthDay))
                    {
                        encoder = new YearlyOnDayDOfMonthMEncoder(info, calendar);
                    }
                    else if(IsDefined(info.RecurrenceRule.ByDay))
                    {
                        encoder = new YearlyOnXthYOfMonthMEncoder(info, calendar);
                    }
                    else
                    {
                        s_logger.Warn("Unaccounted yearly recurrence type.");
                    }
                    break;
                default:
                    s_logger.Warn("Unaccounted frequency type.");
                    break;
            }

            // Subclass constructors may have set IsValid to false after a parse failure. Such
            // encoders are dropped here rather than returned.
            if(encoder != null && !encoder.IsValid)
            {
                encoder = null;
            }

            return encoder;
        }

		protected AppointmentInfo Appointment
		{
			get { return m_info; }
		}

        /// <summary>
        /// Sections are appended at the stream's current position in a fixed order. Disposing the
        /// BinaryWriter at the end also closes the stream it wraps.
        /// </summary>
        public void Write(Stream stream)
        {
            using(BinaryWriter writer = new BinaryWriter(stream))
            {
                WritePreamble(writer);

                WriteRecurrenceTypeData(writer);
                WriteNonRecurrenceTypeData(writer);

                WriteEventData(writer);
            }
        }

        /// <summary>
        /// Writes six bytes: four fixed values, the subclass's recurrence type byte, then one more
        /// fixed value.
        /// </summary>
        private void WritePreamble(BinaryWriter writer)
        {
            writer.Write(OFFSET0_VALUE);
            writer.Write(OFFSET1_VALUE);
            writer.Write(OFFSET2_VALUE);
            writer.Write(OFFSET3_VALUE);
			writer.Write((byte)RecurrenceType);
			writer.Write(OFFSET5_VALUE);
        }

        /// <summary>
        /// Writes the fields shared by all patterns after the subclass data. These are the
        /// termination byte and three fixed bytes, an Int32 occurrence count, an Int32 week start,
        /// then the deleted and modified instance counts, each followed by its Int32 dates. Last
        /// come the range start and end in minutes since 1601.
        /// </summary>
        private void WriteNonRecurrenceTypeData(BinaryWriter writer)
        {
            PatternTerminationType terminationType = GetPatternTerminationType();
            writer.Write((byte)terminationType);
            writer.Write(OFFSET23_VALUE);
            writer.Write(OFFSET24_VALUE);
            writer.Write(OFFSET25_VALUE);

            // For an end-date rule this walks the pattern up to the end date, so its cost grows
            // with the number of occurrences.
            Int32 occurrences = GetOccurrenceCount();
            writer.Write(occurrences);

            Int32 weekStart = GetRecurrenceWeekStart();
            writer.Write(weekStart);

            // Built from every event and time zone in the calendar, not just this appointment.
            // WriteEventData reuses this same instance.
            m_exceptionInfo = new RecurrenceExceptionStructure(m_calendar.Events, m_calendar.TimeZones);

            writer.Write(m_exceptionInfo.DeletedInstanceCounts);
            foreach(Int32 deletedDate in m_exceptionInfo.DeletedInstanceDates)
            {
                writer.Write(deletedDate);
            }

            writer.Write(m_exceptionInfo.ModifiedInstanceCounts);
            foreach(Int32 modifiedDate in m_exceptionInfo.ModifiedInstanceDates)
            {
                writer.Write(modifiedDate);
            }

            // The range start keeps StartDate's time of day. For a Never rule the constant's own
            // 23:59 time is kept. Otherwise only the end's date is used, so an end at 14:00 on a
            // given day is written as midnight of that day.
            Int32 startTime = ConvertRecurrenceDateToMinutes(Appointment.StartDate);
            writer.Write(startTime);
            if(terminationType == PatternTerminationType.Never)
            {
                Int32 endTime = ConvertRecurrenceDateToMinutes(NON_TERMINATING_END_TIME);
                writer.Write(endTime);
            }
            else
            {
                DateTime endDateTime = GetEndRecurrenceTimeLocal();
                Int32 endTime = ConvertRecurrenceDateToMinutes(endDateTime.Date);
                writer.Write(endTime);
            }
        }

        /// <summary>
        /// Writes eight fixed bytes, the start and end minutes within the day, an Int16 exception
        /// count with its blobs, an Int32 zero, the extended exception blobs, and a closing Int32
        /// zero. It depends on m_exceptionInfo having been built earlier in the same Write call.
        /// </summary>
        private void WriteEventData(BinaryWriter writer)
        {
            writer.Write(OFFSET50_VALUE);
            writer.Write(OFFSET51_VALUE);
            writer.Write(OFFSET52_VALUE);
            writer.Write(OFFSET53_VALUE);
            writer.Write((byte)0x08);
            writer.Write(OFFSET55_VALUE);
            writer.Write(OFFSET56_VALUE);
            writer.Write(OFFSET57_VALUE);

            Int32 startTime = 0;
            Int32 endTime = 0;


            // The start time should be written as the number of minutes from the start of the day.
            // This is different from the start and end times of the recurring pattern which are 
            // the number of minutes form the year 1601.

            DateTime day = Appointment.StartTimeLocal;
            // The cast truncates to whole minutes, so a start of 09:30:45 writes 570.
            startTime = (Int32)day.TimeOfDay.TotalMinutes;
            writer.Write(startTime);

            // Same with the end time.
            endTime = (Int32)Appointment.Duration.TotalMinutes + startTime;
            // A start at 09:30 with a 90-minute duration writes 660. Nothing wraps the value, so
            // an event running past midnight writes more than 1440.
            writer.Write(endTime);

            // BinaryWriter.Write(byte[]) adds no length prefix, so the blobs go out back to back
            // after this Int16 count.
            writer.Write((Int16)m_exceptionInfo.ExceptionInfoList.Count);
            foreach(byte[] exceptionInfo in m_exceptionInfo.ExceptionInfoList)
            {
                writer.Write(exceptionInfo);
            }

            // The extended blobs are framed by an Int32 zero on each side and have no count of
            // their own.
            writer.Write((Int32)0);
            foreach(Byte[] bytes in m_exceptionInfo.ExtendedExceptionList)
            {
                writer.Write(bytes);
            }
            writer.Write((Int32)0);
        }

        /// <summary>
        /// Until takes precedence over Count, so a rule that has both is written as EndDate. An
        /// unset Until has the date DateTime.MinValue and falls through. A Count of zero or less
        /// means Never. The result is recomputed on every call.
        /// </summary>
        private PatternTerminationType GetPatternTerminationType()
        {
            PatternTerminationType type;

            if(Appointment.RecurrenceRule.Until.Date != DateTime.MinValue)
            {
                type = PatternTerminationType.EndDate;
            }
            else if(Appointment.RecurrenceRule.Count > 0)
            {
                type = PatternTerminationType.NumOccurrences;
            }
            else
            {
                type = PatternTerminationType.Never;
            }
            return type;
        }

        /// <summary>
        /// An end-date rule counts occurrences up to the end. NumOccurrences uses COUNT directly. A
        /// Never rule writes the fixed value 10.
        /// </summary>
        private Int32 GetOccurrenceCount()
        {
            Int32 count = 0;
            PatternTerminationType terminationType = GetPatternTerminationType();
            switch(terminationType)
            {
                case PatternTerminationType.EndDate:
                    // ToDateTimeLocal converts Until into the appointment's zone. A result equal
                    // to MIN_OA_DATE triggers the fallback below, which uses Until's calendar date
                    // at midnight marked as UTC. GetEndRecurrenceTimeLocal repeats the same
                    // fallback.
                    DateTime end = AppointmentInfo.ToDateTimeLocal(Appointment.TimeZone, Appointment.RecurrenceRule.Until);
                    if(end == AppointmentInfo.MIN_OA_DATE)
                    {
                        // Last chance on the end date. Just strip the time portion off.
                        DateTime inDate = Appointment.RecurrenceRule.Until.Date;
                        end = new DateTime(inDate.Year, inDate.Month, inDate.Day, 0, 0, 0, DateTimeKind.Utc);
                    }
                    count = GetOccurrenceCount(end);
                    break;
                case PatternTerminationType.NumOccurrences:
                    count = (Int32)Appointment.RecurrenceRule.Count;
                    break;
                case PatternTerminationType.Never:
                    count = 10;
                    break;
                default:
                    s_logger.Warn("Unaccounted pattern termination type.");
                    break;
            }

            return count;
        }

        /// <summary>
        /// Counts occurrences up to and including recurrenceEnd and stops at the first later one.
        /// For example, a daily 09:00 pattern from Jan 1 with an end of Jan 3 00:00 counts Jan 1
        /// and Jan 2 and returns 2. DateTime comparison ignores Kind.
        /// </summary>
        private Int32 GetOccurrenceCount(DateTime recurrenceEnd)
        {
            Int32 count = 0;
            foreach(DateTime occurrence in GetOccurrencesLocal())
            {
                if(occurrence > recurrenceEnd)
                {
                    break;
                }
                ++count;
            }

            return count;
        }

        /// <summary>
        /// Gives the converted Until for an end-date rule, the last occurrence for a COUNT rule,
        /// and the constant for Never. WriteNonRecurrenceTypeData calls it only for rules that are
        /// not Never, and then keeps only the date part.
        /// </summary>
        private DateTime GetEndRecurrenceTimeLocal()
        {
            DateTime endDate;
            PatternTerminationType terminationType = GetPatternTerminationType();
            switch(terminationType)
            {
                case PatternTerminationType.EndDate:
                    endDate = AppointmentInfo.ToDateTimeLocal(Appointment.TimeZone, Appointment.RecurrenceRule.Until);
                    if(endDate == AppointmentInfo.MIN_OA_DATE)
                    {
                        // Last chance on the end date. Just strip the time portion off.
                        DateTime inDate = Appointment.RecurrenceRule.Until.Date;
                        endDate = new DateTime(inDate.Year, inDate.Month, inDate.Day, 0, 0, 0, DateTimeKind.Utc);
                    }
                    break;
                case PatternTerminationType.NumOccurrences:
                    endDate = GetEndRecurrenceTimeLocal((Int32)Appointment.RecurrenceRule.Count);
                    break;
                case PatternTerminationType.Never:
                    endDate = NON_TERMINATING_END_TIME;
                    break;
                default:
                    endDate = DateTime.MinValue;
                    s_logger.Warn("Unaccounted pattern termination type.");
                    break;
            }

            return endDate;
        }

        /// <summary>
        /// Visits occurrenceCount occurrences and returns the last one visited. For example,
        /// COUNT=3 on a daily pattern starting Jan 1 returns Jan 3. A count of 0 returns
        /// DateTime.MinValue.
        /// </summary>
        private DateTime GetEndRecurrenceTimeLocal(Int32 occurrenceCount)
        {
            DateTime endDateTime = DateTime.MinValue;
            foreach(DateTime occurrence in GetOccurrencesLocal())
            {
                if(occurrenceCount == 0)
                {
                    break;
                }
                endDateTime = occurrence;
                --occurrenceCount;
            }

            return endDateTime;
        }

        /// <summary>
        /// Lazy sequence that starts at StartDate and steps with GetNextOccurrence until it reaches
        /// NON_TERMINATING_END_TIME. Callers break out early, so only the steps they need are
        /// computed.
        /// </summary>
        private IEnumerable<DateTime> GetOccurrencesLocal()
        {
            DateTime occurrence = Appointment.StartDate;
            while(occurrence < NON_TERMINATING_END_TIME)
            {
                yield return occurrence;
                occurrence = GetNextOccurrence(occurrence);
            }
        }

        /// <summary>
        /// Uses Sunday when WKST is empty, and 0 when parsing returns null. Otherwise it returns
        /// the numeric value of the parsed day's DayOfWeek.
        /// </summary>
        protected Int32 GetRecurrenceWeekStart()
        {
            Int32 weekStart = 0;
            DayOfWeekInfo weekStartDay = DayOfWeekInfo.Sunday;

            if(!String.IsNullOrEmpty(Appointment.RecurrenceRule.WeekStart))
            {
                weekStartDay = DayOfWeekInfo.ParseRfc2445Day(Appointment.RecurrenceRule.WeekStart);
            }

            if(weekStartDay != null)
            {
                weekStart = (Int32)weekStartDay.DayOfWeek;
            }

            return weekStart;
        }

        protected Boolean IsValid
        {
            get;
            set;
        }

        /// <summary>
        /// ToFileTime counts 100-nanosecond units since 1601-01-01 UTC and first shifts non-UTC
        /// values from local time. Dividing by 60 and then by ten million truncates to whole
        /// minutes. For example, one day after the epoch is 864,000,000,000 units, which divided by
        /// 60 is 14,400,000,000, and divided by 10,000,000 is 1440. Values up to year 4500 stay
        /// near 1.5 billion, which fits in an Int32. Dates before 1601 make ToFileTime throw.
        /// </summary>
        protected static Int32 ConvertRecurrenceDateToMinutes(DateTime time)
        {
            Int64 fileTimeUnits = time.ToFileTime();
            fileTimeUnits = fileTimeUnits / 60;
            fileTimeUnits = fileTimeUnits / FILE_TIME_UNITS_PER_SECOND;
            return (Int32)fileTimeUnits;
        }

        /// <summary>
        /// Null and empty strings both count as absent.
        /// </summary>
        private static Boolean IsDefined(String value)
        {
            return !String.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Returns the minutes from 1601-01-01 to the first day of the 1601 month that holds the
        /// same position in the interval cycle as the start month. Yearly encoders pass twelve
        /// times the year interval.
        /// </summary>
        protected Int32 CalculateFirstDateTimeForMonthlyAndYearlyRecurrence(Int32 intervalMonths)
        {
            // First day of the 'month' this entry will occur on.
            DateTime start = Appointment.StartDate;
            DateTime date = new DateTime(start.Year, start.Month, 1, 0, 0, 0);

            // Let's compute how many “months” this is from the beginning
            // (each time an interval falls on this month.) Outlook doesn't
            // display list box items for months which don't follow the
            // interval, meaning it would indicate the pattern isn't correct.
            // For example, if you set the start date as March 1, 2006 and
            // an interval of 3, the first entry should be March, followed by
            // June, September and December. If you try to insert this entry
            // in Outlook, June will be skipped, even though it should be
            // a valid entry.


            int numMonths = (date.Month - FIRST_DAY_OF_GREGORIAN_CAL.Month) + (12 * (date.Year - FIRST_DAY_OF_GREGORIAN_CAL.Year));

            // numMonths counts from January 1601 starting at 0. For March 2006 with interval 3,
            // numMonths = 2 + 12 × 405 = 4862. Then 4862 % 3 = 2, so the first month is
            // 1601-03-01, which is 59 days after the epoch and is written as 84960. With interval
            // 12, a March start also gives remainder 2.
            int entryMonths = numMonths % intervalMonths;

            DateTime firstMonth = FIRST_DAY_OF_GREGORIAN_CAL.AddMonths(entryMonths);

            TimeSpan firstMonthSpan = firstMonth - FIRST_DAY_OF_GREGORIAN_CAL;

            return (Int32)firstMonthSpan.TotalMinutes;

        }

        /// <summary>
        /// Writes a fixed zero, the first-date offset, the period in minutes, then another fixed
        /// zero. An interval of 0 is treated as 1.
        /// </summary>
        private class DailyEveryNDaysEncoder : RecurrenceEncoder
        {
            private const Int32 OFFSET6_VALUE = 0x00000000;
            private const Int32 OFFSET18_VALUE = 0x00000000;

            private Int32 m_intervalDays;
            private TimeSpan m_intervalSpan;

            public DailyEveryNDaysEncoder(AppointmentInfo info, iCalendar calendar) :
                base(info, calendar)
            {
                m_intervalDays = (Int32)Appointment.RecurrenceRule.Interval;
                if(m_intervalDays == 0)
                {
                    m_intervalDays = 1;
                }

                m_intervalSpan = TimeSpan.FromDays(m_intervalDays);
            }
			
            protected override ImportRecurrenceType RecurrenceType
            {
                get { return ImportRecurrenceType.Daily; }
            }

            protected override void WriteRecurrenceTypeData(BinaryWriter writer)
            {
                writer.Write(OFFSET6_VALUE);

                // Taking the start's minute count modulo the period places the start inside the
                // cycle. For example, a start count of 4321 with a period of 2880 writes 1441.
                // Forcing the interval to at least 1 keeps the period from being zero here.
                int periodMinutes = DateTimeUtils.DaysToMinutes(m_intervalDays);
                int calculatedFirstDateTime = Int32.MinValue;
                calculatedFirstDateTime = ConvertRecurrenceDateToMinutes(Appointment.StartDate) % periodMinutes;

                writer.Write(calculatedFirstDateTime);    

                writer.Write(periodMinutes);

                writer.Write(OFFSET18_VALUE);
            }

            /// <summary>
            /// Adds whole 24-hour spans, so the time of day is carried along and time-zone changes
            /// are not considered.
            /// </summary>
            protected override DateTime GetNextOccurrence(DateTime fromOccurrence)
            {
                return fromOccurrence + m_intervalSpan;
            }
        }

        /// <summary>
        /// Writes pattern type 1, the first-week offset, the interval in weeks, a fixed zero, then
        /// the day mask as an Int32. An interval of 0 is treated as 1.
        /// </summary>
        private abstract class WeeklyRecurrenceEncoder : RecurrenceEncoder
        {
            private const Int32 OFFSET6_VALUE = 0x00000001;
            private const Int32 OFFSET18_VALUE = 0x00000000;

            private const Int32 FIRST_DAY_OF_WEEK = 0;
            private const Int32 LAST_DAY_OF_WEEK = 6;

            private Int32 m_intervalWeeks;

            protected abstract DaysOfWeek DaysOfWeek { get; }

            protected WeeklyRecurrenceEncoder(AppointmentInfo info, iCalendar calendar) :
                base(info, calendar)
            {
                m_intervalWeeks = (int)Appointment.RecurrenceRule.Interval;
                if (m_intervalWeeks == 0)
                {
                    m_intervalWeeks = 1;
                }
            }

            protected sealed override void WriteRecurrenceTypeData(BinaryWriter writer)
            {
                writer.Write(OFFSET6_VALUE);

                Int32 offset10Value = CalculateOffset10Value();
                writer.Write(offset10Value);

                writer.Write(m_intervalWeeks);

                writer.Write(OFFSET18_VALUE);

                writer.Write((Int32)DaysOfWeek);
            }

            /// <summary>
            /// Moves the start back to Sunday of its week, so a Wednesday moves back 3 days and
            /// keeps its time of day. It then takes that point in minutes modulo the interval
            /// length in minutes.
            /// </summary>
            private Int32 CalculateOffset10Value()
            {
                DateTime startDate = Appointment.StartDate;
                TimeSpan startDaySpan = TimeSpan.FromDays((int)startDate.DayOfWeek);
                DateTime firstDay = startDate - startDaySpan;

                Int32 weeksMinutes = DateTimeUtils.WeeksToMinutes(m_intervalWeeks);

                Int32 offset10Value = ConvertRecurrenceDateToMinutes(firstDay) % weeksMinutes;

                return offset10Value;
            }

            /// <summary>
            /// The mask is tested with bit 1 &lt;&lt; day number, so Sunday is bit 0. Traced for
            /// Monday, Wednesday and Friday every 2 weeks from a Friday: Saturday is not in the
            /// mask (increment 2). Wrapping to Sunday adds 7 skipped days (increment 9). Sunday is
            /// not in the mask, and Monday at increment 10 matches, giving the Monday ten days
            /// later. An empty mask wraps back to the start day, giving one full interval.
            /// </summary>
            protected sealed override DateTime GetNextOccurrence(DateTime fromOccurrence)
            {
                Int32 startDayNum = (Int32)fromOccurrence.DayOfWeek;
                Int32 recurrenceValue = (Int32)DaysOfWeek;

                Int32 daysIncrement = 1;
                Int32 currentDayNum = startDayNum + 1;
                while(currentDayNum != startDayNum)
                {
                    if(currentDayNum > LAST_DAY_OF_WEEK)
                    {
                        currentDayNum = FIRST_DAY_OF_WEEK;
                        if(m_intervalWeeks > 1)
                        {
                            // This means we're going to the start of next week,
                            // so account for the weeks we're skipping.
                            daysIncrement += (m_intervalWeeks - 1) * 7;
                        }
                    }

                    Int32 currentDayValue = 1 << currentDayNum;
                    // The while test runs before the wrap, so a counter that wraps onto a Sunday
                    // start never equals it there. This inner check is what stops the loop in that
                    // case.
                    if(((currentDayValue & recurrenceValue) > 0) || (currentDayNum == startDayNum))
                    {
                        break;
                    }

                    ++currentDayNum;
                    ++daysIncrement;
                }

                TimeSpan daySpan = TimeSpan.FromDays(daysIncrement);

                return fromOccurrence + daySpan;
            }
        }
        /// <summary>
        /// Uses the weekday mask with the Daily type byte, while stepping and the interval come
        /// from the weekly base.
        /// </summary>
        private class DailyEveryWeekdayEncoder : WeeklyRecurrenceEncoder
        {
            public DailyEveryWeekdayEncoder(AppointmentInfo info, iCalendar calendar) :
                base(info, calendar)
            {
            }

            protected override ImportRecurrenceType RecurrenceType
            {
                get { return ImportRecurrenceType.Daily; }
            }

            protected override DaysOfWeek DaysOfWeek
            {
                get { return DaysOfWeek.WeekDays; }
            }
        }

        /// <summary>
        /// Its day mask is BYDAY converted from RFC 2445 day codes.
        /// </summary>
        private class WeeklyEveryNWeeksEncoder : WeeklyRecurrenceEncoder
        {
            private DaysOfWeek m_daysOfWeek;

            public WeeklyEveryNWeeksEncoder(AppointmentInfo info, iCalendar calendar) :
                base(info, calendar)
            {
                m_daysOfWeek = DayOfWeekInfo.ConvertRfc2445ToDaysOfWeek(Appointment.RecurrenceRule.ByDay);
            }

            protected override ImportRecurrenceType RecurrenceType
            {
                get { return ImportRecurrenceType.Weekly; }
            }

            protected override DaysOfWeek DaysOfWeek
            {
                get { return m_daysOfWeek; }
            }
        }

        /// <summary>
        /// Shared base for monthly patterns. It forces an interval of 0 to 1 and always reports the
        /// Monthly type.
        /// </summary>
        private abstract class MonthlyRecurrenceEncoder : RecurrenceEncoder
        {
            private Int32 m_intervalMonths;
            protected MonthlyRecurrenceEncoder(AppointmentInfo info, iCalendar calendar) :
                base(info, calendar)
            {
                m_intervalMonths = (int)Appointment.RecurrenceRule.Interval;
                if (m_intervalMonths == 0)
                {
                    m_intervalMonths = 1;
                }
            }

            protected sealed override ImportRecurrenceType RecurrenceType
            {
                get
                {
                    return ImportRecurrenceType.Monthly;
                }
            }

            protected Int32 IntervalMonths
            {
                get
                {
                    return m_intervalMonths;
                }
            }
        }

        /// <summary>
        /// Writes pattern type 2, the first-month offset, the interval, a fixed zero, then the day
        /// of the month.
        /// </summary>
        private class MonthlyEveryNMonthsOnDayDEncoder : MonthlyRecurrenceEncoder
        {
            private const Int32 OFFSET6_VALUE = 0x00000002;
            private const Int32 OFFSET18_VALUE = 0x00000000;

            private Int32 m_recurrenceDay;

            public MonthlyEveryNMonthsOnDayDEncoder(AppointmentInfo info, iCalendar calendar) :
                base(info, calendar)
            {
                // When parsing fails, the day is left at 0 and IsValid is cleared, so GetEncoder
                // discards this encoder.
                if(!Int32.TryParse(Appointment.RecurrenceRule.ByMonthDay, out m_recurrenceDay))
                {
                    s_logger.Warn("Failed to parse the day of the month the event recurs on.");
                    IsValid = false;
                }
                // The last day of the month (-1) is stored as day 31, which falls on the last day
                // of shorter months.
                if(m_recurrenceDay == -1)
                {
                    m_recurrenceDay = 31;
                }
            }

            protected override void WriteRecurrenceTypeData(BinaryWriter writer)
            {
                writer.Write(OFFSET6_VALUE);

				// The interval is re-read from the rule with the same zero-to-one rule used for
				// IntervalMonths, so it equals that value.
				writer.Write(CalculateFirstDateTimeForMonthlyAndYearlyRecurrence(IntervalMonths));

				int interval = (int)Appointment.RecurrenceRule.Interval;
				if (interval == 0)
				{
					interval = 1;
				}
				writer.Write(interval);

                writer.Write(OFFSET18_VALUE);

				writer.Write(m_recurrenceDay);
            }

            /// <summary>
            /// Steps from the previous occurrence and then clamps to the month length. With day 31,
            /// Jan 31 becomes Feb 28 in a 28-day February. The next step gives Mar 28, and the
            /// clamp restores Mar 31, because the recurrence day is reapplied every time.
            /// </summary>
            protected override DateTime GetNextOccurrence(DateTime fromOccurrence)
            {
                DateTime next = fromOccurrence.AddMonths(IntervalMonths);
                Int32 dayOfMonth = Math.Min(m_recurrenceDay, DateTime.DaysInMonth(next.Year, next.Month));

                return DateTimeUtils.CreateDateTime(next, dayOfMonth);
            }
        }

        /// <summary>
        /// Writes pattern type 3, the first-month offset, the interval, a fixed zero, the day mask,
        /// then the week number, where 5 stands for the last week.
        /// </summary>
        private class MonthlyEveryNMonthsOnXthYEncoder : MonthlyRecurrenceEncoder
        {
            private const Int32 OFFSET6_VALUE = 0x00000003;
            private const Int32 OFFSET18_VALUE = 0x00000000;

            private MonthRecurrenceInfo m_recurrenceInfo;

            public MonthlyEveryNMonthsOnXthYEncoder(AppointmentInfo info, iCalendar calendar) :
                base(info, calendar)
            {
                m_recurrenceInfo = MonthRecurrenceInfo.Parse(Appointment.RecurrenceRule.ByDay, Appointment.RecurrenceRule.BySetPos);
                if(m_recurrenceInfo == null)
                {
                    IsValid = false;
                }
            }

            protected override void WriteRecurrenceTypeData(BinaryWriter writer)
            {
                writer.Write(OFFSET6_VALUE);
				writer.Write(CalculateFirstDateTimeForMonthlyAndYearlyRecurrence(IntervalMonths));
				int interval = (int)Appointment.RecurrenceRule.Interval;
				if (interval == 0)
				{
					interval = 1;
				}
				writer.Write(interval);
                writer.Write(OFFSET18_VALUE);

                writer.Write((Int32)m_recurrenceInfo.DaysOfWeek);
                writer.Write(m_recurrenceInfo.RecurrenceWeek);
            }

            /// <summary>
            /// Finds the requested weekday in the requested week of the month reached by adding the
            /// interval, and keeps the previous occurrence's time of day through CreateDateTime.
            /// </summary>
            protected override DateTime GetNextOccurrence(DateTime fromOccurrence)
            {
                DateTime next = fromOccurrence.AddMonths(IntervalMonths);

                DayOfWeek dayOfWeek = DayOfWeekInfo.ToDayOfWeek(m_recurrenceInfo.DaysOfWeek);
                Int32 day = DateTimeUtils.FindDayOfMonth(next.Year, next.Month, dayOfWeek, m_recurrenceInfo.RecurrenceWeek);

                return DateTimeUtils.CreateDateTime(next, day);
            }
        }

        /// <summary>
        /// Converts the year interval to months, so both the stepping and the written period are in
        /// months. For example, every 2 years becomes 24.
        /// </summary>
        private abstract class YearlyRecurrenceEncoder : RecurrenceEncoder
        {
            private Int32 m_intervalMonths;
            protected YearlyRecurrenceEncoder(AppointmentInfo info, iCalendar calendar) :
                base(info, calendar)
            {
                Int32 intervalYears = (int)Appointment.RecurrenceRule.Interval;
				if (intervalYears == 0)
				{
					intervalYears = 1;
				}
                m_intervalMonths = DateTimeUtils.YearsToMonths(intervalYears);
            }

            protected sealed override ImportRecurrenceType RecurrenceType
            {
                get
                {
                    return ImportRecurrenceType.Yearly;
                }
            }

            protected Int32 IntervalMonths
            {
                get
                {
                    return m_intervalMonths;
                }
            }
        }

        /// <summary>
        /// Writes the same layout as the monthly day-of-month pattern, but with the Yearly type
        /// byte and a period in months. It clamps the day to the month length when stepping.
        /// </summary>
        private class YearlyOnDayDOfMonthMEncoder : YearlyRecurrenceEncoder
        {
            private const Int32 OFFSET6_VALUE = 0x00000002;
            private const Int32 OFFSET18_VALUE = 0x00000000;

            private Int32 m_recurrenceDay;

            public YearlyOnDayDOfMonthMEncoder(AppointmentInfo info, iCalendar calendar) :
                base(info, calendar)
            {
                // A parse failure leaves the day at 0 and marks the encoder invalid.
                if(!Int32.TryParse(Appointment.RecurrenceRule.ByMonthDay, out m_recurrenceDay))
                {
                    s_logger.Warn("Failed to parse the day of the month the event recurs on.");
                    IsValid = false;
                }
            }

            protected override void WriteRecurrenceTypeData(BinaryWriter writer)
            {
                writer.Write(OFFSET6_VALUE);

                writer.Write(CalculateFirstDateTimeForMonthlyAndYearlyRecurrence(IntervalMonths));

                writer.Write(IntervalMonths);

                writer.Write(OFFSET18_VALUE);

                writer.Write(m_recurrenceDay);
            }

            protected override DateTime GetNextOccurrence(DateTime fromOccurrence)
            {
                DateTime next = fromOccurrence.AddMonths(IntervalMonths);
                Int32 dayOfMonth = Math.Min(m_recurrenceDay, DateTime.DaysInMonth(next.Year, next.Month));

                return DateTimeUtils.CreateDateTime(next, dayOfMonth);
            }
        }

        /// <summary>
        /// Writes the same layout as the monthly Nth-weekday pattern, but with the Yearly type byte
        /// and a period in months.
        /// </summary>
        private class YearlyOnXthYOfMonthMEncoder : YearlyRecurrenceEncoder
        {
            private const Int32 OFFSET6_VALUE = 0x00000003;
            private const Int32 OFFSET18_VALUE = 0x00000000;

            private MonthRecurrenceInfo m_recurrenceInfo;

            public YearlyOnXthYOfMonthMEncoder(AppointmentInfo info, iCalendar calendar) :
                base(info, calendar)
            {
                m_recurrenceInfo = MonthRecurrenceInfo.Parse(Appointment.RecurrenceRule.ByDay, Appointment.RecurrenceRule.BySetPos);
                if(m_recurrenceInfo == null)
                {
                    IsValid = false;
                }
            }

            protected override void WriteRecurrenceTypeData(BinaryWriter writer)
            {
                writer.Write(OFFSET6_VALUE);

                writer.Write(CalculateFirstDateTimeForMonthlyAndYearlyRecurrence(IntervalMonths));

                writer.Write(IntervalMonths);

                writer.Write(OFFSET18_VALUE);

                writer.Write((Int32)m_recurrenceInfo.DaysOfWeek);
                writer.Write(m_recurrenceInfo.RecurrenceWeek);
            }

            protected override DateTime GetNextOccurrence(DateTime fromOccurrence)
            {
                DateTime next = fromOccurrence.AddMonths(IntervalMonths);

                DayOfWeek dayOfWeek = DayOfWeekInfo.ToDayOfWeek(m_recurrenceInfo.DaysOfWeek);
                Int32 day = DateTimeUtils.FindDayOfMonth(next.Year, next.Month, dayOfWeek, m_recurrenceInfo.RecurrenceWeek);

                return DateTimeUtils.CreateDateTime(next, day);
            }
        }

        /// <summary>
        /// Holds a week number and a day mask parsed from BYDAY, optionally combined with BYSETPOS.
        /// A week of -1 is stored as 5.
        /// </summary>
        private class MonthRecurrenceInfo
        {
            private const Int32 RECURRENCE_DAY_LENGTH = 2;
            private const Int32 RECURRENCE_FIELD_COUNT = 2;
            private static readonly Char[] RECURRENCE_FIELD_SEPARATOR = { ' ' };
            private Int32 m_recurrenceWeek;
            private DaysOfWeek m_daysOfWeek;

            private MonthRecurrenceInfo(Int32 recurrenceWeek, DaysOfWeek daysOfWeek)
            {
                m_recurrenceWeek = recurrenceWeek;
                m_daysOfWeek = daysOfWeek;
            }

            /// <summary>
            /// Tries three forms in order: "2 MO" with a space, then BYDAY plus BYSETPOS such as
            /// "MO" with "-1", then the compact "2TU" or "-1FR". It returns null only when all
            /// three fail.
            /// </summary>
            public static MonthRecurrenceInfo Parse(String day, String setPos)
            {
                MonthRecurrenceInfo info = ParseSpace(day);

                if(info == null)
                {
                    info = ParseWeek(day, setPos);
                }

                if(info == null)
                {
                    info = ParseNoSpace(day);
                }

                return info;
            }

            private static MonthRecurrenceInfo ParseSpace(String recurrence)
            {
                MonthRecurrenceInfo info = null;

                if(!String.IsNullOrEmpty(recurrence))
                {
                    // Splitting with a limit of two gives "1" and "MO TU" for "1 MO TU". Text with
                    // no space gives one field, so this method returns null and Parse tries the
                    // next form.
                    String[] fields = recurrence.Split(RECURRENCE_FIELD_SEPARATOR, RECURRENCE_FIELD_COUNT);
                    if((fields != null) && (fields.Length == RECURRENCE_FIELD_COUNT))
                    {
                        String recurrenceWeek = fields[0];
                        String daysOfWeek = fields[1];

                        Int32 week;
                        // On failure, TryParse leaves week at 0, and a record is still built with
                        // that value.
                        if(!Int32.TryParse(recurrenceWeek, out week))
                        {
                            s_logger.Warn("Failed to parse monthly recurrence value.");
                        }

                        // The Calendar web control uses '-1' to designate the last week of the month, when 5 is actually
                        // what's in the meeting.
                        if(week == -1)
                        {
                            week = 5;
                        }

                        DaysOfWeek days = DayOfWeekInfo.ConvertRfc2445ToDaysOfWeek(daysOfWeek);

                        info = new MonthRecurrenceInfo(week, days);
                    }
                }

                return info;
            }

            /// <summary>
            /// Needs both strings to be non-empty. For example, "FR" with BYSETPOS "-1" yields week
            /// 5 and a Friday mask. A week that cannot be parsed stays at 0.
            /// </summary>
            private static MonthRecurrenceInfo ParseWeek(String day, String recurrenceWeek)
            {
                if(String.IsNullOrEmpty(day) || String.IsNullOrEmpty(recurrenceWeek))
                {
                    return null;
                }

                Int32 week;
                DaysOfWeek daysOfWeek = DayOfWeekInfo.ConvertRfc2445ToDaysOfWeek(day);
                if(!Int32.TryParse(recurrenceWeek, out week))
                {
                    s_logger.Warn("Failed to parse monthly recurrence value.");
                }

                // The Calendar web control uses '-1' to designate the last week of the month, when 5 is actually
                // what's in the meeting.
                if(week == -1)
                {
                    week = 5;
                }

                return new MonthRecurrenceInfo(week, daysOfWeek);
            }

            /// <summary>
            /// Accepts only 3 or 4 characters and takes the last two as the day code. For example,
            /// "2TU" gives week 2 on Tuesday, and "-1FR" gives week 5 on Friday.
            /// </summary>
            private static MonthRecurrenceInfo ParseNoSpace(String recurrence)
            {
                if((String.IsNullOrEmpty(recurrence)) || ((recurrence.Length != 3) && (recurrence.Length != 4)))
                {
                    return null;
                }

                Int32 week;
                if(!Int32.TryParse(recurrence.Substring(0, recurrence.Length - RECURRENCE_DAY_LENGTH), out week))
                {
                    s_logger.Warn("Failed to parse monthly recurrence value.");
                }

                // The Calendar web control uses '-1' to designate the last week of the month, when 5 is actually
                // what's in the meeting.
                if(week == -1)
                {
                    week = 5;
                }

                DaysOfWeek daysOfWeek = DayOfWeekInfo.ConvertRfc2445ToDaysOfWeek(recurrence.Substring(recurrence.Length - RECURRENCE_DAY_LENGTH, RECURRENCE_DAY_LENGTH));
                return new MonthRecurrenceInfo(week, daysOfWeek);
            }

            public Int32 RecurrenceWeek
            {
                get
                {
                    return m_recurrenceWeek;
                }
            }

            public DaysOfWeek DaysOfWeek
            {
                get
                {
                    return m_daysOfWeek;
                }
            }
        }
    }
}
