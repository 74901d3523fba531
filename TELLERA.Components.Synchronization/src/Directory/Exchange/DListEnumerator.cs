using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;

using log4net;

using TELLERA.Utils.Collections;
using TELLERA.Components.Converters;

namespace TELLERA.Components.Synchronization.Directory.Exchange
{
	/// <summary>
	/// Either runs a list search strategy directly or wraps an ExpandingEnumerable.
	/// </summary>
	public class DListEnumerable : GenericEnumerable, IDListEnumerable
	{
		public DListEnumerable(ExchangeDListSearchStrategy strategy) : base(new DListEnumerator(strategy)) {}
		public DListEnumerable(ExpandingEnumerable expand) : base(new ExpandingEnumerator(expand)) {}
	}

	/// <summary>
	/// Enumerates mailboxes ontained from a mailbox search.
	/// </summary>
	internal class DListEnumerator : IEnumerator, IDisposable
	{
		private readonly ILog m_logger = LogManager.GetLogger(typeof(DListEnumerator));

		//keeps track of the dlist mailboxes
		private IEnumerator m_dlistResultsEnumerator = null;
		private SearchResultCollection m_dlistCollection = null;

		private DistributionList m_currentDList = null;

		//m_strategy is mainly the passed in Search Strategy
		private ExchangeDListSearchStrategy m_strategy;

		public static readonly AuthenticationTypes DEFAULT_AUTH_TYPE = 
			AuthenticationTypes.Secure | 
			AuthenticationTypes.Delegation |
			AuthenticationTypes.ServerBind;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="strategy"></param>
		internal DListEnumerator(ExchangeDListSearchStrategy strategy)
		{
			m_strategy = strategy;
			initialize();
		}

		/// <summary>
		/// Initializes enumerator variables.
		/// </summary>
		private void initialize()
		{
			m_dlistResultsEnumerator = null;
			m_dlistCollection = null;
		}

		#region IEnumerator Members

		/// <summary>
		/// Returns the current mailbox.
		/// </summary>
		public object Current
		{
			get
			{
				return m_currentDList;
			}
		}

		/// <summary>
		/// Moves to the next search result if one exists.
		/// </summary>
		/// <returns></returns>
		public bool MoveNext()
		{
			m_currentDList = getNextDistributionList();
			return (m_currentDList != null);
		}

		/// <summary>
		/// Resets the enumerator.
		/// </summary>
		public void Reset()
		{
			throw new ApplicationException("Reset is not supported.");
		}
		#endregion

		/// <summary>
		/// Retrieves the next distribution list, skipping results that could not be read.
		/// </summary>
		/// <returns></returns>
		private DistributionList getNextDistributionList()
		{
			// Lists the strategy rejects as null are skipped; null from here only means no more
			// results.
			DistributionList distributionList = null;

			while (true)
			{

				//Retrieve next result.
				if (!DListEnumeratorMoveNext())
					//No more mailbox results.
					return null;


				distributionList = m_strategy.OnResult(
					(SearchResult)m_dlistResultsEnumerator.Current);

				if (distributionList != null)
				{
					break;
				}
				else
				{
					if (m_logger.IsDebugEnabled)
					{
						m_logger.Debug("Mailing list is null returning null");
					}
				}
			}

			if (m_logger.IsDebugEnabled)
			{
				m_logger.Debug(String.Format("Returning mailing list named {0}.", distributionList.DisplayName));
			}

			return distributionList;
		}

		/// <summary>
		/// Checks the object results enumerator to determine if a mailbox is available.
		/// </summary>
		/// <returns></returns>
		private bool DListEnumeratorMoveNext()
		{
			if (m_dlistResultsEnumerator == null)
			{
				//Get a mailbox searching strategy.
				DirectorySearcher dlistSearcher = m_strategy.GetDListSearcher();
				dlistSearcher.PageSize = m_strategy.Config.MaxResults;

				if (m_dlistCollection != null)
				{
					m_dlistCollection.Dispose();
					m_dlistCollection = null;
				}

				// Unlike the contact enumerator, a missing search base here raises the COM error
				// to the caller.
				m_dlistCollection = dlistSearcher.FindAll();

				//If we couldn't get any dlists
				//get out of here now
				if (m_dlistCollection == null)
					return false;

				m_dlistResultsEnumerator = m_dlistCollection.GetEnumerator();
			}

			return m_dlistResultsEnumerator.MoveNext();
		}

