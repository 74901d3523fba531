/*
 * Reads Exchange configuration objects (servers, stores, administrative and routing groups) from
 * the configuration partition of every domain in the configured tree list over LDAP, and hands out
 * lazy enumerables of users, distribution lists, contacts and cloud users. Each lookup builds an
 * LDAP path from the configured server, port and the domain's query DN, then searches below
 * "cn=Configuration". The lookups treat a "no such object" COM error as an empty domain and move
 * on, while other errors reach the caller. GetTopology merges the four lookup tables by lowercased
 * distinguished names into a TopologyData tree and records which Exchange generations were seen.
 * The only state kept between calls is a lazily filled store table used by GetStore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Runtime.InteropServices;

using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Directory.Exchange.Office365;
using TELLERA.Utils.Collections;
using TELLERA.Datacenter.Legacy.DirectoryService;

using log4net;

namespace TELLERA.Components.Synchronization.Directory.Exchange
{
	/// <summary>
	/// Implementation of IDirectorySyncProvider for communicating
	/// with Exchange 2000 or 2003.
	/// </summary>
	public class E2KDirectoryProvider : SyncProviderBase, IDirectorySyncProvider
	{
		#region Private Fields

		readonly ILog m_logger = LogManager.GetLogger(typeof(E2KDirectoryProvider));
		/// <summary>
		/// A server whose "heuristics" attribute converts to exactly this value is marked clustered
		/// in getServers; any other value, or a missing or unreadable attribute, leaves it
		/// unclustered.
		/// </summary>
		readonly long CLUSTER_HEURISTICS_NUM = 1579012;
		/// <summary>
		/// Lazy cache for GetStore, filled on its first call from getStores and never refreshed for
		/// the life of this instance; keys are lowercased store distinguished names. GetTopology
		/// runs its own store query and does not fill this table.
		/// </summary>
		private Hashtable m_stores;

		#endregion //Private Fields

		#region Constructor

		/// <summary>
		/// Creates a new Exchange 2000/2003 provider on default ports.
		/// </summary>
		public E2KDirectoryProvider()
		{
		}

		#endregion //Constructor

		#region Private Properties

		/// <summary>
		/// Every query method reads server, port, trees and page size through this cast of the base
		/// configuration, so a configuration of any other type fails here with an
		/// InvalidCastException.
		/// </summary>
		private E2KDirectoryProviderConfig MyConfig
		{
			get {return (E2KDirectoryProviderConfig) base.Config; }
		}

		#endregion //Private Properties


		#region Public Methods

		/// <summary>
		/// Method that does validation on the configuration before testing the connection.
		///
		/// First determines whether the server is really an Exchange 2000 or 2003 server
		/// by making an LDAP query for Exchange objects on every domain given.
		///
		/// Returns <c>null</c> if determined to be a valid configuration.  Otherwise, returns
		/// an error message indicating why the configuration is invalid.
		///
		/// </summary>
		/// <param name="providerConfig"></param>
		/// <returns></returns>
		public override String ValidateConfiguration(ProviderConfig providerConfig)
		{
			// The cast sits outside the try block, so a wrong configuration type propagates
			// instead of becoming an error string.
			E2KDirectoryProviderConfig config = (E2KDirectoryProviderConfig) providerConfig;
			// Stays null until the loop has started, which lets the error message below leave out
			// the domain when the failure came before any domain was tried.
			string currentDomain = null;
			string errorResult = null;

			try
			{
				// Domains are tried in order and the first one holding any Exchange server object
				// decides the result, so one valid domain is enough to pass validation. With an
				// empty tree list the loop is skipped and the "could not find" message is
				// returned.
				foreach(string domain in config.Trees)
				{
					currentDomain = domain;

					//Make an LDAP query on this domain to find an Exchange server
					string ldapPath = "LDAP://" +
						config.Server + ":" + config.Port + "/cn=Configuration," +
						config.CreateQueryDomain(currentDomain);

					m_logger.Info(String.Format("Making LDAP query in E2K validateConfiguration \n{0}", ldapPath));

					DirectoryEntry dirEntry = new DirectoryEntry(ldapPath);
					// The shared default authentication type is used here, as in the topology
					// lookups, rather than the explicit flag set used by getAuthDomainName and
					// GetOrgName.
					dirEntry.AuthenticationType = UserEnumerator.DEFAULT_AUTH_TYPE;

					try
					{
						DirectorySearcher dirSearch = new DirectorySearcher(
							dirEntry,
							"(&(objectCategory=msExchExchangeServer)(objectClass=msExchExchangeServer))",
							new string[] { "distinguishedname", "cn"},
							SearchScope.Subtree);

						// FindOne returns null rather than throwing when the subtree holds no
						// matching object, which leads to the next domain.
						SearchResult resEnt = dirSearch.FindOne ();

						if (resEnt != null)
						{// no exceptions occurred, indicating a valid config
							return null;
						}
					}
					catch(COMException exc)
					{
						// The check matches the English text of the COM error message, lowercased;
						// a "no such object" error means this domain has no configuration
						// container to search, so it is skipped like an empty result.
						if (exc.Message.ToLower().StartsWith("there is no such object on the server"))
						{// this happens occassionaly
							continue;
						}
						// Any other COM error is rethrown to the outer catch, which turns it into
						// one of the messages below.
						throw;
					}
				}

				// Reached only when every domain was either empty or missing, so no Exchange
				// server was found anywhere.
				errorResult = "Could not find any Exchange servers.";
			}
			catch (Exception exc)
			{
				// The prefix names the server and, once the loop has started, the domain that was
				// being queried when the failure happened.
				string errorMessage = "Error making LDAP query against server " + config.Server +
					((currentDomain != null) ? " for domain " + currentDomain : "");

				// These substring checks are case-sensitive and tested in order; the first match
				// picks the hint added to the message. For example, a message containing "The
				// server is not operational" yields the prefix plus a note naming the configured
				// port.
				if ( exc.Message.IndexOf("referral was returned") >= 0 )
				{
					errorResult = errorMessage + ".  The domain may be specified incorrectly.";
				}
				else if ( exc.Message.IndexOf("The server is not operational") >= 0 )
				{
					errorResult = errorMessage + ".  The server does not exist or is not listening on port " + config.Port;
				}
				else if ( exc.Message.IndexOf("protocol error") >= 0 )
				{
					errorResult = errorMessage + ".  The server does not appear to be a Win2K DC.";
				}
				else
				{
					// Unrecognised failures drop the server and domain prefix and report the raw
					// exception text instead.
					errorResult = "Unable to communicate with server: " + exc.Message;
				}
			}

			// A null result means valid; any string is the reason the configuration was rejected.
			return errorResult;
		}

		/// <summary>
		/// Builds one user enumerator per configured tree and wraps the sequence of those
		/// enumerators in an ExpandingEnumerable. A non-null server is passed on to each
		/// UserEnumerable; a null server uses the constructor without one. Only the attribute array
		/// is checked for null.
		/// </summary>
		public ExpandingEnumerable GetUserSearchDomainEnumerable (E2KDirectoryProviderConfig config, Server server, string[] attributes)
		{
			if ( attributes == null )
			{
				throw new ArgumentNullException("attributes");
			}

			ArrayList rootEnumerators = new ArrayList();

			// Every tree gets its own copy of the configuration so that setting CurrentDomain
			// affects only that tree's search. GetEnumerator is called for each tree while this
			// method runs, not when the caller starts iterating.
			foreach ( string tree in config.Trees )
			{
				E2KDirectoryProviderConfig domainConfig = new E2KDirectoryProviderConfig (config);
				domainConfig.CurrentDomain = tree; // NOTE not very nice, but is needed to avoid accidental sharing
				if ( server != null )
				{
					rootEnumerators.Add((new UserEnumerable(new E2KUserSearch(domainConfig, attributes), server)).GetEnumerator());
				}
				else
				{
					rootEnumerators.Add((new UserEnumerable(new E2KUserSearch(domainConfig, attributes))).GetEnumerator());
				}
			}

			// The caller receives an enumerable over the per-tree enumerators in the order of
			// config.Trees.
			return new ExpandingEnumerable(rootEnumerators.GetEnumerator());
		}

		/// <summary>
		/// Same per-tree pattern as the user search, with each tree's distribution-list search
		/// strategy receiving the shared topology data.
		/// </summary>
		public ExpandingEnumerable GetDistributionListDomainEnumerable (E2KDirectoryProviderConfig config, TopologyData topologyData)
		{
			ArrayList rootEnumerators = new ArrayList();
			foreach (string tree in config.Trees )
			{
				E2KDirectoryProviderConfig domainConfig = new E2KDirectoryProviderConfig (config);
				domainConfig.CurrentDomain = tree; // NOTE not very nice, but is needed to avoid accidental sharing
                rootEnumerators.Add((new DListEnumerable(new E2KDListSearchStrategy(domainConfig, topologyData))).GetEnumerator());
			}

			return new ExpandingEnumerable(rootEnumerators.GetEnumerator());
		}

		/// <summary>
		/// Same per-tree pattern for contacts; the Office 365 flag is handed unchanged to every
		/// tree's contact search strategy.
		/// </summary>
		public ExpandingEnumerable GetCustomAccountDomainEnumerable(E2KDirectoryProviderConfig config, bool office365Enabled)
		{
			ArrayList rootEnumerators = new ArrayList();
            foreach (string tree in config.Trees)
			{
				E2KDirectoryProviderConfig domainConfig = new E2KDirectoryProviderConfig (config);
				domainConfig.CurrentDomain = tree; // NOTE not very nice, but is needed to avoid accidental sharing
				rootEnumerators.Add((new CustomAccountEnumerable(new E2KContactSearchStrategy(domainConfig, office365Enabled))).GetEnumerator());
			}

			return new ExpandingEnumerable(rootEnumerators.GetEnumerator());
		}

		/// <summary>
		/// Same per-tree pattern as the user search, but for cloud users: every tree's search
		/// receives the same attribute list, custom LDAP query and cloud type. There is no server
		/// filter on this path.
		/// </summary>
		public ExpandingEnumerable GetCloudUserSearchDomainEnumerable (E2KDirectoryProviderConfig config, string[] attributes, string customLDAPQuery, TELLERACloudType telleraCloudType )
		{
			if ( attributes == null )
			{
				throw new ArgumentNullException("attributes");
			}

			ArrayList rootEnumerators = new ArrayList();

            foreach (string tree in config.Trees)
			{
				E2KDirectoryProviderConfig domainConfig = new E2KDirectoryProviderConfig (config);
				domainConfig.CurrentDomain = tree; // NOTE not very nice, but is needed to avoid accidental sharing
				rootEnumerators.Add((new CloudUserEnumerable(new E2KCloudUserSearch(domainConfig, attributes, customLDAPQuery, telleraCloudType))).GetEnumerator());
			}

			return new ExpandingEnumerable(rootEnumerators.GetEnumerator());
		}

		/// <summary>
		/// Enumerator to iterate over all users in the Exchange 2000 or 2003 directory.
		/// When iterating, all the attributes given will be fetched from the directory.
		/// </summary>
		/// <param name="attributes">Any attributes other than those mentioned in
		/// IUserFieldMapping, which must be mapped from the directory to Eascentral.</param>
		/// <returns></returns>
		public IUserEnumerable GetUserAccountEnumerable (string[] attributes)
		{
			// Passing a null server selects the per-tree searches that are not tied to one server.
			return new UserEnumerable(GetUserSearchDomainEnumerable(MyConfig, null, attributes));
		}

		public IUserEnumerable GetOffice365CloudUserAccountEnumerable(string[] attributes, string customLDAPQuery)
		{
			// The cloud type is fixed to Office 365 here; the custom LDAP query is passed through
			// unchanged.
			return new UserEnumerable(GetCloudUserSearchDomainEnumerable(MyConfig, attributes, customLDAPQuery, TELLERACloudType.Office365));
		}

		/// <summary>
		/// Enumerator to iterate over all users on this Exchange
		/// 2000 or 2003 server.
		/// When iterating, all the attributes given will be fetched from the directory.
		/// </summary>
		/// <param name="server"></param>
		/// <param name="attributes"></param>
		/// <returns></returns>
		public IUserEnumerable GetUserAccountsByServer (Server server, string[] attributes)
		{
			// Same chain as GetUserAccountEnumerable, but each per-tree search is bound to the
			// given server.
			return new UserEnumerable(GetUserSearchDomainEnumerable(MyConfig, server, attributes));
		}

		/// <summary>
		/// Enumerator to iterate over all dlists in the Exchange 2000 or 2003 directory.
		/// When iterating, all the attributes mentioned in IDListFieldMapping, the Exchange implementation,
		/// will be fetched from the directory.
		/// </summary>
		/// <returns></returns>
		public IDListEnumerable GetDistributionLists (TopologyData topologyData)
		{
            // The provider's own configuration is used, so every configured tree contributes
            // distribution lists.
            return new DListEnumerable(GetDistributionListDomainEnumerable(MyConfig, topologyData));
        }

		public ICustomAccountEnumerable GetCustomAccounts(bool office365Enabled)
		{
			// Contacts from every configured tree are returned, with the Office 365 flag
			// controlling each tree's search strategy.
			return new CustomAccountEnumerable(GetCustomAccountDomainEnumerable(MyConfig, office365Enabled));
		}

		/// <summary>
		/// Gets a single user account.
		/// </summary>
		/// <param name="systemId"></param>
		/// <returns></returns>
		public UserAccount GetUserAccount( string systemId )
		{
			// The search is created with no extra attributes and disposed by the using block once
			// the single lookup returns.
			using( E2KUserSearch userSearch = new E2KUserSearch(MyConfig, new string[0]) )
			{
				// The external system id is converted back with UnformatSystemId before the
				// lookup.
				return userSearch.GetUser( ExchangeProviderUtils.UnformatSystemId(systemId) );
			}
		}

		/// <summary>
		/// Gets a single user account by SMTP Email Address
		/// </summary>
		/// <param name="smtpEmailAddress">smtpEmailAddress</param>
		/// <returns>UseAccount</returns>
		public UserAccount GetUserAccountBySMTPEmailAddress(string smtpEmailAddress)
		{
			// Unlike GetUserAccount, the address is passed to the search as given, with no
			// conversion.
			using(E2KUserSearch userSearch = new E2KUserSearch(MyConfig, new string[0]))
			{
				return userSearch.GetUserBySMTPEmailAddress(smtpEmailAddress);
			}
		}

		public Store GetStore (string mailboxDBName)
		{
			// The first call runs the full store query across all trees; later calls reuse that
			// table, so stores added to the directory afterwards are not seen by this instance.
			if ( m_stores == null )
			{
				m_stores = getStores();
			}

			// Check if it is there
			if ( m_stores.ContainsKey(mailboxDBName.ToLower()) )
			{
				// The lookup lowercases the argument because the table keys are lowercased
				// distinguished names. A null argument throws a NullReferenceException on ToLower
				// before any lookup.
				return (Store) m_stores[mailboxDBName.ToLower()];
			}
			else
			{
				// Unknown names give null rather than an exception.
				return null;
			}
		}

		/// <summary>
		/// Gets a user's primary email address
		/// </summary>
		/// <param name="primaryKey"></param>
		/// <returns></returns>
		public string GetEmailAddress(string primaryKey)
		{
			// Unlike GetUserAccount, the key is passed to GetUser without UnformatSystemId.
			using ( E2KUserSearch userSearch = new E2KUserSearch(MyConfig, new string[0]) )
			{
				UserAccount user = userSearch.GetUser ( primaryKey );
				// Returns the first entry in the user's address list, or null when the user is
				// missing or has no addresses.
				return (null == user || user.EmailAddresses.Count == 0) ? null : user.EmailAddresses[0];
			}
		}

		/// <summary>
		/// Retrieves information about the topology of the Exchange 2000 or 2003 server.  This includes
		/// information about the Administrative Groups, Routing Groups, Servers, and Stores in this server.
		/// This information is typically used by the Exchange Provisioner to help decide where to create
		/// new mailboxes in the directory.
		///
		/// The Exchange Topology object is loaded up whether or not <c>searchOnStartup</c> is set in
		/// the configuration object.
		/// </summary>
		/// <returns></returns>
		public TopologyData GetTopology()
		{
			// These flags record which Exchange generations appear among the servers that were
			// placed in both an admin group and a routing group; servers skipped below do not set
			// them.
			bool e2k = false;
			bool e2k7 = false;
            bool e2k10 = false;
            bool exchange2013 = false;

			TopologyData topologyData = new TopologyData();

			// Get information about the administrative groups
			m_logger.Info( "Retrieving Administrative Groups" );
            // The four tables are fetched one after another, each with its own query per tree,
            // before any linking starts. Admin groups are keyed by their formatted legacy DN,
            // routing groups by lowercased DN, and servers and stores by lowercased DN.
            var adminGroups = getAdminGroups();

			// Get information about the routing groups
			m_logger.Info( "Retrieving Routing Groups" );
            var routingGroups = getRoutingGroups();

			// Get the Exchange servers
			m_logger.Info( "Retrieving All Servers" );
            var servers = getServers();

			// Get the stores
			m_logger.Info( "Retrieving All Stores" );
            var stores = getStores();

			// Assign the servers to the admin and routing groups
			foreach( Server server in servers.Values )
			{
				// A server is linked only when both its admin group and its routing group are
				// found. Hashtable indexing returns null for a missing key, so the casts below do
				// not throw.
				m_logger.Debug("Server dn: " + server.distinguishedName);
				// The key is the tail of the server's formatted legacy DN cut out in getServers,
				// and it must equal an admin group's formatted, lowercased legacy DN.
				Site adminGroup = (Site) adminGroups[ server.adminGroupDistinguishedName ];
				if( adminGroup == null )
				{
					m_logger.Warn( string.Format("Error processing server {0}: no such admin group: {1}.", server.displayName, server.adminGroupDistinguishedName ) );
					continue;
                }

				// Both sides are lowercased distinguished names: msExchHomeRoutingGroup on the
				// server and distinguishedname on the routing group.
				Site routingGroup = (Site) routingGroups[ server.routingGroupDistinguishedName ];
				if( routingGroup == null )
				{
					m_logger.Warn( string.Format("Error processing server {0}: no such routing group: {1}.",server.displayName,  server.routingGroupDistinguishedName ) );
					continue;
				}

				// The same Server object goes into both groups, so stores attached to it later
				// appear under both.
				adminGroup.servers.Add( server );
				routingGroup.servers.Add( server );
				// The two chains are checked separately: e2k and e2k7 exclude each other, as do
				// e2k10 and 2013, but a server can set one flag from each chain. For example, one
				// e2k10 server and one 2013 server give PreExchange2013Found and Exchange2013Found
				// both true.
				if ( server.isE2k() )
				{
					e2k = true;
				}
				else if ( server.isE2k7() )
				{
					e2k7 = true;
				}
                if (server.isE2k10())
                {
                    e2k10 = true;
                }
                else if (server.isExchange2013())
                {
                    exchange2013 = true;
                }
			}

			// Add the admin and routing groups to the topology
			topologyData.adminGroups.AddRange(adminGroups.Values);
			// Groups with no servers are still added, because these are all values from the lookup
			// tables and not only the groups that received servers.
			topologyData.routingGroups.AddRange(routingGroups.Values);

            // Any of the three older flags counts as an older Exchange server being present.
            ExchangeEnvironmentData envData = new ExchangeEnvironmentData()
            {
                PreExchange2013Found = e2k || e2k7 || e2k10,
                Exchange2013Found = exchange2013
            };

            // The environment data is saved before stores are attached, so it depends only on the
            // server pass above.
            ExchangeEnvironmentData.SaveExchangeEnvironmentData(envData);

            // Assign the stores to the servers
            foreach (Store store in stores.Values)
            {
                m_logger.Debug("Store home server dn: " + store.homeServerDistinguishedName);
                // Stores are matched by their lowercased msExchOwningServer value against the
                // lowercased server DNs used as keys. A server left out of both groups above still
                // receives its stores here, although no group in the result contains it.
                Server homeServer = (Server)servers[store.homeServerDistinguishedName];
                if (homeServer == null)
                {
                    m_logger.Warn(string.Format
                        ("Error processing store {0}: no such server: {1}.", store.displayName, store.homeServerDistinguishedName));
                    continue;
                }
                // A store whose owning server is not in the table is logged and left out; this
                // includes servers that getServers dropped for lacking a parseable admin group.
                homeServer.stores.Add(store);
            }

			// Only administrative and routing groups are attached directly; servers and stores are
			// reachable through the groups' server lists.
			return topologyData;

		}

		#endregion //Public Methods

		#region Private Methods
		/// <summary>
		/// Get the NetBIOS name of the given domain
		/// </summary>
		/// <param name="domain"></param>
		/// <returns></returns>
		public string getAuthDomainName(string domain)
		{
			// Returns the lowercased NetBIOS name of the given DNS domain, or null when no
			// cross-reference matches or the configuration container does not exist.
			string authDomainName = null;
			string ldapPath = "LDAP://" +
				MyConfig.Server + ":" + MyConfig.Port + "/cn=Configuration," +
				MyConfig.CreateQueryDomain(domain);

			m_logger.Debug("the get auth domain ldap is: " + ldapPath);
			// Fixed flags are used here instead of the shared default authentication type used by
			// the topology queries.
			AuthenticationTypes authTypes = AuthenticationTypes.Secure | AuthenticationTypes.Delegation | AuthenticationTypes.ServerBind;
			DirectoryEntry dirEntry = new DirectoryEntry(ldapPath);
			dirEntry.AuthenticationType = authTypes;

			string filter = String.Format("(&(objectClass=crossRef))");
			// crossRef objects under the configuration container carry both the NetBIOS name and
			// the DNS root of each domain, so one search covers all domains the server knows.
			DirectorySearcher dirSearch = new DirectorySearcher(dirEntry, filter, new string[] { "nETBIOSName", "dnsRoot" }, SearchScope.Subtree);
			// Setting a page size makes the search paged, so result sets larger than one page are
			// still returned in full.
			dirSearch.PageSize = MyConfig.MaxResults;

			SearchResultCollection adminDomainResults = null;
			try
			{
				// Any COM error other than "no such object" is rethrown; non-COM exceptions are
				// not caught at all.
				adminDomainResults = dirSearch.FindAll();
			}
			catch (COMException exc)
			{
				// On "no such object" the results stay null, so the method returns null.
				if (!exc.Message.ToLower().StartsWith("there is no such object on the server"))
				{// this happens occassionally
					throw;
				}
				// swallow the exception and return null
			}

			if (adminDomainResults != null)
			{
				IEnumerator enumerator = adminDomainResults.GetEnumerator();
				while (enumerator.MoveNext())
				{
					SearchResult searchResult = (SearchResult)enumerator.Current;

					// Property names are read in lowercase because the result property collection
					// is keyed case-insensitively. Entries lacking either value are skipped.
					if (searchResult.Properties.Contains("netbiosname") && searchResult.Properties.Contains("dnsroot"))
					{
						// Only the first value of each property is read. For example, a crossRef
						// with dnsroot "Sales.Corp" and netbiosname "SALES" matches the argument
						// "sales.corp" and yields "sales".
						string netbiosName = ((string)searchResult.Properties["netbiosname"][0]).ToLower();
						string dnsRoot = ((string)searchResult.Properties["dnsroot"][0]).ToLower();
						// dnsRoot is lowercased and compared with domain ignoring case.
						if (dnsRoot.Equals(domain, StringComparison.OrdinalIgnoreCase))
						{
							// The first match wins; later crossRefs with the same DNS root are not
							// looked at.
							authDomainName = netbiosName;
							break;
						}
					}
				}
				// The collection is disposed whether or not a match was found; it is disposed only
				// after the loop ends normally.
				adminDomainResults.Dispose();
			}

			// Null when nothing matched, when the container did not exist, or when no crossRef had
			// both values.
			return authDomainName;
		}

		/// <summary>
		/// Get the cn value to use for the head of the LDAP query
		/// </summary>
		/// <returns></returns>
        public string GetOrgName()
		{
            // Domains are tried in tree order, and the first one that holds an organization
            // container supplies the name.
            foreach (string domain in MyConfig.Trees)
			{
                string ldapPath = "LDAP://" + MyConfig.Server + ":" + MyConfig.Port + "/cn=Configuration," + MyConfig.CreateQueryDomain(domain);

				// Same fixed authentication flags as getAuthDomainName.
				AuthenticationTypes authTypes = AuthenticationTypes.Secure | AuthenticationTypes.Delegation | AuthenticationTypes.ServerBind;
				DirectoryEntry dirEntry = new DirectoryEntry(ldapPath);
				dirEntry.AuthenticationType = authTypes;

				string filter = String.Format("(&(objectClass=msExchOrganizationContainer))");
				DirectorySearcher dirSearch = new DirectorySearcher(dirEntry, filter, new string[] { "cn" }, SearchScope.Subtree);

				SearchResult adminDomainResult = null;
				try
				{
					// FindOne returns only the first container found in the subtree, so with
					// several organization objects the choice depends on the server's result
					// order.
					adminDomainResult = dirSearch.FindOne();
				}
				catch (COMException exc)
				{
					// A "no such object" error moves on to the next domain; other COM errors are
					// rethrown to the caller.
					if (!exc.Message.ToLower().StartsWith("there is no such object on the server"))
					{// this happens occassionaly
						throw;
					}
					// swallow the exception and keep going
					continue;
				}

				if (adminDomainResult != null)
				{
					// The cn is lowercased before it is returned; a result without a cn value
					// throws here instead of moving on.
					string orgName = ((string)adminDomainResult.Properties["cn"][0]).ToLower();

					// we stop right here
					return orgName;
				}		
			}
            			
			// Reached when no domain produced an organization container, including an empty tree
			// list, so callers get an exception rather than null.
			throw new Exception("Could not find cn for orgname");
		}

		public AttributeData[] GetUserAttributes()
		{
            // Collects the global-catalog attributes of the "user" schema class, pairing each LDAP
            // display name with its common name.
            var list = new List<AttributeData>();
            try
            {
                // A Forest context created without a name or credentials targets the forest of the
                // running account, not the configured server and port.
                var ctx = new System.DirectoryServices.ActiveDirectory.DirectoryContext(System.DirectoryServices.ActiveDirectory.DirectoryContextType.Forest);
                var c = System.DirectoryServices.ActiveDirectory.ActiveDirectorySchemaClass.FindByName(ctx, "user");
                // GetAllProperties returns both mandatory and optional properties of the class,
                // including those it inherits.
                var properties = c.GetAllProperties();
                foreach (System.DirectoryServices.ActiveDirectory.ActiveDirectorySchemaProperty p in properties)
                {
                    // Only attributes replicated to the global catalog and not defunct are kept;
                    // those that exist only on tombstoned objects are dropped too.
                    if (p.IsInGlobalCatalog && !p.IsDefunct && !p.IsOnTombstonedObject)
                    {
                        var attr = new AttributeData();
                        // Name holds the LDAP display name and CommonName holds the schema cn, so
                        // each entry maps the display name to the cn.
                        attr.name = p.Name;
                        attr.value = p.CommonName;

                        list.Add(attr);
                        if (m_logger.IsDebugEnabled)
                        {
                            m_logger.Debug("Common name: " + p.CommonName + " Name: " + p.Name + " Type: " + p.GetType());
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure is logged and swallowed, so the caller may receive a partial list,
                // or an empty one if the schema lookup itself failed.
                m_logger.Warn("Error getting property names on users", exc);
            }


            // Entries keep the order in which the schema returned the properties.
            return list.ToArray();
		}

        /// <summary>
        /// Gets the AdminGroups for an Exchange 2000/2003 Environment
        /// </summary>
        /// <returns>mapping of Internal Name to Site</returns>
		private Hashtable getAdminGroups()
		{
			// Keys are the formatted, lowercased legacy DN of each admin group; GetTopology
			// matches servers against these keys.
			Hashtable adminGroups = new Hashtable(11);
            string query;

            // Every configured tree is searched in turn, and the results of all trees go into one
            // table.
            foreach (string domain in MyConfig.Trees)
            {
                query = "LDAP://" +
				   MyConfig.Server + ":" + MyConfig.Port + "/cn=Configuration," +
				   MyConfig.CreateQueryDomain(domain);

                m_logger.Debug(string.Format("Making LDAP query in E2K getAdminGroups\n{0}", query));

                DirectoryEntry dirEntry = new DirectoryEntry(query);
                dirEntry.AuthenticationType = UserEnumerator.DEFAULT_AUTH_TYPE;

                // Both objectCategory and objectClass are required to match, and only the three
                // attributes listed are loaded.
                DirectorySearcher adminGroupSearcher = new DirectorySearcher(dirEntry,
                                                                             "(&(objectCategory=msExchAdminGroup)(objectClass=msExchAdminGroup))",
                                                                             new string[] { "distinguishedname", "legacyexchangedn", "name" },
                                                                             SearchScope.Subtree);
                // A page size makes the search paged, so large result sets come back in full.
                adminGroupSearcher.PageSize = MyConfig.MaxResults;

                SearchResultCollection searchResults = null; ;

                try
                {
                    searchResults = adminGroupSearcher.FindAll();
                    if (searchResults != null)
                        m_logger.Debug(string.Format("adminGroupSearcher.FindAll found {0} adminGroups\n", searchResults.Count));

                }
                catch (COMException exc)
                {
                    // A missing configuration container skips only this tree; other COM errors
                    // abort the whole lookup.
                    if (exc.Message.ToLower().StartsWith("there is no such object on the server"))
                    {// this happens occassionally
                        m_logger.Debug(string.Format("adminGroupSearcher.FindAll failed with message {0}..continuing to next domain\n", exc.Message));
                        continue;
                    }
                    throw;
                }

                // Any entry missing its DN, name or legacyexchangedn is logged and skipped; the
                // other entries of the tree are kept.
                foreach (SearchResult entry in searchResults)
                {
                    Site site = new Site();

                    // Get distinguished name
                    try
                    {
                        // Reading [0] on an attribute that was not returned throws, which is how a
                        // missing value is detected here.
                        site.distinguishedName = ((string)entry.Properties["distinguishedname"][0]).ToLower();
                    }
                    catch (Exception exc)
                    {
                        m_logger.Warn("Error getting distinguished name for an admin group", exc);
                        continue;
                    }

                    // Get display name
                    try
                    {
                        // The display name keeps its original case; the DN and legacy DN are
                        // lowercased.
                        site.displayName = (string)entry.Properties["name"][0];
                    }
                    catch (Exception exc)
                    {
                        m_logger.Warn(string.Format("Error getting name for admin group with distinguished name {0}",
                            site.distinguishedName), exc);
                        continue;
                    }

                    // Get legacy exchange dn
                    try
                    {
                        // Lowercasing the legacy DN before formatting keeps these keys comparable
                        // with the lowercased tails cut from server DNs in getServers.
                        site.legacyExchangeDN = ((string)entry.Properties["legacyexchangedn"][0]).ToLower();
                    }
                    catch (Exception exc)
                    {
                        m_logger.Warn(string.Format("Error getting legacyexchangedn for admin group with distinguished name {0}",
                            site.distinguishedName), exc);
                        continue;
                    }

                    // The formatted value is lowercased again so that the key is lowercase
                    // whatever FormatSystemId returns.
                    site.internalName = ExchangeProviderUtils.FormatSystemId(site.legacyExchangeDN).ToLower();

                    // Hashtable.Add throws an ArgumentException on a duplicate key, for example
                    // the same admin group returned by two trees, and that exception is not caught
                    // in this method.
                    adminGroups.Add(site.internalName, site);

                    m_logger.Debug(string.Format("Adding adminGroup with internalName: {0} to adminGroups.\n", site.internalName));
                }

                // The collection is disposed after each tree's results have been read.
                searchResults.Dispose();
            }

            m_logger.Debug(string.Format("adminGroups.Count is : {0}\n", adminGroups.Count));

			// Contains every admin group from every tree that had all three attributes.
			return adminGroups;
		}
		/// <summary>
		/// Keys are lowercased distinguished names, which match the lowercased
		/// msExchHomeRoutingGroup values read from servers in getServers.
		/// </summary>
		private Hashtable getRoutingGroups()
		{
			Hashtable routingGroups = new Hashtable(11);
            string query;

            // Same per-tree pattern as getAdminGroups: a missing configuration container skips the
            // tree, and other COM errors are thrown.
            foreach (string domain in MyConfig.Trees)
            {
                query = "LDAP://" +
                        MyConfig.Server + ":" + MyConfig.Port + "/cn=Configuration," +
                        MyConfig.CreateQueryDomain(domain);

                m_logger.Debug(string.Format("Making LDAP query in E2K getRoutingGroups\n{0}", query));

                DirectoryEntry dirEntry = new DirectoryEntry(query);
                dirEntry.AuthenticationType = UserEnumerator.DEFAULT_AUTH_TYPE;

                DirectorySearcher routingGroupSearcher = new DirectorySearcher(
                    dirEntry,
                    "(&(objectCategory=msExchRoutingGroup)(objectClass=msExchRoutingGroup))",
                    new string[] { "distinguishedname", "name" },
                    SearchScope.Subtree);

                routingGroupSearcher.PageSize = MyConfig.MaxResults;

                SearchResultCollection searchResults = null;
                try
                {
                    searchResults = routingGroupSearcher.FindAll();
                    if (searchResults != null)
                        m_logger.Debug(string.Format("routingGroupSearcher.FindAll found {0} routingGroups\n", searchResults.Count));
                }
                catch (COMException exc)
                {
                    if (exc.Message.ToLower().StartsWith("there is no such object on the server"))
                    {// this happens occassionally
                        m_logger.Debug(string.Format("routingGroupSearcher.FindAll failed with message {0}..continuing to next domain\n", exc.Message));
                        continue;
                    }
                    throw;
                }

                // Entries missing a DN or name are logged and skipped.
                foreach (SearchResult entry in searchResults)
                {
                    Site site = new Site();

                    // Get distinguished name
                    try
                    {
                        // The lowercased DN serves as both the identity of the group and, below,
                        // its internal name.
                        site.distinguishedName = ((string)entry.Properties["distinguishedname"][0]).ToLower();
                    }
                    catch (Exception exc)
                    {
                        m_logger.Warn("Error getting distinguished name for a routing group", exc);
                        continue;
                    }

                    // Get display name
                    try
                    {
                        site.displayName = (string)entry.Properties["name"][0];
                    }
                    catch (Exception exc)
                    {
                        m_logger.Warn(string.Format("Error getting name for routing group with distinguished name {0}",
                            site.distinguishedName), exc);
                        continue;
                    }

                    // It turns out that we can just use the distinguished name as the internalName
                    site.internalName = site.distinguishedName; // use the distinguished name

                    // As in getAdminGroups, a duplicate DN across trees makes Add throw.
                    routingGroups.Add(site.internalName, site);

                    m_logger.Debug(string.Format("Adding routingGroup with internalName: {0} to adminGroups.\n", site.internalName));
                }

                searchResults.Dispose();
            }

			m_logger.Debug(string.Format("routingGroups.Count is : {0}\n", routingGroups.Count));

			return routingGroups;
		}

        /// <summary>
        /// Gets the servers in an Exchange 2000/2003 Environment
        /// </summary>
        /// <returns></returns>
		private Hashtable getServers()
		{
			// Keys are lowercased server distinguished names, matched later against the lowercased
			// msExchOwningServer values of stores.
			Hashtable servers = new Hashtable(31);
            string query;

            foreach (string domain in MyConfig.Trees)
            {
                query = "LDAP://" +
                        MyConfig.Server + ":" + MyConfig.Port + "/cn=Configuration," +
                        MyConfig.CreateQueryDomain(domain);

                m_logger.Debug(string.Format("Making LDAP query in E2K getServers\n{0}", query));

                DirectoryEntry dirEntry = new DirectoryEntry(query);
                dirEntry.AuthenticationType = UserEnumerator.DEFAULT_AUTH_TYPE;

                // msExchServerRole and msExchCurrentServerRoles are both requested because the
                // attribute read for the role depends on the server's version.
                DirectorySearcher serverSearcher = new DirectorySearcher(
                    dirEntry,
                    "(&(objectCategory=msExchExchangeServer)(objectClass=msExchExchangeServer))",
                    new string[] { "distinguishedname", "legacyexchangedn", "name", "msExchHomeRoutingGroup", "serialNumber", "networkAddress", "heuristics", "msExchServerRole", "msExchCurrentServerRoles" },
                    SearchScope.Subtree);

                serverSearcher.PageSize = MyConfig.MaxResults;

                SearchResultCollection searchResults = null;
                try
                {
                    searchResults = serverSearcher.FindAll();
                    if (searchResults != null)
                        m_logger.Debug(string.Format("serverSearcher.FindAll found {0} servers\n", searchResults.Count));
                }
                catch (COMException exc)
                {
                    if (exc.Message.ToLower().StartsWith("there is no such object on the server"))
                    {// this happens occassionally
                        m_logger.Debug(string.Format("serverSearcher.FindAll failed with message {0}..continuing to next domain\n", exc.Message));
                        continue;
                    }
                    throw;
                }

                foreach (SearchResult entry in searchResults)
                {
                    Server server = new Server();
                    // Get distinguished name
                    try
                    {
                        server.distinguishedName = ((string)entry.Properties["distinguishedname"][0]).ToLower();
                    }
                    catch (Exception exc)
                    {
                        m_logger.Warn("Error getting distinguished name for a server", exc);
                        continue;
                    }

                    // Get display name
                    try
                    {
                        server.displayName = (string)entry.Properties["name"][0];
                    }
                    catch (Exception exc)
                    {
                        m_logger.Warn(string.Format("Error getting name for server with distinguished name {0}",
                            server.distinguishedName), exc);
                        continue;
                    }

                    // -1 is the value kept when heuristics is missing or not numeric, and it never
                    // equals the cluster constant.
                    int isClustered = -1;
                    try
                    {
                        // A missing attribute makes [0] throw, and that failure is logged only at
                        // debug level, so the server is still processed.
                        isClustered = Convert.ToInt32(entry.Properties["heuristics"][0]);
                    }
                    catch (Exception exc)
                    {
                        m_logger.Debug(exc);
                    }

                    // Only an exact match with the constant marks the server as clustered.
                    if (isClustered == CLUSTER_HEURISTICS_NUM)
                    {
                        server.isClustered = true;
                    }
                    else
                    {
                        server.isClustered = false;
                    }

                    m_logger.Debug("Heuristics is set at " + isClustered + " isClustered is " + server.isClustered);

                    // Get legacy exchange dn
                    try
                    {
                        // From here on, a missing legacy DN, home routing group or serial number
                        // drops the server completely.
                        server.legacyExchangeDN = ((string)entry.Properties["legacyexchangedn"][0]).ToLower();
                    }
                    catch (Exception exc)
                    {
                        m_logger.Warn(string.Format("Error getting legacyexchangedn for server with distinguished name {0}",
                            server.distinguishedName), exc);
                        continue;
                    }

                    // Get home routing group
                    try
                    {
                        // Lowercased so it matches the keys built in getRoutingGroups.
                        server.routingGroupDistinguishedName = ((string)entry.Properties["msExchHomeRoutingGroup"][0]).ToLower();
                    }
                    catch (Exception exc)
                    {
                        m_logger.Warn(string.Format("Error getting msExchHomeRoutingGroup for server with distinguished name {0}",
                            server.distinguishedName), exc);
                        continue;
                    }

                    // Get serial number
                    try
                    {
                        server.serialNumber = ((string)entry.Properties["serialNumber"][0]).ToLower();
                    }
                    catch (Exception exc)
                    {
                        m_logger.Warn(string.Format("Error getting serialNumber for server with distinguished name {0}",
                            server.distinguishedName), exc);
                        continue;
                    }

                    // Get network address
                    try
                    {
                        // A missing networkAddress attribute gives an empty collection, so the
                        // loop simply does not run.
                        ResultPropertyValueCollection networkAddresses = entry.Properties["networkAddress"];
                        foreach (string networkAddress in networkAddresses)
                        {
                            // Only the first value with the TCP protocol prefix is used; for
                            // example "ncacn_ip_tcp:srv1" gives "srv1", and values with other
                            // prefixes are ignored.
                            if (networkAddress.StartsWith("ncacn_ip_tcp:"))
                            {
                                // StartsWith has already placed the prefix at position 0, so this
                                // keeps everything after the prefix.
                                server.networkAddress = networkAddress.Substring(networkAddress.IndexOf("ncacn_ip_tcp:") + "ncacn_ip_tcp:".Length);
                                break;
                            }
                        }
                        // Having no TCP address only logs a warning; the server is kept with a
                        // null address.
                        if (null == server.networkAddress)
                        {
                            m_logger.Warn(string.Format("Error getting network address for server with distinguished name {0}",
                                server.distinguishedName));
                        }
                    }
                    catch (Exception exc)
                    {
                        m_logger.Warn(string.Format("Error getting network address for server with distinguished name {0}",
                            server.distinguishedName), exc);
                        // An exception while reading addresses drops the server, unlike the case
                        // where no TCP address is found.
                        continue;
                    }

                    // Server Roles
                    int serverRole = 0;
                    // The version checks run on the fields read so far, and their result chooses
                    // between msExchCurrentServerRoles and msExchServerRole.
                    try
                    {
                        if (server.isE2k7() || server.isE2k10() || server.isExchange2013())
                            serverRole = Convert.ToInt32(entry.Properties["msExchCurrentServerRoles"][0]);
                        else
                            serverRole = Convert.ToInt32(entry.Properties["msExchServerRole"][0]);
                    }
                    catch (Exception exc)
                    {
                        // A missing or non-numeric role is logged and leaves the role at 0; the
                        // server is still kept.
                        m_logger.Info(string.Format("Server role information is not available with distinguished name {0}",
                            server.distinguishedName));
                        if (m_logger.IsDebugEnabled)
                            m_logger.Debug("Server role information is not found", exc);
                    }

                    server.serverRole = serverRole;

                    // Compute internal name
                    server.internalName = ExchangeProviderUtils.FormatSystemId(server.legacyExchangeDN);

                    // Compute admin group distinguished name
                    int startOfAdminGroupDN = server.internalName.IndexOf(",cn=configuration,");
                    // The admin group part is everything after the first ",cn=configuration," in
                    // the formatted legacy DN. For example "x,cn=configuration,y" gives "y". The
                    // search is case-sensitive and relies on the legacy DN having been lowercased
                    // before formatting.
                    if (startOfAdminGroupDN < 0)
                    {
                        m_logger.Warn(string.Format("Error getting admin group DN from server with DN {0}: couldn't find ',cn=configuration,' in the DN.",
                            server.internalName));
                    }
                    else
                    {
                        // This tail has to equal an admin group key from getAdminGroups for
                        // GetTopology to link the server.
                        server.adminGroupDistinguishedName = server.internalName.Substring(startOfAdminGroupDN + ",cn=configuration,".Length);
                        // Only servers with a parseable admin group part are added, so the others
                        // never appear in the topology and their stores are skipped. A duplicate
                        // DN across trees makes Add throw.
                        servers.Add(server.distinguishedName, server);
                        m_logger.Debug(string.Format("Adding server with distinguishedName: {0} to servers.\n", server.distinguishedName));
                    }
                }

                searchResults.Dispose();
            }

            m_logger.Debug(string.Format("servers.Count is : {0}\n", servers.Count));

			return servers;
		}

		/// <summary>
		/// Only mailbox databases (msExchPrivateMDB) are collected, keyed by lowercased
		/// distinguished name; both GetStore and GetTopology use this table.
		/// </summary>
		private Hashtable getStores()
		{
			Hashtable stores = new Hashtable(29);
            string query;

            foreach (string domain in MyConfig.Trees)
            {
                query = "LDAP://" +
                   MyConfig.Server + ":" + MyConfig.Port + "/cn=Configuration," +
                   MyConfig.CreateQueryDomain(domain);

                m_logger.Debug(string.Format("Making LDAP query in E2K getRoutingGroups\n{0}", query));

                DirectoryEntry dirEntry = new DirectoryEntry(query);
                dirEntry.AuthenticationType = UserEnumerator.DEFAULT_AUTH_TYPE;

                // msExchOwningServer links each store to its server, and getServers keys the
                // servers by lowercased DN for that match.
                DirectorySearcher storeSearcher = new DirectorySearcher(
                    dirEntry,
                    "(&(objectCategory=msExchPrivateMDB)(objectClass=msExchPrivateMDB))",
                    new string[] { "distinguishedname", "legacyexchangedn", "name", "msExchOwningServer" },
                    SearchScope.Subtree);

                storeSearcher.PageSize = MyConfig.MaxResults; ;

                SearchResultCollection searchResults = null;
                try
                {
                    searchResults = storeSearcher.FindAll();
                }
                catch (COMException exc)
                {
                    // A missing configuration container skips this tree without logging anything,
                    // unlike the other lookups.
                    if (exc.Message.ToLower().StartsWith("there is no such object on the server"))
                    {// this happens occassionally
                        continue;
                    }
                    throw;
                }
                // Entries missing a DN, name, legacy DN or owning server are logged and skipped.
                foreach (SearchResult entry in searchResults)
                {
                    Store store = new Store();

                    // Get distinguished name
                    try
                    {
                        store.distinguishedName = ((string)entry.Properties["distinguishedname"][0]).ToLower();
                    }
                    catch (Exception exc)
                    {
                        m_logger.Warn("Error getting distinguished name for a store", exc);
                        continue;
                    }

                    // Get display name
                    try
                    {
                        store.displayName = (string)entry.Properties["name"][0];
                    }
                    catch (Exception exc)
                    {
                        m_logger.Warn(string.Format("Error getting name for store with distinguished name {0}",
                            store.distinguishedName), exc);
                        continue;
                    }

                    // Get legacy exchange dn
                    try
                    {
                        store.legacyExchangeDN = ((string)entry.Properties["legacyexchangedn"][0]).ToLower();
                    }
                    catch (Exception exc)
                    {
                        m_logger.Warn(string.Format("Error getting legacyexchangedn for store with distinguished name {0}",
                            store.distinguishedName), exc);
                        continue;
                    }

                    // Get home server
                    try
                    {
                        // Lowercased so it matches the lowercased server DN keys built in
                        // getServers.
                        store.homeServerDistinguishedName = ((string)entry.Properties["msExchOwningServer"][0]).ToLower();
                    }
                    catch (Exception exc)
                    {
                        m_logger.Warn(string.Format("Error getting msExchOwningServer for store with distinguished name {0}",
                            store.distinguishedName), exc);
                        continue;
                    }

                    // It turns out that we can just the distinguished name as the internalName
                    store.internalName = store.distinguishedName; // use the distinguished name

                    // The key is the same lowercased DN that GetStore looks up after lowercasing
                    // its argument; a duplicate DN across trees makes Add throw.
                    stores.Add(store.distinguishedName, store);
                }

                searchResults.Dispose();
            }

			return stores;
        }

        #endregion

        /// <summary>
        /// Adds the Office 365 cloud topology into the current Topology data for use in provisioning.
        /// </summary>
        /// <param name="td">TopologyData object used by the provider to store topology data</param>
        /// <param name="IsOffice365Enabled"></param>
        public void AddCloudTopology(ref TopologyData td, bool IsOffice365Enabled)
        {
            // A null topology is rejected before anything is read from CloudTopologyInfo.
            if (null == td)
                throw new ArgumentNullException("TopologyData is null, unable to add Office365 Cloud Topology to it");

            // The cloud admin and routing groups are fetched whether or not Office 365 is enabled.
            Site office365AdminGroup = CloudTopologyInfo.CloudAdminGroup;
            Site office365RoutingGroup = CloudTopologyInfo.CloudRoutingGroup;
            // Only when Office 365 is enabled is the cloud store attached to the cloud server and
            // that server added to both cloud groups.
            if (IsOffice365Enabled)
            {
                Store office365Store = CloudTopologyInfo.Office365Store;
                Server office365Server = CloudTopologyInfo.Office365Server;

                // The store is attached first, so both groups reference a server that already
                // holds it.
                office365Server.stores.Add(office365Store);
                office365AdminGroup.servers.Add(office365Server);
                office365RoutingGroup.servers.Add(office365Server);
            }
            // Both cloud groups are appended even when the flag is off; in that case the cloud
            // server is not attached to them here.
            td.adminGroups.Add(office365AdminGroup);
            td.routingGroups.Add(office365RoutingGroup);
        }
    }
}
