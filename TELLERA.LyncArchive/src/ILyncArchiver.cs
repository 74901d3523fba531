/*
 * Declares what an archiver offers: start it with a retention window in days, stop it, ask if it
 * is running, tune parallelism, and export reports into a BlockingCollection under a
 * CancellationToken.
 */
using System.Collections.Concurrent;
using System.Threading;
using TELLERA.LyncArchive.Common;

namespace TELLERA.LyncArchive
{
    public interface ILyncArchiver
    {
        int MaxDegreeOfParallelism { get; set; }
        int OldestRetentionPolicyDays { get; set; }

        void Run(int oldestRetentionPolicyDays);

        void Stop();

        bool IsRunning();

        string DisplayName { get; set; }

        bool EnableParallelLyncArchiving { get; set; }

        int NumParallelLyncArchivingPerCPU { get; set; }

        void ExportLyncArchive(BlockingCollection<LyncArchivingReport> exportReports, CancellationToken ct);
    }
}
