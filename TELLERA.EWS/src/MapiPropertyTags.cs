/*
 * Holds a flat table of named MAPI property identifiers as public static int fields, with no
 * methods, so callers read a value by name; for example PR_SUBJECT gives 55, which is 0x0037.
 * Every value here is at most 32766 (0x7FFE) and so fits in 16 bits. In the MAPI scheme a full tag
 * carries the ID in its high 16 bits and the property type in its low 16, so each value is the ID
 * half alone, and the matching type has to be supplied wherever a value is used. The fields are
 * static but neither const nor readonly, so they are process-wide shared state: an assignment
 * anywhere changes what every later reader sees, and they cannot be used as switch case labels or
 * attribute arguments. A short leading group comes first, followed by a long run kept mostly in
 * ascending order.
 */
namespace TELLERA.EWS
{
    /// <summary>
    /// MAPI property tags for EWS extended properties.
    /// </summary>
    public static class MapiPropertyTags
    {
        /// <summary>
        /// The leading group holds values that are absent from the ascending run further down. 4149
        /// is 0x1035 and falls between PR_INTERNET_LINES (4148) and PR_INTERNET_NEWSGROUPS (4150),
        /// so the run below looks gapped at that point. Search the whole class for a value before
        /// adding a field, so that a duplicate is only ever a deliberate alias.
        /// </summary>
        public static int PR_INTERNET_MESSAGE_ID = 4149;
        /// <summary>
        /// 4095 is 0x0FFF. It belongs just after PR_OBJECT_TYPE (4094) and before PR_BODY (4096,
        /// 0x1000), which also sits in this leading group rather than in the run below.
        /// </summary>
        public static int PR_ENTRYID = 4095;
        
        /// <summary>
        /// 3593 is 0x0E09, which sits between PR_MESSAGE_SIZE (3592) and PR_SENTMAIL_ENTRYID (3594)
        /// in the 0x0E00 block below. 4091 on the next line is 0x0FFB, which belongs between
        /// PR_STORE_RECORD_KEY (4090) and PR_MINI_ICON (4092).
        /// </summary>
        public static int PR_PARENT_ENTRYID = 3593;
        public static int PR_STORE_ENTRYID = 4091;
        /// <summary>
        /// 14040 is 0x36D8, which comes directly after PR_IPM_DRAFTS_ENTRYID (14039, 0x36D7) in the
        /// folder entry ID block below.
        /// </summary>
        public static int PR_ADDITIONAL_REN_ENTRYIDS = 14040;
        /// <summary>
        /// 26293 is 0x66B5. No other field in the class is near it; the closest is PR_URL_NAME at
        /// 26375 (0x6707).
        /// </summary>
        public static int PR_FOLDER_PATHNAME = 26293;

        /// <summary>
        /// 16350 is 0x3FDE. It lies above the control block that starts at 16128 (0x3F00) and has
        /// no neighbour in the run below.
        /// </summary>
        public static int PR_INTERNET_CPID = 16350;

        /// <summary>
        /// 26 (0x001A) fills the hole between PR_LATEST_DELIVERY_TIME (25) and
        /// PR_MESSAGE_DELIVERY_ID (27) in the low run.
        /// </summary>
        public static int PR_MESSAGE_CLASS = 26;
        /// <summary>
        /// PR_HTML holds 4115 (0x1013), the same value as PR_BODY_HTML further down. The two names
        /// are interchangeable, and comparing values cannot tell which one a caller meant.
        /// </summary>
        public static int PR_HTML = 4115;
        public static int PR_MESSAGE_FLAGS = 3591;
        /// <summary>
        /// 4240 is 0x1090. PR_ICON_INDEX and PR_LAST_VERB_EXECUTED on the next lines are 4224 and
        /// 4225 (0x1080 and 0x1081); none of the three has a neighbour in the run below.
        /// </summary>
        public static int PR_FLAG_STATUS = 4240;

        public static int PR_ICON_INDEX = 4224;
        public static int PR_LAST_VERB_EXECUTED = 4225;
        /// <summary>
        /// 3590 (0x0E06) here, together with 3591 (PR_MESSAGE_FLAGS) and 3593 (PR_PARENT_ENTRYID)
        /// above, completes the 0x0E00 block that starts at PR_CURRENT_VERSION.
        /// </summary>
        public static int PR_MESSAGE_DELIVERY_TIME = 3590;
        /// <summary>
        /// 57 (0x0039) fills the hole between PR_SUBJECT_IPM (56) and PR_REPORT_NAME (58). 125 on
        /// the next line (0x007D) fills the hole between 124 and PR_DELEGATION (126).
        /// </summary>
        public static int PR_CLIENT_SUBMIT_TIME = 57;
        public static int PR_TRANSPORT_MESSAGE_HEADERS = 125;

        
        /// <summary>
        /// 4096 is 0x1000, the first value above the 0x0FF4 to 0x0FFF stretch that begins at
        /// PR_ACCESS.
        /// </summary>
        public static int PR_BODY = 4096;