		/// <summary>
		/// Releases COM server SearchResultCollection.
		/// </summary>
		public void Dispose()
		{
			// Releases the unmanaged result collection; callers must dispose after enumerating.
			if (m_dlistCollection != null)
			{
				m_dlistCollection.Dispose();
				m_dlistCollection = null;
			}
			m_dlistResultsEnumerator = null;
		}
	}


	public abstract class ExchangeDListSearchStrategy
	{
		public abstract DistributionList OnResult(SearchResult result);
		public abstract DirectorySearcher GetDListSearcher();
		public abstract ExchangeDirectoryProviderConfig Config { get; }
	}


	/// <summary>
	/// Implements an E2K data retrieval strategy.
	/// </summary>
	public class E2KDListSearchStrategy : ExchangeDListSearchStrategy
	{
		private DirectoryEntry m_rootEntry;
		private ExchangeDirectoryProviderConfig m_cfg;
		private TopologyData m_topologydata;
		private readonly ILog m_logger = LogManager.GetLogger(typeof(E2KDListSearchStrategy));


		/// <summary>
		/// query to search for e-mail enabled domain, group and OU's
		/// </summary>
		private static readonly string[] s_dlistProperties = new string[]
	    {
	        "displayName",
	        "cn",
	        "distinguishedName",
	        "description",
	        "modifyTimeStamp",
	        "createTimeStamp",
	        "msExchHideFromAddressLists",
	        "member",
	        "proxyaddresses",
	        "mail",
	        "msExchDynamicDLBaseDN",
	        "msExchDynamicDLFilter",
	        "msExchExpansionServerName",
	        "legacyExchangeDN",
	        "managedBy"
	    };

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="cfg"></param>
		internal E2KDListSearchStrategy(E2KDirectoryProviderConfig cfg, TopologyData topologyData)
		{
			m_cfg = cfg;

			string rootUrl = cfg.QueryProtocol + "://" + cfg.Server + ":" + cfg.Port +
				(cfg.CurrentDomain != null ? "/" + cfg.CurrentDomain : "");


			m_logger.Info(String.Format("Making rootUrl query in Exchange DList initialize\n{0}", rootUrl));
			m_rootEntry = new DirectoryEntry(rootUrl);
			m_rootEntry.AuthenticationType = DListEnumerator.DEFAULT_AUTH_TYPE;
			m_topologydata = topologyData;
		}

		//DynamicDL related Code 

		/// <summary>
		/// Helper method to process the Dynamic DLs and add the members to DL.
		/// </summary>
		/// <param name="dlist"></param>
		/// <param name="result"></param>
		/// <returns>determines when it should go back</returns>
		public bool processDynamicDL(DistributionList dlist, SearchResult result)
		{
			try
			{
				// Missing base DN or filter throws, is logged, and makes the caller drop the whole
				// list.
				string baseDN = (string)result.Properties["msExchDynamicDLBaseDN"][0];
				string query = (string)result.Properties["msExchDynamicDLFilter"][0];
				string rootUrl;

				// Always binds over LDAP regardless of the configured protocol.
				rootUrl = "LDAP://" + Config.Server + ":" + Config.Port + (baseDN != null ? "/" + baseDN : "");

				m_logger.Debug(String.Format("Making rootUrl for Dyanmic DL \n{0}", rootUrl));
				DirectoryEntry entry = new DirectoryEntry(rootUrl);
				entry.AuthenticationType = DListEnumerator.DEFAULT_AUTH_TYPE;

				DirectorySearcher searcher = new DirectorySearcher(
					entry,
					query,
					new string[] { "distinguishedname" },
					SearchScope.Subtree
					);
				searcher.PageSize = Config.MaxResults;

				using (searcher)
				using (SearchResultCollection results = searcher.FindAll())
				{

					foreach (SearchResult r in results)
					{
						try
						{
							// Members without a readable distinguished name are skipped silently.
							string DN = ((string)r.Properties["distinguishedName"][0]).ToLower();
							dlist.AddMember(new DistributionListMember(DN));
						}
						catch (Exception) { }
					}

				}
			}
			catch (Exception e)
			{
				m_logger.Error("Error processing dynamic distribution list " + dlist.DistinguishedName, e);
				return false;
			}

			return true;

		} // processDynamicDL

