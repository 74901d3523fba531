/*
 * Gives names to the numeric values met when reading MAPI data: appointment message kinds,
 * recurrence kinds, attachment methods, display types, error and warning codes, importance levels,
 * message flag bits and property types. Several use uint as the underlying type, so an unsigned
 * raw value can be cast straight to them.
 */
using System;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// The appointment types under their MAPI numbering; the importers classify with the fuller
    /// AppointmentTypeEnum of AppointmentInfo.cs.
    /// </summary>
    public enum MapiAppointmentTypeEnum
    {
        OccurrenceRequest = 0,
        OccurrenceCancellation = 1,
        OccurrenceReply = 2,
        Others = 3
    }

    /// <summary>
    /// Backed by a byte, so each value fits in one stored byte; the four values run consecutively
    /// from 10 to 13.
    /// </summary>
    public enum ImportRecurrenceType : byte
    {
        Daily = 10,
        Weekly = 11,
        Monthly = 12,
        Yearly = 13
    }

    /// <summary>
    /// MAPI attachment method codes. ATTACH_EMBEDDED_MSG marks an attachment that is itself a
    /// message, and NO_ATTACHMENT, being 0, is also the enum's default value.
    /// </summary>
    public enum MapiAttachMethod : uint
    {
        NO_ATTACHMENT = 0,
        ATTACH_BY_VALUE = 1,
        ATTACH_BY_REFERENCE = 2,
        ATTACH_BY_REF_RESOLVE = 3,
        ATTACH_BY_REF_ONLY = 4,
        ATTACH_EMBEDDED_MSG = 5,
        ATTACH_OLE = 6
    }

    /// <summary>
    /// MAPI display type codes that tell a recipient entry's kind, such as a single mail user (0)
    /// or a distribution list (1).
    /// </summary>
    internal enum MapiDisplayType : uint
    {
        DT_MAILUSER = 0,
        DT_DISTLIST = 1,
        DT_FORUM = 2,
        DT_AGENT = 3,
        DT_ORGANIZATION = 4,
        DT_PRIVATE_DISTLIST = 5,
        DT_REMOTE_MAILUSER = 6
    }

    /// <summary>
    /// Backed by uint because values such as 0x80040102 exceed int.MaxValue. An int HRESULT of
    /// -2147221246 becomes 0x80040102 when cast to uint.
    /// </summary>
    internal enum MapiErrorCodes : uint
    {
        MAPI_E_NO_SUPPORT = 0x80040102,
        MAPI_E_BAD_CHARWIDTH = 0x80040103,
        MAPI_E_STRING_TOO_LONG = 0x80040105,
        MAPI_E_UNKNOWN_FLAGS = 0x80040106,
        MAPI_E_INVALID_ENTRYID = 0x80040107,
        MAPI_E_INVALID_OBJECT = 0x80040108,
        MAPI_E_OBJECT_CHANGED = 0x80040109,
        MAPI_E_OBJECT_DELETED = 0x8004010A,
        MAPI_E_BUSY = 0x8004010B,
        MAPI_E_NOT_ENOUGH_DISK = 0x8004010D,
        MAPI_E_NOT_ENOUGH_RESOURCES = 0x8004010E,
        MAPI_E_NOT_FOUND = 0x8004010F,
        MAPI_E_VERSION = 0x80040110,
        MAPI_E_LOGON_FAILED = 0x80040111,
        MAPI_E_SESSION_LIMIT = 0x80040112,
        MAPI_E_USER_CANCEL = 0x80040113,
        MAPI_E_UNABLE_TO_ABORT = 0x80040114,
        MAPI_E_NETWORK_ERROR = 0x80040115,
        MAPI_E_DISK_ERROR = 0x80040116,
        MAPI_E_TOO_COMPLEX = 0x80040117,
        MAPI_E_BAD_COLUMN = 0x80040118,
        MAPI_E_EXTENDED_ERROR = 0x80040119,
        MAPI_E_COMPUTED = 0x8004011A,
        MAPI_E_CORRUPT_DATA = 0x8004011B,
        MAPI_E_UNCONFIGURED = 0x8004011C,
        MAPI_E_FAILONEPROVIDER = 0x8004011D,
        MAPI_E_UNKNOWN_CPID = 0x8004011E,
        MAPI_E_UNKNOWN_LCID = 0x8004011F,
        MAPI_E_PASSWORD_CHANGE_REQUIRED = 0x80040120,
        MAPI_E_PASSWORD_EXPIRED = 0x80040121,
        MAPI_E_INVALID_WORKSTATION_ACCOUNT = 0x80040122,
        MAPI_E_INVALID_ACCESS_TIME = 0x80040123,
        MAPI_E_ACCOUNT_DISABLED = 0x80040124,
        MAPI_E_END_OF_SESSION = 0x80040200,
        MAPI_E_UNKNOWN_ENTRYID = 0x80040201,
        MAPI_E_MISSING_REQUIRED_COLUMN = 0x80040202,
        /// <summary>
        /// MAPI_W_ codes have the HRESULT severity bit 31 clear, so they report success with a
        /// warning rather than a failure, unlike the 0x8004 entries.
        /// </summary>
        MAPI_W_NO_SERVICE = 0x00040203,
        MAPI_E_BAD_VALUE = 0x80040301,
        MAPI_E_INVALID_TYPE = 0x80040302,
        MAPI_E_TYPE_NO_SUPPORT = 0x80040303,
        MAPI_E_UNEXPECTED_TYPE = 0x80040304,
        MAPI_E_TOO_BIG = 0x80040305,
        MAPI_E_DECLINE_COPY = 0x80040306,
        MAPI_E_UNEXPECTED_ID = 0x80040307,
        MAPI_W_ERRORS_RETURNED = 0x00040380,
        MAPI_E_UNABLE_TO_COMPLETE = 0x80040400,
        MAPI_E_TIMEOUT = 0x80040401,
        MAPI_E_TABLE_EMPTY = 0x80040402,
        MAPI_E_TABLE_TOO_BIG = 0x80040403,
        MAPI_E_INVALID_BOOKMARK = 0x80040405,
        MAPI_W_POSITION_CHANGED = 0x00040481,
        MAPI_W_APPROX_COUNT = 0x00040482,
        MAPI_E_WAIT = 0x80040500,
        MAPI_E_CANCEL = 0x80040501,
        MAPI_E_NOT_ME = 0x80040502,
        MAPI_W_CANCEL_MESSAGE = 0x00040580,
        MAPI_E_CORRUPT_STORE = 0x80040600,
        MAPI_E_NOT_IN_QUEUE = 0x80040601,
        MAPI_E_NO_SUPPRESS = 0x80040602,
        MAPI_E_COLLISION = 0x80040604,
        MAPI_E_NOT_INITIALIZED = 0x80040605,
        MAPI_E_NON_STANDARD = 0x80040606,
        MAPI_E_NO_RECIPIENTS = 0x80040607,
        MAPI_E_SUBMITTED = 0x80040608,
        MAPI_E_HAS_FOLDERS = 0x80040609,
        MAPI_E_HAS_MESSAGES = 0x8004060A,
        MAPI_E_FOLDER_CYCLE = 0x8004060B,
        MAPI_W_PARTIAL_COMPLETION = 0x00040680,
        MAPI_E_AMBIGUOUS_RECIP = 0x80040700
    }

    /// <summary>
    /// These follow the MAPI importance levels, from low (0) to high (2).
    /// </summary>
    internal enum MapiImportance
    {
        IMPORTANCE_LOW = 0,
        IMPORTANCE_NORMAL = 1,
        IMPORTANCE_HIGH = 2
    }

    [Flags]
    internal enum MapiMessageFlags
    {
        /// <summary>
        /// UNREAD is zero and so carries no bit: HasFlag(UNREAD) is true for every value, and an
        /// unread message is one whose READ bit (0x0001) is clear.
        /// </summary>
        UNREAD = 0x0000,
        READ = 0x0001,
        UNMODIFIED = 0x0002,
        SUBMIT = 0x0004,
        UNSENT = 0x0008,
        HASATTACH = 0x0010,
        FROMME = 0x0020,
        ASSOCIATED = 0x0040,
        RESEND = 0x0080,
        RN_PENDING = 0x0100,
        NRN_PENDING = 0x0200
    }

    [Flags]
    internal enum MapiPropTagTypes : uint
    {
        PT_I2 = 0x0002,
        PT_LONG = 0x0003,
        PT_R4 = 0x0004,
        PT_DOUBLE = 0x0005,
        PT_CURRENCY = 0x0006,
        PT_APPTIME = 0x0007,
        PT_ERROR = 0x000A,
        PT_BOOLEAN = 0x000B,
        PT_OBJECT = 0x000D,
        PT_I8 = 0x0014,
        PT_STRING8 = 0x001E,
        PT_UNICODE = 0x001F,
        PT_SYSTIME = 0x0040,
        PT_CLSID = 0x0048,
        PT_BINARY = 0x0102,
        _MV_FLAG = 0x1000,
        /// <summary>
        /// Equals PT_BINARY | _MV_FLAG, that is 0x0102 | 0x1000 = 0x1102, a multi-valued binary
        /// property.
        /// </summary>
        PT_MV_BINARY = 0x1102
    }
}
