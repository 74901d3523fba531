/*
 * Extends RecoveryArchive with an archive type, an owner flag and a reviewer group name, and can
 * be built from either legacy record type.
 */
namespace TELLERA.Components.Recovery
{
    public class RecoveryArchive2 : RecoveryArchive
    {
        public const int TYPE_RECOVERY = 1;
        public const int TYPE_DISCOVERY = 2;

        private int m_archiveType;
        private bool m_isOwner;
        private string m_reviewerGroupName;

        /// <summary>
        /// When built from the plain legacy record, the extra fields keep their defaults: type 0,
        /// not owner, and no reviewer group.
        /// </summary>
        internal RecoveryArchive2(TELLERA.Datacenter.Legacy.RecoveryService.RecoveryArchive ra) : base(ra) { }

        /// <summary>
        /// MessageSize is fixed at 0L, and sizeInBytes becomes Size.
        /// </summary>
        internal RecoveryArchive2(TELLERA.Datacenter.Legacy.RecoveryService.RecoveryArchive2 ra)
            : base(ra.mailboxCount, ra.messageCount, 0L, ra.sizeInBytes, ra.name, ra.url, ra.contentUrl)
        {
            m_isOwner = ra.owner;
            m_archiveType = ra.archiveType;
            m_reviewerGroupName = ra.reviewerGroupName;
        }

        public int ArchiveType { get { return m_archiveType; } }
        public bool IsOwner { get { return m_isOwner; } }
        public string ReviewerGroupName { get { return m_reviewerGroupName; } }
    }
}