        /// <summary>
        /// The ascending run starts here at 1 (0x0001) and climbs one at a time. The values 26, 57
        /// and 125 are held by the leading group, so they are not repeated here.
        /// </summary>
        public static int PR_ACKNOWLEDGEMENT_MODE = 1;
        public static int PR_ALTERNATE_RECIPIENT_ALLOWED = 2;
        public static int PR_AUTHORIZING_USERS = 3;
        public static int PR_AUTO_FORWARD_COMMENT = 4;
        public static int PR_AUTO_FORWARDED = 5;
        public static int PR_CONTENT_CONFIDENTIALITY_ALGORITHM_ID = 6;
        public static int PR_CONTENT_CORRELATOR = 7;
        public static int PR_CONTENT_IDENTIFIER = 8;
        public static int PR_CONTENT_LENGTH = 9;
        public static int PR_CONTENT_RETURN_REQUESTED = 10;
        public static int PR_CONVERSATION_KEY = 11;
        public static int PR_CONVERSION_EITS = 12;
        public static int PR_CONVERSION_WITH_LOSS_PROHIBITED = 13;
        public static int PR_CONVERTED_EITS = 14;
        public static int PR_DEFERRED_DELIVERY_TIME = 15;
        public static int PR_DELIVER_TIME = 16;
        public static int PR_DISCARD_REASON = 17;
        public static int PR_DISCLOSURE_OF_RECIPIENTS = 18;
        public static int PR_DL_EXPANSION_HISTORY = 19;
        public static int PR_DL_EXPANSION_PROHIBITED = 20;
        public static int PR_EXPIRY_TIME = 21;
        public static int PR_IMPLICIT_CONVERSION_PROHIBITED = 22;
        public static int PR_IMPORTANCE = 23;
        public static int PR_IPM_ID = 24;
        /// <summary>
        /// No field holds 28 or 29 (0x001C and 0x001D). The run goes from 27 straight to 30.
        /// </summary>
        public static int PR_LATEST_DELIVERY_TIME = 25;
        
        public static int PR_MESSAGE_DELIVERY_ID = 27;
        
        public static int PR_MESSAGE_SECURITY_LABEL = 30;
        public static int PR_OBSOLETED_IPMS = 31;
        public static int PR_ORIGINALLY_INTENDED_RECIPIENT_NAME = 32;
        public static int PR_ORIGINAL_EITS = 33;
        public static int PR_ORIGINATOR_CERTIFICATE = 34;
        public static int PR_ORIGINATOR_DELIVERY_REPORT_REQUESTED = 35;
        public static int PR_ORIGINATOR_RETURN_ADDRESS = 36;
        public static int PR_PARENT_KEY = 37;
        public static int PR_PRIORITY = 38;
        public static int PR_ORIGIN_CHECK = 39;
        public static int PR_PROOF_OF_SUBMISSION_REQUESTED = 40;
        public static int PR_READ_RECEIPT_REQUESTED = 41;
        public static int PR_RECEIPT_TIME = 42;
        public static int PR_RECIPIENT_REASSIGNMENT_PROHIBITED = 43;
        public static int PR_REDIRECTION_HISTORY = 44;
        public static int PR_RELATED_IPMS = 45;
        public static int PR_ORIGINAL_SENSITIVITY = 46;
        public static int PR_LANGUAGES = 47;
        public static int PR_REPLY_TIME = 48;
        public static int PR_REPORT_TAG = 49;
        public static int PR_REPORT_TIME = 50;
        public static int PR_RETURNED_IPM = 51;
        public static int PR_SECURITY = 52;
        public static int PR_INCOMPLETE_COPY = 53;
        public static int PR_SENSITIVITY = 54;
        /// <summary>
        /// PR_SUBJECT is 55 (0x0037). Values in this low range all stay below 0x0080, since the
        /// last one, PR_TNEF_CORRELATION_KEY, is 127.
        /// </summary>
        public static int PR_SUBJECT = 55;
        public static int PR_SUBJECT_IPM = 56;
        public static int PR_REPORT_NAME = 58;
        public static int PR_SENT_REPRESENTING_SEARCH_KEY = 59;
        public static int PR_X400_CONTENT_TYPE = 60;
        public static int PR_SUBJECT_PREFIX = 61;
        public static int PR_NON_RECEIPT_REASON = 62;
        public static int PR_RECEIVED_BY_ENTRYID = 63;
        public static int PR_RECEIVED_BY_NAME = 64;
        public static int PR_SENT_REPRESENTING_ENTRYID = 65;
        public static int PR_SENT_REPRESENTING_NAME = 66;
        public static int PR_RCVD_REPRESENTING_ENTRYID = 67;
        public static int PR_RCVD_REPRESENTING_NAME = 68;
        public static int PR_REPORT_ENTRYID = 69;
        public static int PR_READ_RECEIPT_ENTRYID = 70;
        public static int PR_MESSAGE_SUBMISSION_ID = 71;
        public static int PR_PROVIDER_SUBMIT_TIME = 72;
        public static int PR_ORIGINAL_SUBJECT = 73;
        public static int PR_DISC_VAL = 74;
        public static int PR_ORIG_MESSAGE_CLASS = 75;
        public static int PR_ORIGINAL_AUTHOR_ENTRYID = 76;
        public static int PR_ORIGINAL_AUTHOR_NAME = 77;
        public static int PR_ORIGINAL_SUBMIT_TIME = 78;
        public static int PR_REPLY_RECIPIENT_ENTRIES = 79;
        public static int PR_REPLY_RECIPIENT_NAMES = 80;
        public static int PR_RECEIVED_BY_SEARCH_KEY = 81;
        public static int PR_RCVD_REPRESENTING_SEARCH_KEY = 82;
        public static int PR_READ_RECEIPT_SEARCH_KEY = 83;
        public static int PR_REPORT_SEARCH_KEY = 84;
        public static int PR_ORIGINAL_DELIVERY_TIME = 85;
        public static int PR_ORIGINAL_AUTHOR_SEARCH_KEY = 86;
        public static int PR_MESSAGE_TO_ME = 87;
        public static int PR_MESSAGE_CC_ME = 88;
        public static int PR_MESSAGE_RECIP_ME = 89;
        public static int PR_ORIGINAL_SENDER_NAME = 90;
        public static int PR_ORIGINAL_SENDER_ENTRYID = 91;
        public static int PR_ORIGINAL_SENDER_SEARCH_KEY = 92;
        public static int PR_ORIGINAL_SENT_REPRESENTING_NAME = 93;
        public static int PR_ORIGINAL_SENT_REPRESENTING_ENTRYID = 94;
        public static int PR_ORIGINAL_SENT_REPRESENTING_SEARCH_KEY = 95;
        public static int PR_START_DATE = 96;
        public static int PR_END_DATE = 97;
        public static int PR_OWNER_APPT_ID = 98;
        public static int PR_RESPONSE_REQUESTED = 99;
        public static int PR_SENT_REPRESENTING_ADDRTYPE = 100;
        public static int PR_SENT_REPRESENTING_EMAIL_ADDRESS = 101;
        public static int PR_ORIGINAL_SENDER_ADDRTYPE = 102;
        public static int PR_ORIGINAL_SENDER_EMAIL_ADDRESS = 103;

