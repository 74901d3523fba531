/*
 * Implements the Exchange search strategy that a nested enumerator drives against Active
 * Directory, going server by server, store by store and then user by user. Servers come from each
 * configured tree's configuration partition, stores from the private mailbox databases owned by
 * the current server, and users from the mailboxes whose homeMDB is the current store. The current
 * server and store are kept in protected fields of the base class. OnServerResult and
 * OnMessageStoreResult write those fields, and GetStoreSearcher, GetUserSearcher and OnUserResult
 * read them, so each On...Result call has to come before the searcher or conversion that depends
 * on it. The single-user lookups fill the same fields from one search result and then reuse
 * OnUserResult.
 */
using System;
using System.DirectoryServices;
using System.Collections;
using System.Collections.Generic;
using log4net;
using TELLERA.Utils.Collections;
using TELLERA.Components.Utils;
using TELLERA.Components.ActiveDirectory;
using TELLERA.Components.Collections;
using TELLERA.Components.Synchronization;
namespace TELLERA.Components.Synchronization.Directory.Exchange
{
	class E2KUserSearch : UserSearchStrategy, IDisposable
	{
		private const string DIRECTORY_PROVIDER_ID = "E2K.Directory";
		private const string EMSCLOUDTYPE_STRING = "TELLERACloudType";
		private const string HomeMDBPropName = "homeMDB";
		private const string MSExchVersionPropName = "msExchVersion";
		private readonly ILog m_logger = LogManager.GetLogger(typeof(E2KUserSearch));
		private DirectoryEntry m_rootEntry;
		private DirectoryEntry m_cfgEntry;
		private E2KDirectoryProviderConfig m_cfg;
		/// <summary>
		/// Resolved on first use in GetStoreOwningServer and then reused.
		/// </summary>
		private IDirectorySyncProvider m_directoryProvider;
		private string[] m_attributes;
		/// <summary>
		/// Attributes fetched for every user search; BuildUserPropertyList merges any extra
		/// attributes into this list.
		/// </summary>
		private static readonly string[] s_userProperties = new string[] {
			"mailnickname",
			"displayName",
			"legacyexchangedn",
			"mail",
			"othermailbox",
			"proxyaddresses",
			"distinguishedname",
			"userAccountControl",
			"msExchHideFromAddressLists",
			"msExchMasterAccountSid",
			"objectSid",
			"sAMAccountName",
			"msExchRecipientTypeDetails"
		}
		;
		private static readonly string[] s_msgStoreProperties = new string[] {
			"distinguishedname",
			"legacyexchangedn"
		}
		;
		private static readonly string[] s_serverProperties = new string[] {
			"distinguishedname",
			"cn",
			"serialNumber"
		}
		;
		/// <summary>
		/// Shared by all instances; the provider manager is read once, when the type is
		/// initialized.
		/// </summary>
		private static ComponentContext s_cx = ComponentContext.newInstance();
		private static IProviderManager s_pm = s_cx.synchronizationComponent.ProviderManager;

		internal E2KUserSearch(E2KDirectoryProviderConfig cfg, string[] attributes)
		{
			this.m_cfg = cfg;
			this.m_attributes = attributes;
			string cfgUrl = "LDAP://" + cfg.Server + ":" + cfg.Port + "/cn=Configuration," + cfg.CurrentDomain;
			m_logger.Info(String.Format("Making cfgUrl LDAP query in E2K initialize\n{0}", cfgUrl));
			m_cfgEntry = new DirectoryEntry(cfgUrl);
			m_cfgEntry.AuthenticationType = UserEnumerator.DEFAULT_AUTH_TYPE;
			string rootUrl = cfg.QueryProtocol + "://" + cfg.Server + ":" + cfg.Port + "/" + cfg.CurrentDomain;
			m_logger.Info(String.Format("Making rootUrl query in E2K initialize\n{0}", rootUrl));
			m_rootEntry = new DirectoryEntry(rootUrl);
			m_rootEntry.AuthenticationType = UserEnumerator.DEFAULT_AUTH_TYPE;
		}

