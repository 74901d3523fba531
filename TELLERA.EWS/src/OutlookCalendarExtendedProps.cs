using System;
using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS
{
	/// <summary>
	/// Static identifiers for appointment named properties in the standard Appointment property
	/// set, each given by numeric id and MAPI type. The id and type must both match what the server
	/// stores, or a lookup returns no value.
	/// </summary>
	public class OutlookCalendarExtendedProps
	{
		/// <summary>
		/// Values of RECURRENCE_TYPE, as AppointmentInfo.RecurrenceType writes them.
		/// </summary>
		public enum RecurrenceType { NonRecurring = 0, Day = 1, Week = 2, Month = 3, Year = 4 }

		/// <summary>
		/// Location of the appointment or event.
		/// </summary>
		public static readonly ExtendedPropertyDefinition LOCATION = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8208, MapiPropertyType.String);
		/// <summary>
		/// All day event (all day {1}, else {0}).
		/// </summary>
		public static readonly ExtendedPropertyDefinition ALL_DAY_EVENT = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8215, MapiPropertyType.Boolean);
		/// <summary>
		/// Attendees in the meeting.
		/// </summary>
		public static readonly ExtendedPropertyDefinition ALL_ATTENDEES = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8238, MapiPropertyType.String);
		/// <summary>
		/// Is Recurring {1}, else {0}.
		/// </summary>
		public static readonly ExtendedPropertyDefinition IS_RECURRING = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8223, MapiPropertyType.Boolean);
		/// <summary>
		/// Recurrence Type.
		/// </summary>
		public static readonly ExtendedPropertyDefinition RECURRENCE_TYPE = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8231, MapiPropertyType.Integer);
		/// <summary>
		/// Recurrence Data.
		/// </summary>
		public static readonly ExtendedPropertyDefinition RECURRENCE_STATE_DATA = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8216, MapiPropertyType.Binary);
		/// <summary>
		/// Start date and time of the appointment.
		/// </summary>
		public static readonly ExtendedPropertyDefinition START = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x820d, MapiPropertyType.SystemTime);
		/// <summary>
		/// Scheduled end date and time of the appointment.
		/// </summary>
		public static readonly ExtendedPropertyDefinition END = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x820e, MapiPropertyType.SystemTime);
		/// <summary>
		/// Time Zone.
		/// </summary>
		public static readonly ExtendedPropertyDefinition TIMEZONE = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8234, MapiPropertyType.String);
		/// <summary>
		/// Time Zone Data.
		/// </summary>
		public static readonly ExtendedPropertyDefinition TIMEZONE_DATA = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8233, MapiPropertyType.Binary);
		/// <summary>
		/// Original date and time of the parent recurring calendar appointment.
		/// </summary>
		public static readonly ExtendedPropertyDefinition ORIGINAL_START = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8228, MapiPropertyType.SystemTime);
		/// <summary>
		/// Duration of the appointment.
		/// </summary>
		public static readonly ExtendedPropertyDefinition DURATION = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8213, MapiPropertyType.Integer);
		/// <summary>
		/// Modification counter for the calendar appointmentItem object.
		/// </summary>
		public static readonly ExtendedPropertyDefinition APPOINTMENT_SEQ_NUM = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8201, MapiPropertyType.Integer);
		/// <summary>
		/// Indicates whether the sender was invited to the appointment.
		/// </summary>
		public static readonly ExtendedPropertyDefinition F_INVITED = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8229, MapiPropertyType.Boolean);
		/// <summary>
		/// Inherit field values from the recurrence master {0}, modified {1}, deleted {2}.
		/// </summary>
		public static readonly ExtendedPropertyDefinition F_EXCEPTIONAL_BODY = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8206, MapiPropertyType.Boolean);
		/// <summary>
		/// Start date and time of the recurring calendar appointmentItem object.
		/// </summary>
		public static readonly ExtendedPropertyDefinition SERIES_START_TIME = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8235, MapiPropertyType.SystemTime);
		/// <summary>
		/// End date and time of the recurring calendar appointmentItem object.
		/// </summary>
		public static readonly ExtendedPropertyDefinition SERIES_END_TIME = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8236, MapiPropertyType.SystemTime);
		/// <summary>
		/// Single string containing the recipient's names of the meeting.
		/// </summary>
		public static readonly ExtendedPropertyDefinition TO_ATTENDEES_STRING = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x823b, MapiPropertyType.String);
		/// <summary>
		/// Start time of the region in which the timezone defined by TIMEZONE_DATA is correct.
		/// </summary>
		public static readonly ExtendedPropertyDefinition TIMEZONE_DEF_START_DISPLAY = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x825E, MapiPropertyType.Binary);
		/// <summary>
		/// End time of the region in which the timezone defined by TIMEZONE_DATA is correct.
		/// </summary>
		public static readonly ExtendedPropertyDefinition TIMEZONE_DEF_END_DISPLAY = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x825f, MapiPropertyType.Binary);
		/// <summary>
		/// Recurrence of the timezone defined by TIMEZONE_DATA.
		/// </summary>
		public static readonly ExtendedPropertyDefinition TIMEZONE_DEF_RECUR = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8260, MapiPropertyType.Binary);
		/// <summary>
		/// Values of this property are dependent on the message store that the calendar and auto-calendar messages belong to. Auto-calendar message are generated for a user by a mailbox process; it is an informational message that informs the user of a conflict or a change in the status of a meeting message.
		/// </summary>
		public static readonly ExtendedPropertyDefinition APPOINTMENT_COLOR = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8214, MapiPropertyType.Integer);
		/// <summary>
		/// Indicates the scheduling status (accepted, declined, and so on) of the attendee whose information is stored in the message (usually the sender of the message).
		/// </summary>
		public static readonly ExtendedPropertyDefinition RESPONSE_STATUS = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8218, MapiPropertyType.Integer);
		/// <summary>
		/// A bit mask. If set to 0x00000001, the outbound scheduling transport component (SMTP) adds the X-OPTIONAL header to the FYI message being sent. If this flag is not set, X-REQUIRED is the default. The inbound scheduling transport component uses this header to identify the recipients who need to respond when a meeting request is received.
		/// </summary>
		public static readonly ExtendedPropertyDefinition AUX_FLAGS = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8207, MapiPropertyType.Integer);
		/// <summary>
		/// Indicates whether the receiver should highlight changes when displaying the meeting request. It is set by the meeting organizer when an existing meeting is updated. Possible values include: Yes, No, and Not Specified (the default value).
		/// </summary>
		public static readonly ExtendedPropertyDefinition CHANGE_HIGHLIGHT = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8204, MapiPropertyType.Integer);
		/// <summary>
		/// Set to 1 if proposing a new meeting time is not permitted, else {0}.
		/// </summary>
		public static readonly ExtendedPropertyDefinition APPOINTMENT_NOTALLOW_PROPOSE = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x825a, MapiPropertyType.Boolean);
		/// <summary>
		/// Set to 1 if a counter proposal is present, else {0}.
		/// </summary>
		public static readonly ExtendedPropertyDefinition APPOINTMENT_COUNTER_PROPOSAL = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8257, MapiPropertyType.Boolean);
		/// <summary>
		/// Start time proposed by recipient.
		/// </summary>
		public static readonly ExtendedPropertyDefinition APPT_COUNTER_PROPOSAL_START = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8250, MapiPropertyType.SystemTime);
		/// <summary>
		/// End time proposed by recipient.
		/// </summary>
		public static readonly ExtendedPropertyDefinition APPT_COUNTER_PROPOSAL_END = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8251, MapiPropertyType.SystemTime);
		/// <summary>
		/// Proposed duration.
		/// </summary>
		public static readonly ExtendedPropertyDefinition APPT_COUNTER_PROPOSAL_DURATION = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8256, MapiPropertyType.Integer);
		/// <summary>
		/// This property stores the sequence number of the last change for this appointment.
		/// </summary>
		public static readonly ExtendedPropertyDefinition APPT_LAST_SEQ = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8203, MapiPropertyType.Integer);
		/// <summary>
		/// This property stores the time when the appointment was last sent.
		/// </summary>
		public static readonly ExtendedPropertyDefinition APPT_SEQ_TIME = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8202, MapiPropertyType.SystemTime);
	}
}