		/// <summary>
		/// Static cache shared by all instances, never cleared, so owner address changes are not
		/// seen within the process; failed lookups are not cached.
		/// </summary>
		static Hashtable ownerEmails = null;

		/// <summary>
		/// helper method to get email address associated with given primary key
		/// </summary>
		/// <param name="primaryKey"></param>
		/// <returns></returns>
		public string GetOwnerEmailAddress(string primaryKey)
		{
			//this is one of the biggest performace hit (getting owner for every group)
			//this is to make it a little bit fast by using some cache

			if (ownerEmails != null && ownerEmails.Contains(primaryKey))
			{
				//cache hit, return
				return (string)ownerEmails[primaryKey];
			}

			//now some methods to handle cache miss
			String rootUrl =
				Config.QueryProtocol + "://" +
				Config.Server + ":" +
				Config.Port;
			DirectoryEntry entry = new DirectoryEntry(rootUrl);
			entry.AuthenticationType = UserEnumerator.DEFAULT_AUTH_TYPE;

			DirectorySearcher searcher =
				new DirectorySearcher(
					entry,
					String.Format("(&(distinguishedName={0})", TELLERA.Components.Utils.StringUtils.EscapeLDAPLiteral(primaryKey)) + ")",
					new string[] { "mail" }
					);

			String value = null;

			using (searcher)
			{
				try
				{
					// FindOne returns null when nothing matches, which surfaces as an exception
					// and yields null.
					SearchResult sr = searcher.FindOne();
					value = (string)sr.Properties["mail"][0];

					//cache
					if (ownerEmails == null) ownerEmails = new Hashtable();
					ownerEmails.Add(primaryKey, value);
				}
				catch (Exception)
				{
					//ignore, just return blank which is default
					value = null;
				}
			}

			return value;
		} // getOwnerEmailAddress


