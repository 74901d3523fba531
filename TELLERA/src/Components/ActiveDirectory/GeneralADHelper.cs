/*
 * Static helpers over Active Directory built on System.DirectoryServices, AccountManagement and
 * one advapi32 call. They read naming contexts from RootDSE and the current forest's first global
 * catalog, and convert distinguished names between X.500, X.400 and dotted domain forms.
 * GetLegacyExchangeDN builds candidate LDAP URLs, one from the global catalog and domain and one
 * from the RootDSE configuration context, then searches each in turn until one yields the server's
 * legacyExchangeDN. LookupUserFromSid resolves a SID to its domain with LookupAccountSid before
 * asking AccountManagement for the UserPrincipal. The Read* methods pull one value from a
 * SearchResult property and treat a missing or multi-valued property as absent or as an error.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using TELLERA.Components.Mail;
using TELLERA.Components.Utils;
using log4net;
using System.Text;
using System.Security.Principal;
using TELLERA.Utils.Collections;
using System.DirectoryServices.AccountManagement;

namespace TELLERA.Components.ActiveDirectory 
{
	public class GeneralADHelper 
	{
		static readonly ILog logger = LogManager.GetLogger(typeof(GeneralADHelper));

		#region Constant Fields
		private const int NO_ERROR = 0;
		private const int ERROR_INSUFFICIENT_BUFFER = 122;

		public static int DEFAULT_PAGE_SIZE = 1000;
		/// <summary>
		/// Secure negotiates Windows authentication, Delegation lets the bound credentials be
		/// forwarded, and ServerBind tells ADSI the path names a specific server rather than a
		/// domain; UserFinder.GetExchangeStoreUsers binds with this value.
		/// </summary>
		public readonly static AuthenticationTypes DEFAULT_AUTH_TYPE = 
			AuthenticationTypes.Secure | 
			AuthenticationTypes.Delegation | 
			AuthenticationTypes.ServerBind;
		/// <summary>
		/// Both bits set in an object's groupType mark a universal security group; the flags are
		/// consts declared further down, and consts are compile-time values, so declaring them
		/// later does not affect this initialiser.
		/// </summary>
		public static uint UNIVERSAL_SECURITY_GROUP_TYPE = ADS_GROUP_TYPE_SECURITY_ENABLED | ADS_GROUP_TYPE_UNIVERSAL_GROUP;
		#endregion
		/// <summary>
		/// Mirrors the Win32 SID_NAME_USE values, numbered from 1, so SidTypeGroup is 2 and
		/// SidTypeComputer is 9.
		/// </summary>
		internal enum SID_NAME_USE : int
		{
			SidTypeUser = 1,
			SidTypeGroup,
			SidTypeDomain,
			SidTypeAlias,
			SidTypeWellKnownGroup,
			SidTypeDeletedAccount,
			SidTypeInvalid,
			SidTypeUnknown,
			SidTypeComputer
		}

		/// <summary>
		/// SetLastError makes the Win32 error readable through Marshal.GetLastWin32Error; the ref
		/// counts are in characters and on ERROR_INSUFFICIENT_BUFFER the API writes the needed
		/// sizes back into them.
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		private static extern bool LookupAccountSid(
			string lpSystemName,
			[MarshalAs(UnmanagedType.LPArray)] byte[] Sid,
			StringBuilder lpName,
			ref uint cchName,
			StringBuilder ReferencedDomainName,
			ref uint cchReferencedDomainName,
			out SID_NAME_USE peUse);

		/// <summary>
		/// Overload for callers that only need the names; the account type that the API reports is
		/// discarded.
		/// </summary>
		private static bool LookupAccountSid(
			string lpSystemName,
			byte[] Sid,
			StringBuilder lpName,
			ref uint cchName,
			StringBuilder ReferencedDomainName,
			ref uint cchReferencedDomainName)
		{
			SID_NAME_USE peUse;
			return LookupAccountSid(
				lpSystemName,
				Sid,
				lpName,
				ref cchName,
				ReferencedDomainName,
				ref cchReferencedDomainName,
				out peUse);
		}

		private static int GetLastWin32Error()
		{
			return Marshal.GetLastWin32Error();
		}

		/// <summary>
		/// Keeps only the dc components, joined with dots, e.g.
		/// "cn=Bob,ou=Staff,dc=corp,dc=example,dc=com" becomes "corp.example.com"; the attribute
		/// name is matched case-insensitively, and a DN without dc parts gives an empty string.
		/// </summary>
		public static string ConvertDnToDomainName(string dn)
		{
			X500DNParser dnParser = new X500DNParser();
			List<DNComponent> result = dnParser.Parse(dn);
			// The parser puts each component at the front, so they come out last first; reversing
			// puts them back in DN order, most specific first, as they are joined here.
			result.Reverse();			
			return StringUtils.Join(Algorithms.ConvertAll(Algorithms.FindAll(result, 
				delegate (DNComponent dnc) { return String.Equals(dnc.Name, "dc", StringComparison.InvariantCultureIgnoreCase); }), 
				delegate (DNComponent dnc) { return dnc.Value; }), ".");
		}

		/// <summary>
		/// Parses with the X.400 parser and re-renders the resulting components in X.500 string
		/// form, lowercased with the invariant culture; null is rejected before any parsing.
		/// </summary>
		public static string ConvertDNtoLegacyDN(string distinguishedName)
		{
			if (distinguishedName == null)
				throw new ArgumentNullException("distinguishedName");

			X400DNParser x400ParserForO = new X400DNParser();
			X500DNParser x500DNParser = new X500DNParser();

			List<DNComponent> oOfExchangeDN = x400ParserForO.Parse(distinguishedName);
			return x500DNParser.FormatString(oOfExchangeDN).ToLowerInvariant();
		}


		/// <summary>
		/// Serverless RootDSE binds to a domain controller of the machine's domain; if the
		/// attribute had no value, Value would be null and ToString would throw.
		/// </summary>
		public static string GetDefaultNamingContextPerRootDSE()
		{
			DirectoryEntry rootDse = new DirectoryEntry("LDAP://RootDSE");
			return rootDse.Properties["defaultNamingContext"].Value.ToString();
		}

		public static string GetConfigurationNamingContextPerRootDSE()
		{
			DirectoryEntry rootDse = new DirectoryEntry("LDAP://RootDSE");
			return rootDse.Properties["configurationNamingContext"].Value.ToString();
		}

		/// <summary>
		/// Takes the domain of the first global catalog in the current forest, or an empty string
		/// when the forest reports none.
		/// </summary>
		protected static string GetDomainName()
		{
			Forest	forestObj;
			//
			string	name = null;
			//
			forestObj = Forest.GetCurrentForest();

			if (forestObj.GlobalCatalogs.Count > 0)
				name = forestObj.GlobalCatalogs[0].Domain.Name;
			else
				name = String.Empty;
			return name;
		}

		/// <summary>
		/// Same lookup as GetDomainName but returns the global catalog server's own name.
		/// </summary>
		protected static string GetGlobalCatalogName()
		{
			Forest	forestObj;
			//
			string	name = null;
			//
			forestObj = Forest.GetCurrentForest();

			if (forestObj.GlobalCatalogs.Count > 0)
				name = forestObj.GlobalCatalogs[0].Name;
			else
				name = String.Empty;
			return name;
		}

		/// <summary>
		/// Turns a dotted name into dc components, e.g. "corp.example.com" gives
		/// "dc=corp,dc=example,dc=com"; an empty string gives "dc=" and null throws on Split.
		/// </summary>
		protected static string GetQueryDomain(string domain)
		{
			string[]	resultArray;
			string		tempResult = "";
			//
			resultArray = domain.Split('.');

			for (int i=0; i < resultArray.Length; i++)
			{
				if (i>0)  
					tempResult += ",";

				tempResult += "dc=";
				tempResult += resultArray[i];
			}

			return tempResult.Trim();
		}

		/// <summary>
		/// Every failure, including the aggregate one raised after all URLs fail, leaves as an
		/// ApplicationException whose InnerException holds the cause.
		/// </summary>
		public static string GetLegacyExchangeDN (string serverNetBiosName)
		{
			string errors = string.Empty;
			List<string> urlsToTry = new List<string>();

			try
			{
				// A failure here only drops the global catalog candidate; the RootDSE candidate
				// below is still built and tried.
				try
				{
					serverNetBiosName = serverNetBiosName.ToUpper();

					string globalCatalog = GetGlobalCatalogName();
					logger.DebugFormat("GetLegacyExchangeDN is attempting to use the GC with address {0}", globalCatalog);

					string domain = GetDomainName();
					logger.DebugFormat("GetLegacyExchangeDN is attempting to use the domain {0}", domain);

					string queryDomain  = GetQueryDomain(domain);
					logger.DebugFormat("GetLegacyExchangeDN is attempting to use the queryDomain {0}", queryDomain);

					urlsToTry.Add(string.Format("LDAP://{0}/cn=Configuration,{1}", globalCatalog, queryDomain));
				}
				catch (Exception e)
				{
					logger.Warn("Failed to properly construct a query string to get the legacyExchangeDN via the legacy method.  We will only be able to use the newer method", e);
				}

				string configurationNamingContext = GetConfigurationNamingContextPerRootDSE();

				logger.DebugFormat("GetLegacyExchangeDN is attempting to use the Configuration Naming Context {0}", configurationNamingContext);
                
				Console.WriteLine("Configuration Naming Context: {0}", configurationNamingContext);
				// Always added, so at least this URL is tried even when the global catalog
				// candidate could not be built.
				urlsToTry.Add(string.Format("LDAP://{0}", configurationNamingContext));

				foreach (string url in urlsToTry)
				{
					Console.WriteLine("Trying URL: {0}", url);

					DirectoryEntry inputDE = new DirectoryEntry(url);
					DirectorySearcher search = new DirectorySearcher(); 
					search.SearchRoot = inputDE;

					search.Filter = string.Format("(&(objectCategory=msExchExchangeServer)(objectClass=msExchExchangeServer)(name={0}))", StringUtils.EscapeLDAPLiteral(serverNetBiosName ?? string.Empty));

					logger.DebugFormat("GetLegacyExchangeDN is attempting to use the filter {0}",  search.Filter);
					Console.WriteLine("Filter={0}", search.Filter);

					search.PropertiesToLoad.Add("legacyexchangedn");

					try
					{
						// An empty result, a missing attribute or a conversion failure all land in
						// the catch below, which records the error and moves on to the next URL.
						SearchResultCollection results = search.FindAll();
						if (results.Count < 1)
							throw new ApplicationException(string.Format("Didn't receive any results querying for Exchange servers in AD with the name {0}", serverNetBiosName));
					
						// Only the first match and its first value are used.
						string exchangeDN = (string) results[0].Properties["legacyexchangedn"][0];
						Console.WriteLine("exchangeDN: {0}", exchangeDN);
				
						string legacyExchangeDN = ConvertDNtoLegacyDN(exchangeDN);
						Console.WriteLine("legacyExchangeDN: {0}", legacyExchangeDN);

						return legacyExchangeDN;
					}
					catch (Exception e)
					{
						logger.Error(string.Format("Exception attempting to retrieve ExchangeDN using URL: {0}", url), e);
						Console.WriteLine("Exception attempting to retrieve ExchangeDN using URL: {0}", url);
						Console.WriteLine(e.ToString());

						if (errors.Length > 0)
							errors += Environment.NewLine;

						errors += e.ToString();
					}
				}

				// Reached only when every URL failed; errors holds each exception's text,
				// separated by newlines.
				throw new ApplicationException(string.Format("Unable to retrieve LegacyExchangeDn.{0}Errors:{0}{1}", Environment.NewLine, errors));
			}
			catch(Exception e)
			{
				throw new ApplicationException("Unable to get LegacyExchangeDN", e);
			}
		}

		/// <summary>
		/// Uses the two-call pattern: the first LookupAccountSid either succeeds or reports the
		/// buffer sizes it needs, the buffers are grown, and it is called again; only the
		/// referenced domain name is used afterwards, to open a domain PrincipalContext for
		/// FindByIdentity.
		/// </summary>
		public static UserPrincipal LookupUserFromSid(SecurityIdentifier sid)
		{
			StringBuilder lpName = new StringBuilder();
			// A new StringBuilder has capacity 16, so the first call succeeds outright when both
			// names fit in those buffers.
			uint cchName = (uint)lpName.Capacity;

			// Initialize ReferencedDomainName
			StringBuilder ReferencedDomainName = new StringBuilder();
			uint cchReferencedDomainName = (uint)ReferencedDomainName.Capacity;

			// Initialize the SID.
			byte[] ba = new byte[sid.BinaryLength];
			sid.GetBinaryForm(ba, 0);

			int err = NO_ERROR;

			// Call LookupAccountSid first time to get the required buffer sizes for the ReferencedDomainName.
			if (!LookupAccountSid(null, // named system
				ba, // binary representation of the SID
				lpName,
				ref cchName,
				ReferencedDomainName,
				ref cchReferencedDomainName)) 
			{
				// Obtain the last error encountered.
				err = GetLastWin32Error();

				// Check if the buffer was too small.
				if (err == ERROR_INSUFFICIENT_BUFFER) 
				{
					// Initialize the buffers to the required capacity.
					lpName.EnsureCapacity((int)cchName);
					ReferencedDomainName.EnsureCapacity((int)cchReferencedDomainName);

					// Reset the error.
					err = NO_ERROR;

					// Call LookupAccountSid a second time to get the account name.
					bool success = LookupAccountSid(null, // named system
						ba, // binary representation of the SID
						lpName,
						ref cchName,
						ReferencedDomainName,
						ref cchReferencedDomainName);

					// Check the result.
					if (!success) 
					{
						err = GetLastWin32Error();
					}
				}
			}

			// err is still NO_ERROR when either the first call or the retry succeeded.
			switch (err)
			{
				case NO_ERROR:
					// The domain returned with the account picks which domain is searched; the
					// SID's string form, such as "S-1-5-21-…", is the identity value.
					PrincipalContext context = new PrincipalContext(ContextType.Domain, ReferencedDomainName.ToString());
					UserPrincipal foundOption = UserPrincipal.FindByIdentity(context, IdentityType.Sid, sid.Value);

					if (foundOption == null)
						throw new ApplicationException("Unable to look up additional account information by SID");
				
					logger.InfoFormat("Found the user account for SID {0}, resulting in {1}", sid, foundOption);

					return foundOption;


				// Any other Win32 error, including a retry that still fails, is logged and thrown.
				default:
					string message = String.Format("Unable to look up user from SID {0} with WIN32 error {1}", sid.Value, err);	
					logger.Error(message);
					throw new ApplicationException(message);
			}
		}

		private const uint	ADS_GROUP_TYPE_UNIVERSAL_GROUP	= 0x00000008;
		private const uint	ADS_GROUP_TYPE_SECURITY_ENABLED		= 0x80000000;

		/// <summary>
		/// Throws when ReadSingleValuedPropAsString returns null, which covers an absent property,
		/// several values, or a value that is not a string.
		/// </summary>
		public static string ReadRequiredSingleValuedProp(SearchResult userResult, string name)
		{
			string prop = ReadSingleValuedPropAsString(userResult, name);
			if(prop == null)
				throw new ApplicationException("Property " + name + " not found on " + userResult.Path);
		
			return prop;
		}
		public static string ReadSingleValuedPropAsString(SearchResult result, string name)
		{
			ResultPropertyValueCollection prop = result.Properties[name];
			if(prop == null)
				return null;
			if(prop.Count != 1)
				return null;
			// The as-cast yields null for non-string values such as byte arrays or numbers.
			return prop[0] as string;
		}
		/// <summary>
		/// An absent or multi-valued property gives default(DateTime), i.e. DateTime.MinValue; the
		/// unboxing cast throws InvalidCastException if the value is not a DateTime.
		/// </summary>
		public static DateTime ReadSingleValuedPropAsDateTime(SearchResult result, string name)
		{
			ResultPropertyValueCollection prop = result.Properties[name];
			if(prop == null)
				return default(DateTime);
			if(prop.Count != 1)
				return default(DateTime);
			return (DateTime)prop[0];
		}

		public static string ReadSingleValuedLongPropAsString(SearchResult result, string name)
		{
			ResultPropertyValueCollection prop = result.Properties[name];
			if (prop == null)
				return null;

			if (prop.Count != 1)
				return null;

			// Unboxing needs a boxed long exactly; a value of another numeric type would throw
			// InvalidCastException.
			return ((long)prop[0]).ToString();
		}

		/// <summary>
		/// Unlike the other readers, this one throws ArgumentNullException instead of returning a
		/// default for an absent or multi-valued property.
		/// </summary>
		public static long ReadSingleValuedLongPropAsLong(SearchResult result, string name) 
		{
			ResultPropertyValueCollection prop = result.Properties[name];
			if (prop == null)
				throw new ArgumentNullException("The value of AD property : " + name + " is null");

			if (prop.Count != 1)
				throw new ArgumentNullException("AD property : " + name + " does not have a value");

			return (long)prop[0];
		}

		/// <summary>
		/// Extracts the server name from the Exchange X.400 format DN.
		/// </summary>
		/// <param name="exchHomeServerName">The msExchHomeServerName attribute from Active Directory.
		/// Expect an X.400 DN like: /o=First Organization/ou=First Administrative Group/cn=Configuration/cn=Servers/cn=&lt;server&gt;
		/// </param>
		/// <returns>The server name taken from the last cn= component, or an empty string</returns>
		public static string GetServerDisplayNameFromExchangeHomeServerName(string exchHomeServerName)
		{
			if (String.IsNullOrEmpty(exchHomeServerName))
			{
				logger.Error("Unable to get server display name from msExchHomeServerName: " + exchHomeServerName);
				return String.Empty;
			}

			int lastCNIndex = exchHomeServerName.LastIndexOf("cn=", StringComparison.InvariantCultureIgnoreCase);
			if (lastCNIndex < 0)
			{
				logger.Error("Unable to get server display name from msExchHomeServerName: " + exchHomeServerName + " since 'cn=' is not found.");
				return String.Empty;
			}

			// E.g. "/o=Org/ou=AG/cn=Configuration/cn=Servers/cn=MBX01" gives "MBX01"; LastIndexOf
			// matches "cn=" anywhere, so the value is everything after the final occurrence.
			int index = lastCNIndex + "cn=".Length;
			// X.400 may be like this "/o=First Organization/ou=xxxx Administrative Group/cn=Configuration/cn=Servers/cn=<server>".
			return exchHomeServerName.Substring(index).Trim();
		}

		/// <summary>
		/// Extracts the server name from the Exchange X.500 format DN.
		/// </summary>
		/// <param name="exchHomeServerName">The distinguished name of the Exchange server.
		/// Expect an X.500 DN like: cn=&lt;server&gt;,cn=Servers,cn=First Administrative Group,...
		/// </param>
		/// <returns>The server name taken from the first cn= component, or an empty string</returns>
		public static string GetServerDisplayNameFromExchangeDistinguishedServerName(string exchHomeServerName)
		{
			if (String.IsNullOrEmpty(exchHomeServerName))
			{
				logger.Error("Unable to get server display name from msExchHomeServerName: " + exchHomeServerName);
				return String.Empty;
			}

			int firstCNIndex = exchHomeServerName.IndexOf("cn=", StringComparison.InvariantCultureIgnoreCase);
			if (firstCNIndex < 0)
			{
				logger.Error("Unable to get server display name from msExchHomeServerName: " + exchHomeServerName + " since 'cn=' is not found.");
				return String.Empty;
			}

			// The value starts after the first "cn=" and ends one character before the second,
			// dropping the separating comma: in "cn=MBX01,cn=Servers,…" lastIndex is 3 and
			// serverNameIndex is 9, so the length is 9-3-1 = 5, giving "MBX01".
			int lastIndex = firstCNIndex + "cn=".Length;
			int serverNameIndex = exchHomeServerName.IndexOf("cn=", lastIndex, StringComparison.InvariantCultureIgnoreCase);
			if (serverNameIndex < 0)
			{
				logger.Error("Unable to get server display name from msExchHomeServerName: " + exchHomeServerName + " since 'cn=' is not found.");
				return String.Empty;
			}

			// X.500 is like this "cn=<server>,cn=Servers,cn=Exchange Administrative Group (FYDIBOHF23SPDLT),cn=Administrative Groups,cn=First Organization,cn=Microsoft Exchange,cn=Services".
			return exchHomeServerName.Substring(lastIndex, serverNameIndex - lastIndex - 1).Trim();
		}

		/// <summary>
		/// Resolves the principal for the current thread's Windows identity; the result is null
		/// when the account has no mail address.
		/// </summary>
		public static string GetCurrentUserEmail()
		{
			UserPrincipal user = UserPrincipal.Current;
			return user.EmailAddress;
        }
    }
}
