/*
 * Builds a binary recurrence blob for a recurring appointment and writes it to a stream through a
 * BinaryWriter. GetEncoder chooses a nested subclass from the rule's frequency and its
 * BYDAY/BYMONTHDAY fields, and drops it when the subclass constructor could not parse the rule.
 * Write then emits four sections in a fixed order: a preamble with the type byte, the subclass's
 * pattern fields, the termination data with deleted and modified instance lists, and the event
 * times with exception blocks. Subclasses supply GetNextOccurrence, which the base class steps
 * through lazily to count occurrences or find the last one. The exception structure is built in
 * the third section and read in the fourth, so those calls cannot be reordered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TELLERA.Components.Utils;
using TELLERA.Components.Synchronization.Mailbox.Exchange;
using log4net;
using iCalendar = devBiz.Groupware.iCalendar;
using FrequencyType = devBiz.Groupware.FrequencyType;

namespace TELLERA.EWS.Synchronization {


    /// <summary>
    /// Encodes a binary recurring event structure given <see cref="AppointmentInfo"/> details.
    /// </summary>
    /// <remarks>
    /// This class is amazingly complicated. It is heavily based off of Avalon Media's PHP encoder.
    /// http://code.google.com/p/libical-avalon/source/browse/trunk/ical_recurr/ext/avalon_ical/inc/avalon_outlook_encoder.class.inc
    /// </remarks>
    public abstract class RecurrenceEncoder {

        #region Constants

        //---------------CONSTANTS---------------
        //--Start of Recurrence Preamble Primer--
        private const byte OFFSET0_VALUE = 4;
        /// <summary>
        /// With OFFSET0_VALUE above, these and OFFSET5_VALUE are the fixed bytes of the six-byte
        /// preamble; WritePreamble writes the recurrence type byte between OFFSET3_VALUE and
        /// OFFSET5_VALUE.
        /// </summary>
        private const byte OFFSET1_VALUE = 48;
        private const byte OFFSET2_VALUE = 4;
        private const byte OFFSET3_VALUE = 48;
        //Offset 4 is based off the recurrence type. See RecurrenceType.
        private const byte OFFSET5_VALUE = 32;
        //--Offset 6 is based off the recurrence type--

        //---End of Recurrence Preamble Primer---

        //---Start of Recurrence Details Primer--
        //Offset 8 is based off the recurrence type.
        //Offset 10 is based off the recurrence type see RecurrenceType.
        //Offset 14 is based off the recurrence type.
        //Offset 18 is based off the recurrence type--see RecurrenceType.
        //Offset 22 is based off the recurrence type.
        private const byte OFFSET23_VALUE = 32;
        /// <summary>
        /// With OFFSET23_VALUE, these three bytes follow the termination type byte at the start of
        /// WriteNonRecurrenceTypeData.
        /// </summary>
        private const byte OFFSET24_VALUE = 0;
        private const byte OFFSET25_VALUE = 0;
        //Offset 26 is based off the pattern termination type. See PatternTerminationType.
        //Offset 30 is based off the pattern termination type.
        //Offset 34 is based off the pattern termination type.
        //Offset 38 is based off the recurrence type.
        //Offset 42 is based off the pattern termination type.
        //Offset 46 is based off the pattern termination type.
        //---End of Recurrence Details Primer---

        //---Start of Exception Primer---
        //Offset 48 is hard coded and must be removed from the total count.
        private const byte OFFSET50_VALUE = 6;
        /// <summary>
        /// With OFFSET50_VALUE above, these form the eight-byte header that WriteEventData writes
        /// before the start and end minutes; a literal 8 is written between OFFSET53_VALUE and
        /// OFFSET55_VALUE.
        /// </summary>
        private const byte OFFSET51_VALUE = 48;
        private const byte OFFSET52_VALUE = 0;
        private const byte OFFSET53_VALUE = 0;
        private const byte OFFSET55_VALUE = 48;
        private const byte OFFSET56_VALUE = 0;
        private const byte OFFSET57_VALUE = 0;
        //Offset 58-End is the deletions. Each deletion is followed by three 0 entries (4 reserved bytes)
        //Offsets following the deletions describe the modifications. Each modification is followed by 0 (1 reserved byte)
        //---End of Exception Primer---

        //---Start of Event Data Primer---
        //Offset 0 is the number of bytes followed by a 48 and then 0.
        //Offset all the sudden goes to 43 and doesn't really seem to have a rhyme or reason.
        //Offset autosenses where it's at when it writes the start time.
        //Offset autosenses where it's at depending on the length of the subject

        //--End of Event Data Primer--
        //---------------------------------------

        //File time is the number of 100-nanosecond intervals since January 1, 1601
        //http://msdn.microsoft.com/en-us/library/ms724228(VS.85).aspx
        private const long FILE_TIME_UNITS_PER_SECOND = 10000000L;

        #endregion


        /// <summary>
        /// Source of the rule, start date, time zone and duration that every section reads.
        /// </summary>
        private readonly AppointmentInfo _info;
        /// <summary>
        /// Only its Events and TimeZones are used, to build the exception structure.
        /// </summary>
        private readonly iCalendar _calendar;
        /// <summary>
        /// Stays null until WriteNonRecurrenceTypeData assigns it; WriteEventData reads it
        /// afterwards.
        /// </summary>
        private RecurrenceExceptionStructure _exceptionInfo;

        //Info about recurrences: http://www.fileformat.info/format/outlookmsg/rst.htm

        protected RecurrenceEncoder(AppointmentInfo info, iCalendar calendar) {
            _info = info;
            _calendar = calendar;

            // Starts true; subclass constructors set it to false when the rule cannot be parsed,
            // and GetEncoder then returns null.
            IsValid = true;
        }

        /// <summary>
        /// Static factory method to get an instance of an <see cref="RecurrenceEncoder"/>.
        /// </summary>
        /// <param name="info">The <see cref="AppointmentInfo"/> for the meeting.</param>
        /// <param name="calendar">The <see cref="iCalendar"/> object with exception info.</param>
        /// <returns>An <see cref="RecurrenceEncoder"/> if a valid recurrence teype was found;
        /// otherwise, it returns <c>null</c>.</returns>
        /// <remarks>
        /// This factory method is used to automatically infer the type of encoder we need to use
        /// based off of the <see cref="AppointmentInfo"/> and the <see cref="iCalendar"/> details.
        /// </remarks>
        public static RecurrenceEncoder GetEncoder(AppointmentInfo info, iCalendar calendar) {
            // Stays null when no branch matches, so unsupported rules reach the caller as null
            // rather than an exception.
            RecurrenceEncoder encoder = null;


            // Each frequency maps to one or two concrete encoders; the checks inside each case
            // decide which pattern layout is written.
            switch (info.RecurrenceRule.Freq) {
                case FrequencyType.Daily:
                    // Any non-empty BYDAY on a daily rule selects the Monday–Friday encoder, whose
                    // day mask is fixed and ignores which days BYDAY lists; without BYDAY the rule
                    // steps a fixed number of days.
                    if (IsDefined(info.RecurrenceRule.ByDay))
                        encoder = new DailyEveryWeekdayEncoder(info, calendar);
                    else
                        encoder = new DailyEveryNDaysEncoder(info, calendar);
                    break;
                case FrequencyType.Weekly:
                    // A weekly rule whose BYDAY converts to exactly Monday through Friday is
                    // encoded the same way as a daily-weekday rule; any other mask goes to the
                    // N-weeks encoder.
                    if (DayOfWeekInfo.ConvertRfc2445ToDaysOfWeek(info.RecurrenceRule.ByDay) ==
                        (DaysOfWeek.Monday | DaysOfWeek.Tuesday | DaysOfWeek.Wednesday | DaysOfWeek.Thursday | DaysOfWeek.Friday))
                        encoder = new DailyEveryWeekdayEncoder(info, calendar);
                    else
                        encoder = new WeeklyEveryNWeeksEncoder(info, calendar);
                    break;
                case FrequencyType.Monthly:
                    // BYMONTHDAY is checked first, so a rule carrying both fields is treated as
                    // day-of-month; with neither field only a warning is logged and null is
                    // returned.
                    if (IsDefined(info.RecurrenceRule.ByMonthDay))
                        encoder = new MonthlyEveryNMonthsOnDayDEncoder(info, calendar);
                    else if (IsDefined(info.RecurrenceRule.ByDay))
                        encoder = new MonthlyEveryNMonthsOnXthYEncoder(info, calendar);
                    else
                        logger.Warn("Unaccounted monthly recurrence type.");
                    break;
                case FrequencyType.Yearly:
                    // Same precedence as the monthly case: day-of-month first, then the Xth
                    // weekday form.
                    if (IsDefined(info.RecurrenceRule.ByMonthDay))
                        encoder = new YearlyOnDayDOfMonthMEncoder(info, calendar);
                    else if (IsDefined(info.RecurrenceRule.ByDay))
                        encoder = new YearlyOnXthYOfMonthMEncoder(info, calendar);
                    else
                        logger.Warn("Unaccounted yearly recurrence type.");
                    break;
                default:
                    logger.Warn("Unaccounted frequency type.");
                    break;
            }

            // Catches parse failures flagged by a subclass constructor, such as an unparseable
            // BYMONTHDAY.
            if (encoder != null && !encoder.IsValid)
                encoder = null;

            return encoder;
        }

        /// <summary>
        /// Gets the <see cref="AppointmentInfo"/> that this encoder works with.
        /// </summary>
        protected AppointmentInfo Appointment {
            get { return _info; }
        }

        /// <summary>
        /// Writes all of the required data to the <see cref="Stream"/>.
        /// </summary>
        /// <param name="stream">A <see cref="Stream"/> to write the data to.</param>
        public void Write(Stream stream) {
            // Disposing the BinaryWriter at the end of the using block also closes the stream
            // passed in, so the caller cannot write to it afterwards.
            using (BinaryWriter writer = new BinaryWriter(stream)) {
                // The four sections must run in this order; WriteEventData depends on the
                // exception structure that WriteNonRecurrenceTypeData creates.
                WritePreamble(writer);
                WriteRecurrenceTypeData(writer);
                WriteNonRecurrenceTypeData(writer);
                WriteEventData(writer);
            }
        }

        /// <summary>
        /// Writes the recurrence-type specific data.
        /// </summary>
        /// <param name="writer">A <see cref="BinaryWriter"/> with which to write the data.</param>
        protected abstract void WriteRecurrenceTypeData(BinaryWriter writer);

        /// <summary>
        /// Gets the <see cref="ImportRecurrenceType"/> that this encoder is encoding for.
        /// </summary>
        protected abstract ImportRecurrenceType RecurrenceType { get; }

        /// <summary>
        /// Gets the next occurrence for the given recurrence type.
        /// </summary>
        /// <param name="fromOccurrence">A <see cref="DateTime"/> representing the last occurrence.</param>
        /// <returns>A <see cref="DateTime"/> representing the next occurrence.</returns>
        /// <remarks>
        /// This method is called repeatedly to iterate through all of the occurrences of a
        /// recurring meeting for calculation purposes.
        /// </remarks>
        protected abstract DateTime GetNextOccurrence(DateTime fromOccurrence);

        /// <summary>
        /// Gets whether or not this encoder was able to successfully parse recurrence data.
        /// </summary>
        protected bool IsValid { get; set; }

        /// <summary>
        /// Writes six single bytes; the fifth comes from the subclass's RecurrenceType property.
        /// </summary>
        private void WritePreamble(BinaryWriter writer) {
            writer.Write(OFFSET0_VALUE);
            writer.Write(OFFSET1_VALUE);
            writer.Write(OFFSET2_VALUE);
            writer.Write(OFFSET3_VALUE);
            // Both daily encoders report Daily here, even though the weekday one writes the weekly
            // pattern layout afterwards.
            writer.Write((byte)RecurrenceType);
            writer.Write(OFFSET5_VALUE);
        }

        /// <summary>
        /// Writes the termination type byte, three fixed bytes, then the occurrence count, week
        /// start, deleted and modified instance counts and dates, and finally the start and end
        /// dates in minutes since 1601.
        /// </summary>
        private void WriteNonRecurrenceTypeData(BinaryWriter writer) {
            PatternTerminationType patternTerminationType = GetPatternTerminationType();
            writer.Write((byte)patternTerminationType);
            writer.Write(OFFSET23_VALUE);
            writer.Write(OFFSET24_VALUE);
            writer.Write(OFFSET25_VALUE);

            //Termination info
            int totalRecurrenceCount = GetOccurrenceCount();
            // Written as a four-byte int; never-ending rules report a fixed 10.
            writer.Write(totalRecurrenceCount);
            // Sunday is used when the rule has no WKST.
            int recurrenceWeekStart = GetRecurrenceWeekStart();
            writer.Write(recurrenceWeekStart);
            // Built from every event and time zone in the calendar; the deleted and modified lists
            // below and the exception blocks in WriteEventData all come from this one instance.
            _exceptionInfo = new RecurrenceExceptionStructure(_calendar.Events, _calendar.TimeZones);
            // The count and date fields are written with whatever width their declared types
            // select in BinaryWriter's overloads.
            writer.Write(_exceptionInfo.DeletedInstanceCounts);

            foreach (int value in _exceptionInfo.DeletedInstanceDates) {
                writer.Write(value);
            }

            writer.Write(_exceptionInfo.ModifiedInstanceCounts);

            foreach (int value in _exceptionInfo.ModifiedInstanceDates) {
                writer.Write(value);
            }

            // The start date converted by ConvertRecurrenceDateToMinutes, so it shares the same
            // minutes-since-1601 scale as the end date.
            int baseDate = ConvertRecurrenceDateToMinutes(Appointment.StartDate);
            writer.Write(baseDate);
            int endDate;
            // Never-ending rules use the fixed sentinel end time instead of walking occurrences.
            if (patternTerminationType == PatternTerminationType.Never) {
                endDate = ConvertRecurrenceDateToMinutes(nonTerminatingEndTime);
                writer.Write(endDate);
            }
            else {
                DateTime recurrenceEndLocal = GetEndRecurrenceTimeLocal();
                // Taking .Date drops the time of day, so the end is written as midnight of the
                // last day.
                endDate = ConvertRecurrenceDateToMinutes(recurrenceEndLocal.Date);
                writer.Write(endDate);
            }
        }

        /// <summary>
        /// Writes the eight-byte header, the start and end minutes of the day, the exception count,
        /// each exception block, a four-byte zero, each extended exception block and a closing
        /// four-byte zero.
        /// </summary>
        private void WriteEventData(BinaryWriter writer) {
            writer.Write(OFFSET50_VALUE);
            writer.Write(OFFSET51_VALUE);
            writer.Write(OFFSET52_VALUE);
            writer.Write(OFFSET53_VALUE);
            writer.Write((byte)8);
            writer.Write(OFFSET55_VALUE);
            writer.Write(OFFSET56_VALUE);
            writer.Write(OFFSET57_VALUE);

            // Minutes since local midnight; a 09:30 start gives 570.
            int startTime = (int)Appointment.StartTimeLocal.TimeOfDay.TotalMinutes;
            writer.Write(startTime);
            // Start plus duration, not capped at one day; a 90-minute meeting starting at 570
            // gives 660, and an event running past midnight gives a value above 1440.
            int endTime = (int)Appointment.Duration.TotalMinutes + startTime;
            writer.Write(endTime);

            // Cast to short, so the exception count takes two bytes.
            writer.Write((short)_exceptionInfo.ExceptionInfoList.Count);

            foreach (byte[] data in _exceptionInfo.ExceptionInfoList) {
                writer.Write(data);
            }

            // The literal 0 is an int, so four zero bytes separate the two exception lists.
            writer.Write(0);

            foreach (byte[] data in _exceptionInfo.ExtendedExceptionList) {
                writer.Write(data);
            }

            // Another four zero bytes end the blob.
            writer.Write(0);
        }

        /// <summary>
        /// An Until date takes priority over Count; only when neither is set is the rule treated as
        /// never ending.
        /// </summary>
        private PatternTerminationType GetPatternTerminationType()
        {
            PatternTerminationType type;
            if (Appointment.RecurrenceRule.Until.Date != DateTime.MinValue)
                type = PatternTerminationType.EndDate;
            else if (Appointment.RecurrenceRule.Count > 0)
                type = PatternTerminationType.NumOccurrences;
            else
                type = PatternTerminationType.Never;

            return type;
        }

        private int GetOccurrenceCount() {
            int occurrenceCount = 0;

            PatternTerminationType patternTerminationType = GetPatternTerminationType();

            switch (patternTerminationType) {
                case PatternTerminationType.EndDate:
                    // Until is converted into the appointment's time zone before occurrences are
                    // compared against it.
                    DateTime recurrenceEnd = AppointmentInfo.ToDateTimeLocal(
                        Appointment.TimeZone, Appointment.RecurrenceRule.Until);

                    // When the conversion yields MIN_OA_DATE, the code falls back to Until's
                    // calendar date at midnight marked UTC.
                    if(recurrenceEnd == AppointmentInfo.MIN_OA_DATE)
                    {
                        DateTime dt = Appointment.RecurrenceRule.Until.Date;
                        recurrenceEnd = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, DateTimeKind.Utc);
                    }

                    // Walks generated occurrences from the start date and counts those not after
                    // the end.
                    occurrenceCount = GetOccurrenceCount(recurrenceEnd);
                    break;

                case PatternTerminationType.NumOccurrences:
                    occurrenceCount = (int)Appointment.RecurrenceRule.Count;
                    break;

                case PatternTerminationType.Never:
                    // Fixed count used for never-ending rules.
                    occurrenceCount = 10;   //arbitrary
                    break;

                default:
                    logger.Warn("Unaccounted pattern termination type.");
                    break;
            }

            return occurrenceCount;
        }

        /// <summary>
        /// Counts occurrences up to and including recurrenceEnd; a start after the end gives 0.
        /// Example: every 2 days from Jan 1 with end Jan 7 yields Jan 1, 3, 5 and 7 for a count of
        /// 4, and Jan 9 stops the loop.
        /// </summary>
        private int GetOccurrenceCount(DateTime recurrenceEnd)
        {
            int count = 0;
            
            foreach (DateTime occurrence in GetOccurrencesLocal()) {
                if (occurrence > recurrenceEnd)
                    break;

                count ++;
            }

            return count;
        }

        /// <summary>
        /// Returns the local date of the last occurrence, used only for the end-date field when the
        /// rule terminates.
        /// </summary>
        private DateTime GetEndRecurrenceTimeLocal() {
            DateTime endRecurrence;
            PatternTerminationType patternTerminationType = GetPatternTerminationType();

            switch (patternTerminationType) {
                case PatternTerminationType.EndDate:
                    endRecurrence = AppointmentInfo.ToDateTimeLocal(
                        Appointment.TimeZone, Appointment.RecurrenceRule.Until);

                    // Same MIN_OA_DATE fallback as in GetOccurrenceCount, so both fields describe
                    // the same end.
                    if (endRecurrence == AppointmentInfo.MIN_OA_DATE)
                    {
                        DateTime dt = Appointment.RecurrenceRule.Until.Date;
                        endRecurrence = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, DateTimeKind.Utc);
                    }

                    break;

                case PatternTerminationType.NumOccurrences:
                    // Walks Count occurrences and takes the last one.
                    endRecurrence = GetEndRecurrenceTimeLocal(
                        (int)Appointment.RecurrenceRule.Count);
                    break;

                case PatternTerminationType.Never:
                    endRecurrence = nonTerminatingEndTime;
                    break;

                default:
                    // Reached only for a value outside the three enum members.
                    endRecurrence = DateTime.MinValue;
                    logger.Warn("Unaccounted pattern termination type.");
                    break;
            }

            return endRecurrence;
        }

        /// <summary>
        /// Returns the occurrenceCount-th occurrence, with the start date as the first. Example: 3
        /// occurrences every 2 days from Jan 1 gives Jan 1, 3, 5 and returns Jan 5; a count of 0
        /// returns DateTime.MinValue.
        /// </summary>
        private DateTime GetEndRecurrenceTimeLocal(int occurrenceCount) {
            DateTime endRecurrence = DateTime.MinValue;

            foreach (DateTime occurrence in GetOccurrencesLocal()) {
                if (occurrenceCount == 0)
                    break;

                endRecurrence = occurrence;
                occurrenceCount--;
            }

            return endRecurrence;
        }

        /// <summary>
        /// Lazy sequence: always yields the start date first, even if it does not match the rule's
        /// days, then each GetNextOccurrence result. Iteration ends after the first value at or
        /// past the sentinel end time, so callers that break early never compute later dates.
        /// </summary>
        private IEnumerable<DateTime> GetOccurrencesLocal() {
            DateTime currOccurrence = Appointment.StartDate;   //already in local time
            yield return currOccurrence;

            while (currOccurrence < nonTerminatingEndTime) {
                currOccurrence = GetNextOccurrence(currOccurrence);

                yield return currOccurrence;
            }
        }

        /// <summary>
        /// Defaults to Sunday and only parses WKST when it is non-empty; the result is the integer
        /// value of the parsed day's DayOfWeek.
        /// </summary>
        protected int GetRecurrenceWeekStart() {
            DayOfWeekInfo value = DayOfWeekInfo.Sunday;
            if (!String.IsNullOrEmpty(Appointment.RecurrenceRule.WeekStart)) {
                value = DayOfWeekInfo.ParseRfc2445Day(Appointment.RecurrenceRule.WeekStart);
            }

            return (int)value.DayOfWeek;

        }

        /// <summary>
        /// ToFileTime gives 100-nanosecond ticks since 1601-01-01 UTC, shifting non-UTC values from
        /// local time first and throwing for earlier dates. Dividing by 60 and then by 10,000,000
        /// yields whole minutes, truncated; 1601-01-02 00:00 UTC gives 1440, and the year-4500
        /// sentinel still fits in an int.
        /// </summary>
        protected static int ConvertRecurrenceDateToMinutes(DateTime time)
        {
            long fileTime = time.ToFileTime();
            fileTime /= 60;
            fileTime /= FILE_TIME_UNITS_PER_SECOND;

            return (int)fileTime;
        }

        private static bool IsDefined(string value) {
            return !String.IsNullOrEmpty(value);
        }


        /// <summary>
        /// Counts whole months from January 1601 to the start month, takes the remainder modulo the
        /// interval and returns the minutes from 1601-01-01 to that month in 1601. Example: a March
        /// 2024 start is 5078 months in; with interval 5 the remainder 3 gives April 1 1601, 90
        /// days or 129600 minutes, and with interval 12 the remainder 2 gives March 1 1601, or
        /// 84960 minutes.
        /// </summary>
        protected int CalculateFirstDateTimeForMonthlyAndYearlyRecurrence(int intervalMonths) {
            DateTime baseDate = Appointment.StartDate;
            // Only the year and month of this value are used.
            DateTime startMonth = new DateTime(baseDate.Year, baseDate.Month, 1, 0, 0, 0);

            int intervalFirstDateMonths = (startMonth.Month - firstDayOfGregorianCal.Month + 12 *
                (startMonth.Year - firstDayOfGregorianCal.Year)) % intervalMonths;
            DateTime dateOfFirstMonth = firstDayOfGregorianCal.AddMonths(intervalFirstDateMonths);
            TimeSpan dateTimeDifference = dateOfFirstMonth - firstDayOfGregorianCal;
            return (int)dateTimeDifference.TotalMinutes;
        }

        #region Helper classes for recurrence type encoding

        /// <summary>
        /// Steps a fixed number of days, taken from the rule's Interval, with 0 treated as 1.
        /// </summary>
        private class DailyEveryNDaysEncoder : RecurrenceEncoder {

            #region Constants

            private const int OFFSET6_VALUE = 0;
            private const int OFFSET18_VALUE = 0;

            #endregion

            private readonly int _intervalDays;
            private readonly TimeSpan _intervalSpan;

            public DailyEveryNDaysEncoder(AppointmentInfo info, iCalendar calendar)
                : base(info, calendar) {
                _intervalDays = (int)Appointment.RecurrenceRule.Interval;

                if (_intervalDays == 0)
                    _intervalDays = 1;

                // Precomputed so each GetNextOccurrence call is a single addition.
                _intervalSpan = TimeSpan.FromDays(_intervalDays);
            }

            protected override ImportRecurrenceType RecurrenceType {
                get { return ImportRecurrenceType.Daily; }
            }

            /// <summary>
            /// These constants are int rather than byte, so each writes four bytes. Writes 0, the
            /// start's offset within one period, the period in minutes and 0.
            /// </summary>
            protected override void WriteRecurrenceTypeData(BinaryWriter writer) {
                writer.Write(OFFSET6_VALUE);

                int recurrenceDays = DateTimeUtils.DaysToMinutes(_intervalDays);
                // The remainder places the start date within one repeating period counted from
                // 1601.
                int offset10Value = ConvertRecurrenceDateToMinutes(Appointment.StartDate) % recurrenceDays;
                writer.Write(offset10Value);

                writer.Write(recurrenceDays);
                writer.Write(OFFSET18_VALUE);
            }

            /// <summary>
            /// Plain addition; it does not skip weekends or look at any day mask.
            /// </summary>
            protected override DateTime GetNextOccurrence(DateTime fromOccurrence) {
                return fromOccurrence + _intervalSpan;
            }
        }

        /// <summary>
        /// Shared by the weekday and N-weeks encoders; subclasses only provide the day mask, and
        /// this class writes the weekly layout and walks the days.
        /// </summary>
        private abstract class WeeklyRecurrenceEncoder : RecurrenceEncoder {

            #region Constants

            private const int OFFSET6_VALUE = 1;
            private const int OFFSET18_VALUE = 0;

            private const int FIRST_DAY_OF_WEEK = 0;
            private const int LAST_DAY_OF_WEEK = 6;


            #endregion

            /// <summary>
            /// GetNextOccurrence tests bit 1 &lt;&lt; n of this mask for System.DayOfWeek value n,
            /// so Sunday is bit 0.
            /// </summary>
            protected abstract DaysOfWeek DaysOfWeek { get; }

            private readonly int _intervalWeeks;

            protected WeeklyRecurrenceEncoder(AppointmentInfo info, iCalendar calendar)
                : base(info, calendar) {
                // Interval in weeks; 0 becomes 1.
                _intervalWeeks = (int)Appointment.RecurrenceRule.Interval;

                if (_intervalWeeks == 0)
                    _intervalWeeks = 1;
            }

            /// <summary>
            /// Writes 1, the week-aligned offset, the interval as a count of weeks (not minutes), 0
            /// and the day mask, each as four bytes.
            /// </summary>
            protected sealed override void WriteRecurrenceTypeData(BinaryWriter writer) {
                writer.Write(OFFSET6_VALUE);

                writer.Write(CalculateOffset10Value());

                writer.Write(_intervalWeeks);
                writer.Write(OFFSET18_VALUE);

                writer.Write((int)DaysOfWeek);
            }

            /// <summary>
            /// Moves the start back to the Sunday of its week, keeping the time of day, converts it
            /// to minutes since 1601 and takes it modulo the interval length in minutes; a
            /// Wednesday start is moved back 3 days.
            /// </summary>
            private int CalculateOffset10Value() {
                DateTime firstElem = Appointment.StartDate;

                TimeSpan timeSpan = TimeSpan.FromDays((int)firstElem.DayOfWeek);
                DateTime subtracted = firstElem - timeSpan;

                //tests show that there is only substraction going on here
                int totalRecurrenceDays = DateTimeUtils.WeeksToMinutes(_intervalWeeks);
                int offset10Value = ConvertRecurrenceDateToMinutes(subtracted) % totalRecurrenceDays;
                return offset10Value;
            }

            /// <summary>
            /// Scans the days after fromOccurrence for the next set bit in the mask; passing
            /// Saturday wraps to Sunday and adds (interval − 1) × 7 days. Example: mask
            /// Monday+Wednesday, interval 2, from a Wednesday: Thursday to Saturday bring the step
            /// to 4, the wrap adds 7, Sunday adds 1 and Monday matches, giving Wednesday + 12 days.
            /// With only the current weekday set, the scan returns to it and the step is 7 ×
            /// interval days.
            /// </summary>
            protected sealed override DateTime GetNextOccurrence(DateTime fromOccurrence) {
                int occurranceDayOfWeek = (int)fromOccurrence.DayOfWeek;
                int recurranceDaysOfWeek = (int)DaysOfWeek;
                int intervalDays = 1;

                int recurranceDay = occurranceDayOfWeek + 1;    //increment to look at next day
                while (recurranceDay != occurranceDayOfWeek) {
                    if (recurranceDay > LAST_DAY_OF_WEEK) {
                        recurranceDay = FIRST_DAY_OF_WEEK;

                        //We only want to go to the beginning of the next week if we're adding multiple weeks at a time
                        if (_intervalWeeks > 1) {
                            intervalDays += (_intervalWeeks - 1) * 7;
                        }

                        // Stops when the wrap itself lands on fromOccurrence's weekday, which only
                        // happens for a Sunday occurrence.
                        if (recurranceDay == occurranceDayOfWeek)
                            break;
                    }

                    int day = 1 << recurranceDay;
                    bool dayOccursInRecurrence = (day & recurranceDaysOfWeek) > 0;
                    if (dayOccursInRecurrence)
                        break;

                    //increment recurrance day and interval days.
                    //we're on a different date from the setup outside of this block if this happens
                    recurranceDay++;
                    // Day index and step grow together so the returned date lines up with the
                    // matching weekday.
                    intervalDays++;
                }

                return fromOccurrence + TimeSpan.FromDays(intervalDays);
            }
        }

        /// <summary>
        /// Uses the weekly layout and day walk with a fixed Monday–Friday mask, while reporting the
        /// Daily type in the preamble.
        /// </summary>
        private class DailyEveryWeekdayEncoder : WeeklyRecurrenceEncoder {
            public DailyEveryWeekdayEncoder(AppointmentInfo info, iCalendar calendar)
                : base(info, calendar) { }

            protected override ImportRecurrenceType RecurrenceType {
                get { return ImportRecurrenceType.Daily; }
            }

            protected override DaysOfWeek DaysOfWeek {
                get {
                    return DaysOfWeek.Monday | DaysOfWeek.Tuesday |
                                DaysOfWeek.Wednesday | DaysOfWeek.Thursday | DaysOfWeek.Friday;
                }
            }
        }

        /// <summary>
        /// The mask is converted once from BYDAY at construction.
        /// </summary>
        private class WeeklyEveryNWeeksEncoder : WeeklyRecurrenceEncoder {
            private readonly DaysOfWeek _daysOfWeek;

            public WeeklyEveryNWeeksEncoder(AppointmentInfo info, iCalendar calendar)
                : base(info, calendar) {
                _daysOfWeek = DayOfWeekInfo.ConvertRfc2445ToDaysOfWeek(Appointment.RecurrenceRule.ByDay);
            }

            protected override ImportRecurrenceType RecurrenceType {
                get { return ImportRecurrenceType.Weekly; }
            }

            protected override DaysOfWeek DaysOfWeek {
                get { return _daysOfWeek; }
            }
        }

        /// <summary>
        /// Holds the month interval, with 0 treated as 1, and fixes the preamble type to Monthly
        /// for both monthly encoders.
        /// </summary>
        private abstract class MonthlyRecurrenceEncoder : RecurrenceEncoder {
            private readonly int _intervalMonths;

            protected MonthlyRecurrenceEncoder(AppointmentInfo info, iCalendar calendar)
                : base(info, calendar) {
                _intervalMonths = (int)Appointment.RecurrenceRule.Interval;

                if (_intervalMonths == 0)
                    _intervalMonths = 1;
            }

            protected sealed override ImportRecurrenceType RecurrenceType {
                get { return ImportRecurrenceType.Monthly; }
            }

            protected int IntervalMonths {
                get { return _intervalMonths; }
            }
        }

        /// <summary>
        /// Recurs every N months on a fixed day number.
        /// </summary>
        private class MonthlyEveryNMonthsOnDayDEncoder : MonthlyRecurrenceEncoder {

            #region Constants

            private const int OFFSET6_VALUE = 2;
            private const int OFFSET18_VALUE = 0;

            #endregion

            private readonly int _recurrenceDay;

            public MonthlyEveryNMonthsOnDayDEncoder(AppointmentInfo info, iCalendar calendar)
                : base(info, calendar) {
                // A value such as "1,15" fails to parse, which leaves the day at 0 and marks the
                // encoder invalid so GetEncoder discards it.
                if (!int.TryParse(Appointment.RecurrenceRule.ByMonthDay, out _recurrenceDay)) {
                    logger.Warn("Failed to parse the day of the month the event recurs on.");
                    IsValid = false;
                }
                // The last day of the month (-1) is stored as day 31, which falls on the last day
                // of shorter months.
                if (_recurrenceDay == -1)
                    _recurrenceDay = 31;
            }

            /// <summary>
            /// Writes 2, the first-month offset, the month interval, 0 and the day number, each as
            /// four bytes.
            /// </summary>
            protected override void WriteRecurrenceTypeData(BinaryWriter writer) {
                writer.Write(OFFSET6_VALUE);

                writer.Write(CalculateFirstDateTimeForMonthlyAndYearlyRecurrence(IntervalMonths));

                // Recomputes the same value as IntervalMonths from the rule.
                int recurrenceMonths = (int)Appointment.RecurrenceRule.Interval;
                if (recurrenceMonths == 0)
                    recurrenceMonths = 1;

                writer.Write(recurrenceMonths);
                writer.Write(OFFSET18_VALUE);

                writer.Write(_recurrenceDay);
            }

            protected override DateTime GetNextOccurrence(DateTime fromOccurrence) {
                // Example: day 31 from Jan 31 2024 moves to Feb 29 and is clamped to 29; the next
                // step moves to Mar 29, where the clamp allows 31 again, so Mar 31 is returned.
                DateTime newYear = fromOccurrence.AddMonths(IntervalMonths);

                //Account for February and other months with fewer days in them
                //This will snap to the end of the month if we set it to 31 and we're in February of the following year
                int recurrenceDay = Math.Min(_recurrenceDay, DateTime.DaysInMonth(newYear.Year, newYear.Month));
                return DateTimeUtils.CreateDateTime(newYear, recurrenceDay);
            }
        }

        /// <summary>
        /// Recurs every N months on the Xth given weekday, for example the second Tuesday or, via
        /// the value 5, the last one.
        /// </summary>
        private class MonthlyEveryNMonthsOnXthYEncoder : MonthlyRecurrenceEncoder {
            #region Constants

            private const int OFFSET6_VALUE = 3;
            private const int OFFSET18_VALUE = 0;

            #endregion

            private readonly MonthRecurrenceInfo _recurrenceInfo;

            public MonthlyEveryNMonthsOnXthYEncoder(AppointmentInfo info, iCalendar calendar)
                : base(info, calendar) {
                // Null when none of the three string forms parses, which marks the encoder
                // invalid.
                _recurrenceInfo = MonthRecurrenceInfo.Parse(
                    Appointment.RecurrenceRule.ByDay, Appointment.RecurrenceRule.BySetPos);

                if (_recurrenceInfo == null)
                    IsValid = false;
            }

            /// <summary>
            /// Writes 3, the first-month offset, the month interval, 0, the day mask and the week
            /// number, each as four bytes.
            /// </summary>
            protected override void WriteRecurrenceTypeData(BinaryWriter writer) {
                writer.Write(OFFSET6_VALUE);

                writer.Write(CalculateFirstDateTimeForMonthlyAndYearlyRecurrence(IntervalMonths));

                int recurrenceMonths = (int)Appointment.RecurrenceRule.Interval;
                if (recurrenceMonths == 0)
                    recurrenceMonths = 1;

                writer.Write(recurrenceMonths);
                writer.Write(OFFSET18_VALUE);

                writer.Write((int)_recurrenceInfo.DaysOfWeek);
                writer.Write(_recurrenceInfo.RecurrenceWeek);
            }

            protected override DateTime GetNextOccurrence(DateTime fromOccurrence) {
                DateTime newYear = fromOccurrence.AddMonths(IntervalMonths);

                // The mask is reduced to a single weekday, which FindDayOfMonth then locates in
                // the Nth week of the new month.
                DayOfWeek dayOfWeek = DayOfWeekInfo.ToDayOfWeek(_recurrenceInfo.DaysOfWeek);
                int recurrenceDay = DateTimeUtils.FindDayOfMonth(
                    newYear.Year, newYear.Month, dayOfWeek, _recurrenceInfo.RecurrenceWeek);

                return DateTimeUtils.CreateDateTime(newYear, recurrenceDay);
            }
        }

        /// <summary>
        /// Converts the interval from years to months, with 0 treated as 1, so yearly patterns
        /// reuse the monthly stepping and first-month calculation.
        /// </summary>
        private abstract class YearlyRecurrenceEncoder : RecurrenceEncoder {
            private readonly int _intervalMonths;

            protected YearlyRecurrenceEncoder(AppointmentInfo info, iCalendar calendar)
                : base(info, calendar) {
                int intervalYears = (int)Appointment.RecurrenceRule.Interval;
                if (intervalYears == 0)
                    intervalYears = 1;

                _intervalMonths = DateTimeUtils.YearsToMonths(intervalYears);
            }

            protected sealed override ImportRecurrenceType RecurrenceType {
                get { return ImportRecurrenceType.Yearly; }
            }

            protected int IntervalMonths {
                get { return _intervalMonths; }
            }
        }

        /// <summary>
        /// Recurs every N years on a fixed day number, stepping by IntervalMonths from the start
        /// date's month.
        /// </summary>
        private class YearlyOnDayDOfMonthMEncoder : YearlyRecurrenceEncoder {

            #region Constants

            private const int OFFSET6_VALUE = 2;
            private const int OFFSET18_VALUE = 0;

            #endregion

            private readonly int _recurrenceDay;

            public YearlyOnDayDOfMonthMEncoder(AppointmentInfo info, iCalendar calendar)
                : base(info, calendar) {
                // As in the monthly day encoder, a day that does not parse marks the encoder
                // invalid.
                if (!int.TryParse(Appointment.RecurrenceRule.ByMonthDay, out _recurrenceDay)) {
                    logger.Warn("Failed to parse the day of the month the event recurs on.");
                    IsValid = false;
                }
            }

            /// <summary>
            /// Same layout as the monthly day-of-month encoder, but the interval field holds
            /// months, such as 12 for every year.
            /// </summary>
            protected override void WriteRecurrenceTypeData(BinaryWriter writer) {
                writer.Write(OFFSET6_VALUE);

                writer.Write(CalculateFirstDateTimeForMonthlyAndYearlyRecurrence(IntervalMonths));

                writer.Write(IntervalMonths);
                writer.Write(OFFSET18_VALUE);

                writer.Write(_recurrenceDay);
            }

            /// <summary>
            /// Adds the interval in months and clamps the day to the target month's length, so day
            /// 29 from Feb 29 2024 becomes Feb 28 2025.
            /// </summary>
            protected override DateTime GetNextOccurrence(DateTime fromOccurrence) {
                DateTime newYear = fromOccurrence.AddMonths(IntervalMonths);

                //Account for February and other months with fewer days in them
                //This will snap to the end of the month if we set it to 31 and we're in February of the following year
                int recurrenceDay = Math.Min(_recurrenceDay, DateTime.DaysInMonth(newYear.Year, newYear.Month));
                return DateTimeUtils.CreateDateTime(newYear, recurrenceDay);
            }
        }

        /// <summary>
        /// Recurs every N years on the Xth weekday of the start date's month.
        /// </summary>
        private class YearlyOnXthYOfMonthMEncoder : YearlyRecurrenceEncoder {


            #region Constants

            private const int OFFSET6_VALUE = 3;
            private const int OFFSET18_VALUE = 0;

            #endregion

            private readonly MonthRecurrenceInfo _recurrenceInfo;

            public YearlyOnXthYOfMonthMEncoder(AppointmentInfo info, iCalendar calendar)
                : base(info, calendar) {
                _recurrenceInfo = MonthRecurrenceInfo.Parse(
                    Appointment.RecurrenceRule.ByDay, Appointment.RecurrenceRule.BySetPos);
                if (_recurrenceInfo == null)
                    IsValid = false;
            }

            /// <summary>
            /// Same layout as the monthly Xth-weekday encoder, with the interval written in months.
            /// </summary>
            protected override void WriteRecurrenceTypeData(BinaryWriter writer) {
                writer.Write(OFFSET6_VALUE);

                writer.Write(CalculateFirstDateTimeForMonthlyAndYearlyRecurrence(IntervalMonths));

                writer.Write(IntervalMonths);
                writer.Write(OFFSET18_VALUE);

                writer.Write((int)_recurrenceInfo.DaysOfWeek);
                writer.Write(_recurrenceInfo.RecurrenceWeek);
            }

            protected override DateTime GetNextOccurrence(DateTime fromOccurrence) {
                DateTime newYear = fromOccurrence.AddMonths(IntervalMonths);

                DayOfWeek dayOfWeek = DayOfWeekInfo.ToDayOfWeek(_recurrenceInfo.DaysOfWeek);
                int recurrenceDay = DateTimeUtils.FindDayOfMonth(
                    newYear.Year, newYear.Month, dayOfWeek, _recurrenceInfo.RecurrenceWeek);

                return DateTimeUtils.CreateDateTime(newYear, recurrenceDay);
            }
        }

        /// <summary>
        /// Parsed week ordinal plus weekday mask used by the Xth-weekday encoders; the constructor
        /// is private, so Parse is the only way to create one.
        /// </summary>
        private class MonthRecurrenceInfo {

            #region Constants

            //reurrene fiekd length are always 2 characters long
            private const int RECURRENCE_DAY_LENGTH = 2;

            /// <summary>
            /// The number of occurrence fields housed in a month recurrence string.
            /// </summary>
            private const int RECURRENCE_FIELD_COUNT = 2;

            /// <summary>
            /// A single space divides the week number from the day code in the spaced form.
            /// </summary>
            private static readonly char[] recurrenceFieldSeparator = new char[] { ' ' };

            #endregion

            /// <summary>
            /// Week number of the month; -1 is stored as 5.
            /// </summary>
            private readonly int _recurrenceWeek;
            private readonly DaysOfWeek _daysOfWeek;

            private MonthRecurrenceInfo(int recurrenceWeek, DaysOfWeek daysOfWeek) {
                _recurrenceWeek = recurrenceWeek;
                _daysOfWeek = daysOfWeek;
            }

            /// <summary>
            /// Tries the spaced form "N DD", then BYDAY with BYSETPOS, then the compact "NDD"; the
            /// first non-null result wins. ParseWeek succeeds whenever both strings are non-empty,
            /// so the compact form is only reached when BYSETPOS is empty.
            /// </summary>
            public static MonthRecurrenceInfo Parse(string day, string setPos) {
                return ParseSpace(day) ?? ParseWeek(day, setPos) ?? ParseNoSpace(day);
            }

            /// <summary>
            /// Split with a count of 2 keeps everything after the first space in the second field;
            /// "1 MO" gives week 1 and Monday, and a string without a space returns null.
            /// </summary>
            private static MonthRecurrenceInfo ParseSpace(string recurrence) {
                MonthRecurrenceInfo info = null;
                if (!String.IsNullOrEmpty(recurrence)) {
                    string[] recurrenceFields = recurrence.Split(recurrenceFieldSeparator, RECURRENCE_FIELD_COUNT);

                    if (recurrenceFields.Length == RECURRENCE_FIELD_COUNT) {
                        string recurrenceWeekString = recurrenceFields[0];
                        string daysOfWeekString = recurrenceFields[1];

                        int recurrenceWeek;
                        // On failure TryParse sets the week to 0; only a warning is logged and a
                        // result is still returned.
                        if (!int.TryParse(recurrenceWeekString, out recurrenceWeek)) {
                            logger.Warn("Failed to parse monthly recurrence value.");
                        }
                        // -1 (last week of the month) is stored as 5.
                        if (recurrenceWeek == -1)
                            recurrenceWeek = 5;

                        DaysOfWeek daysOfWeek = DayOfWeekInfo.ConvertRfc2445ToDaysOfWeek(daysOfWeekString);
                        info = new MonthRecurrenceInfo(recurrenceWeek, daysOfWeek);
                    }
                }
                return info;
            }

            /// <summary>
            /// Example: BYDAY "TU" with BYSETPOS "-1" gives week 5 and the Tuesday mask.
            /// </summary>
            private static MonthRecurrenceInfo ParseWeek(string day, string recurrenceWeek) {
                if (string.IsNullOrEmpty(day) || string.IsNullOrEmpty(recurrenceWeek))
                    return null;

                int week;
                DaysOfWeek daysOfWeek = DayOfWeekInfo.ConvertRfc2445ToDaysOfWeek(day);
                if (!int.TryParse(recurrenceWeek, out week)) {
                    logger.Warn("Failed to parse monthly recurrence value.");
                }
                if (week == -1)
                    week = 5;

                return new MonthRecurrenceInfo(week, daysOfWeek);
            }

            /// <summary>
            /// Accepts only three or four characters; the last two are the day code and the rest is
            /// the week, so "1SA" gives week 1 and "-1SA" gives week 5.
            /// </summary>
            private static MonthRecurrenceInfo ParseNoSpace(string recurrence) {
                //1SA (year 1900 days of week) [Month Day]
                if (string.IsNullOrEmpty(recurrence) || (recurrence.Length != 3 && recurrence.Length != 4))
                    return null;

                int week;
                // A week that does not parse becomes 0 and still yields a result after the
                // warning.
                if (!int.TryParse(recurrence.Substring(0, recurrence.Length - RECURRENCE_DAY_LENGTH), out week)) {
                    logger.Warn("Failed to parse monthly recurrence value.");
                }
                if (week == -1)
                    week = 5;

                DaysOfWeek daysOfWeek =
                    DayOfWeekInfo.ConvertRfc2445ToDaysOfWeek(recurrence.Substring(recurrence.Length - RECURRENCE_DAY_LENGTH, RECURRENCE_DAY_LENGTH));

                return new MonthRecurrenceInfo(week, daysOfWeek);
            }

            public int RecurrenceWeek {
                get { return _recurrenceWeek; }
            }

            public DaysOfWeek DaysOfWeek {
                get { return _daysOfWeek; }
            }
        }

        #endregion

        internal enum OutlookVersion : byte {
            Outlook2000 = 6,
            OutlookXP = 7,
            Outlook2003 = 8
        }

        /// <summary>
        /// Written as the first byte of WriteNonRecurrenceTypeData; the members after EndDate take
        /// the next two values by implicit increment.
        /// </summary>
        private enum PatternTerminationType : byte {
            EndDate = 0x21,
            NumOccurrences,
            Never
        }
        
        /// <summary>
        /// Shared by the factory, the base class and all nested encoders.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(RecurrenceEncoder));
        /// <summary>
        /// Marked UTC, so ToFileTime does not shift it; it is the end date written for never-ending
        /// rules and the bound at which occurrence iteration stops.
        /// </summary>
        private static readonly DateTime nonTerminatingEndTime = new DateTime(4500, 12, 31, 23, 59, 0, DateTimeKind.Utc);
        /// <summary>
        /// Same calendar date as the file-time epoch;
        /// CalculateFirstDateTimeForMonthlyAndYearlyRecurrence counts months and minutes from it.
        /// </summary>
        private static readonly DateTime firstDayOfGregorianCal = new DateTime(1601, 1, 1, 0, 0, 0);
    }
}
