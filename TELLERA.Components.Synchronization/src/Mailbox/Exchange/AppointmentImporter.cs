/*
 * Turns an iCalendar stream into MAPI and Outlook named properties on an existing message. Import
 * parses the stream, wraps it in AppointmentInfo and picks one path by appointment type. The paths
 * are a single-occurrence request, reply or cancellation, or the general path, which runs the
 * MAPI, calendar, common and global-id writers in that order. All writers share the folder, used
 * to resolve named-property tags, the target message and the parsed appointment, and the
 * recovering flag gates the reminder and global-id properties. The occurrence paths embed the
 * original occurrence date in the global object ID, and recurring appointments also get encoded
 * recurrence and time-zone blobs.
 */
using System;
using System.IO;
using System.Text;
using MapiWrapper;
using devBiz.Groupware;
using log4net;
using TELLERA.Components.Utils;
using TimeZoneInfo = TELLERA.Components.Utils.TimeZoneInfo;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// The constructor is private, so each instance is created inside Import for one message and
    /// discarded afterwards.
    /// </summary>
    internal sealed class AppointmentImporter
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(AppointmentImporter));
        /// <summary>
        /// Values written to PR_MESSAGE_CLASS. The three response classes are chosen from the
        /// prefix of the reply's summary.
        /// </summary>
        private const string MESSAGE_CLASS_MESSAGE_REQUEST = "IPM.Schedule.Meeting.Request";
        private const string MESSAGE_CLASS_MESSAGE_CANCELLED = "IPM.Schedule.Meeting.Canceled";
        private const string MESSAGE_CLASS_MESSAGE_RESPONSE_ACCEPTED = "IPM.Schedule.Meeting.Resp.Pos";
        private const string MESSAGE_CLASS_MESSAGE_RESPONSE_TENTATIVE = "IPM.Schedule.Meeting.Resp.Tent";
        private const string MESSAGE_CLASS_MESSAGE_RESPONSE_DECLINED = "IPM.Schedule.Meeting.Resp.Neg";
        private const string APPOINTMENT_MESSAGE_CLASS = "IPM.Appointment";

        /// <summary>
        /// Compared against the calendar METHOD after ToUpper, so the match ignores case.
        /// </summary>
        private const string CALENDAR_METHOD_REQUEST = "REQUEST";
        private const string CALENDAR_METHOD_REPLY = "REPLY";
        private const string CALENDAR_METHOD_CANCELLED = "CANCEL";

        /// <summary>
        /// Matched with StartsWith against the upper-cased SUMMARY of the first event. The colon is
        /// part of each prefix, so a summary of just "Accepted" with no colon matches none of them.
        /// </summary>
        private const string MEETING_RESPONSE_ACCEPTED = "ACCEPTED:";
        private const string MEETING_RESPONSE_TENTATIVE = "TENTATIVE:";
        private const string MEETING_RESPONSE_DECLINED = "DECLINED:";
        private const string MEETING_RESPONSE_NEWTIMEPROPOSED = "NEW TIME PROPOSED:";

        /// <summary>
        /// Raw property tags passed straight to SetProperty, alongside the tags taken from
        /// MapiPropTags.
        /// </summary>
        private const uint PR_RESPONSE_REQUESTED = 0x0063000B;
        private const uint PR_END_DATE = 0x00610040;

        /// <summary>
        /// Used only to create the NamedPropMap instances that turn Outlook named properties into
        /// tags for SetProperty.
        /// </summary>
        private IFolder m_folder;
        private IMapiMessage m_message;
        private AppointmentInfo m_appointment;
        /// <summary>
        /// When true, the reminder properties and the general path's global-id properties are also
        /// written.
        /// </summary>
        private bool m_recoveringMessage;

        AppointmentImporter(IFolder folder, IMapiMessage message, AppointmentInfo appointment, bool recoveringMessage)
        {
            m_folder = folder;
            m_message = message;
            m_appointment = appointment;
            m_recoveringMessage = recoveringMessage;
        }

        /// <summary>
        /// A null stream, folder or message throws ArgumentNullException before anything is read.
        /// The whole calendar is loaded before any property is written. An appointment type outside
        /// the four handled cases is only logged, and the message is left untouched.
        /// </summary>
        public static void Import(Stream stream, IFolder folder, IMapiMessage message, bool recoveringMessage)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            iCalendar calendar = new iCalendar();
            calendar.Load(stream);
            // AppointmentInfo derives the type, UTC times, ids and time-zone fields from the
            // loaded calendar. Every writer reads those values from it instead of parsing the
            // calendar again.
            AppointmentInfo appointment = new AppointmentInfo(calendar);

            AppointmentImporter importer = new AppointmentImporter(folder, message, appointment, recoveringMessage);
            switch (appointment.AppointmentType)
            {
                case AppointmentTypeEnum.OccurrenceRequest:
                     importer.ImportOccurenceRequest(calendar);
                    break;
                case AppointmentTypeEnum.OccurrenceReply:
                     importer.ImportOccurrenceReply(calendar);
                    break;
                case AppointmentTypeEnum.OccurrenceCancellation:
                     importer.ImportOccurrenceCancellation(calendar);
                    break;
                case AppointmentTypeEnum.Others:
                     // General path for whole appointments. Its last step, the global-id writer,
                     // does nothing unless recovering.
                     importer.ImportMapiProperties(calendar);
                     importer.ImportOutlookCalendarProperties(calendar);
                     importer.ImportOutlookCalendar2Properties();
                     importer.ImportOutlookGlobalIdProperties(calendar);
                    break;
                default:
                    s_logger.Error("Unknown appointment type");
                    break;
            }
        }

        /// <summary>
        /// Import the MAPI properties
        /// </summary>
        void ImportMapiProperties(iCalendar calendar)
        {
            // Upper-casing makes the METHOD match case-insensitive, so "reply" selects the REPLY
            // branch.
            string methodValue = calendar.Method.Value.ToUpper();

            switch (methodValue)
            {
                case CALENDAR_METHOD_REQUEST:
                    m_message.SetProperty(MapiPropTags.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_REQUEST);
                    // Requests and cancellations, and unknown methods below, also set the
                    // response-requested flag.
                    m_message.SetProperty(PR_RESPONSE_REQUESTED, true);
                    break;
                case CALENDAR_METHOD_REPLY:
                    vEvent[] events = calendar.Events;
                    if (events != null && events.Length > 0)
                    {
                        // Example: the summary "Declined: Budget review" upper-cases to "DECLINED:
                        // BUDGET REVIEW" and selects the Resp.Neg class.
                        string status = events[0].Summary.ToString().ToUpper();
                        if (status.StartsWith(MEETING_RESPONSE_ACCEPTED))
                        {
                            m_message.SetProperty(MapiPropTags.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_RESPONSE_ACCEPTED);
                        }
                        else if (status.StartsWith(MEETING_RESPONSE_TENTATIVE))
                        {
                            m_message.SetProperty(MapiPropTags.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_RESPONSE_TENTATIVE);
                        }
                        else if (status.StartsWith(MEETING_RESPONSE_DECLINED))
                        {
                            m_message.SetProperty(MapiPropTags.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_RESPONSE_DECLINED);
                        }
                        else if (status.StartsWith(MEETING_RESPONSE_NEWTIMEPROPOSED))
                        {
                            // A counter-proposal gets the tentative response class here. The
                            // counter-proposal flag itself is set in
                            // ImportOutlookCalendarProperties and ImportOccurrenceReply.
                            m_message.SetProperty(MapiPropTags.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_RESPONSE_TENTATIVE);
                        }
                        else
                        {
                            // An unrecognised summary, like a reply with no events, is logged and
                            // falls back to the accepted response class.
                            s_logger.Error("Unknown meeting response status: " + events[0].Summary.ToString() + ", default it to Accept message response");
                            m_message.SetProperty(MapiPropTags.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_RESPONSE_ACCEPTED);
                        }
                    }
                    else
                    {
                        s_logger.Error("Unable to find the meeting response status, default it to Accept message response");
                        m_message.SetProperty(MapiPropTags.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_RESPONSE_ACCEPTED);
                    }
                    break;
                case CALENDAR_METHOD_CANCELLED:
                    m_message.SetProperty(MapiPropTags.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_CANCELLED);
                    m_message.SetProperty(PR_RESPONSE_REQUESTED, true);
                    break;
                default:
                    // Any other METHOD value is treated as a meeting request.
                    s_logger.Error("Unknown Appointment Message Class in the Calendar: " + methodValue + ". The message is recovered as meeting request");
                    m_message.SetProperty(MapiPropTags.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_REQUEST);
                    m_message.SetProperty(PR_RESPONSE_REQUESTED, true);
                    break;
            }

            // These four properties are written whichever branch ran above. The occurrence reply
            // and cancellation paths rely on this for their dates and body.
            m_message.SetProperty(PR_END_DATE, m_appointment.EndTimeUtc);
            m_message.SetProperty(MapiPropTags.PR_LAST_MODIFICATION_TIME, m_appointment.LastModifiedTimeUtc);
            m_message.SetProperty(MapiPropTags.PR_START_DATE, m_appointment.StartTimeUtc);
            m_message.SetProperty(MapiPropTags.PR_BODY, m_appointment.Description);
        }

        void ImportOutlookGlobalIdProperties(iCalendar calendar)
        {
            // On the general path, the global-id set is written only for a recovering import.
            // Unlike the occurrence paths, GLOBAL_OBJ_ID and CLEAN_GLOBAL_OBJ_ID both receive the
            // unmodified id here.
            if (!m_recoveringMessage)
                return;
           
            // Each writer builds its own map for the property set it needs before setting any
            // named property.
            NamedPropMap globalIdNameMap = NamedPropMap.Create(m_folder, OutlookPropSets.GlobalId, typeof(OutlookGlobalIdNamesProps));

            m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.GLOBAL_OBJ_ID), m_appointment.GlobalObjId);
            m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.CLEAN_GLOBAL_OBJ_ID), m_appointment.GlobalObjId);
            m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.LID_OWNER_CRITICAL_CHANGE), m_appointment.CreationDate);

            // With more than one event in the calendar, MEETING_TYPE is set to
            // ServerMeetingModified; with exactly one, it is not written.
            if (calendar.Events.Length > 1)
            {
                m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.MEETING_TYPE), (int)MeetingType.ServerMeetingModified); 
            }
        }

        /// <summary>
        /// Writes the calendar named properties for a whole appointment. For recurring ones it then
        /// tries to add recurrence and time-zone blobs, correcting the recurrence flags when
        /// encoding fails. Events[0] is read near the end whether or not the appointment recurs, so
        /// the calendar needs at least one event.
        /// </summary>
        void ImportOutlookCalendarProperties(iCalendar calendar)
        {
            NamedPropMap calendarNameMap = NamedPropMap.Create(m_folder, OutlookPropSets.Calendar, typeof(OutlookCalendarNamedProps));

            m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.ALL_ATTENDEES), m_appointment.AllAttendees);
            m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.ALL_DAY_EVENT), m_appointment.IsAllDay);
            // Duration is truncated to whole minutes: 1 h 30 min 45 s gives 90.
            m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.DURATION), (int)m_appointment.Duration.TotalMinutes);
            m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.END), m_appointment.EndTimeUtc);
            m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.IS_RECURRING), m_appointment.IsRecurring);
            m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.LOCATION), m_appointment.Location);
            m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.RECURRENCE_TYPE), m_appointment.RecurrenceType);
            m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.START), m_appointment.StartTimeUtc);
            // This name may be written again below with the matched zone's display name.
            m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.TIMEZONE), m_appointment.TimeZoneName);

            if (m_appointment.IsRecurring)
            {
                // extract recurrence data blob. This causes outlook to show recurrence for the appt instead of plain meeting.
                byte[] recurrenceData = GetRecurrenceData(calendar);

                if (recurrenceData != null)
                {
                    // The blob is stored as the string ResultRowAdapter.ConvertByteArrayToString
                    // produces, the same form used for the time-zone blob below.
                    string recurrence = ResultRowAdapter.ConvertByteArrayToString(recurrenceData);
                    m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.RECURRENCE_STATE_DATA), recurrence);

                    // retrieve display_name for the precreated network TIMEZONE by matching appt timezone details.
                    // This step is required because DateTime.TimeZone returns user defined timezone string instead of standard name specified in win timezone DB.
                    TimeZoneInfo tzInfo = GetTimeZoneInfo();
                    if (tzInfo != null)
                    {
                        // TIMEZONE is written again only when the matched zone's display name
                        // differs from the name in the calendar.
                        if (!tzInfo.DisplayName.Equals(m_appointment.TimeZoneName))
                        {
                            m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.TIMEZONE), tzInfo.DisplayName);
                        }
                        // The time-zone blob is written only when a zone was found and a
                        // recurrence blob exists.
                        byte[] tzdata = GetTimeZoneData(tzInfo);
                        string tzdataStr = ResultRowAdapter.ConvertByteArrayToString(tzdata);
                        m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.TIMEZONE_DATA), tzdataStr);
                    }
                    else
                    {
                        s_logger.Warn("Failed to determine time zone information from calendar information.");
                    }
                }
                else
                {
                    // Without a recurrence blob, IS_RECURRING and RECURRENCE_TYPE are written
                    // again as false and None, replacing the values set above.
                    m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.IS_RECURRING), false);
                    m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.RECURRENCE_TYPE), (int)AppointmentRecurrenceType.None);
                    s_logger.WarnFormat("Failed to extract recurrence data. Recurrence rule raw value: '{0}'", m_appointment.RecurrenceRule.RawValue);
                }

                // The sequence number is written for every recurring appointment, with or without
                // a blob.
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.APPOINTMENT_SEQ_NUM), calendar.Events[0].Sequence.IntValue);
            }

            // Runs for recurring and non-recurring appointments alike.
            string status = calendar.Events[0].Summary.ToString().ToUpper();

            if (status.StartsWith(MEETING_RESPONSE_NEWTIMEPROPOSED))
            {
                // Sets the counter-proposal marker for "NEW TIME PROPOSED:" summaries. When METHOD
                // is REPLY, ImportMapiProperties has already chosen the tentative response class
                // for these.
                NamedPropMap counterProposalNameMap = NamedPropMap.Create(m_folder, OutlookPropSets.Calendar, typeof(OutlookCalendarNamedProps));
                m_message.SetProperty(counterProposalNameMap.GetMappedTag(OutlookCalendarNamedProps.APPOINTMENT_COUNTER_PROPOSAL), true);
            }
        }

        void ImportOutlookCalendar2Properties()
        {
            // Writes the common start and end properties. Reminder state is written only for
            // recovering imports, and the lead time only when a reminder is also set.
            NamedPropMap calendar2NameMap = NamedPropMap.Create(m_folder, OutlookPropSets.Common, typeof(OutlookCommonNamedProps));

            m_message.SetProperty(calendar2NameMap.GetMappedTag(OutlookCommonNamedProps.COMMON_END), m_appointment.EndTimeUtc);
            if (m_recoveringMessage)
            {
                m_message.SetProperty(calendar2NameMap.GetMappedTag(OutlookCommonNamedProps.REMINDER_SET), m_appointment.IsReminderSet);
            }
            m_message.SetProperty(calendar2NameMap.GetMappedTag(OutlookCommonNamedProps.COMMON_START), m_appointment.StartTimeUtc);
            if (m_appointment.IsReminderSet && m_recoveringMessage)
            {
                // The lead time is truncated to whole minutes, so 15 min gives 15 and 90 s gives
                // 1.
                m_message.SetProperty(calendar2NameMap.GetMappedTag(OutlookCommonNamedProps.REMINDER_MINUTES_BEFORE_START), (int)m_appointment.ReminderBeforeStart.TotalMinutes);
            }
        }

        /// <summary>
        /// Builds a meeting request for one occurrence. The item itself is written as not
        /// recurring, but its global-id set marks it as a recurring exception. Its GLOBAL_OBJ_ID
        /// carries the original occurrence date, and its series start and end are the occurrence's
        /// own times.
        /// </summary>
        void ImportOccurenceRequest(iCalendar calendar)
        {
            try
            {
                DateTime occurrenceStartUtc = m_appointment.StartTimeUtc;
                DateTime occurrenceEndUtc = m_appointment.EndTimeUtc;

                s_logger.Debug("Start processing occurrence request - " + calendar.Events[0].Summary + ",  Occurrence start time in UTC : " + occurrenceStartUtc.ToString());

                NamedPropMap globalIdNameMap = NamedPropMap.Create(m_folder, OutlookPropSets.GlobalId, typeof(OutlookGlobalIdNamesProps));
                NamedPropMap calendarNameMap = NamedPropMap.Create(m_folder, OutlookPropSets.Calendar, typeof(OutlookCalendarNamedProps));
                NamedPropMap calendar2NameMap = NamedPropMap.Create(m_folder, OutlookPropSets.Common, typeof(OutlookCommonNamedProps));

                m_message.SetProperty(MapiPropTags.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_REQUEST);

                // BUSY_STATUS is set to Tentative, while INTENDED_BUSY_STATUS holds Busy.
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.BUSY_STATUS), (int)AppointmentBusyStatus.Tentative);
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.APPOINTMENT_COLOR), (int)AppointmentColor.None);
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.INTENDED_BUSY_STATUS), (int)AppointmentBusyStatus.Busy);
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.LOCATION), m_appointment.Location);
                // IS_RECURRING is false, while LID_IS_RECURRING and LID_IS_EXCEPTION below are set
                // to true.
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.IS_RECURRING), false);
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.START), occurrenceStartUtc);
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.END), occurrenceEndUtc);

                // extract time zone blob
                TimeZoneInfo tzInfo = GetTimeZoneInfo();
                // Without a matching zone, the three time-zone definitions are skipped and the
                // import continues.
                if (tzInfo != null)
                {
                    byte[] tzdata = GetTimeZoneData(tzInfo);
                    string tzdataStr = ResultRowAdapter.ConvertByteArrayToString(tzdata);
                    // One blob is written for the start, end and recurrence time-zone definitions.
                    m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.TIMEZONE_DEF_START_DISPLAY), tzdataStr); 
                    m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.TIMEZONE_DEF_END_DISPLAY), tzdataStr);
                    m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.TIMEZONE_DEF_RECUR), tzdataStr);
                }

                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.DURATION), (int)m_appointment.Duration.TotalMinutes);
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.AUX_FLAGS), 0);
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.ALL_DAY_EVENT), m_appointment.IsAllDay);
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.RESPONSE_STATUS), (int)ResponseStatus.NotResponded);
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.APPOINTMENT_NOTALLOW_PROPOSE), false);
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.RECURRENCE_TYPE), m_appointment.RecurrenceType);
                // Series start and end are the occurrence's times, not the range of a master
                // series.
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.SERIES_START_TIME), occurrenceStartUtc);
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.SERIES_END_TIME), occurrenceEndUtc);
                
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.APPOINTMENT_SEQ_NUM), calendar.Events[0].Sequence.IntValue);

                if (m_recoveringMessage)
                {
                    m_message.SetProperty(calendar2NameMap.GetMappedTag(OutlookCommonNamedProps.REMINDER_SET), m_appointment.IsReminderSet);
                }
                if (m_appointment.IsReminderSet && m_recoveringMessage)
                {
                    m_message.SetProperty(calendar2NameMap.GetMappedTag(OutlookCommonNamedProps.REMINDER_MINUTES_BEFORE_START), (int)m_appointment.ReminderBeforeStart.TotalMinutes);
                }

                m_message.SetProperty(calendar2NameMap.GetMappedTag(OutlookCommonNamedProps.COMMON_START), occurrenceStartUtc);
                m_message.SetProperty(calendar2NameMap.GetMappedTag(OutlookCommonNamedProps.COMMON_END), occurrenceEndUtc);
         
                // GetExceptionGlobalObjID throws ArgumentException for an id without the zero
                // placeholder, and the catch below logs and rethrows it. CLEAN_GLOBAL_OBJ_ID keeps
                // the plain id.
                m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.GLOBAL_OBJ_ID),
                    GetExceptionGlobalObjID(m_appointment.GlobalObjId, calendar));
                m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.CLEAN_GLOBAL_OBJ_ID), m_appointment.GlobalObjId);
                m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.APPT_MESSAGE_CLASS), APPOINTMENT_MESSAGE_CLASS);
                m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.LID_WHERE), m_appointment.Location);
                m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.LID_IS_RECURRING), true);
                m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.LID_IS_EXCEPTION), true);
                m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.CALENDAR_TYPE), (int)CalendarType.Exchange);
                m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.LID_OWNER_CRITICAL_CHANGE), m_appointment.CreationDate);
                m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.MEETING_TYPE), (int)MeetingType.ServerMeetingModified);

                m_message.SetProperty(PR_RESPONSE_REQUESTED, true);

                m_message.SetProperty(MapiPropTags.PR_START_DATE, occurrenceStartUtc);
                m_message.SetProperty(PR_END_DATE, occurrenceEndUtc);
                m_message.SetProperty(MapiPropTags.PR_BODY, m_appointment.Description);

                s_logger.Debug("Finish processing occurrence request " + calendar.Events[0].Summary + ", Occurrence start time in UTC : " + occurrenceStartUtc.ToString());
            }
            catch (Exception e)
            {
                // Logs the error together with the exception, then rethrows it unchanged, so the
                // caller of Import sees the failure.
                s_logger.Error("Unable to import occurrence request", e);
                throw;
            }
        }

        /// <summary>
        /// Reply to one occurrence. The date in the global id comes from the RECURRENCE-ID, so it
        /// points at the original occurrence even when the reply's start differs.
        /// </summary>
        void ImportOccurrenceReply(iCalendar calendar)
        {
            // The MAPI writer picks the response class from the summary. The common writer adds
            // the start, end and recovery-only reminder properties.
            ImportMapiProperties(calendar);
            ImportOutlookCalendar2Properties();
            NamedPropMap globalIdNameMap = NamedPropMap.Create(m_folder, OutlookPropSets.GlobalId, typeof(OutlookGlobalIdNamesProps));
            m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.GLOBAL_OBJ_ID), 
                GetExceptionGlobalObjID(m_appointment.GlobalObjId, calendar));
            m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.CLEAN_GLOBAL_OBJ_ID), m_appointment.GlobalObjId);
            m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.LID_OWNER_CRITICAL_CHANGE), m_appointment.CreationDate);

            string status = calendar.Events[0].Summary.ToString().ToUpper();

            if (status.StartsWith(MEETING_RESPONSE_NEWTIMEPROPOSED))
            {
                NamedPropMap calendarNameMap = NamedPropMap.Create(m_folder, OutlookPropSets.Calendar, typeof(OutlookCalendarNamedProps));
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.APPOINTMENT_COUNTER_PROPOSAL), true);
                // The counter-proposal start is the RECURRENCE-ID converted with TimeZones[0], so
                // the calendar needs at least one time zone. The end adds the duration: a start of
                // 14:00 with 45 minutes gives 14:45. AddMinutes keeps fractions, while the stored
                // duration is truncated: 30.5 minutes moves the end by 30.5 but stores 30.
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.APPT_COUNTER_PROPOSAL_START), AppointmentInfo.ToDateTimeUtc(calendar.TimeZones[0], calendar.Events[0].RecurrenceId));
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.APPT_COUNTER_PROPOSAL_END), AppointmentInfo.ToDateTimeUtc(calendar.TimeZones[0], calendar.Events[0].RecurrenceId).AddMinutes(m_appointment.Duration.TotalMinutes));
                m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.APPT_COUNTER_PROPOSAL_DURATION), (int)m_appointment.Duration.TotalMinutes);
            }
        }

        void ImportOccurrenceCancellation(iCalendar calendar)
        {
            // The class comes from METHOD, and CANCEL gives the canceled class. The same global-id
            // properties as a reply follow, and the occurrence is marked free and not responded.
            ImportMapiProperties(calendar);
            NamedPropMap globalIdNameMap = NamedPropMap.Create(m_folder, OutlookPropSets.GlobalId, typeof(OutlookGlobalIdNamesProps));
            m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.GLOBAL_OBJ_ID),
                GetExceptionGlobalObjID(m_appointment.GlobalObjId, calendar));
            m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.CLEAN_GLOBAL_OBJ_ID), m_appointment.GlobalObjId);
            m_message.SetProperty(globalIdNameMap.GetMappedTag(OutlookGlobalIdNamesProps.LID_OWNER_CRITICAL_CHANGE), m_appointment.CreationDate);

            NamedPropMap calendarNameMap = NamedPropMap.Create(m_folder, OutlookPropSets.Calendar, typeof(OutlookCalendarNamedProps));
            m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.BUSY_STATUS), (int)AppointmentBusyStatus.Free);
            m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.INTENDED_BUSY_STATUS), (int)AppointmentBusyStatus.Free);
            m_message.SetProperty(calendarNameMap.GetMappedTag(OutlookCalendarNamedProps.RESPONSE_STATUS), (int)ResponseStatus.NotResponded);
            
        }

        /// <summary>
        /// Extracts the GlobalObjID for the exception item. The MSGFLAG_ASSOCIATED flag in Attachment::MAPIProps, causes outlook
        /// to interpret the attachment as calendar exception in recurring calendar item.
        /// </summary>
        string GetExceptionGlobalObjID(string uid, iCalendar calendar)
        {
            // extract original occurrence date from event id.
            PDIDateTime eventId = calendar.Events[0].RecurrenceId;
            // Date is used only for the validity check below. The date put into the id comes from
            // converting the full RecurrenceId with TimeZones[0].
            DateTime date = eventId.Date;

            // An unset RECURRENCE-ID is only logged, and encoding continues with whatever the
            // conversion yields.
            if (date <= DateTime.MinValue)
            {
                s_logger.Error("DevBiz event RecurrenceID is invalid. It must contain the original occurrence datetime so we can set GlobalObjID properly");
            }
            
            // place the original occurrence date into the outlook UID.
            string globalObjID = string.Empty;
            // The id must hold eight '0' characters starting at index 32, otherwise
            // ArgumentException is thrown. An id shorter than 32 characters makes string.Compare
            // throw ArgumentOutOfRangeException instead.
            if (string.Compare(uid, 32, "00000000", 0, 8) == 0)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(uid);

                DateTime origDateTime = AppointmentInfo.ToDateTimeUtc(calendar.TimeZones[0], eventId);
                // Year, month and day become 4, 2 and 2 upper-case hex digits, filling exactly the
                // eight placeholder characters. For example, month 12 and day 31 become 0C and 1F.
                string dateStrLocal = origDateTime.Year.ToString("X4") + origDateTime.Month.ToString("X2") + origDateTime.Day.ToString("X2");

                // The replacement is limited to characters 32 to 39, so other runs of zeros in the
                // id are left alone.
                stringBuilder.Replace("00000000", dateStrLocal, 32, 8);
                globalObjID=  stringBuilder.ToString();
            }
            else
            {
                s_logger.Error("Incorrect global object ID blob, unable to locate the position where we can place original datetime in the blob - UID = " + uid);
                throw new ArgumentException("Incorrect global object ID blob - UID = " + uid);
            }
            return globalObjID;           
        }

        /// <summary>
        /// Places the date at the same position as the calendar overload, but takes year, month and
        /// day straight from the given value, with no time-zone conversion.
        /// </summary>
        string GetExceptionGlobalObjID(string uid, DateTime originalDateTime)
        {
            // Only logged: DateTime.MinValue would still be encoded, as 00010101.
            if (originalDateTime <= DateTime.MinValue)
            {
                s_logger.Error("Original date time is invalid. It must contain the original occurrence datetime so we can set GlobalObjID properly");
            }

            string globalObjID = string.Empty;
            if (string.Compare(uid, 32, "00000000", 0, 8) == 0)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(uid);

                string dateStrLocal = originalDateTime.Year.ToString("X4") +
                    originalDateTime.Month.ToString("X2") +
                    originalDateTime.Day.ToString("X2");

                stringBuilder.Replace("00000000", dateStrLocal, 32, 8);
                globalObjID = stringBuilder.ToString();
            }
            else
            {
                s_logger.Error("Incorrect global object ID blob, unable to locate the position where we can place original datetime in the blob - UID = " + uid);
                throw new ArgumentException("Incorrect global object ID blob - UID = " + uid);
            }
            return globalObjID;
        }

        /// <summary>
        /// Find the time zone matching the appointment.
        /// </summary>
        TimeZoneInfo GetTimeZoneInfo()
        {
            // first simple match based on display name. doesn not work when sender user-configured tz.
            TimeZoneInfo tzInfo = TimeZoneInfo.FromDisplayName(m_appointment.TimeZoneName);
            // The fallback matches on bias and on the daylight and standard transition month and
            // day. The result can still be null, and both callers check for that.
            if (tzInfo == null)
            {
                tzInfo = TimeZoneInfo.Find(
                    m_appointment.TimeZoneBias,
                    m_appointment.TimeZoneDaylightMonth,
                    m_appointment.TimeZoneDaylightDay,
                    m_appointment.TimeZoneStandardMonth,
                    m_appointment.TimeZoneStandardDay);
            }
            return tzInfo;
        }

        /// <summary>
        /// Extract timezone blob from appointment and calendar
        /// </summary>
        static byte[] GetTimeZoneData(TimeZoneInfo info)
        {
            // The encoder's BinaryWriter closes the MemoryStream when Write ends. ToArray still
            // works on a closed MemoryStream, so the bytes are read afterwards.
            byte[] result;
            TimeZoneEncoder encoder = new TimeZoneEncoder(info);
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Write(stream);
                result = stream.ToArray();
            }
            return result;
        }

        byte[] GetRecurrenceData(iCalendar calendar)
        {
            // Returns null when GetEncoder returns null or encoding throws. The exception is
            // logged as a warning and not rethrown, and the caller then writes the item as
            // non-recurring.
            byte[] result = null;
            // extract recurrence settings and convert to the blob.
            try
            {
                RecurrenceEncoder encoder = RecurrenceEncoder.GetEncoder(m_appointment, calendar);
                if (encoder != null)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        encoder.Write(stream);
                        result = stream.ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                s_logger.Warn("Error getting recurrence data.", e);
            }
            return result;
        }

        /// <summary>
        /// Serializes a TimeZoneInfo with BinaryWriter in this order: bias, standard bias, daylight
        /// bias, a zero short, the standard date, another zero short, then the daylight date.
        /// </summary>
        class TimeZoneEncoder
        {
            /// <summary>
            /// Both constants are short, so each one writes two zero bytes.
            /// </summary>
            const short OFFSET12_VALUE = 0;
            const short OFFSET30_VALUE = 0;

            TimeZoneInfo m_info;

            public TimeZoneEncoder(TimeZoneInfo info)
            {
                m_info = info;
            }

            public void Write(Stream stream)
            {
                // The field order is fixed. Changing it changes the blob stored in TIMEZONE_DATA
                // and in the three TIMEZONE_DEF properties.
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(m_info.Bias);
                    writer.Write(m_info.StandardBias);
                    writer.Write(m_info.DaylightBias);
                    writer.Write(OFFSET12_VALUE);
                    writer.Write(m_info.GetStandardDate());
                    writer.Write(OFFSET30_VALUE);
                    writer.Write(m_info.GetDaylightDate());
                }
            }
        }
    }
}
