using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Text;
using TELLERA.Components.Synchronization.Directory;
using System.Security.Principal;
using TELLERA.Components.Utils;
using log4net;

namespace TELLERA.Components.ActiveDirectory
{
	public static class UserFinder
	{
		#region Constant Fields

		static readonly ILog m_logger = LogManager.GetLogger(typeof (UserFinder));
		/// <summary>
		/// A nonzero PageSize makes DirectorySearcher request paged results, so stores with more
		/// users than one page still return all of them.
		/// </summary>
		private static int DEFAULT_PAGE_SIZE = 1000;
		/// <summary>
		/// Same flags as GeneralADHelper.DEFAULT_AUTH_TYPE; GetUserADAttributes binds with this
		/// copy.
		/// </summary>
		public readonly static AuthenticationTypes DEFAULT_AUTH_TYPE =
			AuthenticationTypes.Secure | 
			AuthenticationTypes.Delegation | 
			AuthenticationTypes.ServerBind;
		/// <summary>
		/// Compared as whole strings by the IsUserInExchange* predicates.
		/// </summary>
		public static string	EXCHANGE_2007_SERIAL_NUMBER_IN_USER_AD = "4535486012416";
		public static string	EXCHANGE_2010_SERIAL_NUMBER_IN_USER_AD = "44220983382016";
		public static string	EXCHANGE_2013_SERIAL_NUMBER_IN_USER_AD = "88218628259840";
		/// <summary>
		/// {0} receives the SID as a run of backslash-escaped hex bytes, the filter form for a
		/// binary attribute.
		/// </summary>
		private static string	USER_BY_SID_FILTER = "(&(objectCategory=person)(objectClass=user)(objectSid={0}))";
		/// <summary>
		/// mailnickname=* keeps only users that have a mail nickname; {0} is the escaped store DN
		/// matched against homeMDB.
		/// </summary>
		private static string	USERS_PER_EXCHANGE_STORE_FILTER = "(&(objectCategory=person)(objectClass=user)(mailnickname=*)(homeMDB={0}))";
		#endregion
		
		/// <summary>
		/// A user without msExchHomeServerName gives null here, which the helper logs and turns
		/// into an empty string.
		/// </summary>
		public static string GetUserHomeServerDisplayName(string primaryUserSmtpAddress)
		{
			string[] attrArray = new string[] {"msExchHomeServerName"};
			SearchResult userFromAD = GetUserADAttributes(primaryUserSmtpAddress, attrArray);

			if (userFromAD == null)
				throw new ApplicationException("Directory entry not found, cannot query msExchHomeServerName based on primary user smtp address: " + primaryUserSmtpAddress);

			string exchHomeServerName = GeneralADHelper.ReadSingleValuedPropAsString(userFromAD, "msExchHomeServerName");
			return GeneralADHelper.GetServerDisplayNameFromExchangeHomeServerName(exchHomeServerName);
		}

		/// <summary>
		/// Returns null when the attribute is absent, multi-valued or not a string.
		/// </summary>
		public static string GetUserLegacyExchangeDN(string primaryUserSmtpAddress)
		{
			string[] attrArray = new string[] {"legacyexchangedn"};
			SearchResult userFromAD = GetUserADAttributes(primaryUserSmtpAddress, attrArray);

			if (userFromAD == null)
				throw new ApplicationException("Directory entry not found, cannot query LegacyExchangeDN based on primary user smtp address: " + primaryUserSmtpAddress);

			return GeneralADHelper.ReadSingleValuedPropAsString(userFromAD, "legacyexchangedn");
		}

		/// <summary>
		/// Returns null when msExchVersion is absent; a present value must be a boxed long, or the
		/// helper throws.
		/// </summary>
		public static string GetUserExchangeVersion(string primaryUserSmtpAddress)
		{
			string[] attrArray = new string[] { "msExchVersion" };
			SearchResult userFromAD = GetUserADAttributes(primaryUserSmtpAddress, attrArray);

			if (userFromAD == null)
				throw new ApplicationException("Directory entry not found, cannot query exchangeVersion based on primary user smtp address: " + primaryUserSmtpAddress);

			return GeneralADHelper.ReadSingleValuedLongPropAsString(userFromAD, "msExchVersion");
		}

		public static SearchResult GetUserADAttributes(string primaryUserSmtpAddress, string[] props)
		{
			string url = "LDAP://" + GeneralADHelper.GetDefaultNamingContextPerRootDSE();
			string filter = string.Format("(&(objectCategory=Person)(proxyAddresses=smtp:{0}))", StringUtils.EscapeLDAPLiteral(primaryUserSmtpAddress ?? string.Empty));

			using(DirectoryEntry rootEntry = new DirectoryEntry(url))
			{
				rootEntry.AuthenticationType = DEFAULT_AUTH_TYPE;
				using (DirectorySearcher searcher = new DirectorySearcher(rootEntry, filter, props))
				{
					searcher.Filter = filter;

					return searcher.FindOne();
				}
			}
		}

		/// <summary>
		/// Any null or empty value counts as this version; every non-empty value returns false.
		/// </summary>
		public static bool IsUserInExchange2003Server(string exchangeSerialInUserAD)
		{
			if(string.IsNullOrEmpty(exchangeSerialInUserAD))
				return true;

			return false;
		}

