/*
 * Writes meeting and appointment properties onto an Exchange EmailMessage from an iCalendar
 * stream, so the message carries the MAPI and calendar extended properties a mail client reads as
 * a meeting item. Import parses the stream, builds an AppointmentInfo from it and picks one path
 * by appointment type: occurrence requests, replies and cancellations get a per-occurrence global
 * object ID, while other items run four import steps in a fixed order. Every property write goes
 * through the nested EmailMessageWrapper, and the steps share three instance fields: the wrapped
 * message, the parsed appointment and the recovery flag that gates reminder and global ID
 * properties. The nested TimeZoneEncoder and RecurrenceEncoder turn time zone and recurrence data
 * into byte arrays stored as binary properties.
 */
using System;
using System.Text;
using System.IO;
using devBiz.Groupware;
using Microsoft.Exchange.WebServices.Data;
using TELLERA.Components.Utils;
using TELLERA.Components.Synchronization.Mailbox.Exchange;
using log4net;
using TimeZoneInfo = TELLERA.Components.Utils.TimeZoneInfo;


namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// Holds the state for one import; a fresh instance is built per call to Import, so fields
    /// never carry over between messages.
    /// </summary>
    sealed class AppointmentImporter
    {

        /// <summary>
        /// Shared logger; unknown methods, reply summaries and bad global IDs are logged here
        /// instead of stopping the import, except where an exception is thrown.
        /// </summary>
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(AppointmentImporter));

        /// <summary>
        /// These class strings are written to PR_MESSAGE_CLASS; the reply classes are chosen from
        /// the event summary prefix, and a NEW TIME PROPOSED reply reuses the tentative class
        /// because no separate class is defined here.
        /// </summary>
        private const string MESSAGE_CLASS_MESSAGE_REQUEST = "IPM.Schedule.Meeting.Request";
        private const string MESSAGE_CLASS_MESSAGE_CANCELLED = "IPM.Schedule.Meeting.Canceled";
        private const string MESSAGE_CLASS_MESSAGE_RESPONSE_ACCEPTED = "IPM.Schedule.Meeting.Resp.Pos";
        private const string MESSAGE_CLASS_MESSAGE_RESPONSE_TENTATIVE = "IPM.Schedule.Meeting.Resp.Tent";
        private const string MESSAGE_CLASS_MESSAGE_RESPONSE_DECLINED = "IPM.Schedule.Meeting.Resp.Neg";
        /// <summary>
        /// Used only for APPT_MESSAGE_CLASS on occurrence requests, naming the class of the
        /// calendar item the request refers to.
        /// </summary>
        private const string APPOINTMENT_MESSAGE_CLASS = "IPM.Appointment";

        //'ical method
        private const string CALENDAR_METHOD_REQUEST = "REQUEST";
        /// <summary>
        /// The iCalendar METHOD value is upper-cased before it is compared with these, so the
        /// constants must stay upper-case to match.
        /// </summary>
        private const string CALENDAR_METHOD_REPLY = "REPLY";
        private const string CALENDAR_METHOD_CANCELLED = "CANCEL";

        //'used in the reply to tell the accept/change/decline
        private const string MEETING_RESPONSE_ACCEPTED = "ACCEPTED:";
        /// <summary>
        /// This prefix and its neighbours are matched with StartsWith against the upper-cased
        /// summary of the first event, so they must stay upper-case and the trailing colon is part
        /// of the match.
        /// </summary>
        private const string MEETING_RESPONSE_TENTATIVE = "TENTATIVE:";
        private const string MEETING_RESPONSE_DECLINED = "DECLINED:";
        private const string MEETING_RESPONSE_NEWTIMEPROPOSED = "NEW TIME PROPOSED:";

        // Required for Appointment Import
        private EmailMessageWrapper m_message;
        /// <summary>
        /// Parsed from the same iCalendar that the import methods receive, so its times, IDs and
        /// time zone fields describe the first event in that calendar.
        /// </summary>
        private AppointmentInfo     m_appointment;
        /// <summary>
        /// When false, reminder properties and, for plain items, the global object ID properties
        /// are not written at all.
        /// </summary>
        private bool                m_recoveringMessage;

        #region Constructor for Appointment Import
        /// <summary>
        /// Private because Import is the only entry point; the raw message is wrapped once here so
        /// all writes share one path.
        /// </summary>
        private AppointmentImporter(EmailMessage message, AppointmentInfo appointment, bool recoveringMessage)
        {
            m_message           = new EmailMessageWrapper(message);
            m_appointment       = appointment;
            m_recoveringMessage = recoveringMessage;
        }

        #endregion Constructor for Appointment Import


        /// <summary>
        /// Throws ArgumentNullException for a null stream or message before reading anything; the
        /// calendar is loaded fully before any property is written. An unrecognised type is only
        /// logged, and the message is then left without any property set.
        /// </summary>
        public static void Import(Stream stream, EmailMessage message, bool recoveringMessage)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            iCalendar calendar = new iCalendar();
            calendar.Load(stream);

            AppointmentInfo       appt        = new AppointmentInfo(calendar);
            AppointmentImporter   importer    = new AppointmentImporter(message, appt, recoveringMessage);

            switch (appt.AppointmentType)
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
                // Order matters here: the MAPI step sets the message class first, and the calendar
                // step may overwrite the TIMEZONE name it wrote itself once a time zone is
                // resolved.
                case AppointmentTypeEnum.Others:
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
        /// Maps the iCalendar METHOD to a meeting message class, then copies start, end,
        /// last-modified time and body. Any unknown method falls back to a meeting request with a
        /// response requested, so the message is still imported.
        /// </summary>
        private void ImportMapiProperties(iCalendar calendar)
        {
            string icalMethod = calendar.Method.Value.ToUpper();

            switch (icalMethod)
            {
                case CALENDAR_METHOD_REQUEST:
                    m_message.SetExtendedProperty(ExtendedProperties.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_REQUEST);
                    m_message.SetExtendedProperty(ExtendedProperties.PR_RESPONSE_REQUESTED, true);
                    break;

                case CALENDAR_METHOD_REPLY:
                    // An empty or missing event list cannot reveal the response, so the reply
                    // falls back to the accepted class, as with an unrecognised summary.
                    if (calendar.Events != null && calendar.Events.Length > 0)
                    {
                        // Example: a summary of "Tentative: Weekly sync" becomes "TENTATIVE:
                        // WEEKLY SYNC" and selects the tentative class.
                        String eventSummary = calendar.Events[0].Summary.ToString().ToUpper();
                        if (eventSummary.StartsWith(MEETING_RESPONSE_ACCEPTED))
                        {
                            m_message.SetExtendedProperty(ExtendedProperties.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_RESPONSE_ACCEPTED);
                        }
                        else if (eventSummary.StartsWith(MEETING_RESPONSE_TENTATIVE))
                        {
                            m_message.SetExtendedProperty(ExtendedProperties.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_RESPONSE_TENTATIVE);
                        }
                        else if (eventSummary.StartsWith(MEETING_RESPONSE_DECLINED))
                        {
                            m_message.SetExtendedProperty(ExtendedProperties.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_RESPONSE_DECLINED);
                        }
                        else if (eventSummary.StartsWith(MEETING_RESPONSE_NEWTIMEPROPOSED))
                        {
                            m_message.SetExtendedProperty(ExtendedProperties.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_RESPONSE_TENTATIVE);
                        }
                        else
                        {
                            s_logger.Error("Unknown meeting response status: " + calendar.Events[0].Summary.ToString() + ", default it to Accept message response");
                            m_message.SetExtendedProperty(ExtendedProperties.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_RESPONSE_ACCEPTED);
                        }
                    }
                    else
                    {
                        s_logger.Error("Unable to find the meeting response status, default it to Accept message response");
                        m_message.SetExtendedProperty(ExtendedProperties.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_RESPONSE_ACCEPTED);
                    }
                    break;

                case CALENDAR_METHOD_CANCELLED:
                    m_message.SetExtendedProperty(ExtendedProperties.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_CANCELLED);
                    m_message.SetExtendedProperty(ExtendedProperties.PR_RESPONSE_REQUESTED, true);
                    break;

                default:
                    s_logger.Error("Unknown Appointment Message Class in the Calendar: " + icalMethod + ". The message is recovered as meeting request");
                    m_message.SetExtendedProperty(ExtendedProperties.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_REQUEST);
                    m_message.SetExtendedProperty(ExtendedProperties.PR_RESPONSE_REQUESTED, true);
                    break;
            }

            // Start and end use the appointment's UTC values, so the stored dates do not depend on
            // the time zone named in the calendar.
            m_message.SetExtendedProperty(ExtendedProperties.PR_END_DATE,               m_appointment.EndTimeUtc);
            m_message.SetExtendedProperty(ExtendedProperties.PR_LAST_MODIFICATION_TIME, m_appointment.LastModifiedTimeUtc);
            m_message.SetExtendedProperty(ExtendedProperties.PR_START_DATE,             m_appointment.StartTimeUtc);

            // An empty description leaves any existing body untouched instead of overwriting it
            // with an empty string.
            if (!String.IsNullOrEmpty(m_appointment.Description))
            {
                m_message.SetExtendedProperty(ExtendedProperties.PR_BODY, m_appointment.Description);
            }
        }

        /// <summary>
        /// Writes the series identifiers only when recovering a message; GLOBAL_OBJ_ID and
        /// CLEAN_GLOBAL_OBJ_ID get the same unmodified value here, unlike the occurrence paths
        /// where GLOBAL_OBJ_ID carries the occurrence date.
        /// </summary>
        private void ImportOutlookGlobalIdProperties(iCalendar calendar)
        {
            if (!m_recoveringMessage)
            {
                return;
            }

            m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.GLOBAL_OBJ_ID,          ConvertHelper.ConvertByteArray(m_appointment.GlobalObjId));
            m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.CLEAN_GLOBAL_OBJ_ID,    ConvertHelper.ConvertByteArray(m_appointment.GlobalObjId));
            m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.LID_OWNER_CRITICAL_CHANGE, m_appointment.CreationDate);

            if (calendar.Events.Length > 1)
            {
                // Outlook 2003 and above will query this property to determine if the meeting request is valid.
                // If the appointment is an recurring appointment, this property should be set. Otherwise Outlook
                // is not able to process the request properly.
                m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.MEETING_TYPE, 65536);
            }
        }

        /// <summary>
        /// Expects the calendar to contain at least one event, since the counter-proposal check
        /// reads the first event's summary without a guard. Duration is cast to whole minutes, so
        /// 90 seconds is stored as 1.
        /// </summary>
        private void ImportOutlookCalendarProperties(iCalendar calendar)
        {
            // Required for Outlook XP and above
            m_message.SetExtendedProperty(OutlookCalendarExtendedProps.ALL_ATTENDEES,   m_appointment.AllAttendees);
            m_message.SetExtendedProperty(OutlookCalendarExtendedProps.ALL_DAY_EVENT,   m_appointment.IsAllDay);
            m_message.SetExtendedProperty(OutlookCalendarExtendedProps.DURATION,        (int)m_appointment.Duration.TotalMinutes);
            m_message.SetExtendedProperty(OutlookCalendarExtendedProps.END,             m_appointment.EndTimeUtc);
            m_message.SetExtendedProperty(OutlookCalendarExtendedProps.IS_RECURRING,    m_appointment.IsRecurring);
            m_message.SetExtendedProperty(OutlookCalendarExtendedProps.LOCATION,        m_appointment.Location);
            m_message.SetExtendedProperty(OutlookCalendarExtendedProps.RECURRENCE_TYPE, m_appointment.RecurrenceType);
            m_message.SetExtendedProperty(OutlookCalendarExtendedProps.START,            m_appointment.StartTimeUtc);
            m_message.SetExtendedProperty(OutlookCalendarExtendedProps.TIMEZONE,        m_appointment.TimeZoneName);

            // Recurrence data is produced only for recurring appointments; on failure the flags
            // written just above are reset so the item is stored as a single appointment.
            if (m_appointment.IsRecurring)
            {
                byte[] recurData = GetRecurrenceData(calendar);
                if (recurData != null)
                {
                    m_message.SetExtendedProperty(OutlookCalendarExtendedProps.RECURRENCE_STATE_DATA, recurData);

                    // The time zone is resolved only when recurrence data exists, and its display
                    // name replaces the TIMEZONE value written above when the two differ.
                    TimeZoneInfo info = GetTimeZoneInfo();
                    if (info != null)
                    {
                        if (!info.DisplayName.Equals(m_appointment.TimeZoneName))
                        {
                            m_message.SetExtendedProperty(OutlookCalendarExtendedProps.TIMEZONE, info.DisplayName);
                        }

                        byte[] tzData = GetTimeZoneData(info);
                        m_message.SetExtendedProperty(OutlookCalendarExtendedProps.TIMEZONE_DATA, tzData);
                    }
                    else
                    {
                        s_logger.Warn("Failed to determine time zone information from calendar information.");
                    }

                }
                else
                {
                    // These overwrite the IS_RECURRING and RECURRENCE_TYPE values set earlier in
                    // this method, keeping the flags consistent with the missing recurrence blob.
                    m_message.SetExtendedProperty(OutlookCalendarExtendedProps.IS_RECURRING,    false);
                    m_message.SetExtendedProperty(OutlookCalendarExtendedProps.RECURRENCE_TYPE, 0);
                    s_logger.WarnFormat("Failed to extract recurrence data. Recurrence rule raw value: '{0}'", m_appointment.RecurrenceRule.RawValue);
                }

                // The sequence number is written only on the recurring path; non-recurring items
                // keep whatever sequence the message already has.
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.APPOINTMENT_SEQ_NUM,   calendar.Events[0].Sequence.IntValue);
            }
            // Check if the request has a new time proposed
            String eventSummary = calendar.Events[0].Summary.ToString().ToUpper();
            if (eventSummary.StartsWith(MEETING_RESPONSE_NEWTIMEPROPOSED))
            {
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.APPOINTMENT_COUNTER_PROPOSAL, true);
            }
        }

        /// <summary>
        /// Writes the common start and end; reminder properties follow only when recovering, and
        /// the minute count only when a reminder is set, so a 15-minute reminder is stored as 15.
        /// </summary>
        private void ImportOutlookCalendar2Properties()
        {
            // Required for Outlook 2003 and above
            m_message.SetExtendedProperty(OutlookCommonExtendedProps.COMMON_END, m_appointment.EndTimeUtc);

            if (m_recoveringMessage)
            {
                m_message.SetExtendedProperty(OutlookCommonExtendedProps.REMINDER_SET, m_appointment.IsReminderSet);
            }

            m_message.SetExtendedProperty(OutlookCommonExtendedProps.COMMON_START, m_appointment.StartTimeUtc);

            if (m_appointment.IsReminderSet && m_recoveringMessage)
            {
                m_message.SetExtendedProperty(OutlookCommonExtendedProps.REMINDER_MINUTES_BEFORE_START, (int)m_appointment.ReminderBeforeStart.TotalMinutes);
            }
        }

        /// <summary>
        /// Builds a standalone meeting request for one occurrence: the item itself is marked
        /// non-recurring with series start and end equal to the occurrence, while the LID flags
        /// mark it as an exception of a recurring series. Any failure is logged and rethrown
        /// unchanged, so the caller still sees the original exception and stack trace.
        /// </summary>
        private void ImportOccurenceRequest(iCalendar calendar)
        {
            // Occurrence message build uses exactly the same as if we do the export, it doesn't look at the "Recurrent event"
            // or not, but calculate the individual occurrence start time and the end time based on the recurring rules set.

            try
            {
                DateTime eventDateTimeInUTC = m_appointment.StartTimeUtc;
                DateTime endDateTimeInUTC   = m_appointment.EndTimeUtc;

                s_logger.Debug("Start processing occurrence request - " + calendar.Events[0].Summary +
                                  ",  Occurrence start time in UTC : " + eventDateTimeInUTC);

                m_message.SetExtendedProperty(ExtendedProperties.PR_MESSAGE_CLASS, MESSAGE_CLASS_MESSAGE_REQUEST);
                m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.BUSY_STATUS, 1);
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.APPOINTMENT_COLOR, 0);
                m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.INTENDED_BUSY_STATUS, 2);
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.LOCATION, m_appointment.Location);
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.IS_RECURRING, false);
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.START, eventDateTimeInUTC);
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.END, endDateTimeInUTC);

                // Time zone blobs are optional here; if no zone can be resolved the three
                // definitions are simply not written and the import continues.
                TimeZoneInfo info = GetTimeZoneInfo();
                if (info != null)
                {
                    byte[] tmData = GetTimeZoneData(info);
                    m_message.SetExtendedProperty(OutlookCalendarExtendedProps.TIMEZONE_DEF_START_DISPLAY, tmData);
                    m_message.SetExtendedProperty(OutlookCalendarExtendedProps.TIMEZONE_DEF_END_DISPLAY, tmData);
                    m_message.SetExtendedProperty(OutlookCalendarExtendedProps.TIMEZONE_DEF_RECUR, tmData);
                }

                // only store duration for single instance appointments, outlook stores the total duration
                // of series in SeriesLength extended property type. Storing this property of an occurrence meeting
                // is wrong
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.DURATION, (int)m_appointment.Duration.TotalMinutes);
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.AUX_FLAGS, 0);
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.ALL_DAY_EVENT, m_appointment.IsAllDay);
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.RESPONSE_STATUS, 5);

                //'modify http://support.microsoft.com/kb/827182 and http://support.microsoft.com/kb/209023
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.APPOINTMENT_NOTALLOW_PROPOSE, false);

                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.RECURRENCE_TYPE, m_appointment.RecurrenceType);
                // Series start and end equal the occurrence's own start and end, so the exception
                // reads as a one-instance series.
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.SERIES_START_TIME, eventDateTimeInUTC);
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.SERIES_END_TIME, endDateTimeInUTC);
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.APPOINTMENT_SEQ_NUM, calendar.Events[0].Sequence.IntValue);
                if (m_recoveringMessage)
                {
                    m_message.SetExtendedProperty(OutlookCommonExtendedProps.REMINDER_SET, m_appointment.IsReminderSet);
                }

                if (m_appointment.IsReminderSet && m_recoveringMessage)
                {
                    m_message.SetExtendedProperty(OutlookCommonExtendedProps.REMINDER_MINUTES_BEFORE_START, (int)m_appointment.ReminderBeforeStart.TotalMinutes);
                }

                m_message.SetExtendedProperty(OutlookCommonExtendedProps.COMMON_START, eventDateTimeInUTC);
                m_message.SetExtendedProperty(OutlookCommonExtendedProps.COMMON_END, endDateTimeInUTC);

                // Store the global ID inside of the exception message, note the GlobalAppointmentID must be
                // different from the original one, UID might be duplicated.
                m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.GLOBAL_OBJ_ID, ConvertHelper.ConvertByteArray(GetExceptionGlobalObjID(m_appointment.GlobalObjId, calendar)));
                m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.CLEAN_GLOBAL_OBJ_ID, ConvertHelper.ConvertByteArray(m_appointment.GlobalObjId));
                m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.APPT_MESSAGE_CLASS, APPOINTMENT_MESSAGE_CLASS);
                m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.LID_WHERE, m_appointment.Location);
                m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.LID_IS_RECURRING, true);     // We are processing occurrence message so it is Recurring
                m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.LID_IS_EXCEPTION, true);     // We are processing occurrence message so it is always an exception
                m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.CALENDAR_TYPE, 1);     // Default Gregorian
                m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.LID_OWNER_CRITICAL_CHANGE, m_appointment.CreationDate);
                m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.MEETING_TYPE, 65536);
                m_message.SetExtendedProperty(ExtendedProperties.PR_RESPONSE_REQUESTED, true);     // Outlook queries this property to determine if a meeting request
                                                                                                     // is valid
                m_message.SetExtendedProperty(ExtendedProperties.PR_START_DATE, eventDateTimeInUTC);
                m_message.SetExtendedProperty(ExtendedProperties.PR_END_DATE, endDateTimeInUTC);

                if (!String.IsNullOrEmpty(m_appointment.Description))
                {
                    m_message.SetExtendedProperty(ExtendedProperties.PR_BODY, m_appointment.Description);
                }

                s_logger.Debug("Finish processing occurrence request " + calendar.Events[0].Summary + ", Occurrence start time in UTC : " + eventDateTimeInUTC);
            }
            catch (Exception ex)
            {
                s_logger.Error("Unable to import occurrence request", ex);
                throw;
            }
        }

        /// <summary>
        /// Reuses the MAPI and common-time steps, then replaces the global ID with the
        /// occurrence-specific one, which needs both an event and a time zone in the calendar.
        /// </summary>
        private void ImportOccurrenceReply(iCalendar calendar)
        {
            ImportMapiProperties(calendar);
            ImportOutlookCalendar2Properties();

            // The exception ID is derived from the RecurrenceId, so it points at the original
            // occurrence even when the reply's start differs.
            m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.GLOBAL_OBJ_ID,          ConvertHelper.ConvertByteArray(GetExceptionGlobalObjID(m_appointment.GlobalObjId, calendar)));
            m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.CLEAN_GLOBAL_OBJ_ID,    ConvertHelper.ConvertByteArray(m_appointment.GlobalObjId));
            m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.LID_OWNER_CRITICAL_CHANGE, m_appointment.CreationDate);

            // Check if the request has a new time proposed
            String eventSummary = calendar.Events[0].Summary.ToString().ToUpper();
            if (eventSummary.StartsWith(MEETING_RESPONSE_NEWTIMEPROPOSED))
            {
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.APPOINTMENT_COUNTER_PROPOSAL, true);
                // The proposal start is the RecurrenceId converted to UTC through the first time
                // zone; the end adds the appointment's duration, so a 45-minute meeting gives an
                // end 45 minutes later and a stored duration of 45.
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.APPT_COUNTER_PROPOSAL_START, AppointmentInfo.ToDateTimeUtc(calendar.TimeZones[0], calendar.Events[0].RecurrenceId));
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.APPT_COUNTER_PROPOSAL_END, AppointmentInfo.ToDateTimeUtc(calendar.TimeZones[0], calendar.Events[0].RecurrenceId).AddMinutes(m_appointment.Duration.TotalMinutes));
                m_message.SetExtendedProperty(OutlookCalendarExtendedProps.APPT_COUNTER_PROPOSAL_DURATION, (int)m_appointment.Duration.TotalMinutes);
            }
        }

        /// <summary>
        /// Marks a single cancelled occurrence: the message class comes from the MAPI step, the
        /// global ID points at the cancelled date, and both busy statuses are set to zero.
        /// </summary>
        private void ImportOccurrenceCancellation(iCalendar calendar)
        {
            ImportMapiProperties(calendar);

            // Store the global ID inside of the exception message, note the GlobalAppointmentID must be
            // different from the original one, UID might be duplicated.
            m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.GLOBAL_OBJ_ID,          ConvertHelper.ConvertByteArray(GetExceptionGlobalObjID(m_appointment.GlobalObjId, calendar)));
            m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.CLEAN_GLOBAL_OBJ_ID,    ConvertHelper.ConvertByteArray(m_appointment.GlobalObjId));
            m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.LID_OWNER_CRITICAL_CHANGE, m_appointment.CreationDate);

            // Busy and free status
            m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.BUSY_STATUS, 0);
            m_message.SetExtendedProperty(OutlookGlobalIdExtendedProps.INTENDED_BUSY_STATUS, 0);

            m_message.SetExtendedProperty(OutlookCalendarExtendedProps.RESPONSE_STATUS, 5);
        }

        /// <summary>
        /// Requires a hex-encoded ID whose eight characters starting at index 32 are all zeros;
        /// those eight are replaced by the occurrence's UTC year in four hex digits and month and
        /// day in two each. A year of 2024 formats as 07E8 and a month of 12 as 0C. Any other ID
        /// throws ArgumentException.
        /// </summary>
        private String GetExceptionGlobalObjID(String uid, iCalendar calendar)
        {
            PDIDateTime origDateTime = calendar.Events[0].RecurrenceId;

            // An unset RecurrenceId is only logged here; the conversion and formatting below still
            // run with whatever value it holds.
            if (origDateTime.Date <= DateTime.MinValue)
            {
                s_logger.Error("DevBiz event RecurrenceID is invalid. It must contain the original occurrence datetime so we can set GlobalObjID properly");
            }

            String result = String.Empty;

            //  The GlobalObjID must be different for a recurring meeting exception. The UID can be the same for a recurring
            // meeting series and its exceptions, Outlook relies on different GlobalObjID to differenciate the meeting exceptions
            // therefore we have to modify the GlobalObjIDs on the fly when we set it
            if (String.Compare(uid, 32, "00000000", 0, 8) == 0)
            {
                StringBuilder idReplaced = new StringBuilder();
                idReplaced.Append(uid);
                // The date is taken in UTC after conversion through the calendar's first time
                // zone, so a local time near midnight can produce the neighbouring day.
                DateTime origDateTimeUtc = AppointmentInfo.ToDateTimeUtc(calendar.TimeZones[0], origDateTime);
                String idPart = String.Format("{0:X4}{1:X2}{2:X2}", origDateTimeUtc.Year, origDateTimeUtc.Month, origDateTimeUtc.Day);
                // This Replace overload only searches the eight characters starting at 32, so zero
                // runs elsewhere in the ID stay unchanged.
                idReplaced.Replace("00000000", idPart, 32, 8);

                result = idReplaced.ToString();
            }
            else
            {
                s_logger.Error("Incorrect global object ID blob, unable to locate the position where we can place original datetime in the blob - UID = " + uid);
                throw new ArgumentException("Incorrect global object ID blob - UID = " + uid);
            }

            return result;
        }

        /// <summary>
        /// Same as the overload above, but the caller supplies the original occurrence time.
        /// </summary>
        private String GetExceptionGlobalObjID(String uid, DateTime originalDateTime)
        {
            if (originalDateTime <= DateTime.MinValue)
            {
                s_logger.Error("Original date time is invalid. It must contain the original occurrence datetime so we can set GlobalObjID properly");
            }

            String result = String.Empty;

            //  The GlobalObjID must be different for a recurring meeting exception. The UID can be the same for a recurring
            // meeting series and its exceptions, Outlook relies on different GlobalObjID to differenciate the meeting exceptions
            // therefore we have to modify the GlobalObjIDs on the fly when we set it
            if (String.Compare(uid, 32, "00000000", 0, 8) == 0)
            {
                StringBuilder idReplaced = new StringBuilder();
                idReplaced.Append(uid);
                String idPart = String.Format("{0:X4}{1:X2}{2:X2}", originalDateTime.Year, originalDateTime.Month, originalDateTime.Day);
                idReplaced.Replace("00000000", idPart, 32, 8);

                result = idReplaced.ToString();
            }
            else
            {
                s_logger.Error("Incorrect global object ID blob, unable to locate the position where we can place original datetime in the blob - UID = " + uid);
                throw new ArgumentException("Incorrect global object ID blob - UID = " + uid);
            }

            return result;
        }

        /// <summary>
        /// Looks the zone up by display name first and only falls back to matching bias and
        /// daylight transition month and day when that fails; the result can still be null, which
        /// every caller checks.
        /// </summary>
        private TimeZoneInfo GetTimeZoneInfo()
        {
            TimeZoneInfo info = TimeZoneInfo.FromDisplayName(m_appointment.TimeZoneName);
            if (info == null)
            {
                info = TimeZoneInfo.Find(m_appointment.TimeZoneBias,
                    m_appointment.TimeZoneDaylightMonth,
                    m_appointment.TimeZoneDaylightDay,
                    m_appointment.TimeZoneStandardMonth,
                    m_appointment.TimeZoneStandardDay);
            }

            return info;
        }

        /// <summary>
        /// The encoder's BinaryWriter closes the MemoryStream when it finishes, and ToArray still
        /// returns the written bytes after the stream is closed.
        /// </summary>
        private static byte[] GetTimeZoneData(TimeZoneInfo info)
        {
            byte[] value;
            TimeZoneEncoder encoder = new TimeZoneEncoder(info);
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Write(stream);
                value = stream.ToArray();
            }

            return value;
        }

        /// <summary>
        /// Returns null both when no encoder fits the appointment and when encoding throws; the
        /// exception is logged as a warning and not rethrown, so the caller can fall back to a
        /// non-recurring item.
        /// </summary>
        private byte[] GetRecurrenceData(iCalendar calendar)
        {
            byte[] value = null;
            try
            {
                RecurrenceEncoder encoder = RecurrenceEncoder.GetEncoder(m_appointment, calendar);

                if (encoder != null)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        encoder.Write(stream);
                        value = stream.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                s_logger.Warn("Error getting recurrence data.", ex);
            }

            return value;
        }
        /// <summary>
        /// Single funnel for property writes, so all import steps use the same ItemExtension helper
        /// on the same message.
        /// </summary>
        private class EmailMessageWrapper
        {

            private readonly EmailMessage _message;
            public EmailMessageWrapper(EmailMessage message)
            {

                _message            = message;
            }
            public void SetExtendedProperty(ExtendedPropertyDefinition property, object value)
            {
                ItemExtension.SafelySetExtendedProperty(_message, property, value);
            }

        }

        /// <summary>
        /// Serialises a time zone into a fixed binary layout; the write order in Write defines the
        /// blob, so reordering or changing a field's type changes what readers decode.
        /// </summary>
        private class TimeZoneEncoder
        {
            // first guessing the value to by 12:00 No real clue what this is used for
            // vTimeZone doesn't define this value
            private const short OFFSET12_VALUE = 0;

            // first guessing the value to by 30:00 Could be the time to switch high DST high period
            private const short OFFSET30_VALUE = 0;

            private TimeZoneInfo m_info;

            public TimeZoneEncoder(TimeZoneInfo info)
            {
                m_info = info;
            }

            /// <summary>
            /// Writes with BinaryWriter in little-endian order: the three biases, a zero short, the
            /// standard transition, another zero short, then the daylight transition. Disposing the
            /// writer also closes the stream, so the caller must not write to it afterwards.
            /// </summary>
            public void Write(Stream stream)
            {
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
