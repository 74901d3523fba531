using System.Collections;

using TELLERA.Components.Synchronization.Directory;
using TELLERA.Recovery.Archive;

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

        public override IEnumerator GetEnumerator()
        {
            return new ServerUsersEnumerator(m_server);
        }
    }
}