		/// <summary>
		/// Needs an exact match with the constant, ignoring case; null or empty never matches.
		/// </summary>
		public static bool IsUserInExchange2007Server(string exchangeSerialInUserAD)
		{
			if(string.IsNullOrEmpty(exchangeSerialInUserAD))
				return false;

			if(exchangeSerialInUserAD.Equals(EXCHANGE_2007_SERIAL_NUMBER_IN_USER_AD, StringComparison.InvariantCultureIgnoreCase))
				return true;

			return false;
		}

		public static bool IsUserInExchange2010Server(string exchangeSerialInUserAD)
		{
			if (string.IsNullOrEmpty(exchangeSerialInUserAD))
				return false;

			if (exchangeSerialInUserAD.Equals(EXCHANGE_2010_SERIAL_NUMBER_IN_USER_AD, StringComparison.InvariantCultureIgnoreCase))
				return true;

			return false;
		}

		public static bool IsUserInExchange2013Server(string exchangeSerialInUserAD)
		{
			if (string.IsNullOrEmpty(exchangeSerialInUserAD))
				return false;

			if (exchangeSerialInUserAD.Equals(EXCHANGE_2013_SERIAL_NUMBER_IN_USER_AD, StringComparison.InvariantCultureIgnoreCase))
				return true;

			return false;
		}

		/// <summary>
		/// Returns null when no user matches, when mail or displayName is missing, or when any
		/// exception occurs (it is logged); otherwise the account carries the first mail value,
		/// trimmed and lowercased, and the display name.
		/// </summary>
		public static UserAccount GetUserPrimaryEmailAddress(SecurityIdentifier sid)
		{
			UserAccount primaryEmailAddress = new UserAccount();
			try
			{
				m_logger.Info("Going to query AD to find user with sid: " + sid.ToString());
				byte[] arraySid = new byte[sid.BinaryLength];
				sid.GetBinaryForm(arraySid, 0);

				StringBuilder builder = new StringBuilder();
				// Writes each SID byte as "\" plus two hex digits, e.g. bytes 01 05 give "\01\05",
				// so the filter matches the binary objectSid value.
				foreach (byte b in arraySid)
				{
					builder.Append("\\");
					builder.Append(b.ToString("X2"));
				}
				string filter = string.Format(USER_BY_SID_FILTER, builder.ToString());

				string url = "LDAP://" + GeneralADHelper.GetDefaultNamingContextPerRootDSE();


				m_logger.Info(string.Format("Create DirectoryEntry with url: {0} with filter: {1}", url, filter));
				using (DirectorySearcher searcher = new DirectorySearcher(url))
				{
					searcher.Filter = filter;
					searcher.PropertiesToLoad.Clear();
					searcher.PropertiesToLoad.AddRange(new string[] { "mail", "displayName" });
					SearchResult result = searcher.FindOne();
					if (result == null)
					{
						m_logger.Error("Unable to find user information in the AD");
						return null;
					}

					ResultPropertyValueCollection valueCollection = result.Properties["mail"];
					if (valueCollection == null || valueCollection.Count == 0)
					{
						m_logger.Error("Unable to find user email address information");
						return null;
					}

					// Only the first mail value is kept.
					primaryEmailAddress.EmailAddresses.Add(valueCollection[0].ToString().Trim().ToLower());
					m_logger.Info("Found user primary email address: " + primaryEmailAddress.EmailAddresses[0]);

					valueCollection = result.Properties["displayName"];
					if (valueCollection == null || valueCollection.Count == 0)
					{
						m_logger.Error("Unable to find user display name information");
						return null;
					}

					primaryEmailAddress.DisplayName = (string)valueCollection[0];
					m_logger.Info("Found user display name: " + primaryEmailAddress.DisplayName);
					return primaryEmailAddress;
				}
			}
			catch (Exception ex)
			{
				m_logger.Error(ex);
				primaryEmailAddress = null;
			}

			return primaryEmailAddress;
		}

		/// <summary>
		/// An iterator: nothing runs, not even the RootDSE lookup, until the caller starts
		/// enumerating, and any exception surfaces then.
		/// </summary>
		public static IEnumerable<SearchResult> GetExchangeStoreUsers(string storeDN, string[] userProperties)
		{
			string filter = string.Format(USERS_PER_EXCHANGE_STORE_FILTER, StringUtils.EscapeLDAPLiteral(storeDN));
			string url = "LDAP://" + GeneralADHelper.GetDefaultNamingContextPerRootDSE();

			m_logger.Info(string.Format("Create DirectoryEntry with url: {0} with filter: {1}", url, filter));
			DirectoryEntry rootEntry = new DirectoryEntry(url);
			rootEntry.AuthenticationType = GeneralADHelper.DEFAULT_AUTH_TYPE;
			using (DirectorySearcher searcher = new DirectorySearcher(rootEntry))
			{
				searcher.Filter = filter;
				searcher.PropertiesToLoad.Clear();
				searcher.PropertiesToLoad.AddRange(userProperties);
				searcher.PageSize = UserFinder.DEFAULT_PAGE_SIZE;

				// Disposing the collection when enumeration ends or is abandoned releases the
				// paged search.
				using (SearchResultCollection results = searcher.FindAll())
				{
					foreach (SearchResult result in results)
					{
						yield return result;
					}
				}
			}
		}
	}
}