		/// <summary>
		/// Called when an search result, presumably a dlist, is obtained from an E2K query.
		/// </summary>
		/// <param name="result"></param>
		/// <returns></returns>
		public override DistributionList OnResult(SearchResult result)
		{
			DistributionList dlist = new DistributionList();

			try
			{
				// distinguishedName is the primary id for a DL
				dlist.DistinguishedName = ((string)result.Properties["distinguishedName"][0]).ToLower();

				try
				{
					// Only dynamic lists get members from their filter; a failed expansion drops
					// the list, while other errors here are only logged.
					if (result.Properties["msExchDynamicDLFilter"].Count > 0)
					{
						if (!processDynamicDL(dlist, result))
							return null;
					}
				}
				catch (Exception exp)
				{
					m_logger.Debug(exp);
				}
			}
			catch (Exception exp)
			{
				m_logger.Error(String.Format("Error getting mailing list with display name {0} or distinguishedname {1}",dlist.DisplayName,dlist.DistinguishedName));
				m_logger.Error("Exception Occurred:", exp);
				//this means there is data corruption for this dl lets not include it as system dl
				//coz not getting distinguished name is fatal
				return null;
			}

			// legacyExchangeDN for further use in complex recipient resolution
			try
			{
				// keep exchange DN. This will be used later for xlat
				dlist.LegacyExchangeDN = ((string)result.Properties["legacyExchangeDN"][0]).ToLower();
			}
			catch (Exception)
			{
				// support non-exchange servers
				dlist.LegacyExchangeDN = null;
			}


			//mail is the most important property for dlist
			try
			{
				// The primary mail address is added first, before proxy addresses.
				dlist.EmailAddresses.Add(
					((string)result.Properties["mail"][0]).ToLower()
					);
			}
			catch (Exception exp)
			{
				m_logger.Debug(exp);
			}

			//its fine if displayName is not found, DL's are identified by EmailAddresses property 
			try
			{
				//displayName is one of the most important property for dlist
				dlist.DisplayName = (string)result.Properties["displayName"][0];
			}
			catch (Exception)
			{
				dlist.DisplayName = "";
			}

			//this is a fix for AD queries that don't have a displayName property set
			if (dlist.DisplayName == null || dlist.DisplayName.Length == 0)
			{
				try
				{
					dlist.DisplayName = (string)result.Properties["cn"][0];
				}
				catch (Exception)
				{
					dlist.DisplayName = "";
				}
			}

			//this is optional property for diplay name
			try
			{
				dlist.Description = (string)result.Properties["description"][0];
			}
			catch (Exception)
			{
				dlist.Description = "";
			}

			//this is optional property
			try
			{
				dlist.Owner = (string)result.Properties["managedBy"][0];
			}
			catch (Exception)
			{
				dlist.Owner = "";
			}

			//this is not email address, we need to find email address owner is pointing to
			if (dlist.Owner != null && dlist.Owner.Length > 0)
			{
				try
				{
					//this method may fail if it fails to get email address for a particular owner
					//in that case we set to empty string
					dlist.Owner = GetOwnerEmailAddress(dlist.Owner);
				}
				catch (Exception)
				{
					dlist.Owner = "";
				}
			}

			// this date is not required right now as we always do full update on a dl, but process is there if we need this in future
			try
			{
				dlist.LastModifiedTime = (DateTime)result.Properties["modifyTimeStamp"][0];
			}
			catch (Exception)
			{
				dlist.LastModifiedTime = DateTime.MinValue;
			}

			// this date is not required right now as we always do full update on a dl, but process is there if we need this in future
			try
			{
				dlist.CreatedTime = (DateTime)result.Properties["createTimeStamp"][0];
			}
			catch (Exception)
			{
				dlist.CreatedTime = DateTime.MinValue;
			}

			// this is not important property, as we store dl's in database even if some one has hidden them from GAL (in that case we just dont show them to client in GAL list)
			try
			{
				// Hidden lists are still returned with DisplayList 0; an absent flag shows them.
				dlist.DisplayList = Convert.ToBoolean(result.Properties["msExchHideFromAddressLists"][0]) ? 0 : 1;
			}
			catch (Exception)
			{
				// if this property is not present show this dl (this is not applicable for exchange servers, this is for recycle bin)
				// default is to show, default for exchange is to hide
				dlist.DisplayList = 1;
			}

			ResultPropertyValueCollection members = null;

			try
			{
				//this method may fail of no one is there is this dl
				members = result.Properties["member"];
			}
			catch (Exception)
			{
				members = null;
			}

			ResultPropertyValueCollection smtpAddresses = null;
			try
			{
				//this method may fail of no one is there is this dl
				smtpAddresses = result.Properties["proxyaddresses"];
			}
			catch (Exception)
			{
				smtpAddresses = null;
			}

			// Members are reread in ranges from the entry, since a single result may carry only
			// part of a large member list.
			if (members != null)
			{
				//this function takes care of all the members including the ones defined in ranges
				//see http://support.microsoft.com/kb/281044 for more details
				GetAllMembers(result.GetDirectoryEntry(), dlist);
				// A directory without ranged reads (an LDAP server other than AD) answers no range;
				// its search result already holds every member.
				if (dlist.Members.Length == 0)
				{
					foreach (Object mem in members)
					{
						dlist.AddMember(new DistributionListMember(((string)mem).ToLower()));
					}
				}
			}


			if (smtpAddresses != null)
			{
				foreach (var address in smtpAddresses)
				{
					// Both "smtp:" and "smtp$" prefixes are five characters, so the address is
					// what follows; X.400 addresses are dropped and other types kept whole.
					if (((string)address).ToLower().StartsWith("smtp$") || ((string)address).ToLower().StartsWith("smtp:"))
					{
						dlist.AddEmailAddress(((string)address).Substring(5).ToLower());
					}
					else if (!((string)address).ToLower().StartsWith("x400"))
					{
						//now non-smtp addresses are really needed for advanced exchange dirsync
						dlist.AddEmailAddress(((string)address).ToLower());
					}
				}
			}

			return dlist;
		}

