using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;

using log4net;

using TELLERA.Utils.Collections;
using TELLERA.Components.Converters;

namespace TELLERA.Components.Synchronization.Directory.Exchange
{
	/// <summary>
	/// Either runs a search strategy directly or wraps an ExpandingEnumerable.
	/// </summary>
	internal class CustomAccountEnumerable : GenericEnumerable, ICustomAccountEnumerable
	{
		public CustomAccountEnumerable(CustomAccountSearchStrategy strategy) : base(new CustomAccountEnumerator(strategy)) {}
		public CustomAccountEnumerable(ExpandingEnumerable expand) : base(new ExpandingEnumerator(expand)) {}
	}

	/// <summary>
	/// Enumerates Contacts ontained from a Contact search.
	/// </summary>
	internal class CustomAccountEnumerator : IEnumerator, IDisposable
	{
		private readonly ILog m_logger = LogManager.GetLogger( typeof( CustomAccountEnumerator ) );

		private IEnumerator m_contactResultsEnumerator = null;
		private SearchResultCollection m_contactCollection = null;
		private UserAccount m_currentContact = null;
		private CustomAccountSearchStrategy m_strategy;

		/// <summary>
		/// Secure, delegated bind to the named server.
		/// </summary>
		public static readonly AuthenticationTypes DEFAULT_AUTH_TYPE = AuthenticationTypes.Secure | AuthenticationTypes.Delegation | AuthenticationTypes.ServerBind;

		internal CustomAccountEnumerator(CustomAccountSearchStrategy strategy)
		{
			m_strategy = strategy;
			initialize();
		}

		/// <summary>
		/// Initializes enumerator variables.
		/// </summary>
		private void initialize()
		{
			m_contactResultsEnumerator = null;
			m_contactCollection = null;
		}

		#region IEnumerator Members

		/// <summary>
		/// Returns the current Contact.
		/// </summary>
		public object Current
		{
			get
			{
				return m_currentContact;
			}
		}

		/// <summary>
		/// Moves to the next Contact if one exists.
		/// </summary>
		/// <returns></returns>
		public bool MoveNext()
		{
			m_currentContact = getNextContact();
			return (m_currentContact != null);
		}

		/// <summary>
		/// Resets the enumerator.
		/// </summary>
		public void Reset()
		{
			throw new ApplicationException( "Reset is not supported." );
		}
		#endregion

		/// <summary>
		/// Retrieves next Contact entry.
		/// </summary>
		/// <returns></returns>
		private UserAccount getNextContact()
		{
			// Results the strategy rejects as null are skipped, so null from here only ever means
			// the search is exhausted.
			while( true )
			{
				if( !ContactEnumeratorMoveNext() )
					return null;

				UserAccount contact = m_strategy.OnCustomAccountResult( (SearchResult)m_contactResultsEnumerator.Current );
				if( contact != null )
				{
					if( m_logger.IsDebugEnabled )
						m_logger.Debug( string.Format( "Returning Contact name {0}.", contact.DisplayName ) );

					return contact;
				}
				else
				{
					if( m_logger.IsDebugEnabled )
						m_logger.Debug( "Contact is null returning null" );
				}
			}
		}

		/// <summary>
		/// Checks the contact enumerator to determine if a Contact is available.
		/// </summary>
		/// <returns></returns>
		private bool ContactEnumeratorMoveNext()
		{
			// The search runs lazily on the first MoveNext, not in the constructor.
			if( m_contactResultsEnumerator == null )
			{
				DirectorySearcher contactSearcher = m_strategy.GetCustomAccountSearcher();
				// Paging with MaxResults lets the directory return more results than its per-query
				// limit.
				contactSearcher.PageSize = m_strategy.Config.MaxResults;

				if( m_contactCollection != null )
				{
					m_contactCollection.Dispose();
					m_contactCollection = null;
				}

				try
				{
					m_contactCollection = null;
					m_contactCollection = contactSearcher.FindAll();
				}
				catch( COMException ex )
				{
					// A search base missing on the server is treated as no results; any other COM
					// error propagates.
					if(ex.Message.ToLower().StartsWith("there is no such object on the server"))
						m_contactCollection = null;
					else
						throw;
				}

				// If we couldn't get any contacts
				// get out of here now
				if( m_contactCollection == null )
					return false;

				m_contactResultsEnumerator = m_contactCollection.GetEnumerator();
			}

			return m_contactResultsEnumerator.MoveNext();
		}

