/*
 * Pairs a server with one of its user accounts as a read-only unit of mailbox work.
 */
using TELLERA.Components.Synchronization.Directory;

namespace TELLERA.SyncManager.Mailbox
{
	public class WorkUnit
	{
		Server m_server;
		UserAccount m_userAccount;
		public WorkUnit(Server server, UserAccount userAccount)
		{
			m_server = server;
			m_userAccount = userAccount;
		}

		public Server WorkServer
		{
			get
			{
				return m_server;
			}
		}

		public UserAccount WorkAccount
		{
			get
			{
				return m_userAccount;
			}
		}

	}
}
