using System.Collections;

using TELLERA.Components.Synchronization.Directory;

namespace TELLERA.Recovery
{
    /// <summary>The archive's mailboxes on the stores of one server.</summary>
    public class ServerSet : RecoverySet
    {
        private Server m_server;

        public ServerSet(Server server, int count) : base("Server " + server.displayName, count)
        {
            m_server = server;
        }

        internal static void AddMailboxes(Server server, ArrayList mailboxes)
        {
            foreach (Store store in server.stores)
            {
                mailboxes.AddRange(ArchiveDirectory.GetMailboxesOnStore(store));
            }
        }

        public override IEnumerator GetEnumerator()
        {
            ArrayList mailboxes = new ArrayList();
            AddMailboxes(m_server, mailboxes);
            return mailboxes.GetEnumerator();
        }
    }
}