        /// <summary>
        /// No field holds 106 through 111 (0x006A to 0x006F). The run jumps from 105 to 112
        /// (0x0070).
        /// </summary>
        public static int PR_ORIGINAL_SENT_REPRESENTING_ADDRTYPE = 104;
        public static int PR_ORIGINAL_SENT_REPRESENTING_EMAIL_ADDRESS = 105;
        
        public static int PR_CONVERSATION_TOPIC = 112;
        public static int PR_CONVERSATION_INDEX = 113;

        public static int PR_ORIGINAL_DISPLAY_BCC = 114;
        public static int PR_ORIGINAL_DISPLAY_CC = 115;
        public static int PR_ORIGINAL_DISPLAY_TO = 116;
        public static int PR_RECEIVED_BY_ADDRTYPE = 117;
        public static int PR_RECEIVED_BY_EMAIL_ADDRESS = 118;
        public static int PR_RCVD_REPRESENTING_ADDRTYPE = 119;
        public static int PR_RCVD_REPRESENTING_EMAIL_ADDRESS = 120;
        public static int PR_ORIGINAL_AUTHOR_ADDRTYPE = 121;
        public static int PR_ORIGINAL_AUTHOR_EMAIL_ADDRESS = 122;
       
        public static int PR_ORIGINALLY_INTENDED_RECIP_ADDRTYPE = 123;
        public static int PR_ORIGINALLY_INTENDED_RECIP_EMAIL_ADDRESS = 124;
      
        public static int PR_DELEGATION = 126;
        
        /// <summary>
        /// 127 is 0x007F and is the last value of the low run. The next block starts at 3072.
        /// </summary>
        public static int PR_TNEF_CORRELATION_KEY = 127;
       
        /// <summary>
        /// This block runs without a break from 3072 (0x0C00) to 3103 (0x0C1F), 32 values in all.
        /// </summary>
        public static int PR_CONTENT_INTEGRITY_CHECK = 3072;
        public static int PR_EXPLICIT_CONVERSION = 3073;
        public static int PR_IPM_RETURN_REQUESTED = 3074;
        public static int PR_MESSAGE_TOKEN = 3075;
        public static int PR_NDR_REASON_CODE = 3076;
        public static int PR_NDR_DIAG_CODE = 3077;
        public static int PR_NON_RECEIPT_NOTIFICATION_REQUESTED = 3078;
        public static int PR_DELIVERY_POINT = 3079;
        public static int PR_ORIGINATOR_NON_DELIVERY_REPORT_REQUESTED = 3080;
        public static int PR_ORIGINATOR_REQUESTED_ALTERNATE_RECIPIENT = 3081;
        public static int PR_PHYSICAL_DELIVERY_BUREAU_FAX_DELIVERY = 3082;
        public static int PR_PHYSICAL_DELIVERY_MODE = 3083;
        public static int PR_PHYSICAL_DELIVERY_REPORT_REQUEST = 3084;
        public static int PR_PHYSICAL_FORWARDING_ADDRESS = 3085;
        public static int PR_PHYSICAL_FORWARDING_ADDRESS_REQUESTED = 3086;
        public static int PR_PHYSICAL_FORWARDING_PROHIBITED = 3087;
        public static int PR_PHYSICAL_RENDITION_ATTRIBUTES = 3088;
        public static int PR_PROOF_OF_DELIVERY = 3089;
        public static int PR_PROOF_OF_DELIVERY_REQUESTED = 3090;
        public static int PR_RECIPIENT_CERTIFICATE = 3091;
        public static int PR_RECIPIENT_NUMBER_FOR_ADVICE = 3092;
        public static int PR_RECIPIENT_TYPE = 3093;
        public static int PR_REGISTERED_MAIL_TYPE = 3094;
        public static int PR_REPLY_REQUESTED = 3095;
        public static int PR_REQUESTED_DELIVERY_METHOD = 3096;
        public static int PR_SENDER_ENTRYID = 3097;
        public static int PR_SENDER_NAME = 3098;
        public static int PR_SUPPLEMENTARY_INFO = 3099;
        public static int PR_TYPE_OF_MTS_USER = 3100;
        public static int PR_SENDER_SEARCH_KEY = 3101;
        public static int PR_SENDER_ADDRTYPE = 3102;
        public static int PR_SENDER_EMAIL_ADDRESS = 3103;
        /// <summary>
        /// This block starts at 3584 (0x0E00) and goes up to 3622 (0x0E26). 3590, 3591 and 3593 are
        /// held by the leading group. 3595 (0x0E0B) and 3614 (0x0E1E) have no field anywhere in the
        /// class.
        /// </summary>
        public static int PR_CURRENT_VERSION = 3584;
        public static int PR_DELETE_AFTER_SUBMIT = 3585;
        public static int PR_DISPLAY_BCC = 3586;
        public static int PR_DISPLAY_CC = 3587;
        public static int PR_DISPLAY_TO = 3588;
        public static int PR_PARENT_DISPLAY = 3589;
        public static int PR_MESSAGE_SIZE = 3592;

