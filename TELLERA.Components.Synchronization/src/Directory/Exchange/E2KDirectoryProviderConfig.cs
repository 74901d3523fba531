using System;
using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.Components.Synchronization.Directory.Exchange
{
	
	/// <summary>
	/// Configuration options for E2K directory
	/// </summary>
	[Serializable]
	public class E2KDirectoryProviderConfig : ExchangeDirectoryProviderConfig
	{
		private string m_currentDomain; // in the form 'dc=a,dc=b,dc=com'
		private string m_treeList;  // i.e. 'a.b.com;a.b.c.com'
		private bool m_useGCQuery;  
		private bool m_syncHiddenMailbox;
		private bool m_syncDisabledMailbox;	
	
		/// <summary>
		/// Constructor
		/// </summary>
		public E2KDirectoryProviderConfig()
		{
            // Used as the page size for directory searches. This replaces the base default of 100.
            MaxResults = 1000;
		}

        public E2KDirectoryProviderConfig(E2KDirectoryProviderConfig config) : base(config)
        {
            m_currentDomain = config.m_currentDomain;
            m_treeList = config.m_treeList;
            m_useGCQuery = config.m_useGCQuery;
            m_syncHiddenMailbox = config.m_syncHiddenMailbox;
            m_syncDisabledMailbox = config.m_syncDisabledMailbox;
        }

		/// <summary>
		/// Current Domain property
		/// </summary>
		[RegistryIgnore]
		public string CurrentDomain
		{
			get { return m_currentDomain; }
			// Stores the converted form: setting "a.b.com" keeps "dc=a,dc=b,dc=com" and reading
			// returns that. Setting null stores null.
			set { m_currentDomain = CreateQueryDomain(value); }
		}

		/// <summary>
		/// Method to create a query domain from a given dns string
		/// </summary>
		/// <param name="domain">Domain to query in format a.b.c.com</param>
		/// <returns>Query string in format dc=a,dc=b,dc=com</returns>
		public string CreateQueryDomain(string domain)
		{
			// Recieves domain components separated by dot and returns the query
			// string part of the dn. For example, recieves "a.b.com" and returns
			// "dc=a,dc=b,dc=com"
			if (domain == null)
			{
				return null;
			}

			// Each part of length n gains "dc=" plus a comma, so doubling the length is only a
			// starting capacity, not a bound.
			System.Text.StringBuilder sb = new System.Text.StringBuilder(domain.Length*2);
			// Empty parts are not removed, so "a..com" gives "dc=a,dc=,dc=com".
			string[] parts = domain.Split(new char[]{'.'});
			for (int i=0; i<parts.Length; i++)
			{
				if (i > 0)
				{
					sb.Append(",");
				}
				sb.Append("dc=");
				sb.Append(parts[i]);
			}
            return sb.ToString();
		}

		/// <summary>
		/// Use GC query property
		/// </summary>
		public bool UseGCQuery
		{
			get { return m_useGCQuery; }
			set { m_useGCQuery = value; }
		}

		/// <summary>
		/// Hidden mailbox property
		/// </summary>
		public bool SyncHiddenMailbox
		{
			get { return m_syncHiddenMailbox; }
			set { m_syncHiddenMailbox = value; }
		}

		/// <summary>
		/// Disabled mailbox property
		/// </summary>
		public bool SyncDisabledMailbox
		{
			get { return m_syncDisabledMailbox; }
			set { m_syncDisabledMailbox = value; }
		}

		/// <summary>
		/// Tree string property
		/// </summary>
		public string TreeString
		{
			get { return m_treeList; }
			set { m_treeList = value; }
		}

		/// <summary>
		/// Tree list property
		/// </summary>
		[RegistryIgnore]
		public string[] Trees
		{
			get 
			{ 
				if (m_treeList == null) 
				{
					return null;
				}
				// Entries are not trimmed and empty entries are kept, so "a.com;" yields a
				// trailing empty tree.
				return m_treeList.Split(new char[]{';'});
			}
		}

		/// <summary>
		/// Query protocol property
		/// </summary>
		[RegistryIgnore]
		public override string QueryProtocol // LDAP or GC
		{
			get
			{
				if (m_useGCQuery)
				{
					return "GC";
				}
				else
				{
					return "LDAP";
				}
			}
		}
	}
}