		/// <summary>
		/// Returns null to make the enumerator skip the result, both for accounts that opt out of
		/// directory sync and for any conversion failure. The mailbox, server and store values come
		/// from the current context fields, so they describe whatever server and store were loaded
		/// last.
		/// </summary>
		public override UserAccount OnUserResult(SearchResult userResult)
		{
			UserAccount userAccount;
			try
			{
				userAccount = userResult.ToTelleraUserAccount(m_cfg.SyncDisabledMailbox, m_cfg.SyncHiddenMailbox, m_attributes, false);
				if (!userAccount.ShouldExecuteDirectorySync)
				{
					m_logger.InfoFormat("Not performing any synchronization for user {0}", userAccount.DisplayName);
					return null;
				}

				userAccount.MailboxLocation = m_curMsgStoreLegacyExchangeDN;
				m_logger.Debug(string.Format("Processing user with display name {0}. mboxid {1}. SystemId {2}. DomainName {3}", userAccount.DisplayName, userAccount.MailboxID, userAccount.SystemID, userAccount.DomainName));
			}
			catch (Exception e)
			{
				m_logger.Warn("Caught exception trying to get core properties for user.", e);
				return null;
			}

			userAccount.HomeServerDistinguishedName = m_curServerDistinguishedName;
			userAccount.HomeServerDisplayName = m_curServerDisplayName;
			userAccount.HomeStoreDistinguishedName = m_curMsgStoreDistinguishedName;
			userAccount.OnPreExchange2013Server = m_curServerPreExchange2013Server;
			// Each account returned here is tagged with the None cloud type.
			userAccount.AddAttribute(EMSCLOUDTYPE_STRING, TELLERACloudType.None.ToString());
			string orgName = Config.OrgName;
			// An account is marked as outside the local organization as soon as one X.400 address
			// lacks the "p=<org>;" component, compared in lower case. For org "OrgA",
			// "c=us;p=orga;o=x;" matches and "c=us;p=other;" does not. With no org name or no
			// X.400 addresses, the flag keeps the value set by the conversion.
			if (orgName != null && orgName != "" && userAccount.X400Addresses.Count > 0)
			{
				string x400Compare = "p=" + orgName.ToLower() + ";";
				foreach (string x in userAccount.X400Addresses)
				{
					if (x.ToLower().IndexOf(x400Compare) == -1)
					{
						userAccount.InLocalOrganization = false;
						break;
					}
				}
			}

			return userAccount;
		}

		/// <summary>
		/// Searches each tree listed in the configuration for Exchange server objects and chains
		/// the per-tree result collections into one enumerator. For TreeString "a.com;b.a.com" the
		/// two bases are cn=Configuration,dc=a,dc=com and cn=Configuration,dc=b,dc=a,dc=com.
		/// </summary>
		public override IEnumerator GetServerSearcher()
		{
			ArrayList collections = new ArrayList();
			// Search for all servers in all domain
			foreach (string dn in m_cfg.Trees)
			{

				E2KDirectoryProviderConfig config = new E2KDirectoryProviderConfig(m_cfg);
				config.CurrentDomain = dn;
				string cfgUrl = "LDAP://" + config.Server + ":" + config.Port + "/cn=Configuration," + config.CreateQueryDomain(dn);

				m_logger.Debug(String.Format("Making cfgUrl LDAP query in E2K GetServerSearcher\n{0}", cfgUrl));
				DirectorySearcher searcher = new DirectorySearcher(new DirectoryEntry(cfgUrl) { AuthenticationType = UserEnumerator.DEFAULT_AUTH_TYPE }, "(&(objectCategory=msExchExchangeServer)(objectClass=msExchExchangeServer))", s_serverProperties, SearchScope.Subtree);
				//Fetch the rows
				SearchResultCollection results = null;
				try
				{
					//At a maximum we'll return max results at a time and we want to iterate through all possible results
					searcher.PageSize = m_cfg.MaxResults;
					// A nonzero PageSize turns on paged searching, so results beyond the server's
					// size limit are still returned, MaxResults rows per page.
					results = searcher.FindAll();
				}
				catch (System.Runtime.InteropServices.COMException ce)
				{
					// A tree with no configuration container reports "there is no such object on
					// the server", and that tree is skipped. Any other COM error stops the whole
					// search.
					if (!ce.Message.ToLower().StartsWith("there is no such object on the server"))
					{
						throw;
					}
				}

				if (results != null)
				{
					collections.Add(results);
				}
			}

			// Wrap all searchers in an expanding enumerable to give the illusion of a single enumeration
			return new ExpandingEnumerator(new ExpandingEnumerable(collections.GetEnumerator()));
		}

