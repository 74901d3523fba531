using System.Collections;

namespace TELLERA.Components.Synchronization.Directory.LotusNotes
{
	/// <summary>
	/// The Domino servers of the ($Servers) view as topology: one group per Notes domain, holding
	/// its servers, each with its default mail store. Names are lowercased, as the users' home
	/// server and store are.
	/// </summary>
	public class NotesServers
	{
		private readonly NotesResults m_results;

		public NotesServers(NotesResults results)
		{
			m_results = results;
		}

		/// <summary>
		/// The store that holds a server's mail files.
		/// </summary>
		public static string GetDefaultStoreName(string serverDistinguishedName)
		{
			return serverDistinguishedName + "/mail";
		}

		/// <summary>
		/// Adds a Site per Notes domain of the servers to groups.
		/// </summary>
		public void GetGroups(IList groups)
		{
			Hashtable sites = new Hashtable();
			foreach (NotesResult result in m_results.Results)
			{
				string domain = result.GetProperty("Domain");
				Site site = (Site) sites[domain.ToLower()];
				if (site == null)
				{
					site = new Site();
					site.displayName = domain;
					site.internalName = site.distinguishedName = domain.ToLower();
					sites[site.internalName] = site;
					groups.Add(site);
				}

				Server server = new Server();
				server.distinguishedName = server.internalName = result.GetProperty("ServerName").ToLower();
				server.displayName = NotesUtil.GetServerDisplayName(result.GetProperty("ServerName"));
				server.serialNumber = "Domino " + result.GetProperty("ServerBuildNumber");

				Store store = new Store();
				store.internalName = store.distinguishedName = GetDefaultStoreName(server.distinguishedName).ToLower();
				store.displayName = "Mail";
				store.homeServerDistinguishedName = server.distinguishedName;
				server.stores.Add(store);
				site.servers.Add(server);
			}
		}
	}
}
