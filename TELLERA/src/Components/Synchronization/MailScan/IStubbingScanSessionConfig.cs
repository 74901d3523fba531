/*
 * Declares a stubbing scan's settings: a UTC start time, an iteration interval and maximum count,
 * the users covered, and message filters by attachments, message class, modified time, size range,
 * deleted items, created folders, a folder predicate, and retention and modified intervals.
 */
namespace TELLERA.Components.Synchronization.MailScan
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Configuration of a stubbing scan session.
    /// </summary>
    public interface IStubbingScanSessionConfig
    {
        DateTime StartTimeUtc { get; set; }
        TimeSpan IterationInterval { get; set; }
        int MaxIterations { get; set; }
        void SetUsers(IEnumerable<MailScanUser> users);
        bool SearchOnlyMailWithAttachments { get; set; }
        bool SearchOnlyStandardMessageClass { get; set; }
        bool SearchModifiedTime { get; set; }
        DateTime ModifiedTime { get; set; }
        int MinimumMessageSize { get; set; }
        int MaximumMessageSize { get; set; }
        bool IncludeDeletedItemsFolder { get; set; }
        List<string> CreateFolders { get; set; }
        Predicate<string> AcceptFolder { get; set; }
        TimeSpan RetentionInterval { get; set; }
        TimeSpan ModifiedInterval { get; set; }
    }
}