		/// <summary>
		/// Releases COM server SearchResultCollection.
		/// </summary>
		public void Dispose()
		{
			// SearchResultCollection holds unmanaged resources, so callers must dispose the
			// enumerator after use.
			if( m_contactCollection != null )
			{
				m_contactCollection.Dispose();
				m_contactCollection = null;
			}
			m_contactResultsEnumerator = null;
		}
	}

	/// <summary>
	/// Supplies the searcher, the per-result conversion and the configuration for
	/// CustomAccountEnumerator.
	/// </summary>
	public abstract class CustomAccountSearchStrategy
	{
		public abstract UserAccount OnCustomAccountResult( SearchResult contactResult );
		public abstract DirectorySearcher GetCustomAccountSearcher();
		public abstract ExchangeDirectoryProviderConfig Config{ get; }
	}

	/// <summary>
	/// Implements an E2K data retrieval strategy.
	/// </summary>
	public class E2KContactSearchStrategy : CustomAccountSearchStrategy
	{
		protected ILog m_logger = LogManager.GetLogger( typeof( E2KContactSearchStrategy ) );
		private DirectoryEntry m_rootEntry;
		private E2KDirectoryProviderConfig m_cfg;
		/// <summary>
		/// When true, cloud-synchronised users are left out of the search and treated as regular
		/// accounts.
		/// </summary>
		private bool m_office365Enabled;

		//Desc: Contains filter to exclude office365 user from search results

		private const string QUERY_EXCLUDE_OFFICE365_USERS = "(!(msExchRemoteRecipientType=*))";

		private static readonly string[] s_contactProperties = new string[]
		{
			"displayName",
			"distinguishedName",
			"proxyAddresses",
			"whenChanged",
			"whenCreated",
			"mail",
			"mailNickname",
			"objectCategory",
			"legacyexchangedn",
			"objectClass",
			"msExchHideFromAddressLists",
			"userAccountControl",
			"objectSid",
			"msExchMasterAccountSid",
			"msExchRemoteRecipientType",
			"msExchRecipientTypeDetails"
		};

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="cfg"></param>
		public E2KContactSearchStrategy(E2KDirectoryProviderConfig cfg, Boolean office365Enabled)
		{
			m_cfg = cfg;
			string rootUrl = cfg.QueryProtocol + "://" + cfg.Server + ":" + cfg.Port + "/" + cfg.CurrentDomain;
			m_logger.Info( string.Format( "Making rootUrl query in E2K initialize\n{0}", rootUrl ) );
			m_rootEntry = new DirectoryEntry( rootUrl );
			m_rootEntry.AuthenticationType = UserEnumerator.DEFAULT_AUTH_TYPE;
			m_office365Enabled = office365Enabled;
		}

