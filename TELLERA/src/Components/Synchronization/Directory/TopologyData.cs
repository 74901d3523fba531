/*
 * Gathers the admin and routing groups of one topology source and answers lookups over them.
 * Servers are indexed lazily by distinguished name from the admin groups only, and stores are then
 * indexed by internal name from those servers. Both indexes are built on first use and never
 * rebuilt, so sites and servers should be added before any lookup. GetTopology searches servers,
 * then stores, then admin and routing groups, and toTransportTopologyData copies both group lists
 * into a TopologyData3.
 */
using System;
using System.Collections;

using System.Collections.Specialized;

using TELLERA.Datacenter.Legacy.DirectoryService;
namespace TELLERA.Components.Synchronization.Directory
{
	public class TopologyData
	{
		private string m_sourceName;
		
		private IList m_routingGroups = new ArrayList(10);
		private IList m_adminGroups = new ArrayList(10);
		
		// IDictionary<String, Server> serversByLookupName
		private IDictionary m_servers;

		// IDictionary<String, Store> storesByInternalName
		private IDictionary m_stores;

		public TopologyData()
		{
		}

		public string sourceName
		{
			get { return m_sourceName; }
			set { m_sourceName = value; }
		}

		public IList routingGroups
		{
			get { return m_routingGroups; }
		}

		public IList adminGroups
		{
			get { return m_adminGroups; }
		}

		public Site GetAdminGroup(string dn)
		{
			return FindSiteByDN(m_adminGroups, dn);
		}
		public Site GetRoutingGroup(string dn)
		{
			return FindSiteByDN(m_routingGroups, dn);
		}

		/// <summary>
		/// Linear scan that returns the first site whose distinguished name matches exactly, or
		/// null.
		/// </summary>
		private Site FindSiteByDN(IList sites, string dn)
		{
			foreach (Site s in sites)
			{
				if (s.distinguishedName == dn)
				{
					return s;
				}
			}
			return null;
		}


		#region Server methods
		private IDictionary ServerMap
		{
			get
			{
				// Built on first use only, so a server added to an admin group afterwards never
				// appears in the map; if two servers share a distinguished name, the later one
				// wins.
				if (m_servers == null)
				{
					m_servers = new HybridDictionary();
					foreach (Site s in m_adminGroups)
					{
						foreach (Server server in s.servers)
						{
							m_servers[server.distinguishedName] = server;
						}
					}
				}
				return m_servers;
			}
		}

		public IEnumerable Servers
		{
			get
			{
                // Sorts a new copy on each call, so callers can change the list without touching
                // the map.
                ArrayList list = new ArrayList(ServerMap.Values);
                list.Sort(Server.COMPARER);
				return list;
			}
		}

		public Server GetServer(string serverDN)
		{
			// The HybridDictionary indexer gives null for an unknown key, so this returns null
			// rather than throwing.
			return (Server)ServerMap[serverDN];
		}

		#endregion

		#region Store methods
	
		private IDictionary StoreMap
		{
			get
			{
				if (m_stores == null)
				{
					m_stores = new HybridDictionary();
					// Reads servers through Servers, so ServerMap is built first if it does not
					// exist yet.
					foreach (Server svr in Servers)
					{
						foreach (Store store in svr.stores)
						{
							// Keyed by internal name, so GetStore's argument is matched against
							// internal names, not distinguished names.
							m_stores[store.internalName] = store;
						}
					}
				}
				return m_stores;
			}
		}

		public IEnumerable Stores 
		{ 
			get
			{ 
				return StoreMap.Values;
			} 
		}

		public Store GetStore(string storeDN)
		{
			return (Store)StoreMap[storeDN];
		}

		#endregion

		public ITopology GetTopology(string lookupName)
		{
			// A name matching both a server and a store returns the server, since servers are
			// checked first; null comes back when nothing matches.
			if (ServerMap.Contains(lookupName))
				return ServerMap[lookupName] as Server;

			if (StoreMap.Contains(lookupName))
				return StoreMap[lookupName] as Store;

			Site site = GetAdminGroup(lookupName);
			if (site == null)
				site = GetRoutingGroup(lookupName);
			return site;
		}

        internal TopologyData3 toTransportTopologyData()
        {
            TopologyData3 trans = new TopologyData3();
            trans.sourceName = this.m_sourceName;
            trans.adminGroups = new ExchSite3[this.m_adminGroups.Count];
            int j = 0;
            foreach (Site site in m_adminGroups)
            {
                trans.adminGroups[j++] = site.toTransportExchSite();
            }

            trans.routingGroups = new ExchSite3[this.m_routingGroups.Count];
            j = 0;
            foreach (Site site in m_routingGroups)
            {
                trans.routingGroups[j++] = site.toTransportExchSite();
            }

            return trans;
        }
	}
}
