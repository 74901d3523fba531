using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;

namespace TELLERA.EWS
{
    /// <summary>
    /// 拡張プロパティ
    /// </summary>
    public class ExtendedProperties
    {
        /// <summary>
        /// PR_MESSAGE_CLASS
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_MESSAGE_CLASS = new ExtendedPropertyDefinition(MapiPropertyTags.PR_MESSAGE_CLASS, MapiPropertyType.String);

        /// <summary>
        /// RecordKey
        /// PR_RECORD_KEY			0x0FF90102
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_RECORD_KEY = new ExtendedPropertyDefinition(MapiPropertyTags.PR_RECORD_KEY, MapiPropertyType.Binary);

        /// <summary>
        /// PR_ENTRYID			0x0FFF0102
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_ENTRYID = new ExtendedPropertyDefinition(MapiPropertyTags.PR_ENTRYID, MapiPropertyType.Binary);

        /// <summary>
        /// PR_LAST_MODIFICATION_TIME	0x30080040
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_LAST_MODIFICATION_TIME = new ExtendedPropertyDefinition(MapiPropertyTags.PR_LAST_MODIFICATION_TIME, MapiPropertyType.SystemTime);

        /// <summary>
        /// PR_CREATION_TIME		0x30070040
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_CREATION_TIME = new ExtendedPropertyDefinition(MapiPropertyTags.PR_CREATION_TIME, MapiPropertyType.SystemTime);

        /// <summary>
        /// 件名
        /// PR_SUBJECT				0x0037001E
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_SUBJECT = new ExtendedPropertyDefinition(MapiPropertyTags.PR_SUBJECT, MapiPropertyType.String);

        /// <summary>
        /// PR_DISPLAY_TO			0x0E04001E
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_DISPLAY_TO = new ExtendedPropertyDefinition(MapiPropertyTags.PR_DISPLAY_TO, MapiPropertyType.String);

        /// <summary>
        /// PR_DISPLAY_CC			0x0E03001E
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_DISPLAY_CC = new ExtendedPropertyDefinition(MapiPropertyTags.PR_DISPLAY_CC, MapiPropertyType.String);

        /// <summary>
        /// PR_SENDER_NAME			0x0C1A001E
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_SENDER_NAME = new ExtendedPropertyDefinition(MapiPropertyTags.PR_SENDER_NAME, MapiPropertyType.String);

        /// <summary>
        /// PR_SENT_REPRESENTING_NAME	0x0042001E
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_SENT_REPRESENTING_NAME = new ExtendedPropertyDefinition(MapiPropertyTags.PR_SENT_REPRESENTING_NAME, MapiPropertyType.String);

        /// <summary>
        /// PR_BODY				0x1000001E
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_BODY = new ExtendedPropertyDefinition(MapiPropertyTags.PR_BODY, MapiPropertyType.String);

        /// <summary>
        /// PR_START_DATE			0x00600040
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_START_DATE = new ExtendedPropertyDefinition(MapiPropertyTags.PR_START_DATE, MapiPropertyType.SystemTime);

        /// <summary>
        /// PR_RESPONSE_REQUESTED		0x0063000B
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_RESPONSE_REQUESTED = new ExtendedPropertyDefinition(MapiPropertyTags.PR_RESPONSE_REQUESTED, MapiPropertyType.Boolean);

        /// <summary>
        /// PR_END_DATE			0x00610040
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_END_DATE = new ExtendedPropertyDefinition(MapiPropertyTags.PR_END_DATE, MapiPropertyType.SystemTime);

        /// <summary>
        /// PR_INTERNET_CPID		0x3FDE0003
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_INTERNET_CPID = new ExtendedPropertyDefinition(MapiPropertyTags.PR_INTERNET_CPID, MapiPropertyType.Integer);

        /// <summary>
        /// PR_HTML
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_HTML = new ExtendedPropertyDefinition(MapiPropertyTags.PR_HTML, MapiPropertyType.Binary);

