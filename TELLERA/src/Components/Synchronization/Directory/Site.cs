/*
 * Models one site, used for both admin and routing groups, holding its names and a list of Server
 * objects. Its lookup name is its distinguished name, and toTransportExchSite turns it into an
 * ExchSite3.
 */
using System.Collections;
using TELLERA.Datacenter.Legacy.DirectoryService;
namespace TELLERA.Components.Synchronization.Directory
{
	public class Site : ITopology
	{
		private string m_displayName;
		private string m_internalName;
		private string m_distinguishedName;
		private string m_legacyExchangeDN;

		/// <summary>
		/// Callers add to this list through the servers property, which returns it directly; each
		/// entry must be a Server or toTransportExchSite throws an invalid cast.
		/// </summary>
		private IList m_servers = new ArrayList(20);

		public string displayName
		{
			get { return m_displayName; }
			set { m_displayName = value; }
		}

		public string internalName
		{
			get { return m_internalName; }
			set { m_internalName = value; }
		}

		public string distinguishedName
		{
			get { return m_distinguishedName; }
			set { m_distinguishedName = value; }
		}

		public string legacyExchangeDN
		{
			get { return m_legacyExchangeDN; }
			set { m_legacyExchangeDN = value; }
		}

		public string lookupName
		{
			get { return distinguishedName; }
		}

		public IList servers
		{
			get { return m_servers; }
		}

		internal ExchSite3 toTransportExchSite()
		{
			// Only the display name, internal name and servers are copied; the distinguished and
			// legacy names are left out of the transport object.
			ExchSite3 transSite = new ExchSite3();
			transSite.displayName = this.m_displayName;
			transSite.internalName  = this.m_internalName;
			transSite.servers = new ExchServer3[this.m_servers.Count];
			int j = 0;
			foreach(Server server in this.m_servers)
			{
				transSite.servers[j++] = server.toTransportExchServer();
			}
			return transSite;
		}
		public override string ToString() { return m_displayName; }
	}
}
