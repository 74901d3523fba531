/*
 * Holds a customer's capabilities as a map from capability name to string values and exposes typed
 * readers over it. The boolean readers go through HasBooleanCapability with false as the default.
 * The capture type is parsed as an integer and the active mailbox support is matched by enum name;
 * each reads only the first value. CustomerCaptureMode combines the capture type with the
 * on-premises journaling flag. EMPTY_CAPS is a shared instance with no entries, so each reader
 * returns its fallback value.
 */
using System;
using System.Collections;
using TELLERA.Utils.Collections;

namespace TELLERA.Components.Registration
{
    public class Capabilities
    {
        /// <summary>
        /// Customer Capabilities
        /// </summary>
        public const string CAP_MULTIPLE_SYNCMGRS = "MultipleSyncMgrs";
        public const string CAP_RIMSUPPORT = "RimSupport";
        public const string CAP_OFFICE365_ENABLED = "Office365Enabled";
        public const string CAP_PDL_ENABLED = "pdlenabled";
        public const string CAP_MULTIORG_ENABLED = "MultiOrgSupport";
        public const string CAP_REPLICATION_ENABLED = "SelectiveReplication";
        /// <summary>
        /// Its first value is parsed as an integer, not read as a boolean.
        /// </summary>
        public const string CAP_MESSAGE_CAPTURE_TYPE = "MessageCapture";
        public const string CAP_CLIENT_OUTLOOK_ENABLED = "ClientOutlookEnabled";
        public const string CAP_ON_PREMISES_JOURNALING_ENABLED = "OnPremisesJournalingEnabled";
        public const string CAP_IM_ARCHIVE_ENABLED = "IMArchiveEnabled";
        /// <summary>
        /// Its first value is compared with the ACTIVE_MAILBOX_SUPPORT member names.
        /// </summary>
        public const string CAP_ACTIVEMAILBOX_SUPPORT = "ActiveMailboxSupport";
        public const string CAP_STUBBING_ENABLED = "StubbingEnabled";
        public const string CAP_TAGGING_ENABLED = "TaggingEnabled";

        public enum MESSAGE_CAPTURE_TYPE
        {
            CaptureNone					 = 0,
            CaptureEventSink			 = 1,
            CaptureAlternateRecipient    = 2,
            CaptureJournaling			 = 3,
            CaptureOnpremisesJournaling  = 4,
            /// <summary>
            /// Returned when there is no MessageCapture entry.
            /// </summary>
            CaptureTypeError             = -1
        }

        public enum ACTIVE_MAILBOX_SUPPORT
        {
            None                    = 0,
            Archive                 = 1,
            AmSearchable            = 2,
            AmCustomerEncryption    = 3
        }

        /// <summary>
        /// The alias members share values with the first three, so OnPremisesJournal equals
        /// EventSinkOnly, and ToString on such a value may give either name.
        /// </summary>
        public enum CUST_CAPTURE_MODE
        {
            EventSinkOnly               = 1,
            Hybrid                      = 2,
            OnPremiseJournalingOnly     = 3,
            OnPremisesJournal           = EventSinkOnly,
            MessageCaptureBoth          = Hybrid,
            MessageCaptureLocal         = OnPremiseJournalingOnly,
            HEADER                      = 4,
            MESSAGE                     = 5
        }

        /// <summary>
        /// Used only to build EMPTY_CAPS.
        /// </summary>
        private Capabilities()
        {
            /* Intentionally Empty */
        }

        /// <summary>
        /// A later entry with the same capName replaces an earlier one. Names are matched
        /// case-sensitively, because the Hashtable uses default string equality.
        /// </summary>
        public Capabilities( Datacenter.Legacy.RegistrationService.CustomerCapability[] capabilities )
        {
            foreach( Datacenter.Legacy.RegistrationService.CustomerCapability cap in capabilities )
            {
                _capabilities[ cap.capName ] = cap.values ;
            }
        }

        /// <summary>
        /// Missing or empty values give defaultValue. Otherwise only the first value counts, and it
        /// must equal true ignoring case, so True gives true while yes or 1 give false.
        /// </summary>
        public bool HasBooleanCapability(string capability, bool defaultValue)
        {
            string[] values = (string[])_capabilities[capability];
            if (values == null || values.Length == 0)
                return defaultValue;

            return "true".Equals(values[0].ToLower());
        }