        public static int PR_SENTMAIL_ENTRYID = 3594;
        public static int PR_CORRELATE = 3596;
        public static int PR_CORRELATE_MTSID = 3597;
        public static int PR_DISCRETE_VALUES = 3598;
        public static int PR_RESPONSIBILITY = 3599;
        public static int PR_SPOOLER_STATUS = 3600;
        public static int PR_TRANSPORT_STATUS = 3601;
        public static int PR_MESSAGE_RECIPIENTS = 3602;
        public static int PR_MESSAGE_ATTACHMENTS = 3603;
        public static int PR_SUBMIT_FLAGS = 3604;
        public static int PR_RECIPIENT_STATUS = 3605;
        public static int PR_TRANSPORT_KEY = 3606;
        public static int PR_MSG_STATUS = 3607;
        public static int PR_MESSAGE_DOWNLOAD_TIME = 3608;
        public static int PR_CREATION_VERSION = 3609;
        public static int PR_MODIFY_VERSION = 3610;
        public static int PR_HASATTACH = 3611;
        public static int PR_BODY_CRC = 3612;
        public static int PR_NORMALIZED_SUBJECT = 3613;
        /// <summary>
        /// 3615 is 0x0E1F. The value just before it, 3614, is not defined, so the run skips it
        /// after PR_NORMALIZED_SUBJECT (3613).
        /// </summary>
        public static int PR_RTF_IN_SYNC = 3615;
        public static int PR_ATTACH_SIZE = 3616;
        public static int PR_ATTACH_NUM = 3617;
        public static int PR_PREPROCESS = 3618;
        public static int PR_INTERNET_ARTICLE_NUMBER = 3619;
        public static int PR_NEWSGROUP_NAME = 3620;
        public static int PR_ORIGINATING_MTA_CERTIFICATE = 3621;
        public static int PR_PROOF_OF_SUBMISSION = 3622;

        /// <summary>
        /// 4084 is 0x0FF4. This stretch continues through 4094 (0x0FFE), with 4091 and 4095 held by
        /// the leading group. It then picks up again at 4097, just above PR_BODY's 4096.
        /// </summary>
        public static int PR_ACCESS = 4084;
        public static int PR_ROW_TYPE = 4085;
        public static int PR_INSTANCE_KEY = 4086;
        public static int PR_ACCESS_LEVEL = 4087;
        public static int PR_MAPPING_SIGNATURE = 4088;
        public static int PR_RECORD_KEY = 4089;
        public static int PR_STORE_RECORD_KEY = 4090;
        public static int PR_MINI_ICON = 4092;
        public static int PR_ICON = 4093;
        public static int PR_OBJECT_TYPE = 4094;
        public static int PR_REPORT_TEXT = 4097;
        public static int PR_ORIGINATOR_AND_DL_EXPANSION_HISTORY = 4098;
        public static int PR_REPORTING_DL_NAME = 4099;
        public static int PR_REPORTING_MTA_CERTIFICATE = 4100;

        /// <summary>
        /// No field holds 4101 (0x1005). 4102 to 4105 here are 0x1006 to 0x1009. The run then skips
        /// 4106 to 4111 and resumes at 4112 (0x1010).
        /// </summary>
        public static int PR_RTF_SYNC_BODY_CRC = 4102;
        public static int PR_RTF_SYNC_BODY_COUNT = 4103;
        public static int PR_RTF_SYNC_BODY_TAG = 4104;
        public static int PR_RTF_COMPRESSED = 4105;
        public static int PR_RTF_SYNC_PREFIX_COUNT = 4112;
        public static int PR_RTF_SYNC_TRAILING_COUNT = 4113;
        public static int PR_ORIGINALLY_INTENDED_RECIP_ENTRYID = 4114;
        /// <summary>
        /// PR_BODY_HTML repeats 4115, the value of PR_HTML in the leading group. Any map from value
        /// back to name built from these fields has to allow two names for one key, or one of them
        /// will be lost.
        /// </summary>
        public static int PR_BODY_HTML = 4115;

