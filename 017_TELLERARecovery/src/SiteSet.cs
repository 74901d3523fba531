using System.Collections;

using TELLERA.Components.Synchronization.Directory;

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
            ArrayList mailboxes = new ArrayList();
            foreach (Server server in m_site.servers)
            {
                ServerSet.AddMailboxes(server, mailboxes);
            }
            return mailboxes.GetEnumerator();
        }
    }
}