		/// <summary>
		/// Both names are lowercased. The distinguished name becomes the msExchOwningServer value
		/// that GetStoreSearcher filters on, and the serial number decides the pre-2013 flag.
		/// </summary>
		public override void OnServerResult(SearchResult serverResult)
		{
			m_curServerDisplayName = ((string)serverResult.Properties["cn"][0]).ToLower();
			m_curServerDistinguishedName = ((string)serverResult.Properties["distinguishedname"][0]).ToLower();
			string serialNumber = (string)serverResult.Properties["serialNumber"][0];
			m_curServerPreExchange2013Server = ExchangeEnvironmentFinder.IsPreExchange2013Server(serialNumber);
		}

		/// <summary>
		/// Must run after OnServerResult or RestrictToServer, because the filter uses the current
		/// server's distinguished name, escaped for LDAP. Each tree is searched in turn, and
		/// missing configuration containers are skipped as in GetServerSearcher.
		/// </summary>
		public override IEnumerator GetStoreSearcher()
		{
			ArrayList collections = new ArrayList(m_cfg.Trees.Length);
			// Search for all stores in all domains
			foreach (string dn in m_cfg.Trees)
			{
				E2KDirectoryProviderConfig config = new E2KDirectoryProviderConfig(m_cfg);
				config.CurrentDomain = dn;
				string storeFilter = String.Format("(&(objectCategory=msExchPrivateMDB)(objectClass=msExchPrivateMDB)(msExchOwningServer={0}))", StringUtils.EscapeLDAPLiteral(m_curServerDistinguishedName));
				string cfgUrl = "LDAP://" + config.Server + ":" + config.Port + "/cn=Configuration," + config.CreateQueryDomain(dn);
				m_logger.Info(String.Format("Searching for users on server {0} and store {1} in domain {2}", m_curServerDisplayName, m_curMsgStoreDistinguishedName, dn));
				m_logger.Debug(String.Format("Making cfgUrl LDAP query in E2K GetStoreSearcher\n{0}", cfgUrl));

				//Configure the searcher
				DirectoryEntry cfgEntry = new DirectoryEntry(cfgUrl);
				cfgEntry.AuthenticationType = UserEnumerator.DEFAULT_AUTH_TYPE;
				m_logger.Info(String.Format("Searching for msg stores on server {0} with query {1} and url {2}.", m_curServerDisplayName, storeFilter, cfgEntry.Path));

				DirectorySearcher searcher = new DirectorySearcher(cfgEntry, storeFilter, s_msgStoreProperties, SearchScope.Subtree);
				searcher.PageSize = m_cfg.MaxResults;
				//Fetch the rows
				SearchResultCollection results = null;
				try
				{
					results = searcher.FindAll();
				}
				catch (System.Runtime.InteropServices.COMException ce)
				{
					if (!ce.Message.ToLower().StartsWith("there is no such object on the server"))
					{
						throw;
					}
				}

				if (results != null)
				{
					collections.Add(results);
				}
			}

			// Wrap all searchers in an expanding enumerable to give the illusion of a single enumeration
			return new ExpandingEnumerator(new ExpandingEnumerable(collections.GetEnumerator()));
		}

		/// <summary>
		/// Sets the store that GetUserSearcher filters on; OnUserResult stores this store's legacy
		/// DN as each user's mailbox location.
		/// </summary>
		public override void OnMessageStoreResult(SearchResult msgStoreResult)
		{
			m_curMsgStoreDistinguishedName = ((string)msgStoreResult.Properties["distinguishedname"][0]).ToLower();
			m_curMsgStoreLegacyExchangeDN = ((string)msgStoreResult.Properties["legacyexchangedn"][0]).ToLower();
		}