        /// <summary>
        /// This block covers 4144 (0x1030) to 4161 (0x1041), with 4149 (0x1035) supplied by
        /// PR_INTERNET_MESSAGE_ID in the leading group.
        /// </summary>
        public static int PR_INTERNET_APPROVED = 4144;
        public static int PR_INTERNET_CONTROL = 4145;
        public static int PR_INTERNET_DISTRIBUTION = 4146;
        public static int PR_INTERNET_FOLLOWUP_TO = 4147;
        public static int PR_INTERNET_LINES = 4148;
        public static int PR_INTERNET_NEWSGROUPS = 4150;
        public static int PR_INTERNET_ORGANIZATION = 4151;
        public static int PR_INTERNET_NNTP_PATH = 4152;
        public static int PR_INTERNET_REFERENCES = 4153;
        public static int PR_SUPERSEDES = 4154;
        public static int PR_POST_FOLDER_ENTRIES = 4155;
        public static int PR_POST_FOLDER_NAMES = 4156;
        public static int PR_POST_REPLY_FOLDER_ENTRIES = 4157;
        public static int PR_POST_REPLY_FOLDER_NAMES = 4158;
        public static int PR_POST_REPLY_DENIED = 4159;
        public static int PR_NNTP_XREF = 4160;
        public static int PR_INTERNET_PRECEDENCE = 4161;
        /// <summary>
        /// 4340 is 0x10F4. It stands alone, well above the 0x1030 to 0x1041 block and below 12288.
        /// </summary>
        public static int PR_ATTR_HIDDEN = 4340;

        /// <summary>
        /// This block covers 12288 (0x3000) to 12301 (0x300D) without a break.
        /// </summary>
        public static int PR_ROWID = 12288;
        public static int PR_DISPLAY_NAME = 12289;
        public static int PR_ADDRTYPE = 12290;
        public static int PR_EMAIL_ADDRESS = 12291;
        public static int PR_COMMENT = 12292;
        public static int PR_DEPTH = 12293;
        public static int PR_PROVIDER_DISPLAY = 12294;
        public static int PR_CREATION_TIME = 12295;
        public static int PR_LAST_MODIFICATION_TIME = 12296;
        public static int PR_RESOURCE_FLAGS = 12297;
        public static int PR_PROVIDER_DLL_NAME = 12298;
        public static int PR_SEARCH_KEY = 12299;
        public static int PR_PROVIDER_UID = 12300;
        public static int PR_PROVIDER_ORDINAL = 12301;
        /// <summary>
        /// 13057 to 13066 are 0x3301 to 0x330A. No field holds 0x3300 itself.
        /// </summary>
        public static int PR_FORM_VERSION = 13057;
        public static int PR_FORM_CLSID = 13058;
        public static int PR_FORM_CONTACT_NAME = 13059;
        public static int PR_FORM_CATEGORY = 13060;
        public static int PR_FORM_CATEGORY_SUB = 13061;
        public static int PR_FORM_HOST_MAP = 13062;
        public static int PR_FORM_HIDDEN = 13063;
        public static int PR_FORM_DESIGNER_NAME = 13064;
        public static int PR_FORM_DESIGNER_GUID = 13065;
        public static int PR_FORM_MESSAGE_BEHAVIOR = 13066;
        /// <summary>
        /// 13312 is 0x3400. The values after it are not contiguous: 13325 and 13326 are 0x340D and
        /// 0x340E, and 13328 to 13333 are 0x3410 to 0x3415.
        /// </summary>
        public static int PR_DEFAULT_STORE = 13312;
        public static int PR_STORE_SUPPORT_MASK = 13325;
        public static int PR_STORE_STATE = 13326;
        public static int PR_IPM_SUBTREE_SEARCH_KEY = 13328;
        public static int PR_IPM_OUTBOX_SEARCH_KEY = 13329;
        public static int PR_IPM_WASTEBASKET_SEARCH_KEY = 13330;
        public static int PR_IPM_SENTMAIL_SEARCH_KEY = 13331;
        public static int PR_MDB_PROVIDER = 13332;
        public static int PR_RECEIVE_FOLDER_SETTINGS = 13333;
        /// <summary>
        /// 13791 is 0x35DF. The entry ID values after it run from 13792 (0x35E0) to 13799 (0x35E7),
        /// and 13793 (0x35E1) has no field.
        /// </summary>
        public static int PR_VALID_FOLDER_MASK = 13791;
        public static int PR_IPM_SUBTREE_ENTRYID = 13792;
        public static int PR_IPM_OUTBOX_ENTRYID = 13794;
        public static int PR_IPM_WASTEBASKET_ENTRYID = 13795;
        public static int PR_IPM_SENTMAIL_ENTRYID = 13796;
        public static int PR_VIEWS_ENTRYID = 13797;
        public static int PR_COMMON_VIEWS_ENTRYID = 13798;
        public static int PR_FINDER_ENTRYID = 13799;
        /// <summary>
        /// This block starts at 13824 (0x3600) and goes up to 13847 (0x3617). 13830 (0x3606) and
        /// 13832 (0x3608) have no field.
        /// </summary>
        public static int PR_CONTAINER_FLAGS = 13824;
        public static int PR_FOLDER_TYPE = 13825;
        public static int PR_CONTENT_COUNT = 13826;
        public static int PR_CONTENT_UNREAD = 13827;

        public static int PR_CREATE_TEMPLATES = 13828;
        public static int PR_DETAILS_TABLE = 13829;

