/*
 * Defines the GUIDs of the Outlook MAPI property sets and, for three of those sets, tables of
 * named-property entries, each built from a MAPI property type and a numeric id. A named property
 * is found in MAPI by its property set GUID plus its id within that set. Each NamedPropEntry here
 * is built from a type and an id only, so its set is given by the class that holds it, which must
 * be matched with the Guid of the same name in OutlookPropSets. All members are static readonly
 * fields, created once when each class is first used and shared by every caller.
 */
using System;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// Holds only static Guid fields, so it is never meant to have instances.
    /// </summary>
    public class OutlookPropSets
    {
        #region Constructors
       
        /// <summary>
        /// A private constructor stops any code outside the class from creating an instance, which
        /// makes the class act like a static one.
        /// </summary>
        private OutlookPropSets() { ; }

        #endregion

        #region Public members
        /// Contact Property Set
        ///
        public static readonly Guid Contacts = new Guid("{00062004-0000-0000-C000-000000000046}");

        /// Calendar Property Set
        ///
        public static readonly Guid Calendar = new Guid("{00062002-0000-0000-C000-000000000046}");

        /// Common Property Set
        ///
        public static readonly Guid Common = new Guid("{00062008-0000-0000-C000-000000000046}");

        /// <summary>
        /// The property set for the entries in OutlookGlobalIdNamesProps, whose ids lie in a lower
        /// range than the calendar and common ones.
        /// </summary>
        public static readonly Guid GlobalId = new Guid("{6ED8DA90-450B-101B-98DA-00AA003F1305}");
        #endregion
    }

    /// <summary>
    /// Calendar entries, to be resolved against OutlookPropSets.Calendar. Each entry's type tag
    /// must match the shape of the value read or written, for example a bool for PT_BOOLEAN and a
    /// time for PT_SYSTIME.
    /// </summary>
    internal static class OutlookCalendarNamedProps
        {
        // Calendar Named Prop 
        //
        public static readonly NamedPropEntry LOCATION =
            new NamedPropEntry(MapiPropTagTypes.PT_UNICODE, 0x00008208);
        public static readonly NamedPropEntry ALL_DAY_EVENT =
            new NamedPropEntry(MapiPropTagTypes.PT_BOOLEAN, 0x00008215);
        public static readonly NamedPropEntry ALL_ATTENDEES =
            new NamedPropEntry(MapiPropTagTypes.PT_UNICODE, 0x00008238);
        public static readonly NamedPropEntry IS_RECURRING =
            new NamedPropEntry(MapiPropTagTypes.PT_BOOLEAN, 0x00008223);
        public static readonly NamedPropEntry RECURRENCE_TYPE =
            new NamedPropEntry(MapiPropTagTypes.PT_LONG, 0x00008231);
        public static readonly NamedPropEntry RECURRENCE_STATE_DATA =
            new NamedPropEntry(MapiPropTagTypes.PT_BINARY, 0x00008216);
        /// <summary>
        /// START and END are both PT_SYSTIME, so code that reads one usually pairs it with the
        /// other to form an interval.
        /// </summary>
        public static readonly NamedPropEntry START =
            new NamedPropEntry(MapiPropTagTypes.PT_SYSTIME, 0x0000820d);
        public static readonly NamedPropEntry END =
            new NamedPropEntry(MapiPropTagTypes.PT_SYSTIME, 0x0000820e);
        public static readonly NamedPropEntry TIMEZONE =
            new NamedPropEntry(MapiPropTagTypes.PT_UNICODE, 0x00008234);
        public static readonly NamedPropEntry TIMEZONE_DATA =
            new NamedPropEntry(MapiPropTagTypes.PT_BINARY, 0x00008233);
        public static readonly NamedPropEntry ORIGINAL_START =
            new NamedPropEntry(MapiPropTagTypes.PT_SYSTIME, 0x00008228);
        /// <summary>
        /// DURATION is a PT_LONG integer, so it is stored separately from the START and END times
        /// rather than derived from them here.
        /// </summary>
        public static readonly NamedPropEntry DURATION =
            new NamedPropEntry(MapiPropTagTypes.PT_LONG, 0x00008213);
        public static readonly NamedPropEntry BUSY_STATUS =
            new NamedPropEntry(MapiPropTagTypes.PT_LONG, 0x00008205);
        public static readonly NamedPropEntry INTENDED_BUSY_STATUS =
            new NamedPropEntry(MapiPropTagTypes.PT_LONG, 0x00008224);
        public static readonly NamedPropEntry APPOINTMENT_SEQ_NUM =
            new NamedPropEntry(MapiPropTagTypes.PT_LONG, 0x00008201);
        public static readonly NamedPropEntry F_INVITED =
            new NamedPropEntry(MapiPropTagTypes.PT_BOOLEAN, 0x00008229);
        public static readonly NamedPropEntry F_EXCEPTIONAL_BODY =
            new NamedPropEntry(MapiPropTagTypes.PT_BOOLEAN, 0x00008206);
        public static readonly NamedPropEntry SERIES_START_TIME =
            new NamedPropEntry(MapiPropTagTypes.PT_SYSTIME, 0x00008235);
        public static readonly NamedPropEntry SERIES_END_TIME =
            new NamedPropEntry(MapiPropTagTypes.PT_SYSTIME, 0x00008236);
        public static readonly NamedPropEntry TO_ATTENDEES_STRING =
            new NamedPropEntry(MapiPropTagTypes.PT_UNICODE, 0x0000823b);
        /// <summary>
        /// The three TIMEZONE_DEF entries are PT_BINARY blobs, so their bytes are parsed by the
        /// caller and are not plain strings like TIMEZONE.
        /// </summary>
        public static readonly NamedPropEntry TIMEZONE_DEF_START_DISPLAY =
            new NamedPropEntry(MapiPropTagTypes.PT_BINARY, 0x0000825e);
        public static readonly NamedPropEntry TIMEZONE_DEF_END_DISPLAY =
            new NamedPropEntry(MapiPropTagTypes.PT_BINARY, 0x0000825f);
        public static readonly NamedPropEntry TIMEZONE_DEF_RECUR =
            new NamedPropEntry(MapiPropTagTypes.PT_BINARY, 0x00008260);
        public static readonly NamedPropEntry APPOINTMENT_COLOR =
            new NamedPropEntry(MapiPropTagTypes.PT_LONG, 0x00008214);
        public static readonly NamedPropEntry RESPONSE_STATUS =
            new NamedPropEntry(MapiPropTagTypes.PT_LONG, 0x00008218);
        public static readonly NamedPropEntry AUX_FLAGS =
            new NamedPropEntry(MapiPropTagTypes.PT_LONG, 0x00008207);
        public static readonly NamedPropEntry CHANGE_HIGHLIGHT =
            new NamedPropEntry(MapiPropTagTypes.PT_LONG, 0x00008204);
        public static readonly NamedPropEntry APPOINTMENT_NOTALLOW_PROPOSE =
            new NamedPropEntry(MapiPropTagTypes.PT_BOOLEAN, 0x0000825a);
        public static readonly NamedPropEntry APPOINTMENT_COUNTER_PROPOSAL =
            new NamedPropEntry(MapiPropTagTypes.PT_BOOLEAN, 0x00008257);
        /// <summary>
        /// The counter-proposal start, end and duration follow the same PT_SYSTIME, PT_SYSTIME,
        /// PT_LONG pattern as START, END and DURATION.
        /// </summary>
        public static readonly NamedPropEntry APPT_COUNTER_PROPOSAL_START =
            new NamedPropEntry(MapiPropTagTypes.PT_SYSTIME, 0x00008250);
        public static readonly NamedPropEntry APPT_COUNTER_PROPOSAL_END =
            new NamedPropEntry(MapiPropTagTypes.PT_SYSTIME, 0x00008251);
        public static readonly NamedPropEntry APPT_COUNTER_PROPOSAL_DURATION =
            new NamedPropEntry(MapiPropTagTypes.PT_LONG, 0x00008256);
        public static readonly NamedPropEntry APPT_LAST_SEQ =
            new NamedPropEntry(MapiPropTagTypes.PT_LONG, 0x00008203);
        public static readonly NamedPropEntry APPT_SEQ_TIME =
            new NamedPropEntry(MapiPropTagTypes.PT_SYSTIME, 0x00008202);
    }

    /// <summary>
    /// Common entries, to be resolved against OutlookPropSets.Common rather than the calendar set,
    /// even where the names look like calendar fields.
    /// </summary>
    internal static class OutlookCommonNamedProps
    {
        // Common
        public static readonly NamedPropEntry REMINDER_MINUTES_BEFORE_START =
            new NamedPropEntry(MapiPropTagTypes.PT_LONG, 0x00008501);
        /// <summary>
        /// REMINDER_SET is a boolean flag, while the minutes and time of the reminder are held in
        /// the separate PT_LONG and PT_SYSTIME entries.
        /// </summary>
        public static readonly NamedPropEntry REMINDER_SET =
            new NamedPropEntry(MapiPropTagTypes.PT_BOOLEAN, 0x00008503);
        public static readonly NamedPropEntry FLAG_TEXT =
            new NamedPropEntry(MapiPropTagTypes.PT_UNICODE, 0x00008530);
        public static readonly NamedPropEntry COMMON_START =
            new NamedPropEntry(MapiPropTagTypes.PT_SYSTIME, 0x00008516);
        public static readonly NamedPropEntry COMMON_END =
            new NamedPropEntry(MapiPropTagTypes.PT_SYSTIME, 0x00008517);
        public static readonly NamedPropEntry HIDE_ATTACHMENTS =
            new NamedPropEntry(MapiPropTagTypes.PT_BOOLEAN, 0x00008514);
        /// <summary>
        /// REMINDER_TIME is a PT_SYSTIME absolute time, unlike REMINDER_MINUTES_BEFORE_START, which
        /// is a PT_LONG count.
        /// </summary>
        public static readonly NamedPropEntry REMINDER_TIME =
            new NamedPropEntry(MapiPropTagTypes.PT_SYSTIME, 0x00008502);

    }

    /// <summary>
    /// Entries in the GlobalId property set, resolved against OutlookPropSets.GlobalId, with ids in
    /// a far lower range than the other two tables.
    /// </summary>
    internal static class OutlookGlobalIdNamesProps
        {
        // Global ID
        public static readonly NamedPropEntry GLOBAL_OBJ_ID =
            new NamedPropEntry(MapiPropTagTypes.PT_BINARY, 0x0003);
        /// <summary>
        /// Shares the PT_BINARY type of GLOBAL_OBJ_ID but has a different id, so the two are
        /// distinct properties and must not be swapped.
        /// </summary>
        public static readonly NamedPropEntry CLEAN_GLOBAL_OBJ_ID =
            new NamedPropEntry(MapiPropTagTypes.PT_BINARY, 0x0023);
        public static readonly NamedPropEntry LID_OWNER_CRITICAL_CHANGE =
            new NamedPropEntry(MapiPropTagTypes.PT_SYSTIME, 0x001a);
        /// <summary>
        /// LID_IS_EXCEPTION and LID_IS_RECURRING are booleans in this set, which is kept apart from
        /// IS_RECURRING in the calendar set because the same meaning under a different set is a
        /// different property.
        /// </summary>
        public static readonly NamedPropEntry LID_IS_EXCEPTION =
            new NamedPropEntry(MapiPropTagTypes.PT_BOOLEAN, 0x000a);
        public static readonly NamedPropEntry MEETING_TYPE =
            new NamedPropEntry(MapiPropTagTypes.PT_LONG, 0x0026);
        public static readonly NamedPropEntry APPT_MESSAGE_CLASS =
            new NamedPropEntry(MapiPropTagTypes.PT_UNICODE, 0x0024);
        public static readonly NamedPropEntry LID_IS_RECURRING =
            new NamedPropEntry(MapiPropTagTypes.PT_BOOLEAN, 0x0005);
        public static readonly NamedPropEntry CALENDAR_TYPE =
            new NamedPropEntry(MapiPropTagTypes.PT_LONG, 0x001c);
        /// <summary>
        /// LID_WHERE is a unicode string like the calendar LOCATION entry, but it is looked up
        /// under the GlobalId set.
        /// </summary>
        public static readonly NamedPropEntry LID_WHERE =
            new NamedPropEntry(MapiPropTagTypes.PT_UNICODE, 0x0002);


    }
}