        public bool HasOutlookClientSupport { get { return HasBooleanCapability(CAP_CLIENT_OUTLOOK_ENABLED, false); } }
        public bool HasRimSupport { get { return HasBooleanCapability(CAP_RIMSUPPORT, false); } }
        public bool Office365Enabled { get { return HasBooleanCapability(CAP_OFFICE365_ENABLED, false); } }
        public bool PDLSyncEnabled { get { return HasBooleanCapability(CAP_PDL_ENABLED, false); } }
        public bool DistributedSyncEnabled { get { return HasBooleanCapability(CAP_MULTIPLE_SYNCMGRS, false); } }
        public bool MultiOrgEnabled { get { return HasBooleanCapability(CAP_MULTIORG_ENABLED, false); } }
        public bool ReplicationEnabled { get { return HasBooleanCapability(CAP_REPLICATION_ENABLED, false); } }

        /// <summary>
        /// Only a missing entry gives CaptureTypeError. A present value goes through Int32.Parse,
        /// so text that is not a number throws FormatException, and a number outside the enum is
        /// still cast, so 7 gives an unnamed value.
        /// </summary>
        public MESSAGE_CAPTURE_TYPE MessageCaptureType
        {
            get
            {
                string[] capValues = (string[])_capabilities[CAP_MESSAGE_CAPTURE_TYPE];
                return capValues != null ? (MESSAGE_CAPTURE_TYPE) Int32.Parse(capValues[0])
                    : MESSAGE_CAPTURE_TYPE.CaptureTypeError;
            }
        }

        /// <summary>
        /// With journaling on, capture type 1 gives Hybrid and type 4 gives
        /// OnPremiseJournalingOnly. Every other combination gives EventSinkOnly, including
        /// journaling off with type 4 and a missing capture type.
        /// </summary>
        public CUST_CAPTURE_MODE CustomerCaptureMode
        {
            get
            {
                MESSAGE_CAPTURE_TYPE captureType = MessageCaptureType;
                bool isJournaingEnabled = OnPremisesJournalingEnabled;

                if(isJournaingEnabled)
                {
                    if (captureType == MESSAGE_CAPTURE_TYPE.CaptureEventSink)
                        return CUST_CAPTURE_MODE.Hybrid;
                    else if(captureType == MESSAGE_CAPTURE_TYPE.CaptureOnpremisesJournaling)
                        return CUST_CAPTURE_MODE.OnPremiseJournalingOnly;
                }
                else
                {
                    if(captureType == MESSAGE_CAPTURE_TYPE.CaptureEventSink)
                        return CUST_CAPTURE_MODE.EventSinkOnly;
                }

                return CUST_CAPTURE_MODE.EventSinkOnly;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive against the names Archive, AmSearchable and
        /// AmCustomerEncryption; anything else, including a missing entry or the text None, gives
        /// None.
        /// </summary>
        public ACTIVE_MAILBOX_SUPPORT ActiveMailboxSupport
        {
            get
            {
                string[] capValues = (string[])_capabilities[CAP_ACTIVEMAILBOX_SUPPORT];
                if (capValues == null || capValues.Length == 0)
                {
                    return ACTIVE_MAILBOX_SUPPORT.None;
                }
                if (ACTIVE_MAILBOX_SUPPORT.Archive.ToString().Equals(capValues[0]))
                {
                    return ACTIVE_MAILBOX_SUPPORT.Archive;
                }
                else if (ACTIVE_MAILBOX_SUPPORT.AmSearchable.ToString().Equals(capValues[0]))
                {
                    return ACTIVE_MAILBOX_SUPPORT.AmSearchable;
                }
                else if (ACTIVE_MAILBOX_SUPPORT.AmCustomerEncryption.ToString().Equals(capValues[0]))
                {
                    return ACTIVE_MAILBOX_SUPPORT.AmCustomerEncryption;
                }
                else
                {
                    return ACTIVE_MAILBOX_SUPPORT.None;
                }
            }
        }

        public bool OnPremisesJournalingEnabled { get { return HasBooleanCapability(CAP_ON_PREMISES_JOURNALING_ENABLED, false); } }

        public bool StubbingEnabled { get { return HasBooleanCapability(CAP_STUBBING_ENABLED, false); } }

        public bool TaggingEnabled { get { return HasBooleanCapability(CAP_TAGGING_ENABLED, false); } }

        public bool IMArchiveEnabled { get { return HasBooleanCapability(CAP_IM_ARCHIVE_ENABLED, false); } }

        /// <summary>
        /// Keys are capability names and values are the string arrays from the service record; the
        /// readers cast them back to string[].
        /// </summary>
        private readonly Hashtable _capabilities = new Hashtable();

        /// <summary>
        /// Shared instance whose map stays empty, since no member of this class adds to the map
        /// after construction.
        /// </summary>
        public static readonly Capabilities EMPTY_CAPS = new Capabilities();
    }
}