        public static int PR_SEARCH = 13831;
 
        public static int PR_SELECTABLE = 13833;
        public static int PR_SUBFOLDERS = 13834;

        public static int PR_STATUS = 13835;
        public static int PR_ANR = 13836;
        public static int PR_CONTENTS_SORT_ORDER = 13837;
        public static int PR_CONTAINER_HIERARCHY = 13838;
        public static int PR_CONTAINER_CONTENTS = 13839;
        public static int PR_FOLDER_ASSOCIATED_CONTENTS = 13840;
        public static int PR_DEF_CREATE_DL = 13841;
        public static int PR_DEF_CREATE_MAILUSER = 13842;
        public static int PR_CONTAINER_CLASS = 13843;
        public static int PR_CONTAINER_MODIFY_VERSION = 13844;
        public static int PR_AB_PROVIDER_ID = 13845;
        public static int PR_DEFAULT_VIEW_ENTRYID = 13846;
        public static int PR_ASSOC_CONTENT_COUNT = 13847;
        /// <summary>
        /// 14032 to 14036 are 0x36D0 to 0x36D4. 14037 and 14038 have no field, 14039 is 0x36D7, and
        /// 14040 (0x36D8) is held by PR_ADDITIONAL_REN_ENTRYIDS in the leading group.
        /// </summary>
        public static int PR_IPM_APPOINTMENT_ENTRYID = 14032;
        public static int PR_IPM_CONTACT_ENTRYID = 14033;
        public static int PR_IPM_JOURNAL_ENTRYID = 14034;
        public static int PR_IPM_NOTE_ENTRYID = 14035;
        public static int PR_IPM_TASK_ENTRYID = 14036;
        public static int PR_IPM_DRAFTS_ENTRYID = 14039;

        public static int PR_ATTACHMENT_X400_PARAMETERS = 14080;
        /// <summary>
        /// PR_ATTACH_DATA_BIN and PR_ATTACH_DATA_OBJ on the next line both hold 14081 (0x3701).
        /// They are one ID under two names, told apart only by the property type a caller pairs
        /// with it.
        /// </summary>
        public static int PR_ATTACH_DATA_BIN = 14081;
        public static int PR_ATTACH_DATA_OBJ = 14081;
        public static int PR_ATTACH_ENCODING = 14082;
        public static int PR_ATTACH_EXTENSION = 14083;
        public static int PR_ATTACH_FILENAME = 14084;
        public static int PR_ATTACH_METHOD = 14085;
        /// <summary>
        /// 14087 is 0x3707. No field holds 14086 (0x3706). This attachment block ends at 14100
        /// (0x3714), so 14096 to 14099 are also left out.
        /// </summary>
        public static int PR_ATTACH_LONG_FILENAME = 14087;
        public static int PR_ATTACH_PATHNAME = 14088;
        public static int PR_ATTACH_RENDERING = 14089;
        public static int PR_ATTACH_TAG = 14090;
        public static int PR_RENDERING_POSITION = 14091;
        public static int PR_ATTACH_TRANSPORT_NAME = 14092;
        public static int PR_ATTACH_LONG_PATHNAME = 14093;
        public static int PR_ATTACH_MIME_TAG = 14094;
        public static int PR_ATTACH_ADDITIONAL_INFO = 14095;
        public static int PR_ATTACH_FLAGS = 14100;
        
        /// <summary>
        /// 14592, 14594 and 14596 are 0x3900, 0x3902 and 0x3904. The odd values between them have
        /// no field.
        /// </summary>
        public static int PR_DISPLAY_TYPE = 14592;
        public static int PR_TEMPLATEID = 14594;
        public static int PR_PRIMARY_CAPABILITY = 14596;

