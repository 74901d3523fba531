using TELLERA.Components.Replication;

namespace TELLERA.Transfer
{
    /// <summary>
    /// Each file set claimed must be released exactly once, with the send result.
    /// </summary>
    public interface IFileQueue
    {
        /// <summary>
        /// atomic operation to claim a file and mark it as being transfered
        /// </summary>
        /// <returns></returns>
        ReplicationFileSet ClaimFileSet();

        /// <summary>
        /// releases a file which was processed by a worker thread to be available again if an exception occurred while sending
        /// </summary>
        /// <param name="rfs"></param>
        /// <param name="isSuccessful"></param>
        void ReleaseFileSetClaim(ReplicationFileSet rfs, bool isSuccessful);

        /// <summary>
        /// the number of files waiting to get transfered
        /// </summary>
        int Count { get; }
    }
}
