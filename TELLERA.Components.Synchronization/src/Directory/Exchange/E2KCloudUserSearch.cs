using System;
using System.DirectoryServices;
using TELLERA.Components.ActiveDirectory;
using TELLERA.Utils;
using TELLERA.Components.Synchronization.Directory;
using log4net;
using System.Collections.Generic;
using TELLERA.Components.Collections;

namespace TELLERA.Components.Synchronization.Directory.Exchange
{
	/// <summary>
	/// CloudUserSearchStrategy implementation, searching for user accounts
	/// in cloud environments (i.e. Office 365, Google Apps etc.).
	/// </summary>
	internal class
		E2KCloudUserSearch
		: CloudUserSearchStrategy, IDisposable
	{
		private readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(typeof(E2KCloudUserSearch));

		// LDAP query for cloud mailboxes
		// This LDAP query should work fine for the Office 365 platform.
		private const string DEFAULT_LDAP_QUERY_FOR_CLOUD_MAILBOX = "(&(objectCategory=person)(objectClass=user)(msExchRemoteRecipientType=*)(!homeMDB=*))";

		//generic Cloud user type registry key name
		private const string EMSCLOUDTYPE_STRING = "TELLERACloudType";

		private DirectoryEntry m_rootEntry;
		private DirectoryEntry m_cfgEntry;
		private E2KDirectoryProviderConfig m_cfg;
		private string[] m_attributes;
		private TELLERACloudType m_telleraCloudType;

		/// <summary>
		/// An empty or null custom query falls back to the default query in GetCloudUserSearcher.
		/// </summary>
		private string m_customLDAPQuery = string.Empty;

		/// <summary>
		/// Attributes that are always retrieved for each user account,
		/// in addition to the extra attributes given to the constructor.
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
			"sAMAccountName"};
		
		/// <summary>
		/// Creates a new E2KCloudUserSearch instance.
		/// </summary>
		/// <param name="cfg">The directory provider config.</param>
		/// <param name="attributes">Extra attributes to retrieve for each user.</param>
		/// <param name="customLDAPQuery">Custom LDAP query; the default query is used if empty.</param>
		/// <param name="telleraCloudType">The cloud platform.</param>
		internal
			E2KCloudUserSearch(
			E2KDirectoryProviderConfig cfg,
			string[] attributes,
			string customLDAPQuery,
			TELLERACloudType telleraCloudType
			)
		{
			m_cfg = cfg;

			m_attributes = attributes;

			// The configuration-partition entry always uses LDAP, while the search root uses
			// cfg.QueryProtocol; the searcher runs only against the root entry.
			string cfgUrl = "LDAP://" +
				cfg.Server + ":" +
				cfg.Port + "/" +
				"cn=Configuration," +
				cfg.CurrentDomain;
			m_logger.Info(string.Format("Making cfgUrl LDAP query in E2K initialize\n{0}", cfgUrl));
			m_cfgEntry = new DirectoryEntry(cfgUrl);
			m_cfgEntry.AuthenticationType = UserEnumerator.DEFAULT_AUTH_TYPE;

			string rootUrl = cfg.QueryProtocol + "://" +
				   cfg.Server + ":" +
				   cfg.Port + "/" +
				   cfg.CurrentDomain;
			m_logger.Info(string.Format("Making rootUrl query in E2K initialize\n{0}", rootUrl));
			m_rootEntry = new DirectoryEntry(rootUrl);
			m_rootEntry.AuthenticationType = UserEnumerator.DEFAULT_AUTH_TYPE;

			m_customLDAPQuery = customLDAPQuery;

			m_telleraCloudType = telleraCloudType;
		}


