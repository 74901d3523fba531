/*
 * Gathers numeric constants for MAPI property access in the Exchange mailbox code: named-property
 * IDs for global object, common, calendar and contact items, relational operators for
 * restrictions, recipient kinds and table sort orders, plus a delegate for showing a message to
 * the user. Each property enum uses UInt32 as its underlying type, so a member casts straight to
 * an unsigned 32-bit ID. The types hold no state and do not call one another; they only give names
 * to values.
 */
using System;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{

    # region MAPI enums

    /// <summary>
    /// The icon parameter is the Windows Forms MessageBoxIcon type, so any code that declares or
    /// invokes this delegate needs System.Windows.Forms referenced.
    /// </summary>
    public delegate void NotifyUserDelegate(string message, string title, System.Windows.Forms.MessageBoxIcon icon);

    /// <summary>
    /// These IDs stay below 0x30, unlike the 0x8000-range IDs in the enums below, and members mix
    /// hex and decimal: CALENDAR_TYPE 28 is 0x001C and LID_WHERE 2 is 0x0002.
    /// </summary>
    internal enum OutlookGlobalIdProps : UInt32
    {
        GLOBAL_OBJ_ID = 0x0003,
        CLEAN_GLOBAL_OBJ_ID = 0x0023, //35
        LID_OWNER_CRITICAL_CHANGE = 0x001A, //PidLidOwnerCriticalChange
        LID_IS_EXCEPTION = 0x000A, //PidLidIsException
        MEETING_TYPE = 0x0026,
        APPT_MESSAGE_CLASS = 0x0024,
        LID_IS_RECURRING = 0x0005,
        CALENDAR_TYPE = 28,
        LID_WHERE = 2,
    }


    /// <summary>
    /// Every ID here sits in the 0x8500 block, from 0x8501 up to 0x8530.
    /// </summary>
    internal enum OutlookCommonProps : UInt32
    {
        REMINDER_MINUTES_BEFORE_START = 0x8501,
        REMINDER_SET = 0x8503,
        FLAG_TEXT = 0x8530,
        COMMON_START = 0x8516, //PidLidCommonStart
        COMMON_END = 0x8517, //PidLidCommonEnd
        HIDE_ATTACHMENTS = 0x8514,
        REMINDER_TIME = 0x8502,
    }


    /// <summary>
    /// C# accepts duplicate values in an enum, so a mistyped ID here would compile silently and
    /// make two names read the same property.
    /// </summary>
    internal enum OutlookCalendarProps : UInt32
    {
        LOCATION = 0x8208, //PidLidLocation
        ALL_DAY_EVENT = 0x8215, //PidLidAppointmentSubType 'is all day'
        ALL_ATTENDEES = 0x8238, //PidLidAllAttendees
        IS_RECURRING = 0x8223, //PidLidRecurring
        RECURRENCE_TYPE = 0x8231, //PidLidRecurrenceType
        RECURRENCE_STATE_DATA = 0x8216, //PidLidRecurrenceStateData
        START = 0x820D, //PidLidAppointmentStartWhole
        END = 0x820E, //PidLidAppointmentEndWhole
        TIMEZONE = 0x8234, //PidLidTimeZone
        TIMEZONE_DATA = 0x8233, //PidLidTimeZoneData
        ORIGINAL_START = 0x8228,//PidLidExceptionReplaceTime
        DURATION = 0x8213, //PidLidAppointmentDuration
        BUSY_STATUS = 0x8205, //PidLidBusyStatus
        INTENDED_BUSY_STATUS = 0x8224, //PidLidIntendedBusyStatus
        APPOINTMENT_SEQ_NUM = 0x8201, //PidLidAppointmentSequenceNumber
        APPT_SEQ_TIME = 0x8202, //PidLidApptSequenceTime
        APPT_LAST_SEQ = 0x8203, //PidLidApptLastSequence
        F_INVITED = 0x8229, //PidLidFInvited
        F_EXCEPTIONAL_BODY = 0x8206, //PidLidFExceptionalBody
        SERIES_START_TIME = 0x8235, //PidLidRecurringStartDate
        SERIES_END_TIME = 0x8236, //PidLidRecurringEndDate
        TO_ATTENDEES_STRING = 0x823B, //PidLidToAttendeesString
        TIMEZONE_DEF_START_DISPLAY = 0x825E, //PidLidTimeZoneDefinitionStart
        TIMEZONE_DEF_END_DISPLAY = 0x825F, //PidLidTimeZoneDefinitionEnd
        TIMEZONE_DEF_RECUR = 0x8260, //PidLidTimeZoneDefinitionRecur

        APPOINTMENT_COLOR = 0x8214, // PidLidAppointmentColor
        RESPONSE_STATUS = 0x8218, // PidLidResponseStatus
        AUX_FLAGS = 0x8207, // PidLidAppointmentAuxiliaryFlags
        CHANGE_HIGHLIGHT = 0x8204, // Nicht gefunden

        // Since Exchange server version 2010 SP2
        APPOINTMENT_NOTALLOW_PROPOSE = 0x825A,//PidLidAppointmentNotAllowPropose
        APPOINTMENT_COUNTER_PROPOSAL = 0x8257,//PidLidAppointmentProposalNumber
        APPT_COUNTER_PROPOSAL_START = 0x8250, //PidLidAppointmentProposedStartWhole
        APPT_COUNTER_PROPOSAL_END = 0x8251,//PidLidAppointmentProposedEndWhole
        APPT_COUNTER_PROPOSAL_DURATION = 0x8256, //PidLidAppointmentProposedDuration
    }
    

    internal enum OutlookContactProps : UInt32
    {
        /// <summary>
        /// The three e-mail slots repeat with a stride of 0x10, each holding type, address and
        /// display name at consecutive IDs, for example EMAIL2_ADDRESS is 0x8083 + 0x10 = 0x8093.
        /// </summary>
        EMAIL1_ADDRESS_TYPE = 0x8082,
        EMAIL1_ADDRESS = 0x8083,
        EMAIL1_DISPLAY_NAME = 0x8084,
        EMAIL2_ADDRESS_TYPE = 0x8092,
        EMAIL2_ADDRESS = 0x8093,
        EMAIL2_DISPLAY_NAME = 0x8094,
        EMAIL3_ADDRESS_TYPE = 0x80A2,
        EMAIL3_ADDRESS = 0x80A3,
        EMAIL3_DISPLAY_NAME = 0x80A4,
        DL_NAME = 0x8053,
        DL_MEMBERS = 0x8055,
        DL_ONEOFF_MEMBERS = 0x8054,
        /// <summary>
        /// Numerically the work address parts run street 0x8045, city 0x8046, state or province
        /// 0x8047, postal code 0x8048, country 0x8049, which is not the order listed.
        /// </summary>
        WORK_ADDRESS_STREET = 0x8045,
        WORK_ADDRESS_CITY = 0x8046,
        WORK_ADDRESS_COUNTRY = 0x8049,
        WORK_ADDRESS_POSTAL_CODE = 0x8048,
        WORK_ADDRESS_STATE_OR_PROVINCE = 0x8047
    }

    public enum MapiRelOp : uint
    {
        LT = 0,    // less than
        LE = 1,    // less than or equal
        GT = 2,    // greater than
        GE = 3,    // greater than or equal
        EQ = 4,    // equal
        NE = 5,    // not equal
        RE = 6,    // regular expression
        /// <summary>
        /// ~0u is the complement of zero, 0xFFFFFFFF or 4294967295, far outside 0 to 6, so it
        /// cannot coincide with a comparison operator.
        /// </summary>
        PROP_EXISTS = ~0u,
    }

    /// <summary>
    /// Numbering starts at 1, so default(MapiRecipientType), which is 0, matches no named member.
    /// </summary>
    internal enum MapiRecipientType
    {
        TO = 1,
        CC = 2,
        BCC = 3
    }

    /// <summary>
    /// ASCEND is 0, so an uninitialized TableSort value reads as ascending.
    /// </summary>
    internal enum TableSort : uint
    {
        ASCEND = 0x00000000,
        DESCEND = 0x00000001,
        COMBINE = 0x00000002

    }

    #endregion
}