        /// <summary>
        /// PR_MESSAGE_FLAGS		0x0E070003
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_MESSAGE_FLAGS = new ExtendedPropertyDefinition(MapiPropertyTags.PR_MESSAGE_FLAGS, MapiPropertyType.Integer);

        /// <summary>
        /// PR_FLAG_STATUS			0x10900003
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_FLAG_STATUS = new ExtendedPropertyDefinition(MapiPropertyTags.PR_FLAG_STATUS, MapiPropertyType.Integer);

        /// <summary>
        /// PR_ICON_INDEX			0x10800003
        /// 771かフラグ: 他1282
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_ICON_INDEX = new ExtendedPropertyDefinition(MapiPropertyTags.PR_ICON_INDEX, MapiPropertyType.Integer);

        /// <summary>
        /// PR_LAST_VERB_EXECUTED		0x10810003
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_LAST_VERB_EXECUTED = new ExtendedPropertyDefinition(MapiPropertyTags.PR_LAST_VERB_EXECUTED, MapiPropertyType.Integer);

        /// <summary>
        /// 届いた時間 
        /// 
        /// PR_MESSAGE_DELIVERY_TIME 	0x0E060040
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_MESSAGE_DELIVERY_TIME = new ExtendedPropertyDefinition(MapiPropertyTags.PR_MESSAGE_DELIVERY_TIME, MapiPropertyType.SystemTime);

        /// <summary>
        /// PR_CLIENT_SUBMIT_TIME		0x00390040
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_CLIENT_SUBMIT_TIME = new ExtendedPropertyDefinition(MapiPropertyTags.PR_CLIENT_SUBMIT_TIME, MapiPropertyType.SystemTime);

        /// <summary>
        /// PR_TRANSPORT_MESSAGE_HEADERS	0x007D001E
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_TRANSPORT_MESSAGE_HEADERS = new ExtendedPropertyDefinition(MapiPropertyTags.PR_TRANSPORT_MESSAGE_HEADERS, MapiPropertyType.String);

        /// <summary>
        /// PR_ATTR_HIDDEN			0x10F4000B
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_ATTR_HIDDEN = new ExtendedPropertyDefinition(MapiPropertyTags.PR_ATTR_HIDDEN, MapiPropertyType.Boolean);

        /// <summary>
        ///  PR_IPM_DRAFTS_ENTRYID		0x36D70102
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_IPM_DRAFTS_ENTRYID = new ExtendedPropertyDefinition(MapiPropertyTags.PR_IPM_DRAFTS_ENTRYID, MapiPropertyType.Binary);

        /// <summary>
        /// PR_MESSAGE_SIZE		0x0E080003
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_MESSAGE_SIZE = new ExtendedPropertyDefinition(MapiPropertyTags.PR_MESSAGE_SIZE, MapiPropertyType.Integer);

        /// <summary>
        /// PR_HASATTACH			0x0E1B000B
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_HASATTACH = new ExtendedPropertyDefinition(MapiPropertyTags.PR_HASATTACH, MapiPropertyType.Boolean);

        /// <summary>
        /// PR_CONTAINER_CLASS		0x3613001E
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_CONTAINER_CLASS = new ExtendedPropertyDefinition(MapiPropertyTags.PR_CONTAINER_CLASS, MapiPropertyType.String);

        /// <summary>
        /// PR_DISPLAY_NAME			0x3001001E
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_DISPLAY_NAME = new ExtendedPropertyDefinition(MapiPropertyTags.PR_DISPLAY_NAME, MapiPropertyType.String);

        /// <summary>
        /// PR_SEARCH_KEY			0x300B0102
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_SEARCH_KEY = new ExtendedPropertyDefinition(MapiPropertyTags.PR_SEARCH_KEY, MapiPropertyType.Binary);

        /// <summary>
        /// PR_INTERNET_MESSAGE_ID		0x1035001E
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_INTERNET_MESSAGE_ID = new ExtendedPropertyDefinition(MapiPropertyTags.PR_INTERNET_MESSAGE_ID, MapiPropertyType.String);