        /// <summary>
        /// 14847 is 0x39FF. The contact block that follows starts at 14848 (0x3A00) and climbs one
        /// at a time to 14896 (0x3A30).
        /// </summary>
        public static int PR_7BIT_DISPLAY_NAME = 14847;
        public static int PR_ACCOUNT = 14848;
        public static int PR_ALTERNATE_RECIPIENT = 14849;
        public static int PR_CALLBACK_TELEPHONE_NUMBER = 14850;
        public static int PR_CONVERSION_PROHIBITED = 14851;
        public static int PR_DISCLOSE_RECIPIENTS = 14852;
        public static int PR_GENERATION = 14853;
        public static int PR_GIVEN_NAME = 14854;
        public static int PR_GOVERNMENT_ID_NUMBER = 14855;
        /// <summary>
        /// Several values in this block are held by two names, with the second name on the
        /// following line: 14856 (business and office telephone), 14875 (business2 and office2),
        /// 14876 (cellular and mobile) and 14881 (beeper and pager). Equality tests match either
        /// name of each pair.
        /// </summary>
        public static int PR_BUSINESS_TELEPHONE_NUMBER = 14856;
        public static int PR_OFFICE_TELEPHONE_NUMBER = 14856;
        public static int PR_HOME_TELEPHONE_NUMBER = 14857;
        public static int PR_INITIALS = 14858;
        public static int PR_KEYWORD = 14859;
        public static int PR_LANGUAGE = 14860;
        public static int PR_LOCATION = 14861;
        public static int PR_MAIL_PERMISSION = 14862;
        public static int PR_MHS_COMMON_NAME = 14863;
        public static int PR_ORGANIZATIONAL_ID_NUMBER = 14864;
        public static int PR_SURNAME = 14865;
        public static int PR_ORIGINAL_ENTRYID = 14866;
        public static int PR_ORIGINAL_DISPLAY_NAME = 14867;
        public static int PR_ORIGINAL_SEARCH_KEY = 14868;
        public static int PR_POSTAL_ADDRESS = 14869;
        public static int PR_COMPANY_NAME = 14870;
        public static int PR_TITLE = 14871;
        public static int PR_DEPARTMENT_NAME = 14872;
        public static int PR_OFFICE_LOCATION = 14873;
        public static int PR_PRIMARY_TELEPHONE_NUMBER = 14874;
        public static int PR_BUSINESS2_TELEPHONE_NUMBER = 14875;
        public static int PR_OFFICE2_TELEPHONE_NUMBER = 14875;
        public static int PR_CELLULAR_TELEPHONE_NUMBER = 14876;
        public static int PR_MOBILE_TELEPHONE_NUMBER = 14876;
        public static int PR_RADIO_TELEPHONE_NUMBER = 14877;
        public static int PR_CAR_TELEPHONE_NUMBER = 14878;
        public static int PR_OTHER_TELEPHONE_NUMBER = 14879;
        public static int PR_TRANSMITABLE_DISPLAY_NAME = 14880;
        public static int PR_BEEPER_TELEPHONE_NUMBER = 14881;
        public static int PR_PAGER_TELEPHONE_NUMBER = 14881;
        public static int PR_USER_CERTIFICATE = 14882;
        public static int PR_PRIMARY_FAX_NUMBER = 14883;
        public static int PR_BUSINESS_FAX_NUMBER = 14884;
        public static int PR_HOME_FAX_NUMBER = 14885;
        /// <summary>
        /// 14886 through 14891 each appear twice, with the business address name first and the
        /// shorter name on the next line. For example, PR_BUSINESS_ADDRESS_CITY and PR_LOCALITY are
        /// both 14887 (0x3A27).
        /// </summary>
        public static int PR_BUSINESS_ADDRESS_COUNTRY = 14886;
        public static int PR_COUNTRY = 14886;
        public static int PR_BUSINESS_ADDRESS_CITY = 14887;
        public static int PR_LOCALITY = 14887;
        public static int PR_BUSINESS_ADDRESS_STATE_OR_PROVINCE = 14888;
        public static int PR_STATE_OR_PROVINCE = 14888;
        public static int PR_BUSINESS_ADDRESS_STREET = 14889;
        public static int PR_STREET_ADDRESS = 14889;
        public static int PR_BUSINESS_ADDRESS_POSTAL_CODE = 14890;
        public static int PR_POSTAL_CODE = 14890;
        public static int PR_BUSINESS_ADDRESS_POST_OFFICE_BOX = 14891;
        public static int PR_POST_OFFICE_BOX = 14891;
        public static int PR_TELEX_NUMBER = 14892;
        public static int PR_ISDN_NUMBER = 14893;
        public static int PR_ASSISTANT_TELEPHONE_NUMBER = 14894;
        public static int PR_HOME2_TELEPHONE_NUMBER = 14895;
        public static int PR_ASSISTANT = 14896;
        /// <summary>
        /// 14912 is 0x3A40. No field holds 14897 to 14911, so the run jumps here from PR_ASSISTANT
        /// (14896, 0x3A30).
        /// </summary>
        public static int PR_SEND_RICH_INFO = 14912;
        public static int PR_WEDDING_ANNIVERSARY = 14913;
        public static int PR_BIRTHDAY = 14914;
        public static int PR_HOBBIES = 14915;
        public static int PR_MIDDLE_NAME = 14916;
        public static int PR_DISPLAY_NAME_PREFIX = 14917;
        public static int PR_PROFESSION = 14918;
        /// <summary>
        /// PR_PREFERRED_BY_NAME and PR_REFERRED_BY_NAME on the next line both hold 14919 (0x3A47).
        /// </summary>
        public static int PR_PREFERRED_BY_NAME = 14919;
        public static int PR_REFERRED_BY_NAME = 14919;
        public static int PR_SPOUSE_NAME = 14920;
        public static int PR_COMPUTER_NETWORK_NAME = 14921;
        public static int PR_CUSTOMER_ID = 14922;
        public static int PR_TTYTDD_PHONE_NUMBER = 14923;
        public static int PR_FTP_SITE = 14924;
        public static int PR_GENDER = 14925;
        public static int PR_MANAGER_NAME = 14926;
        public static int PR_NICKNAME = 14927;
        public static int PR_PERSONAL_HOME_PAGE = 14928;
        public static int PR_BUSINESS_HOME_PAGE = 14929;
        public static int PR_CONTACT_VERSION = 14930;
        public static int PR_CONTACT_ENTRYIDS = 14931;
        public static int PR_CONTACT_ADDRTYPES = 14932;
        public static int PR_CONTACT_DEFAULT_ADDRESS_INDEX = 14933;
        public static int PR_CONTACT_EMAIL_ADDRESSES = 14934;
        public static int PR_COMPANY_MAIN_PHONE_NUMBER = 14935;
        public static int PR_CHILDRENS_NAMES = 14936;
        /// <summary>
        /// The home and other address blocks run from 14937 (0x3A59) to 14948 (0x3A64), one value
        /// per field with no aliases.
        /// </summary>
        public static int PR_HOME_ADDRESS_CITY = 14937;
        public static int PR_HOME_ADDRESS_COUNTRY = 14938;
        public static int PR_HOME_ADDRESS_POSTAL_CODE = 14939;
        public static int PR_HOME_ADDRESS_STATE_OR_PROVINCE = 14940;
        public static int PR_HOME_ADDRESS_STREET = 14941;
        public static int PR_HOME_ADDRESS_POST_OFFICE_BOX = 14942;
        public static int PR_OTHER_ADDRESS_CITY = 14943;
        public static int PR_OTHER_ADDRESS_COUNTRY = 14944;
        public static int PR_OTHER_ADDRESS_POSTAL_CODE = 14945;
        public static int PR_OTHER_ADDRESS_STATE_OR_PROVINCE = 14946;
        public static int PR_OTHER_ADDRESS_STREET = 14947;
        public static int PR_OTHER_ADDRESS_POST_OFFICE_BOX = 14948;
        /// <summary>
        /// 14960 and 14961 are 0x3A70 and 0x3A71. Nothing between 14949 and 14959 is defined.
        /// </summary>
        public static int PR_USER_X509_CERTIFICATE = 14960;
        public static int PR_SEND_INTERNET_ENCODING = 14961;
        /// <summary>
        /// This block covers 15616 (0x3D00) to 15634 (0x3D12). 15619 (0x3D03) has no field.
        /// </summary>
        public static int PR_STORE_PROVIDERS = 15616;
        public static int PR_AB_PROVIDERS = 15617;
        public static int PR_TRANSPORT_PROVIDERS = 15618;
        public static int PR_DEFAULT_PROFILE = 15620;
        public static int PR_AB_SEARCH_PATH = 15621;
        public static int PR_AB_DEFAULT_DIR = 15622;
        public static int PR_AB_DEFAULT_PAB = 15623;
        public static int PR_FILTERING_HOOKS = 15624;
        public static int PR_SERVICE_NAME = 15625;
        public static int PR_SERVICE_DLL_NAME = 15626;
        public static int PR_SERVICE_ENTRY_NAME = 15627;
        public static int PR_SERVICE_UID = 15628;
        public static int PR_SERVICE_EXTRA_UIDS = 15629;
        public static int PR_SERVICES = 15630;
        public static int PR_SERVICE_SUPPORT_FILES = 15631;
        public static int PR_SERVICE_DELETE_FILES = 15632;
        public static int PR_AB_SEARCH_PATH_UPDATE = 15633;
        public static int PR_PROFILE_NAME = 15634;
        /// <summary>
        /// This block covers 15872 (0x3E00) to 15885 (0x3E0D) without a break.
        /// </summary>
        public static int PR_IDENTITY_DISPLAY = 15872;
        public static int PR_IDENTITY_ENTRYID = 15873;
        public static int PR_RESOURCE_METHODS = 15874;
        public static int PR_RESOURCE_TYPE = 15875;
        public static int PR_STATUS_CODE = 15876;
        public static int PR_IDENTITY_SEARCH_KEY = 15877;
        public static int PR_OWN_STORE_ENTRYID = 15878;
        public static int PR_RESOURCE_PATH = 15879;
        public static int PR_STATUS_STRING = 15880;
        public static int PR_X400_DEFERRED_DELIVERY_CANCEL = 15881;
        public static int PR_HEADER_FOLDER_ENTRYID = 15882;
        public static int PR_REMOTE_PROGRESS = 15883;
        public static int PR_REMOTE_PROGRESS_TEXT = 15884;
        public static int PR_REMOTE_VALIDATE_OK = 15885;
        /// <summary>
        /// This block covers 16128 (0x3F00) to 16136 (0x3F08) without a break.
        /// </summary>
        public static int PR_CONTROL_FLAGS = 16128;
        public static int PR_CONTROL_STRUCTURE = 16129;
        public static int PR_CONTROL_TYPE = 16130;
        public static int PR_DELTAX = 16131;
        public static int PR_DELTAY = 16132;
        public static int PR_XPOS = 16133;
        public static int PR_YPOS = 16134;
        public static int PR_CONTROL_ID = 16135;
        public static int PR_INITIAL_DETAILS_PANE = 16136;
        /// <summary>
        /// 26375 is 0x6707. Its closest companion is PR_FOLDER_PATHNAME at 26293 (0x66B5) in the
        /// leading group.
        /// </summary>
        public static int PR_URL_NAME = 26375;
        /// <summary>
        /// 32761 is 0x7FF9. No field holds 32762 (0x7FFA). The class ends at 32766 (0x7FFE), so
        /// every value stays below 0x8000, where MAPI named property IDs begin.
        /// </summary>
        public static int PR_EXCEPTION_REPLACETIME = 32761;

        public static int PR_EXCEPTION_STARTTIME = 32763;
        public static int PR_EXCEPTION_ENDTIME = 32764;
        public static int PR_ATTACHMENT_FLAGS = 32765;
        /// <summary>
        /// PR_ATTACHMENT_HIDDEN holds 32766 (0x7FFE), the largest value in the class.
        /// PR_ATTR_HIDDEN above is a separate ID, 4340.
        /// </summary>
        public static int PR_ATTACHMENT_HIDDEN = 32766;
    }
}
