using System.Collections;

using TELLERA.Components.Synchronization.Directory;
using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery
{
    /// <summary>The archive's mailboxes on the servers of one site (routing group).</summary>
    public class SiteSet : RecoverySet
    {
        private Site m_site;

        public SiteSet(Site site, int count) : base("Site " + site.displayName, count)
        {
            m_site = site;
        }

        public override IEnumerator GetEnumerator()
        {
            return new SiteUsersEnumerator(m_site);
        }
    }
}