        /// <summary>
        /// 送信者のメールアドレス（出てみないとわからないようだ）
        /// PR_SENT_REPRESENTING_EMAIL_ADDRESS		0x0065001E
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_SENT_REPRESENTING_EMAIL_ADDRESS = new ExtendedPropertyDefinition(MapiPropertyTags.PR_SENT_REPRESENTING_EMAIL_ADDRESS, MapiPropertyType.String);

        /// <summary>
        /// 差出人メールアドレス
        /// PR_SENDER_EMAIL_ADDRESS		0x0C1F001F
        /// </summary>
        public static readonly ExtendedPropertyDefinition PR_SENDER_EMAIL_ADDRESS = new ExtendedPropertyDefinition(MapiPropertyTags.PR_SENDER_EMAIL_ADDRESS, MapiPropertyType.String);

       /// <summary>
       /// The setter is public, so callers can replace the whole lookup after the static
       /// constructor has filled it. Entries added or removed later are not checked against the
       /// fields.
       /// </summary>
       public static Dictionary<string, ExtendedPropertyDefinition> NamedDictionary { get; set; }

        /// <summary>
        /// Static field initializers run before this constructor body, so every definition above
        /// already holds its value when reflection reads it here. A field left null would be
        /// skipped by the null check below rather than added.
        /// </summary>
        static ExtendedProperties()
        {
            // A fresh dictionary is built once per AppDomain, when ExtendedProperties is first
            // touched.
            NamedDictionary = new Dictionary<string, ExtendedPropertyDefinition>();
            // Only public static fields of this class are returned. NamedDictionary is a property,
            // not a field, so it is never picked up. The definitions in
            // OutlookGlobalIdExtendedProps and OutlookCommonExtendedProps are declared on other
            // types and never enter the lookup.
            var fieldInfos=typeof(ExtendedProperties).GetFields(System.Reflection.BindingFlags.Static|System.Reflection.BindingFlags.Public);
// Reflection does not promise the order of the returned fields. Nothing here depends on that
// order, because every entry is keyed by name.
foreach(var x in fieldInfos)
            {
                // The value is read with a null target because the fields are static. Any public
                // static field of another type gives null through "as" and is left out.
                var exp = x.GetValue(null) as ExtendedPropertyDefinition;
                // Field names in one class are unique, so Add cannot meet a duplicate key from
                // this loop.
                if(exp!=null)
                {
                    // Keys are the field names exactly as declared, such as "PR_SUBJECT". Lookups
                    // use the default string comparer, so they are case-sensitive. Renaming a
                    // field changes its lookup key.
                    NamedDictionary.Add(x.Name, exp);
                }
            }
        }
    }

    /// <summary>
    /// 拡張プロパティ一覧
    /// </summary>
    public class OutlookGlobalIdExtendedProps
    {