		/// <summary>
		/// Strategy method called once a search result is found.
		/// This is responsible for converting the SearchResult to an UserAccount.
		/// Returning null from this method means the search result cannot be converted 
		/// into a valid user account.
		/// </summary>
		/// <param name="userResult"></param>
		/// <returns>A user account that was built out of the provided SearchResult.
		/// May be null</returns>
		public override
		UserAccount
			OnUserResult(SearchResult userResult)
		{


			UserAccount userAccount;

			try
			{
				// Any failure in the conversion is logged and the result skipped, so one bad entry
				// does not end the enumeration.
				userAccount = userResult.ToTelleraUserAccount(
					m_cfg.SyncDisabledMailbox,
					m_cfg.SyncHiddenMailbox,
					m_attributes, false);

				// Returning null makes the enumerator skip this user rather than end.
				if (!userAccount.ShouldExecuteDirectorySync)
				{
					m_logger.InfoFormat("Not performing any synchronization for cloud user {0} because ShouldExecuteDirectorySync is false",
						userAccount.DisplayName);
					return null;
				}

				m_logger.Debug(String.Format("Processing cloud user with display name {0}. mboxid {1}. SystemId {2}. DomainName {3}",
					userAccount.DisplayName, userAccount.MailboxID, userAccount.SystemID, userAccount.DomainName));
			}
			catch (Exception e)
			{
				m_logger.Warn("Caught exception trying to get core properties for cloud user.", e);
				return null;
			}

			//this cloud user may invaidate a previous registered server and store DN in account db
			userAccount.MailboxLocation = "CLOUD DN Store";
			userAccount.HomeServerDistinguishedName = "CLOUD DN Server";
			userAccount.HomeStoreDistinguishedName = "CLOUD DN Store";

			//determine server name and attribute name based on cloud type
			//different cloud types may need to read different attributes
			switch (m_telleraCloudType)
			{
				case TELLERACloudType.Office365:
					userAccount.HomeServerDisplayName = TELLERACloudType.Office365.ToString();
					// We'll keep the old code here just in case to retain backward compatibility.
					userAccount.AddAttribute(EMSCLOUDTYPE_STRING, TELLERACloudType.Office365.ToString());
					break;
				// Only Office365 is handled; any other cloud type throws out of the enumerator's
				// MoveNext instead of skipping the user.
				default:
					throw new ApplicationException("Unsupported cloud platform: " +
						                             m_telleraCloudType.ToString());
			}

			return userAccount;
		}

		/// <summary>
		/// Prepares and returns the cloud user searcher. 
		/// </summary>
		/// <returns>The search object.</returns>
		public override
		DirectorySearcher
			GetCloudUserSearcher()
		{

			string searchText = string.Empty;

			// Use the custom LDAP query in the product registry if one is specified.
			if (!string.IsNullOrEmpty(m_customLDAPQuery))
			{
				searchText = m_customLDAPQuery;

				m_logger.Info(String.Format(
					"Custom cloud LDAP query is detected in the registry. " +
					"Searching for cloud users with custom LDAP query {0} and url {1}.",
					searchText, m_cfgEntry.Path));
			}
			else
			{
				searchText = DEFAULT_LDAP_QUERY_FOR_CLOUD_MAILBOX;

				m_logger.Info(String.Format(
					"Searching for cloud users with the default LDAP query {0} and url {1}.",
					searchText, m_cfgEntry.Path));
			}

			//need to append addtional attributes that can also be returned
			string[] ldapProperties = BuildUserPropertyList(m_attributes);

			return new DirectorySearcher(
				m_rootEntry,
				searchText,
				ldapProperties,
				SearchScope.Subtree);
		}

		/// <summary>
		/// Builds the list of properties to retrieve for each directory object.
		/// </summary>
		/// <param name="extraAttributes"></param>
		/// <returns></returns>
		static
			private
			string[]
			BuildUserPropertyList(string[] extraAttributes)
		{
			// extraAttributes must not be null, or AddRange throws.
			List<string> ret = new List<string>(s_userProperties);
			ret.AddRange(extraAttributes);

			// remove any duplicates in the attributes
			Set<string> set = new Set<string>();
			foreach (string att in ret)
			{
				set.Add(att);
			}
			{
				string[] retArray = new string[set.Count];
				set.CopyTo(retArray, 0);
				return retArray;
			}
		}

		/// <summary>The directory provider config</summary>
		public override ExchangeDirectoryProviderConfig Config
		{
			get { return m_cfg; }
		}

		public
			void
			Dispose()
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
