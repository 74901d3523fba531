/*
 * Wraps a parsed iCalendar object and exposes the first event's attendees, recurrence, reminder
 * and dates, plus the first time zone's standard and daylight rules, as flat values. The
 * constructor runs three steps in a fixed order: event data, then time zone data, then the
 * appointment type. The type step needs IsRecurring from the first step and logs StartTimeUtc,
 * which needs the event and time zone. Date properties pass the event's PDIDateTime values through
 * ToDateTimeUtc, ToDateTimeLocal or ToDate. These get offsets from GetUtcOffset, which builds a
 * per-year TimeZoneOffsetInfo from the zone's first STANDARD and DAYLIGHT components through
 * TimeZoneComponent adapters.
 */
using System;
using System.Text.RegularExpressions;
using devBiz.Groupware;
using TELLERA.Components.Utils;

using log4net;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// Values start at 1 and count up by one. In this file SetAppointmentType assigns only Others,
    /// OccurrenceRequest, OccurrenceReply and OccurrenceCancellation.
    /// </summary>
    public enum AppointmentTypeEnum
    {
        Others=1,
        Series,
        Occurrence,
        Exception,
        RecurringPattern,
        OccurrenceRequest,
        OccurrenceReply,
        OccurrenceCancellation
    }

    /// <summary>
    /// Reads all of its data from the iCalendar given to the constructor; the calendar's first
    /// event and first time zone are the only ones used for values.
    /// </summary>
    public class AppointmentInfo
    {
        #region Fields
        private const string ALL_ATTENDEES_SEPARATOR = ";";
        private const string ISO8601_UTC_SUFFIX = "Z";
        /// <summary>
        /// The OLE Automation zero date; the conversions return it for empty values and use it as a
        /// floor for any earlier result.
        /// </summary>
        public static readonly DateTime MIN_OA_DATE = DateTime.FromOADate(0);
        
        /// <summary>
        /// Codes returned by RecurrenceType; 0 is returned when there is no rule or the frequency
        /// is not one of these four.
        /// </summary>
        private const int RECURRENCE_TYPE_DAILY = 1;
        private const int RECURRENCE_TYPE_WEEKLY = 2;
        private const int RECURRENCE_TYPE_MONTHLY = 3;
        private const int RECURRENCE_TYPE_YEARLY = 4;

        private const int LAST_WEEKLY_OCCURRENCE = 5;

        /// <summary>
        /// Optional minus sign and digits, optionally followed by two letters: "-1SU" gives Number
        /// "-1" and Day "SU", "2MO" gives "2" and "MO", and "SU" alone does not match because
        /// digits are required.
        /// </summary>
        private static readonly Regex DayNumberMatcher = new Regex(@"(?<Number>-?\d+)(?<Day>[a-zA-Z]{2})?");
        private const string NumberGroup = "Number";
        private const string DayGroup = "Day";

        //Calendar METHOD Singles
        private const string CALENDAR_METHOD_REQUEST = "REQUEST";
        private const string CALENDAR_METHOD_REPLY = "REPLY";
        private const string CALENDAR_METHOD_CANCEL = "CANCEL";

        private static readonly log4net.ILog s_logger = log4net.LogManager.GetLogger(typeof(AppointmentInfo));
        #endregion

        // Appointment info
        private iCalendar m_calendar;
        /// <summary>
        /// First VTIMEZONE of the calendar, or null when there is none; every date conversion
        /// receives it.
        /// </summary>
        private vTimeZone m_timeZone;
        /// <summary>
        /// First event of the calendar; stays null when the calendar has no events.
        /// </summary>
        private vEvent m_event;
        /// <summary>
        /// Attendee common names joined with ";", or empty when there are no attendees.
        /// </summary>
        private string m_allAttendees = string.Empty;
        /// <summary>
        /// First RRULE of the event; null for a non-recurring event, which makes RecurrenceType
        /// return 0.
        /// </summary>
        private PDIRecurrence m_recurrenceRule;

        private bool m_isRecurring;

        // Reminder info
        private bool m_isReminderSet;
        /// <summary>
        /// Set only when the first alarm's trigger is relative to the event start; absolute or
        /// end-relative triggers leave it at zero and IsReminderSet false.
        /// </summary>
        private TimeSpan m_reminderBeforeStart = TimeSpan.Zero;

        // Timezone info
        private int m_timeZoneBias;
        /// <summary>
        /// TZNAME of the time zone if present, otherwise its TZID, otherwise empty.
        /// </summary>
        private string m_timeZoneName = string.Empty;
        /// <summary>
        /// Month and day number from the BYMONTH and BYDAY of the standard and daylight RRULEs;
        /// each stays 0 when its value is missing or does not parse.
        /// </summary>
        private short m_timeZoneStandardMonth;
        private short m_timeZoneStandardDay;
        private short m_timeZoneDaylightMonth;
        private short m_timeZoneDaylightDay;

        /// <summary>
        /// The order of the three calls matters: SetAppointmentType reads IsRecurring and
        /// StartTimeUtc, so it must run after the event and time zone fields are filled.
        /// </summary>
        public AppointmentInfo(iCalendar calendar)
        {
            this.m_calendar = calendar;
            InitializeEventData();
            InitializeTimeZoneData();
            SetAppointmentType();
        }

        #region Initialization

        private void InitializeEventData()
        {            
            //usually first is latest data
            vEvent[] events = m_calendar.Events;
			if (events != null && events.Length > 0)
			{
                m_event = events[0];
                m_allAttendees = GetAllAttendees(m_event);

			    PDIRecurrence[] recurrence = m_event.RecurrenceRule;
			    if (recurrence != null && recurrence.Length > 0)
			    {
			        m_isRecurring = true;
			        m_recurrenceRule = recurrence[0];
			    }

			    vAlarm[] alarms = m_event.Alarms;
                // The trigger must be both relative and anchored to the start; any other first
                // alarm is ignored, and later alarms are never examined.
                if (alarms != null && alarms.Length > 0 && alarms[0].Trigger.Relative && alarms[0].Trigger.RelativeTo == RelativeType.Start)
			    {
			        m_isReminderSet = true;
			        m_reminderBeforeStart = alarms[0].Trigger.Duration.Duration;
			    }
			}
		}

        private void InitializeTimeZoneData()
        {
            vTimeZone[] timeZones = m_calendar.TimeZones;
            if (timeZones != null && timeZones.Length > 0)
            {
                m_timeZone = timeZones[0];

                // A TZNAME with an empty value counts as absent, so the TZID is tried next.
                if (m_timeZone.TimeZoneName != null && !string.IsNullOrEmpty(m_timeZone.TimeZoneName.Value))
                {
                    m_timeZoneName = m_timeZone.TimeZoneName.Value;
                }
                else if (m_timeZone.TimeZoneId != null && !string.IsNullOrEmpty(m_timeZone.TimeZoneId.Value))
                {
                    m_timeZoneName = m_timeZone.TimeZoneId.Value;
                }

                StandardTimeZone[] standard = m_timeZone.Standard;
                if (standard != null && standard.Length > 0)
                {
                    StandardTimeZone std = standard[0];
                    // Bias and standard month/day are read only when the STANDARD component has a
                    // TZOFFSETTO. An offset of -05:00 gives a bias of 300 and +01:00 gives -60, so
                    // bias is minutes to add to local time to get UTC.
                    if (std.TimeZoneOffsetTo != null)
                    {
                        // For comparing dates later, determine the local timezone bias.
                        m_timeZoneBias = -(int)std.TimeZoneOffsetTo.TimeZone.TotalMinutes;

                        PDIRecurrence[] stdRecurrence = std.RecurrenceRule;
                        if (stdRecurrence != null && stdRecurrence.Length > 0)
                        {
                            PDIRecurrence recurrence = stdRecurrence[0];
                            int month;
                            // A missing or non-numeric BYMONTH leaves the month at 0 rather than
                            // failing.
                            if(Int32.TryParse(recurrence.ByMonth, out month))
                            {
                                m_timeZoneStandardMonth = (short)month;
                            }

                            int day;
                            // Only the number is kept: "2SU" gives 2 and "-1SU" gives 5; the
                            // weekday letters are dropped here.
                            if (TryParseDayNumber(recurrence.ByDay, out day))
                            {
                                m_timeZoneStandardDay = (short)day;
                            }
                        }
                    }
                }

                // Unlike the standard block, daylight month and day are read even when the
                // DAYLIGHT component has no TZOFFSETTO.
                DaylightTimeZone[] daylight = m_timeZone.Daylight;
                if (daylight != null && daylight.Length > 0)
                {
                    DaylightTimeZone rev = daylight[0];
                    PDIRecurrence[] revRecurrence = rev.RecurrenceRule;
                    if (revRecurrence != null && revRecurrence.Length > 0)
                    {
                        PDIRecurrence recurrence = revRecurrence[0];
                        int month;
                        if (Int32.TryParse(recurrence.ByMonth, out month))
                        {
                            m_timeZoneDaylightMonth = (short)month;
                        }

                        int day;
                        if (TryParseDayNumber(recurrence.ByDay, out day))
                        {
                            m_timeZoneDaylightDay = (short)day;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Treats the calendar as a single-occurrence message when the first event has a
        /// RECURRENCE-ID later than DateTime.MinValue, the event has no RRULE, and it is the only
        /// event. In that case the upper-cased METHOD picks Request, Cancel or Reply, and any other
        /// method gives Others. Every other calendar is typed Others, and recurring ones are only
        /// logged, as an update when several events are present or as a series otherwise.
        /// </summary>
        private void SetAppointmentType()
        {           
            vEvent[] events = m_calendar.Events;
            
            // The summary text is used only in the debug log messages.
            string eventDescription = events[0].Summary.ToString();            
            
            if (events[0].RecurrenceId.Date > DateTime.MinValue && !IsRecurring && events.Length == 1)
            {
                // Upper-casing the METHOD lets "request" or "Request" match the upper-case
                // constants.
                switch (m_calendar.Method.Value.ToUpper())
                {
                    case CALENDAR_METHOD_REQUEST:
                        AppointmentType = AppointmentTypeEnum.OccurrenceRequest;

                        if (s_logger.IsDebugEnabled)
                        {
                            s_logger.Debug("Occurrence Request - " + eventDescription + ", Start time in UTC : " + StartTimeUtc);
                        }
                        break;
                    case CALENDAR_METHOD_CANCEL:
                        AppointmentType = AppointmentTypeEnum.OccurrenceCancellation;

                        if (s_logger.IsDebugEnabled)
                        {
                            s_logger.Debug("Occurrence Cancellation - " + eventDescription + ", Start time in UTC : " + StartTimeUtc);
                        }
                        break;
                    case CALENDAR_METHOD_REPLY://Reply
                        AppointmentType = AppointmentTypeEnum.OccurrenceReply;
                        if (s_logger.IsDebugEnabled)
                        {
                            s_logger.Debug("Occurrence Reply - " + eventDescription + ", Start time in UTC : " + StartTimeUtc);
                        }
                        break;
                    default:
                        AppointmentType = AppointmentTypeEnum.Others;
                        if (s_logger.IsDebugEnabled)
                        {
                            s_logger.Debug("Unknown calendar method - " + eventDescription + ", Start time in UTC : " + StartTimeUtc);
                        }
                        break;
                }
            }
            else
            {
                AppointmentType = AppointmentTypeEnum.Others;
                if (IsRecurring)
                {
                    if(events.Length > 1)
                    {
                        if (s_logger.IsDebugEnabled)
                        {
                            s_logger.Debug("Recurrence Update - " + eventDescription + ", Start time in UTC : " + StartTimeUtc);
                        }
                    }
                    else
                    {
                        if (s_logger.IsDebugEnabled)
                        {
                            s_logger.Debug("Recurrence series - " + eventDescription + ", Start time in UTC : " + StartTimeUtc);
                        }
                    }
                }
            }   
        }
        #endregion

        /// <summary>
        /// Assigned once by the constructor; the public setter lets callers replace the computed
        /// type.
        /// </summary>
        public AppointmentTypeEnum AppointmentType { get; set; }

        #region Public Properties

        public string GlobalObjId
        {
            get
            {
                return m_event.Uid.Value;            
            }
        }

        private string m_description = null;
        /// <summary>
        /// Read from the event on first access and cached. A null description value is read again
        /// on every access because null is also the "not yet read" marker.
        /// </summary>
        public string Description
        {
            get
            {
                if (m_description == null)
                {
                    m_description = m_event.Description.Value;
                }
                return m_description;
            }
        }

        public PDIRecurrence RecurrenceRule
        {
            get { return m_recurrenceRule; }
        }

        public vTimeZone TimeZone
        {
            get { return m_timeZone; }
        }

        public string AllAttendees
        {
            get { return m_allAttendees; }
        }

        /// <summary>
        /// Decided from the UTC start and end; see IsAllDayEvent for the rule and examples.
        /// </summary>
        public bool IsAllDay
        {
            get { return IsAllDayEvent(StartTimeUtc, EndTimeUtc); }
        }

        public bool IsRecurring
        {
            get { return m_isRecurring; }
        }

        public string Location
        {
            get { return m_event.Location.Value; }
        }

        public bool IsReminderSet
        {
            get { return m_isReminderSet; }
        }

        public TimeSpan ReminderBeforeStart
        {
            get { return m_reminderBeforeStart; }
        }

        public DateTime CreationDate
        {
            get { return ToDateTimeUtc(m_timeZone, m_event.DateTimeCreated); }
        }

        /// <summary>
        /// Calendar date of the start in the event's local time, at midnight and marked Utc; see
        /// ToDate.
        /// </summary>
        public DateTime StartDate
        {
            get { return ToDate(m_timeZone, m_event.DateTimeStart); }
        }

        public DateTime StartTimeLocal
        {
            get { return ToDateTimeLocal(m_timeZone, m_event.DateTimeStart); }
        }

        public DateTime StartTimeUtc
        {
            get { return ToDateTimeUtc(m_timeZone, m_event.DateTimeStart); }
        }

        public DateTime EndTimeLocal
        {
            get { return ToDateTimeLocal(m_timeZone, m_event.DateTimeEnd); }
        }

        public DateTime EndTimeUtc
        {
            get { return ToDateTimeUtc(m_timeZone, m_event.DateTimeEnd); }
        }

        /// <summary>
        /// When either time is empty, MIN_OA_DATE is used in its place, so the difference is taken
        /// against that date.
        /// </summary>
        public TimeSpan Duration
        {
            get { return EndTimeUtc - StartTimeUtc; }
        }

        public DateTime LastModifiedTimeUtc
        {
            get { return ToDateTimeUtc(m_timeZone, m_event.LastModified); }
        }

        /// <summary>
        /// Maps the RRULE frequency to the codes above. A weekly rule whose BYDAY is exactly Monday
        /// to Friday counts as daily: FREQ=WEEKLY;BYDAY=MO,TU,WE,TH,FR gives 1, while BYDAY=MO,WE
        /// gives 2. Any other frequency value gives 0.
        /// </summary>
        public int RecurrenceType
        {
            get
            {
                int rtype = 0;
                if (m_recurrenceRule != null)
                {
                    switch (m_recurrenceRule.Freq)
                    {
                        case FrequencyType.Day:
                            rtype = RECURRENCE_TYPE_DAILY;
                            break;
                        case FrequencyType.Week:
                            if (DayOfWeekInfo.ConvertRfc2445ToDaysOfWeek(m_recurrenceRule.ByDay) == (DaysOfWeek.Monday | DaysOfWeek.Tuesday | DaysOfWeek.Wednesday | DaysOfWeek.Thursday | DaysOfWeek.Friday))
                            {
                                rtype = RECURRENCE_TYPE_DAILY;
                            }
                            else
                            {
                                rtype = RECURRENCE_TYPE_WEEKLY;
                            }
                            break;
                        case FrequencyType.Month:
                            rtype = RECURRENCE_TYPE_MONTHLY;
                            break;
                        case FrequencyType.Year:
                            rtype = RECURRENCE_TYPE_YEARLY;
                            break;
                    }
                }
                return rtype;
            }
        }

        public string TimeZoneName
        {
            get { return m_timeZoneName; }
        }

        public int TimeZoneBias
        {
            get { return m_timeZoneBias; }
        }

        public short TimeZoneStandardMonth
        {
            get { return m_timeZoneStandardMonth; }
        }

        public short TimeZoneStandardDay
        {
            get { return m_timeZoneStandardDay; }
        }

        public short TimeZoneDaylightMonth
        {
            get { return m_timeZoneDaylightMonth; }
        }

        public short TimeZoneDaylightDay
        {
            get { return m_timeZoneDaylightDay; }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Joins each attendee's CommonName with ";": attendees named "A" and "B" give "A;B". A
        /// null name becomes an empty entry, as in "A;", and a null event or no attendees gives an
        /// empty string.
        /// </summary>
        private static string GetAllAttendees(vEvent calendarEvent)
        {
            string allAttendees = string.Empty;
            if (calendarEvent != null)
            {
                PDICalAddress[] attendees = calendarEvent.Attendee;
                if (attendees != null && attendees.Length > 0)
                {
                    string[] e = new string[calendarEvent.Attendee.Length];
                    for (int attendee = 0; attendee < attendees.Length; attendee++)
                    {
                        e[attendee] = attendees[attendee].CommonName;
                    }
                    allAttendees = string.Join(ALL_ATTENDEES_SEPARATOR, e);
                }
            }
            return allAttendees;
        }

        /// <summary>
        /// The start must be strictly before the end and both must share the same time of day.
        /// 00:00 to 00:00 the next day gives true, 09:00 to 10:00 gives false, and 09:00 to 09:00
        /// the next day also gives true, since dates are not compared beyond the ordering.
        /// </summary>
        private static bool IsAllDayEvent(DateTime eventStart, DateTime eventEnd)
        {
            // OL treats All Day Events as ones that start at Midnight (12AM)
            // and end at Midnight (12AM).  OL does not consider the date part
            // An All Day Event can only happen one day, and
            // a Multi Day Event (i.e. Christmas Break) is an event that starts and ends on different days
			return (eventStart < eventEnd) && (eventStart.TimeOfDay == eventEnd.TimeOfDay);
        }

        #endregion

        #region Date Time Conversion

        /// <summary>
        /// Converts to local wall time with ToDateTimeLocal, then keeps only year, month and day at
        /// midnight with Utc kind. An empty value returns MIN_OA_DATE, as the other conversions do.
        /// </summary>
        internal static DateTime ToDate(vTimeZone timeZone, PDIDateTime dateTime)
        {
            if (string.IsNullOrEmpty(dateTime.Value)) return MIN_OA_DATE;

            DateTime dateLocal;

            // Exchange uses TimeOfDay == Zero to indicate an all-day event;
            // in this case, the date and time are set to (date of event) 12:00 AM so 
            // use those values for making a Date.

            // We need to be careful, however, to make sure that even Local Time is being used.
            // Need to first get the Exchange DateTime in Local Time first, and then get its
            // date parts.  We previously called ToDateTimeUtc first to get Actual Time of the event,
            // but then all the Day events would become 12PM, previous day.

            // Note to self: .Date took out the denormalized timezone info
            dateLocal = ToDateTimeLocal(timeZone, dateTime);

            //But since we no longer refer to Utc time, we should ignore whatever timezone
            //informaiton stored in the .Date property.
            return new DateTime(dateLocal.Year, dateLocal.Month, dateLocal.Day, 0, 0, 0, DateTimeKind.Utc);
        }

        /// <summary>
        /// For text without the "Z" suffix, when a time zone is given, the zone's offset for that
        /// date is subtracted. With an offset of +02:00, 10:00 becomes 08:00. Text ending in "Z" or
        /// a null time zone gets only the ToUniversalTime step. Results earlier than MIN_OA_DATE
        /// are clamped to it.
        /// </summary>
        internal static DateTime ToDateTimeUtc(vTimeZone timeZone, PDIDateTime time)
        {
            // null object passed in. Abort; return minimum date time instead.
            if (string.IsNullOrEmpty(time.Value)) return MIN_OA_DATE;

            DateTime dateUtc = time.Date.ToUniversalTime();

            // For nonstandard Formats (UTC), need to convert manually
            if (!IsUtcFormattedTime(time) && timeZone != null)
            {
                // The offset is chosen using the wall-clock value time.Date, not the converted
                // one, so the daylight test compares local dates.
                TimeSpan utcOffset = GetUtcOffset(timeZone, time.Date);

                dateUtc -= utcOffset;
            }

            return (dateUtc < MIN_OA_DATE) ? MIN_OA_DATE : dateUtc;
        }

        /// <summary>
        /// Only text ending in "Z" is shifted. It gets the vTimeZone's offset added, for example
        /// 08:00Z with +02:00 gives 10:00. With no vTimeZone it falls back to the machine's local
        /// zone. Other values get only the ToUniversalTime step and Local kind. Results earlier
        /// than MIN_OA_DATE are clamped to it.
        /// </summary>
        internal static DateTime ToDateTimeLocal(vTimeZone timeZone, PDIDateTime time)
        {
            // null string passed in. Abort; return minimum date time instead.
            if (string.IsNullOrEmpty(time.Value)) return MIN_OA_DATE;

            DateTime date = time.Date.ToUniversalTime();
            date = DateTime.SpecifyKind(date, DateTimeKind.Local);

            if (IsUtcFormattedTime(time))
            {
                if (timeZone != null)
                {
                    TimeSpan utcOffset = GetUtcOffset(timeZone, time.Date);
                    date += utcOffset;
                }
                else
                {
                    // The kind must be reset to Utc first, because ToLocalTime leaves a Local-kind
                    // value unchanged.
                    date = DateTime.SpecifyKind(date, DateTimeKind.Utc);
                    date = date.ToLocalTime();
                }
            }

            return (date < MIN_OA_DATE) ? MIN_OA_DATE : date;
        }

        /// <summary>
        /// Tests the raw property text rather than the parsed date, so only a literal trailing "Z"
        /// marks UTC; a null time gives false.
        /// </summary>
        private static bool IsUtcFormattedTime(PDIDateTime time)
        {
            return time != null && ((PDITextValue)time).Text.EndsWith(ISO8601_UTC_SUFFIX, StringComparison.CurrentCulture);
        }

        #endregion

        #region Day Number / Day Of Week Parsing

        /// <summary>
        /// Returns false with 0 for null, empty or non-matching input. Only -1 is remapped, so
        /// "-2SU" yields -2 unchanged.
        /// </summary>
        private static bool TryParseDayNumber(string value, out int dayNumber)
        {
            bool success = false;
            dayNumber = 0;

            if (!string.IsNullOrEmpty(value))
            {
                Match match = DayNumberMatcher.Match(value);
                if (match.Success)
                {
                    success = Int32.TryParse(match.Groups[NumberGroup].Value, out dayNumber);
                    if (success)
                    {
                        // OOPS: Outlook expects 5th weekday, 1 based, whereas -1 is last.
                        if (dayNumber == -1)
                        {
                            dayNumber = 5;
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Same number parsing and -1 to 5 remapping as TryParseDayNumber, but it also needs the
        /// two-letter weekday. "-1SU" gives recurrence 5 with the RFC 2445 Sunday code, while an
        /// unrecognised code makes ParseRfc2445Day return null, which fails the whole parse.
        /// </summary>
        private static bool TryParseDayOfWeek(string value, out DayOfWeek day, out int recurrence)
        {
            bool success = false;
            day = System.DayOfWeek.Sunday;
            recurrence = 0;

            if (!string.IsNullOrEmpty(value))
            {
                Match match = DayNumberMatcher.Match(value);
                if (match.Success)
                {
                    success = Int32.TryParse(match.Groups[NumberGroup].Value, out recurrence);
                    if (success)
                    {
                        if (recurrence == -1)
                        {
                            recurrence = 5;
                        }

                        DayOfWeekInfo info = DayOfWeekInfo.ParseRfc2445Day(match.Groups[DayGroup].Value);
                        if (info != null)
                        {
                            day = info.DayOfWeek;
                        }
                        else
                        {
                            success = false;
                        }
                    }
                }
            }

            return success;
        }

        #endregion

        #region TimeZone Functions

        /// <summary>
        /// Gets the UTC offset for specified time zone and date.
        /// </summary>
        public static TimeSpan GetUtcOffset(vTimeZone timeZone, DateTime date)
        {
            // Zero is returned when there is no time zone, or when FromVTimeZone finds no usable
            // STANDARD or DAYLIGHT component for the date's year.
            TimeSpan utcOffset = TimeSpan.Zero;
            if (timeZone != null)
            {
                TimeZoneOffsetInfo info = TimeZoneOffsetInfo.FromVTimeZone(timeZone, date.Year);
                // Both starts fall at midnight of their transition day, and the comparisons are
                // strict. Take daylight starting in March at -04:00 and standard starting in
                // November at -05:00: a July date gets -04:00, while a December date, or a date
                // equal to the March start, gets -05:00.
                if (info != null)
                {
                    // Since time zones apply daylight savings time based on hemisphere, 
                    // there are two understood cases:
                    // 1) Standard Start < Daylight Start, where e.g. Standard is in January (month 1) and Daylight is in July (month 7)
                    // 2) Daylight Start < Standard Start, where e.g. Standard is in July (month 7) and Daylight is in January (month 1)
                    if (info.DaylightStart < date && date < info.StandardStart)
                    {
                        utcOffset = info.DaylightOffset;
                    }
                    else if (info.StandardStart > DateTime.MinValue && info.StandardStart < info.DaylightStart
                        && (date < info.StandardStart || info.DaylightStart < date))
                    {
                        // Covers zones where the standard start comes earlier in the year than the
                        // daylight start. A standard start of DateTime.MinValue means no standard
                        // transition was found, and that case skips this branch.
                        utcOffset = info.DaylightOffset;
                    }
                    else
                    {
                        utcOffset = info.StandardOffset;
                    }
                }
            }

            return utcOffset;
        }

        /// <summary>
        /// Holds, for one year, the start day and TZOFFSETTO of the STANDARD and DAYLIGHT
        /// components; a component that could not be read contributes DateTime.MinValue and a zero
        /// offset.
        /// </summary>
        private class TimeZoneOffsetInfo
        {
            private DateTime m_standardStart = DateTime.MinValue;
            private TimeSpan m_standardOffset = TimeSpan.Zero;
            private DateTime m_daylightStart = DateTime.MinValue;
            private TimeSpan m_daylightOffset = TimeSpan.Zero;

            private TimeZoneOffsetInfo(DateTime standardStart, TimeSpan standardOffset, DateTime daylightStart, TimeSpan daylightOffset)
            {
                m_standardStart = standardStart;
                m_standardOffset = standardOffset;
                m_daylightStart = daylightStart;
                m_daylightOffset = daylightOffset;
            }

            public DateTime StandardStart
            {
                get { return m_standardStart; }
            }

            public TimeSpan StandardOffset
            {
                get { return m_standardOffset; }
            }

            public DateTime DaylightStart
            {
                get { return m_daylightStart; }
            }

            public TimeSpan DaylightOffset
            {
                get { return m_daylightOffset; }
            }

            /// <summary>
            /// Returns null for a null zone, a non-positive year, or when neither component yields
            /// valid data. Otherwise it builds the info even if only one component was valid.
            /// </summary>
            public static TimeZoneOffsetInfo FromVTimeZone(vTimeZone timeZone, int year)
            {
                TimeZoneOffsetInfo info = null;
                if (timeZone != null && year > 0)
                {
                    DateTime stdStart = DateTime.MinValue;
                    DateTime dayStart = DateTime.MinValue;
                    TimeSpan stdOffset = TimeSpan.Zero;
                    TimeSpan dayOffset = TimeSpan.Zero;

                    bool stdValid = false;
                    bool dayValid = false;

                    StandardTimeZone[] stdStd = timeZone.Standard;
                    if (stdStd != null && stdStd.Length > 0)
                    {
                        StandardTimeZone std = stdStd[0];
                        if (std != null)
                        {
                            TimeZoneComponent stdComp = TimeZoneComponent.Create(std);
                            if (GetTimeZoneData(stdComp, year, out stdStart, out stdOffset))
                            {
                                stdValid = true;
                            }
                        }
                    }

                    DaylightTimeZone[] stdDay = timeZone.Daylight;
                    if (stdDay != null && stdDay.Length > 0)
                    {
                        DaylightTimeZone day = stdDay[0];
                        if (day != null)
                        {
                            TimeZoneComponent dayComp = TimeZoneComponent.Create(day);
                            if (GetTimeZoneData(dayComp, year, out dayStart, out dayOffset))
                            {
                                dayValid = true;
                            }
                        }
                    }

                    if (stdValid || dayValid)
                    {
                        info = new TimeZoneOffsetInfo(stdStart, stdOffset, dayStart, dayOffset);
                    }
                }
                return info;
            }

            /// <summary>
            /// A component with a TZOFFSETTO and no RRULE is valid with a start of
            /// DateTime.MinValue. Once an RRULE is present, validity needs a numeric BYMONTH and a
            /// parsable BYDAY. For example, BYMONTH=3;BYDAY=2SU passes (year, 3, Sunday, 2) to
            /// DateTimeUtils.FindDayOfMonth.
            /// </summary>
            private static bool GetTimeZoneData(TimeZoneComponent component, int year, out DateTime start, out TimeSpan offset)
            {
                bool valid = false;

                start = DateTime.MinValue;
                offset = TimeSpan.Zero;
                if (component != null && year > 0)
                {
                    if (component.TimeZoneOffsetTo != null)
                    {
                        offset = component.TimeZoneOffsetTo.TimeZone;
                        valid = true;
                    }

                    PDIRecurrence[] stdRecurrence = component.RecurrenceRule;
                    if (stdRecurrence != null && stdRecurrence.Length > 0)
                    {
                        // An RRULE that cannot be parsed makes the component invalid even though
                        // its offset was already read.
                        valid = false;

                        PDIRecurrence recurrence = stdRecurrence[0];
                        if (recurrence != null)
                        {
                            int month;
                            DayOfWeek day;
                            int recurr;
                            if (Int32.TryParse(recurrence.ByMonth, out month) && TryParseDayOfWeek(recurrence.ByDay, out day, out recurr))
                            {
                                int dayNum = Components.Utils.DateTimeUtils.FindDayOfMonth(year, month, day, recurr);
                                // The start is midnight of the found day; the time of day in the
                                // component's DTSTART is not used.
                                start = new DateTime(year, month, dayNum);

                                valid = true;
                            }
                        }
                    }
                }

                return valid;
            }
        }

        /// <summary>
        /// Lets GetTimeZoneData read the RRULE and TZOFFSETTO of STANDARD and DAYLIGHT components
        /// through one type; the Create overload picks the matching wrapper.
        /// </summary>
        private abstract class TimeZoneComponent
        {
            public abstract PDIRecurrence[] RecurrenceRule { get; }
            public abstract PDITimeZone TimeZoneOffsetTo { get; }

            public static TimeZoneComponent Create(DaylightTimeZone component)
            {
                return new DaylightTimeZoneComponent(component);
            }

            public static TimeZoneComponent Create(StandardTimeZone component)
            {
                return new StandardTimeZoneComponent(component);
            }

            private class DaylightTimeZoneComponent : TimeZoneComponent
            {
                private DaylightTimeZone m_component;

                public DaylightTimeZoneComponent(DaylightTimeZone component)
                {
                    m_component = component;
                }

                public override PDIRecurrence[] RecurrenceRule
                {
                    get { return m_component.RecurrenceRule; }
                }

                public override PDITimeZone TimeZoneOffsetTo
                {
                    get { return m_component.TimeZoneOffsetTo; }
                }
            }

            private class StandardTimeZoneComponent : TimeZoneComponent
            {
                private StandardTimeZone m_component;

                public StandardTimeZoneComponent(StandardTimeZone component)
                {
                    m_component = component;
                }

                public override PDIRecurrence[] RecurrenceRule
                {
                    get { return m_component.RecurrenceRule; }
                }

                public override PDITimeZone TimeZoneOffsetTo
                {
                    get { return m_component.TimeZoneOffsetTo; }
                }
            }
        }

        #endregion
    }
}
