namespace TELLERA.Components.Synchronization.Mailbox
{
    /// <summary>
    /// Kind of mailbox folder.
    /// </summary>
    public enum FolderType
    {
        /// <summary>
        /// UserDefined is 0, so an unset folder type reads as user-defined.
        /// </summary>
        UserDefined = 0,
        Inbox = 1,
        Trash = 2,
        SentItems = 3,
        Drafts = 4,
        UniqueId = 5,
        Outbox = 6,
        HierarchyCreated = 7,

        /// <summary>
        /// Folders that mail scans and reports leave out: calendar, tasks and the dumpsters.
        /// </summary>
        Calendar = 8,
        Task = 9,
        Dumpster = 10,
        DumpsterSoft = 11,
        DumpsterAlwaysenabled = 12,
    }

    /// <summary>
    /// Recurrence pattern of a calendar entry.
    /// </summary>
    public enum RecurrenceType
    {
        None = 0,
        Daily = 1,
        Weekly = 2,
        MonthlyFixed = 3,
        MonthlyDayOfWeek = 4,
        YearlyFixed = 5,
        YearlyDayOfWeek = 6,
    }

    /// <summary>
    /// Stubbing state of a message or attachment.
    /// </summary>
    public enum StubStatus
    {
        /// <summary>
        /// NOT_STUBBED is 0, the value of an unset field; SUBMITTED sits between not stubbed and
        /// stubbed.
        /// </summary>
        NOT_STUBBED = 0,
        STUBBED = 1,
        SUBMITTED = 2,

        /// <summary>
        /// A stub whose archived copy is gone: it is reported, there is nothing to restore.
        /// </summary>
        Orphan = 3,
    }

    /// <summary>
    /// Tagging state of a message.
    /// </summary>
    public enum TagStatus
    {
        NOT_TAGGED = 0,
        TAGGED = 1,
        SUBMITTED = 2,
    }

    /// <summary>
    /// Result of unstubbing a message.
    /// </summary>
    public enum UnstubResult
    {
        /// <summary>
        /// UNSTUB_COMPLETE is 0, so an unset result reads as complete; test NO_STUBS_FOUND and
        /// STUBS_REMAIN explicitly.
        /// </summary>
        UNSTUB_COMPLETE = 0,
        NO_STUBS_FOUND = 1,
        STUBS_REMAIN = 2,
    }

    /// <summary>
    /// Result of untagging a message.
    /// </summary>
    public enum UntagResult
    {
        UNTAG_COMPLETE = 0,
        NO_TAG_FOUND = 1,
        TAGS_REMAIN = 2,
    }
}