		/// <summary>
		/// Searches the domain root bound in the constructor, so with GC the query goes to the
		/// global catalog. Only person user objects that have a mail nickname and a homeMDB equal
		/// to the current store match. The caller sets the page size.
		/// </summary>
		public override DirectorySearcher GetUserSearcher()
		{
			string userFilter = string.Format("(&(objectCategory=person)(objectClass=user)(mailnickname=*)(homeMDB={0}))", StringUtils.EscapeLDAPLiteral(m_curMsgStoreDistinguishedName));
			m_logger.Info(string.Format("Searching for users on server {0} on msg store {1} with query {2} and url {3}.", m_curServerDisplayName, m_curMsgStoreDistinguishedName, userFilter, m_cfgEntry.Path));

			m_logger.Info("UserSearcher Query: " + userFilter);
			string[] attributes = BuildUserPropertyList(m_attributes);
			DirectorySearcher searcher = new DirectorySearcher(m_rootEntry, userFilter, attributes, SearchScope.Subtree);
			return searcher;
		}

		/// <summary>
		/// Deduplicates by exact string through a set, so the returned order follows the set and
		/// not the input. extraAttributes must not be null, since List.AddRange rejects null.
		/// </summary>
		private static string[] BuildUserPropertyList(string[] extraAttributes)
		{
			List<string> properties = new List<string>(s_userProperties);
			properties.AddRange(extraAttributes);
			Set<string> set = new Set<string>();
			foreach (string property in properties)
			{
				set.Add(property);
			}

			string[] propertiesToReturn = new string[set.Count];
			set.CopyTo(propertiesToReturn, 0);
			return propertiesToReturn;
		}

		public override ExchangeDirectoryProviderConfig Config
		{
			get
			{
				return m_cfg;
			}
		}

		/// <summary>
		/// 通过legacyDN查找指定用户
		/// </summary>
		public UserAccount GetUser(string legacyExchangeDN)
		{
			// Rejects any value that lacks either a "/cn" or an "/ou" segment, in any case, before
			// querying. "/o=org/ou=site/cn=recipients/cn=user" passes; an SMTP address does not.
			if (legacyExchangeDN.IndexOf("/cn", StringComparison.OrdinalIgnoreCase) == -1 || legacyExchangeDN.IndexOf("/ou", StringComparison.OrdinalIgnoreCase) == -1)
			{
				return null;
			}

			try
			{
				string[] properties = BuildUserPropertyList(new string[] { HomeMDBPropName, MSExchVersionPropName });

				string filter = string.Format("(&(legacyexchangedn={0})(objectCategory=Person))",
					StringUtils.EscapeLDAPLiteral(legacyExchangeDN));
				// Unlike the enumeration bindings, this URL carries no domain DN after the port.
				string url = Config.QueryProtocol + "://" + Config.Server + ":" + Config.Port;
				using (DirectoryEntry rootEntry = new DirectoryEntry(url))
				{
					rootEntry.AuthenticationType = UserEnumerator.DEFAULT_AUTH_TYPE;
					using (DirectorySearcher searcher = new DirectorySearcher(rootEntry, filter, properties))
					{
						SearchResult result = searcher.FindOne();
						if (result == null)
						{
							return null;
						}

						// These writes replace the current store and server context before
						// OnUserResult copies it onto the account. Calling this on an instance
						// that is in the middle of an enumeration therefore changes the context
						// that enumeration uses. Here the pre-2013 flag comes from the user's
						// msExchVersion rather than from a server serial number.
						m_curMsgStoreDistinguishedName = GeneralADHelper.ReadRequiredSingleValuedProp(result, HomeMDBPropName);
						m_curMsgStoreLegacyExchangeDN = GetStoreLegacyDN(m_curMsgStoreDistinguishedName);

						string exchangeVersion = GeneralADHelper.ReadSingleValuedLongPropAsString(result, MSExchVersionPropName);
						m_curServerPreExchange2013Server = ExchangeEnvironmentFinder.IsUserInPreExchange2013Server(exchangeVersion);
						// Null when the directory provider does not know the store.
						string serverDN = GetStoreOwningServer(m_curMsgStoreDistinguishedName);
						m_curServerDisplayName = GeneralADHelper.GetServerDisplayNameFromExchangeDistinguishedServerName(serverDN);

						UserAccount userAccount;
						userAccount = OnUserResult(result);
						return userAccount;
					}
				}
			}
			catch (Exception e)
			{
				// Any exception during lookup or conversion is logged at debug level and reported
				// as null.
				this.m_logger.Debug(string.Format("Failed to find homeMDB for {0}", legacyExchangeDN), e);
				return null;
			}
		}