		/// <summary>
		/// Called when an search result, presumably a Contact, is obtained from an E2K query.
		/// </summary>
		/// <param name="contactResult"></param>
		/// <returns></returns>
		public override UserAccount OnCustomAccountResult( SearchResult contactResult )
		{
			UserAccount contact;

			try
			{
				const Boolean include_addressbook_name = true;
				// Failure to convert drops the whole result through the outer catch, returning
				// null.
				contact = contactResult.ToTelleraUserAccount( m_cfg.SyncDisabledMailbox, m_cfg.SyncHiddenMailbox, include_addressbook_name );
				contact.ShowInAddressList = !contact.HiddenMailbox;

				//here we're selecting only those contacts which are disabled or hidden
				//not deleted mailbox. Also purpose of Sync is to sync public folder mailboxes also
				//but not contacts.

				try
				{
					string objectCategory = ( (string)contactResult.Properties["objectCategory"][0] ).ToLower();
					// Only person objects that are not contacts go through the mailbox rules
					// below; contacts and public folders keep their converted state.
					if( objectCategory.StartsWith( "cn=person", StringComparison.CurrentCultureIgnoreCase ) && !contactResult.IsContactObject() )
					{
						Boolean isOffice365Account = contactResult.IsOffice365Object();

						// Public folder mailboxes are always returned as custom accounts and shown
						// in the address list.
						if( contactResult.IsPublicFolderMailbox() )
						{
							m_logger.DebugFormat( "The account, {0}, is Public Folder Mailbox. The account is sent as custom account", contact.DisplayName );
							contact.ShowInAddressList = true;
						}
						else if( isOffice365Account && !m_office365Enabled )
						{
							m_logger.Debug( string.Format( "Found Office365 account: {0}. Since Office365 sync is disabled, the account is sent as custom account.", contact.DisplayName ) );
							contact.ShowInAddressList = true;
						}
						else
						{
							// Active, visible accounts are synchronised as mailboxes, so returning
							// null keeps them out of the custom list.
							if( !contact.HiddenMailbox && !contact.DisabledAccount )
							{
								if( isOffice365Account )
								{
									m_logger.DebugFormat( "This is Office365 active account that will be synced. Not sending custom account with display name {0}.", contact.DisplayName );
								}
								else
								{
									m_logger.DebugFormat( "This is active account that will be synced. Not sending custom account with display name {0}.", contact.DisplayName );
								}
								return null;
							}
							else if( contact.HiddenMailbox && m_cfg.SyncHiddenMailbox )
							{
								if( isOffice365Account )
								{
									m_logger.Debug(string.Format("SyncHiddenMailbox is enabled. Not sending Office365 hidden custom account with display name {0}.", contact.DisplayName));
								}
								else
								{
							m_logger.Debug( string.Format( "SyncHiddenMailbox is enabled. Not sending hidden custom account with display name {0}.", contact.DisplayName ) );
								}
								return null;
							}
							else if( contact.DisabledAccount && m_cfg.SyncDisabledMailbox )
							{
								if( isOffice365Account )
								{
									m_logger.Debug(string.Format("SyncDisabledMailbox is enabled. Not sending Office365 disabled custom account with display name {0}.", contact.DisplayName));
								}
								else
								{
							m_logger.Debug( string.Format( "SyncDisabledMailbox is enabled. Not sending disabled custom account with display name {0}.", contact.DisplayName ) );
								}
								return null;
							}

							// A hidden or disabled account whose linked master account is enabled
							// is a linked mailbox and is skipped; a master with unknown state does
							// not skip it.
							var primaryAccount = contactResult.GetValidLinkedMasterAccount();

							if( primaryAccount != null )
							{
								// check primary account status. If its active, then this account linked mailbox.
								if( primaryAccount.Enabled.HasValue )
								{
									if( primaryAccount.Enabled.Value )
									{
										m_logger.DebugFormat( "Not sending custom account with display name {0} because it appears to be a Linked Mailbox.", contact.DisplayName );
										return null;
									}
								}
							}

							m_logger.Debug( string.Format( "Found disabled or hidden account: {0}.", contact.DisplayName ) );
							// Whatever reaches here is a disabled or hidden account that is
							// returned but kept out of the address list.
							contact.ShowInAddressList = false;
						}
					}
				}// contact is a person so no harm in not adding custom mail object
				catch( Exception )
				{
					//Just try another thing - find out if legacyExchangeDN is there
					//if yes then its mailbox
					m_logger.Debug( "Caught an exception in CustomAccountEnumerator" );
				}

				//Setting up X.500 style legacy DN -- We need to store this exchange store
				//Used for backward compatibilty with exchange servers. When this is null
				//ExchangeServer does not display users in the matching context.

				contact.LegacyExchangeDN = ( (string)contactResult.Properties["legacyexchangedn"][0] ).ToLower();

				//Processing for interorg scenarios
				//Check if the x400 addresses are really for the this organization or not
				//That means all x400 address should have o= =domain name
				string orgName = Config.OrgName;

				// Any X.400 address lacking "p=<org>;" marks the account as outside the local
				// organisation; an empty OrgName skips the check.
				if( orgName != null && !orgName.Equals( "" ) && contact.X400Addresses.Count > 0 )
				{
					string checkValue = "p=" + orgName.ToLower() + ";";

					foreach( string s in contact.X400Addresses )
						if( s.ToLower().IndexOf( checkValue ) == -1 )
						{
							contact.InLocalOrganization = false;
							break;
						}
				}

				try
				{
					// Notes carry the raw objectCategory, or empty when the property is absent.
					contact.Notes = (string)contactResult.Properties["objectCategory"][0];
				}
				catch( Exception )
				{
					contact.Notes = "";
				}

			}
			catch( Exception ex )
			{
				m_logger.Warn( "Caught exception trying to get core properties ", ex );
				return null;
			}

			return contact;
		}