		private void GetAllMembers(DirectoryEntry entry, DistributionList dlist)
		{
			#region Variable Declarations
			//assuming its constant for all ranges 
			int first = 0;
			int last = 0;

			//index of dlist we are querying
			int savedIndex = 0;

			//this tells how many objects to be returned per querry
			//this is limited by MaxValRange of exchange server 
			int queryLength = 1000;

			// Range size is capped at 1000 and smaller when MaxResults is lower, e.g. 500 gives
			// ranges 0-499, 500-999.
			if (m_cfg.MaxResults < 1000)
				queryLength = m_cfg.MaxResults;

			//member count in given range
			int count = 0;
			#endregion

			while (true)
			{
				first = savedIndex * queryLength;
				last = (savedIndex + 1) * queryLength - 1;

				// Build the query

				string rangeQuery = string.Format("member;Range={0}-{1}", first, last);
				try
				{
					// A range past the last member raises a COM error, which ends the loop.
					entry.RefreshCache(new string[] { rangeQuery });
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					//if we don't receive any objects in the range we will receive this message
					//error: 80005009 = There is no such object on the server.
					//Lets just get out of this, we are done
					break;
				}

				#region Process Results
				PropertyValueCollection rangeCollection = entry.Properties["member"];

				//processing members in range
				foreach (Object mem in rangeCollection)
				{
					dlist.AddMember(new DistributionListMember(((string)mem).ToLower()));
					count++;
				}

				//quickly finish the loop if there are no more members
				if (count < queryLength)
					break;

				savedIndex++;
				count = 0;
				#endregion
			}
		}

		/// <summary>
		/// Creates a directory searcher for drilling down when query results require
		/// expansion.
		/// </summary>
		/// <returns></returns>
		public override DirectorySearcher GetDListSearcher()
		{
			// Universal security groups, 0x8 | 0x80000000.
			uint domainGroup =
	 (uint)E2KDListSearchStrategy.GroupType.ADS_GROUP_TYPE_UNIVERSAL_GROUP |
	 (uint)E2KDListSearchStrategy.GroupType.ADS_GROUP_TYPE_SECURITY_ENABLED;

			DirectorySearcher searcher =
				new DirectorySearcher(
						m_rootEntry,
						"(|(&(objectCategory=group)(objectClass=group)(mail=*))" +
						"(&(objectCategory=msExchDynamicDistributionList)(objectClass=msExchDynamicDistributionList)(mail=*))" +
						"(&(objectCategory=group)(objectClass=group)(mail=*)(groupType:1.2.840.113556.1.4.803:=" + domainGroup + ")))",
						s_dlistProperties,
						SearchScope.Subtree
					);

			return searcher;
		}

		/// <summary>
		/// Group type enumeration as preparation from ADSI manual from Microsoft
		/// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/adsi/adsi/ads_group_type_enum.asp
		/// </summary>
		internal enum GroupType : uint
		{
			ADS_GROUP_TYPE_GLOBAL_GROUP = 0x00000002,
			ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP = 0x00000004,
			ADS_GROUP_TYPE_UNIVERSAL_GROUP = 0x00000008,
			ADS_GROUP_TYPE_SECURITY_ENABLED = 0x80000000
		}

		public override ExchangeDirectoryProviderConfig Config
		{
			get
			{
				return m_cfg;
			}
		}
	}
}
