namespace TELLERA.Components.Synchronization.Directory.Exchange
{
	using TELLERA.Components.ActiveDirectory;
	using log4net;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.DirectoryServices;

	public static class ExchangeServerADHelper
	{
		private static readonly ILog _logger = LogManager.GetLogger(typeof(ExchangeServerADHelper));

		/// <summary>
		/// Get the list of networkAddresss for all Servers with Exchange 2013
		/// version
		/// </summary>
		/// <param name="td"></param>
		/// <returns></returns>
		public static List<string> GetExchangeServersThatSupportLyncIntegration(TopologyData td)
		{
			List<string> serversWithExchange2013 = new List<string>();

			foreach (Server server in td.Servers)
			{
				// We are looking for Exchange 2013 Mailbox server
				//Autodispatch will wait to validate calls until these servers come
				//online. By limiting it to mailbox servers, we are reducing the number
				//of servers we have to wait to come online. Gateway servers don't need
				//to validate the meetings anyway. 
				if (server.HasExchangeMailboxRole && server.isExchange2013())
				{
					// Addresses are lowercased so callers can compare them without regard to case.
					serversWithExchange2013.Add(server.networkAddress.ToLower());
				}
			}

			return serversWithExchange2013;
		}
		
		/// <summary>
		///  Add all the users in the Exchange Store to the hash set
		/// </summary>
		/// <param name="storeDN"></param>
		/// <param name="membersSet"></param>
		public static void GetUsersInExchangeStore(string storeDN, ref HashSet<string> membersSet, bool excludeSpecialMailbox = true)
		{
			int cnt = 0;
			// Locking the set lets several stores be collected into one set from parallel threads.
			lock (membersSet)
			{
				string key = storeDN;
				string[] propertiesToLoad = new string[] { "mail", "displayName", "distinguishedname" };

				IEnumerable<SearchResult> res = UserFinder.GetExchangeStoreUsers(key, propertiesToLoad);
				foreach (SearchResult sr in res)
				{
					// Users without a primary address are logged and left out, since the set holds
					// only addresses.
					string primaryMail = GeneralADHelper.ReadSingleValuedPropAsString(sr, "mail");
					if (String.IsNullOrEmpty(primaryMail))
					{
						string displayName = GeneralADHelper.ReadSingleValuedPropAsString(sr, "displayName");
						_logger.Warn("Skipping user " + displayName +
							" because there is no primary email address.");
						continue;
					}
					// Addresses are stored trimmed and lowercased, so duplicates differing only in
					// case or spacing collapse in the set.
					string primaryMailLower = primaryMail.Trim().ToLower();
					if (excludeSpecialMailbox)
					{
						if (MailboxIdentity.IsSpecialMailbox(primaryMailLower))
						{
							_logger.Debug("Mailbox: " + primaryMail + " is not returned as it is a special mailbox.");
							continue;
						}
					}

					membersSet.Add(primaryMailLower);
					cnt++;
				}

			}

			// The count includes addresses already in the set, so it can be larger than the growth
			// of the set.
			_logger.Debug("Completed finding users for store dn: " + storeDN + ", found " +
				cnt + " with primary smtp email address.");

		}
	}

	/// <summary>
	/// Provide methods to check if an email address belongs to a special mailbox.
	/// Mailboxes such as SystemMailbox{2389a2a6-60d5-4221-87f3-f08390f9295c},
	/// DiscoverySearchMailbox{D919BA05-46A6-415f-80AD-7E09334BB852}
	/// FederatedEmail, and some other special MBX with GUID appended.
	/// </summary>
	public static class MailboxIdentity
	{
		static private string SYSTEM_MAILBOX 			= "systemmailbox";
		static private string DISCOVERY_SEARCH_MAILBOX	= "discoverysearchmailbox";
		static private string FEDERATED_EMAIL			= "federatedemail";
		static private string MIGRATION_EMAIL			= "migration";
		static private string HEALTH_MAILBOX			= "healthmailbox";