		/// <summary>
		/// Creates a directory searcher for drilling down when query results require
		///  expansion.
		/// </summary>
		/// <returns></returns>
		public override DirectorySearcher GetCustomAccountSearcher()
		{
			//Desc: If Office365 is enabled then we need to exclude all Office365 users from on-premises ones

			String officie365UserFilterString = String.Empty;

			// The exclusion is spliced into the user terms only, so contacts and public folders
			// are still found.
			if (m_office365Enabled)
			{
				officie365UserFilterString = QUERY_EXCLUDE_OFFICE365_USERS;
			}

			string query;
			// With both hidden and disabled sync on, only users without mailbox, contacts, public
			// folders and public folder mailboxes are needed, since hidden and disabled mailboxes
			// are synchronised elsewhere.
			if( m_cfg.SyncHiddenMailbox && m_cfg.SyncDisabledMailbox )
			{
				query = string.Format( "(|(&(objectCategory=person)(objectClass=user)(mailnickname=*)(!(homeMDB=*)){0})" +
									   "(&(objectCategory=contact)(objectClass=contact)(mailnickname=*))" +
									   "(&(objectCategory=publicFolder)(objectClass=publicFolder)(mail=*))" +
									   "(&(objectCategory=person)({1}={2})))", officie365UserFilterString, "msExchRecipientTypeDetails", MailboxRecipientTypeDetails.PublicFolderMailbox.ToString() );
			}
			else
			{
				// userAccountControl with the bitwise-AND rule matches accounts whose disable bit,
				// value 2, is set.
				query = string.Format( "(|(&(objectCategory=person)(objectClass=user)(mailnickname=*)(!(homeMDB=*)){0})" + // 1: no mailbox = not hidden
									   "(&(objectCategory=person)(objectClass=user)(mailnickname=*)(msExchHideFromAddressLists=TRUE){0})" + // 2: hidden mailbox
									   "(&(objectCategory=person)(objectClass=user)(mailnickname=*)(userAccountControl:1.2.840.113556.1.4.803:=2){0}" + // 3: disabled user

										// account has no mastertype or its not self
										"(|(msExchMasterAccountSid=objectSid)" + // linked mailbox to some other domain
										 "(msExchMasterAccountSid={1})" + // we may need to find thsi user as where this account is linked
										 "(!(msExchMasterAccountSid=*))))" + // Even if there is no master account sid then also I need information about this user
									   // user accounts
									   "(&(objectCategory=contact)(objectClass=contact)(mailnickname=*))" + // contact
									   "(&(objectCategory=publicFolder)(objectClass=publicFolder)(mail=*)))", // public folders
					officie365UserFilterString, _SelfSidForAD );
			}
			m_logger.Info( string.Format( "Searching for contacts with query {0} and url {1}.", query, m_rootEntry.Path ) );
			return new DirectorySearcher( m_rootEntry, query, s_contactProperties, SearchScope.Subtree );
		}

		public override ExchangeDirectoryProviderConfig Config
		{
			get
			{
				return m_cfg;
			}
		}

		private static String _SelfSidForAD = null;
		/// <summary>
		/// The SELF SID is encoded once as backslash-hex bytes so it can be compared against
		/// msExchMasterAccountSid in a filter.
		/// </summary>
		static E2KContactSearchStrategy()
		{
			// For some reason RFC4514 says do not escape * or other special characters
			// If we escape the SelfSid (*) it stops making queries catch it

			// http://tools.ietf.org/html/rfc4514 
			// "The only character that needs escaping that is not a 'special' character is the space (' ') character, 
			// and only then when it is leading or trailing in an attribute value."
			// BUT
			// Microsoft has it's own thoughts about how to do this which is documented at... http://msdn.microsoft.com/en-us/library/aa746475(v=VS.85).aspx
			// "If value is part of a search filter, the following characters must be escaped..."
			// "ISSUE: Frequently, the received ADSTYPE_CASE_IGNORE_STRING value contains one or more escape sequences..."
			// Thus we manually implement a proper hex escape of the sid that wont mess with the white space.
			// symptom:  unable to find mailbox for email...

			var sidSelf = new SecurityIdentifier( WellKnownSidType.SelfSid, null );

			byte[] buffer = new byte[sidSelf.BinaryLength];
			sidSelf.GetBinaryForm( buffer, 0 );
			_SelfSidForAD = @"\" + Hex.ToString( buffer, '\\' );
		}
	}
}