		/// <summary>
		/// 根据提供的SMTP邮件地址查找AD中的User
		/// </summary>
		/// <param name="smtpEmailAddress"></param>
		/// <returns></returns>
		public UserAccount GetUserBySMTPEmailAddress(string smtpEmailAddress)
		{
			// Same flow as GetUser, but the user is matched on a proxyAddresses value of "smtp:"
			// followed by the escaped address. Null or empty input returns null without querying.
			if (string.IsNullOrEmpty(smtpEmailAddress))
			{
				return null;
			}

			try
			{
				string[] properties = BuildUserPropertyList(new string[] { HomeMDBPropName, MSExchVersionPropName });

				string filter = "(&(objectCategory=Person)(proxyAddresses=smtp:" + StringUtils.EscapeLDAPLiteral(smtpEmailAddress) + "))";
				string url = Config.QueryProtocol + "://" + Config.Server + ":" + Config.Port;
				using (DirectoryEntry rootEntry = new DirectoryEntry(url))
				{
					rootEntry.AuthenticationType = UserEnumerator.DEFAULT_AUTH_TYPE;
					using (DirectorySearcher searcher = new DirectorySearcher(rootEntry, filter, properties))
					{
						SearchResult result = searcher.FindOne();
						if (result == null)
						{
							return null;
						}

						m_curMsgStoreDistinguishedName = GeneralADHelper.ReadRequiredSingleValuedProp(result, HomeMDBPropName);
						m_curMsgStoreLegacyExchangeDN = GetStoreLegacyDN(m_curMsgStoreDistinguishedName);
						string exchangeVersion = GeneralADHelper.ReadSingleValuedLongPropAsString(result, MSExchVersionPropName);
						m_curServerPreExchange2013Server = ExchangeEnvironmentFinder.IsUserInPreExchange2013Server(exchangeVersion);
						string serverDN = GetStoreOwningServer(m_curMsgStoreDistinguishedName);
						m_curServerDisplayName = GeneralADHelper.GetServerDisplayNameFromExchangeDistinguishedServerName(serverDN);

						UserAccount userAccount;
						userAccount = OnUserResult(result);
						return userAccount;
					}
				}
			}
			catch (Exception e)
			{
				this.m_logger.Debug(string.Format("Failed to find user with smtp email address : {0}", smtpEmailAddress), e);
				return null;
			}
		}

		/// <summary>
		/// Resolves the provider by its fixed id on the first call and asks it for the store's home
		/// server. An unknown store is logged as an error and gives null.
		/// </summary>
		private string GetStoreOwningServer(string storeDistinguishedName)
		{
			if (m_directoryProvider == null)
			{
				m_directoryProvider = (IDirectorySyncProvider)s_pm.GetProvider(DIRECTORY_PROVIDER_ID);
			}

			Store store = m_directoryProvider.GetStore(storeDistinguishedName);
			if (store == null)
			{
				m_logger.Error(String.Format("Couldn't find store server for {0}", storeDistinguishedName));
				return null;
			}
			else
			{
				return store.homeServerDistinguishedName;
			}
		}

		/// <summary>
		/// Binds straight to the store object over QueryProtocol and reads its legacyExchangeDN in
		/// invariant lower case. Any failure, such as a missing attribute, yields null.
		/// </summary>
		private string GetStoreLegacyDN(string storeDN)
		{
			try
			{
				using (DirectoryEntry rootEntry = new DirectoryEntry(Config.QueryProtocol + "://" + Config.Server + ":" + Config.Port + "/" + storeDN))
				{
					PropertyCollection storeEntryProps = rootEntry.Properties;
					return ((string)storeEntryProps["legacyExchangeDN"][0]).ToLowerInvariant();
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Releases the two bindings made in the constructor; the null checks make repeated calls
		/// harmless.
		/// </summary>
		public void Dispose()
		{
			if (m_cfgEntry != null)
			{
				m_cfgEntry.Dispose();
				m_cfgEntry = null;
			}

			if (m_rootEntry != null)
			{
				m_rootEntry.Dispose();
				m_rootEntry = null;
			}
		}
	}
}