		/// <summary>
		/// A braced GUID has 38 characters: '{' at 0, hyphens at 9, 14, 19 and 24, and '}' at 37.
		/// </summary>
		static private int GUID_LENGTH 					= 38;      // 0-8 9 14 19 24 37
		/// <summary>
		/// Health mailbox suffix: 32 letters or digits then '@', 33 characters in all.
		/// </summary>
		static private int HEALTH_MAILBOX_GUID_LENGTH	= 33;

		/// <summary>
		/// Unlike the other list overloads, this one does not check for null and throws on a null
		/// list.
		/// </summary>
		public static bool IsSpecialMailbox(IList emailAddresses)
		{
			foreach (string address in emailAddresses)
			{
				if (IsSpecialMailbox(address))
				{
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// True if the address matches any one of the special mailbox patterns.
		/// </summary>
		public static bool IsSpecialMailbox(string email)
		{
			return IsSystemMailbox(email) ||
				IsDiscoverySearchMailbox(email) ||
				IsFederatedEmailMailbox(email) ||
				IsMigrationEmailMailbox(email) ||
				IsHealthMailbox(email);
		}

		public static bool IsSystemMailbox(IList emailAddresses)
		{
			if (emailAddresses == null)
			{
				return false;
			}

			foreach (string address in emailAddresses)
			{
				if (IsSystemMailbox(address))
				{
					return true;
				}
			}

			return false; 
		}

		public static bool IsSystemMailbox(string email)
		{
			if (String.IsNullOrEmpty(email))
			{
				return false;
			}

			// The search ignores case, and the prefix may appear anywhere in the address, not only
			// at its start.
			int start = email.ToLower().IndexOf(SYSTEM_MAILBOX);
			if (start == -1)
			{
				return false;
			}

			try
			{
				// Ensure we have at least 38 chars for the GUID
				return ((email.Length > (SYSTEM_MAILBOX.Length + GUID_LENGTH)) &&
					(isGUID(email.Substring(start + SYSTEM_MAILBOX.Length, GUID_LENGTH))));
			}
			catch
			{
				return false;
			}
		}

		public static bool IsDiscoverySearchMailbox(IList emailAddresses)
		{
			if (emailAddresses == null)
			{
				return false;
			}

			foreach (string address in emailAddresses)
			{
				if (IsDiscoverySearchMailbox(address))
				{
					return true;
				}
			}

			return false; 
		}

		public static bool IsDiscoverySearchMailbox(string email)
		{
			if (String.IsNullOrEmpty(email))
			{
				return false;
			}

			int start = email.ToLower().IndexOf(DISCOVERY_SEARCH_MAILBOX);
			if (start == -1)
			{
				return false;
			}

			try
			{
				// Ensure we have at least 38 chars for the GUID
				return ((email.Length > (DISCOVERY_SEARCH_MAILBOX.Length + GUID_LENGTH)) &&
					(isGUID(email.Substring(start + DISCOVERY_SEARCH_MAILBOX.Length, GUID_LENGTH))));
			}
			catch
			{
				return false;
			}
		}

		public static bool IsFederatedEmailMailbox(IList emailAddresses)
		{
			if (emailAddresses == null)
			{
				return false;
			}

			foreach (string address in emailAddresses)
			{
				if (IsFederatedEmailMailbox(address))
				{
					return true;
				}
			}

			return false; 
		}

		public static bool IsFederatedEmailMailbox(string email)
		{
			if (String.IsNullOrEmpty(email))
			{
				return false;
			}

			int start = email.ToLower().IndexOf(FEDERATED_EMAIL);
			if (start == -1)
			{
				return false;
			}

			try
			{
				// Ensure we have at least 38 chars for the GUID
				return ((email.Length > (FEDERATED_EMAIL.Length + GUID_LENGTH)) &&
					(isGUIDFederatedFormat(email.Substring(start + FEDERATED_EMAIL.Length, GUID_LENGTH))));
			}
			catch
			{
				return false;
			}
		}
		public static bool IsMigrationEmailMailbox(IList emailAddresses)
		{
			if (emailAddresses == null)
			{
				return false;
			}

			foreach (string address in emailAddresses)
			{
				if (IsMigrationEmailMailbox(address))
				{
					return true;
				}
			}

			return false;
		}

		public static bool IsMigrationEmailMailbox(string email)
		{
			if (String.IsNullOrEmpty(email))
			{
				return false;
			}

			// This matches "migration" anywhere in the address, so an ordinary address counts only
			// if the dotted GUID with '@' follows it.
			int start = email.ToLower().IndexOf(MIGRATION_EMAIL);
			if (start == -1)
			{
				return false;
			}

			try
			{
				// Ensure we have at least 38 chars for the GUID
				return ((email.Length > (MIGRATION_EMAIL.Length + GUID_LENGTH)) &&
					(isGUIDFederatedFormat(email.Substring(start + MIGRATION_EMAIL.Length, GUID_LENGTH))));
			}
			catch
			{
				return false;
			}
		}

		public static bool IsHealthMailbox(IList emailAddresses)
		{
			if (emailAddresses == null)
			{
				return false;
			}

			foreach (string address in emailAddresses)
			{
				if (IsHealthMailbox(address))
				{
					return true;
				}
			}

			return false;
		}

		public static bool IsHealthMailbox(string email)
		{
			if (String.IsNullOrEmpty(email))
			{
				return false;
			}

			int start = email.ToLower().IndexOf(HEALTH_MAILBOX);
			if (start == -1)
			{
				return false;
			}

			try
			{
				// Ensure we have at least 33 chars for the GUID
				return ((email.Length > (HEALTH_MAILBOX.Length + HEALTH_MAILBOX_GUID_LENGTH)) &&
					(isGUIDHealthMailboxFormat(email.Substring(start + HEALTH_MAILBOX.Length, HEALTH_MAILBOX_GUID_LENGTH))));
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Checks only the brace and hyphen positions, not that the other characters are
		/// hexadecimal digits.
		/// </summary>
		public static bool isGUID(string GUID)
		{
			if (GUID == null) 
			{
				return false;
			}

			if (GUID.Length < GUID_LENGTH) 
			{
				return false;
			}

			char[] charArray = GUID.ToCharArray();

			// For whatever reasons, some mailboxes has sytemmail or federatedEmail in end portion
			// Rather than GUID portion, we are checking GUID
			if (charArray[0] == '{'
				&& charArray[9] == '-'
				&& charArray[14] == '-'
				&& charArray[19] == '-'
				&& charArray[24] == '-'
				&& charArray[37] == '}')
				return true;

			return false;
		}

		private static bool isGUIDFederatedFormat(string GUID)
		{
			if (GUID == null) 
			{
				return false;
			}

			if (GUID.Length < GUID_LENGTH) 
			{
				return false;
			}

			char[] charArray = GUID.ToCharArray();

			// For whatever reasons, some mailboxes has sytemmail or federatedEmail in end portion
			// Rather than GUID portion, we are checking GUID
			if (charArray[0] == '.'
				&& charArray[9] == '-'
				&& charArray[14] == '-'
				&& charArray[19] == '-'
				&& charArray[24] == '-'
				&& charArray[37] == '@')
				return true;

			return false;
		}
		private static bool isGUIDHealthMailboxFormat(string GUID)
		{
			if (GUID == null)
			{
				return false;
			}

			if (GUID.Length < HEALTH_MAILBOX_GUID_LENGTH)
			{
				return false;
			}

			char[] charArray = GUID.ToCharArray();

			// Health mailbox format: 32 letters or digits followed by '@'
			for (int i = 0; i < HEALTH_MAILBOX_GUID_LENGTH - 1; i++)
			{
				if (!Char.IsLetterOrDigit(charArray[i]))
				{
					return false;
				}
			}

			if (charArray[32] == '@')
			{
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Based on the list defined in
	/// http://msdn.microsoft.com/en-us/library/ff631447(v=exchg.80).aspx
	/// </summary>
	public static class MailboxRecipientTypeDetails
	{
		public const string msExchRecipientTypeDetails = "msExchRecipientTypeDetails";

		public static bool IsPublicFolderMailbox(string msExchRecipientTypeDetailsInAD)
		{
			if (String.IsNullOrEmpty(msExchRecipientTypeDetailsInAD))
			{
				return false;
			}

			long result;
			// A value that does not parse is logged and treated as not a public folder mailbox.
			if (Int64.TryParse(msExchRecipientTypeDetailsInAD, out result))
			{
				if (result == MailboxRecipientTypeDetails.PublicFolderMailbox)
				{
					return true;
				}
			}
			else
			{
				m_logger.Error("Unable to parse msExchRecipientTypeDetailsInAD value. msExchRecipientTypeDetailsInAD: " + msExchRecipientTypeDetailsInAD);
			}

			return false;
		}

		private static log4net.ILog m_logger = log4net.LogManager.GetLogger(typeof(MailboxRecipientTypeDetails));

		/// <summary> 
		/// Standard user mailbox.
		/// </summary> 		
		public static long UserMailbox = 1;

		/// <summary> 
		/// Mailbox that is assigned to a user in a different forest. 
		/// </summary> 		
		public static long LinkedMailbox = 2;

		/// <summary> 
		/// Shared mailbox. 
		/// </summary>
		public static long SharedMailbox = 4;

		/// <summary> 
		/// Legacy mailbox. 
		/// </summary>
		public static long LegacyMailbox = 8;

		/// <summary> 
		/// Mailbox that is assigned to a conference room. 
		/// </summary>
		public static long RoomMailbox = 16;

		/// <summary> 
		/// Mailbox that is assigned to an equipment resource. 
		/// </summary>
		public static long EquipmentMailbox = 32;

		/// <summary> 
		/// Mail contact. 
		/// </summary>
		public static long MailContact = 64;

		/// <summary> 
		/// Mail user. 
		/// </summary>
		public static long MailUser = 128;

		/// <summary> 
		/// Mail Universal Distribution security group. 
		/// </summary>
		public static long MailUniversalDistributionGroup = 256;

		/// <summary> 
		/// Mail Non-universal Distribution security group. 
		/// </summary>
		public static long MailNonUniversalGroup = 512;

		/// <summary> 
		/// Mail Universal Security Group. 
		/// </summary>
		public static long MailUniversalSecurityGroup = 1024;

		/// <summary> 
		/// Mail Dynamic Distribution group. 
		/// </summary>
		public static long DynamicDistributionGroup = 2048;

		/// <summary> 
		/// Mail-enabled public folder. 
		/// </summary>
		public static long MailEnabledPublicFolder = 4096;

		/// <summary> 
		/// System object that is needed for the AdminSysEx utility. 
		/// </summary>
		public static long SystemAttendantMailbox = 8192;

		/// <summary> 
		/// System object mailbox that is the target mailbox for Microsoft Exchange System Manager. 
		/// </summary>
		public static long SystemMailbox = 16384;

		/// <summary> 
		/// Exchange 2000 Server SP3 or later or Exchange Server 2003 or later MailUser object.
		/// </summary>
		public static long MailForestContact = 32768;

		/// <summary> 
		/// User. 
		/// </summary>
		public static long User = 65536;

		/// <summary> 
		/// Contact. 
		/// </summary>
		public static long Contact = 131072;

		/// <summary> 
		/// Universal Distribution Group. 
		/// </summary>
		public static long UniversalDistributionGroup = 262144;

		/// <summary> 
		/// Universal Security Group. 
		/// </summary>
		public static long UniversalSecurityGroup = 524288;

		/// <summary> 
		/// Non-Universal Distribution Group. 
		/// </summary>
		public static long NonUniversalGroup = 1048576;

		/// <summary> 
		/// Disabled User. 
		/// </summary>
		public static long DisabledUser = 2097152;

		/// <summary> 
		/// Microsoft Exchange objects. 
		/// </summary>
		public static long MicrosoftExchange = 4194304;

		/// <summary> 
		/// Public Folder Mailbox
		/// </summary>
		public static long PublicFolderMailbox = 68719476736;
		
	}
}