        /// <summary>
        /// Definitions in this class are identified by a named property set plus a numeric id,
        /// not by a fixed property tag. The server resolves them per mailbox. The third argument
        /// fixes the type the value is read as, and a mismatch with the stored type leaves the
        /// property unread.
        /// </summary>
        public static readonly ExtendedPropertyDefinition GLOBAL_OBJ_ID = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Meeting, 0x3, MapiPropertyType.Binary); // PidLidGlobalObjectId = GlobalObjId 0x03 Binary
        public static readonly ExtendedPropertyDefinition CLEAN_GLOBAL_OBJ_ID = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Meeting, 0x23, MapiPropertyType.Binary); // PidLidCleanGlobalObjectId = CleanGlobalObjId 0x23 Meeting
        public static readonly ExtendedPropertyDefinition LID_OWNER_CRITICAL_CHANGE = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Meeting, 0x1A, MapiPropertyType.SystemTime); // PidLidOwnerCriticalChange = AllAttendeesPidLid 0x1A Meeting
        public static readonly ExtendedPropertyDefinition LID_IS_EXCEPTION = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Meeting, 0x0A, MapiPropertyType.Boolean); // PidLidIsException = ExceptionPidLid 0x0A Meeting
        public static readonly ExtendedPropertyDefinition MEETING_TYPE = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Meeting, 0x26, MapiPropertyType.Integer); // PidLidMeetingType = MeetingTypeFlagsPidLid 0x26 Meeting
        /// <summary>
        /// This value is read as a string, unlike the binary and integer entries beside it.
        /// </summary>
        public static readonly ExtendedPropertyDefinition APPT_MESSAGE_CLASS = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Meeting, 0x24, MapiPropertyType.String); // PidLidAppointmentMessageClass = ApptMsgClassPidLid 0x24 String
        public static readonly ExtendedPropertyDefinition LID_IS_RECURRING = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Meeting, 0x05, MapiPropertyType.Boolean); // PidLidIsRecurring = RecurringPidLid 0x05 Boolean
        public static readonly ExtendedPropertyDefinition CALENDAR_TYPE = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Meeting, 0x1C, MapiPropertyType.Integer); // PidLidCalendarType = CalendarTypePidLid 0x1C Integer
        public static readonly ExtendedPropertyDefinition LID_WHERE = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Meeting, 0x02, MapiPropertyType.String); // PidLidLocation = LocationPidLid 0x02 String
        /// <summary>
        /// The id passed here is 0x8205, while the trailing note lists 0x0005. The constructor
        /// receives only the 0x8205 value.
        /// </summary>
        public static readonly ExtendedPropertyDefinition BUSY_STATUS = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8205, MapiPropertyType.Integer); // PidLidBusyStatus = BusyStatusPidLid 0x0005 Integer
        /// <summary>
        /// The id passed here is 0x8224, while the trailing note lists 0x0024. The constructor
        /// receives only the 0x8224 value.
        /// </summary>
        public static readonly ExtendedPropertyDefinition INTENDED_BUSY_STATUS = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8224, MapiPropertyType.Integer); // PidLidIntendedBusyStatus = IntendedBusyStatusPidLid 0x0024 Appointment

    }

    /// <summary>
    /// 拡張プロパティ一覧
    /// </summary>
    public class OutlookCommonExtendedProps
    {

        /// <summary>
        /// Definitions in this class use the Common property set with the numeric ids shown. As in
        /// the class above, the trailing notes give short ids, while the constructor receives the
        /// 0x85xx values.
        /// </summary>
        public static readonly ExtendedPropertyDefinition REMINDER_MINUTES_BEFORE_START = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Common, 0x8501, MapiPropertyType.Integer); // PidLidReminderDelta = ReminderPidLid 0x0001 Common
        /// <summary>
        /// This is read as a Boolean, separately from the minutes value above it, so each of the
        /// two is requested on its own.
        /// </summary>
        public static readonly ExtendedPropertyDefinition REMINDER_SET = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Common, 0x8503, MapiPropertyType.Boolean); // PidLidReminderSet = ReminderSetPidLid 0x0003 Common
        public static readonly ExtendedPropertyDefinition FLAG_TEXT = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Common, 0x8530, MapiPropertyType.String); // PidLidUserField = UserFieldPidLid 0x0030 Common
        /// <summary>
        /// This is read as a SystemTime, as is COMMON_END below, so each comes back as a date-time
        /// value.
        /// </summary>
        public static readonly ExtendedPropertyDefinition COMMON_START = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Common, 0x8516, MapiPropertyType.SystemTime); // PidLidCommonStart = CommonStartPidLid 0x0016 Common
        public static readonly ExtendedPropertyDefinition COMMON_END = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Common, 0x8517, MapiPropertyType.SystemTime); // PidLidCommonEnd = CommonEndPidLid 0x0017 Common
        public static readonly ExtendedPropertyDefinition HIDE_ATTACHMENTS = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Common, 0x8514, MapiPropertyType.Boolean); // PidLidHideAttachments = HideAttachmentsPidLid 0x0014 Common
        /// <summary>
        /// This is a SystemTime, unlike REMINDER_MINUTES_BEFORE_START, which holds an integer count
        /// of minutes.
        /// </summary>
        public static readonly ExtendedPropertyDefinition REMINDER_TIME = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Common, 0x8502, MapiPropertyType.SystemTime); // PidLidReminderTime = ReminderTimePidLid 0x0002 Common

    }

}
