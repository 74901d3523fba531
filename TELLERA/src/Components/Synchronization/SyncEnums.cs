namespace TELLERA.Components.Synchronization
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Importance of a mail message.
    /// </summary>
    public enum Importance
    {
        Low = 0,
        Normal = 1,
        High = 2,
    }

    /// <summary>
    /// Indicates how a mail scan continues after an item.
    /// </summary>
    public enum MailScanIterationStep
    {
        /// <summary>
        /// Values widen in scope: end the folder, then the mailbox, then the whole scan.
        /// </summary>
        Continue = 0,
        EndFolder = 1,
        EndMailbox = 2,
        EndScan = 3,
    }

    /// <summary>
    /// Unit of a scheduling period.
    /// </summary>
    public enum Period
    {
        DAYS = 0,
        WEEKS = 1,
        MONTHS = 2,
    }

    /// <summary>
    /// How a synchronization operation was started.
    /// </summary>
    public enum RunType
    {
        /// <summary>
        /// UNKNOWN is -1 so that NEVER keeps 0, the value of an unset field.
        /// </summary>
        UNKNOWN = -1,
        NEVER = 0,
        SCHEDULED = 1,
        MANUAL = 2,
        MANUAL_FORCED = 3,
        MANUAL_NOCOMMIT = 4,
    }

    /// <summary>
    /// Sensitivity of a mail message.
    /// </summary>
    public enum Sensitivity
    {
        NONE = 0,
        PERSONAL = 1,
        PRIVATE = 2,
        COMPANY_CONFIDENTIAL = 3,
    }

    /// <summary>
    /// Capabilities a synchronization provider offers.
    /// </summary>
    [Flags]
    public enum SyncCapabilities
    {
        /// <summary>
        /// Bits have gaps and a provider can report several, so test with &amp;; for example, (caps
        /// &amp; SyncCapabilities.MailScan) != 0.
        /// </summary>
        Unknown = 0,
        Directory = 1 << 0,
        Contacts = 1 << 8,
        Calendar = 1 << 9,
        RimUsers = 1 << 12,
        MailScan = 1 << 16,
        StubbingScan = 1 << 17,
        OutlookAuthentication = 1 << 18,

        /// <summary>
        /// The defaults ProviderRegistry gives a provider that declares none: the data a client
        /// system syncs, and the device users a hub (BlackBerry server) syncs.
        /// </summary>
        ClientSync = Directory | Contacts | Calendar,
        HubSync = RimUsers,
    }

    /// <summary>
    /// Kind of synchronization operation.
    /// </summary>
    public enum SyncType
    {
        [XmlEnum("unknown")]
        Unknown = -1,

        /// <summary>
        /// These strings are what the XML holds. Renaming a member keeps stored data readable, but
        /// changing a string here does not.
        /// </summary>
        [XmlEnum("directory")]
        Directory = 0,

        [XmlEnum("mailbox")]
        Mailbox = 1,

        [XmlEnum("rim")]
        Rim = 2,

        [XmlEnum("mailscan")]
        MailScan = 3,

        /// <summary>
        /// The mail scan's two kinds: through each mailbox, or through the deleted items.
        /// </summary>
        [XmlEnum("bymailbox")]
        ByMailbox = 4,

        [XmlEnum("bysoftdelete")]
        BySoftDelete = 5,
    }
}
