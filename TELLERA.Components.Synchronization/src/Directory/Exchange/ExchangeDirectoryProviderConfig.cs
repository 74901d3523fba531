using System;
using TELLERA.Utils.Registry.Serialization;
using TELLERA.Components.Registration;

namespace TELLERA.Components.Synchronization.Directory.Exchange
{
	/// <summary>
	/// Configuration options for MAPI directory
	/// </summary>
	[Serializable]
	public class ExchangeDirectoryProviderConfig : ProviderConfig
	{
		private string m_server;
		private int m_port;
		private int m_maxResults = 100;
		private string m_queryProtocol = "LDAP";
		private string m_orgName = "";
		private string m_authDomain;

		/// <summary>
		/// Constructor
		/// </summary>
		public ExchangeDirectoryProviderConfig()
		{ 
			// The organization name comes from local registration when the config is created. When
			// none is configured it stays empty, and the local-organization check in
			// E2KUserSearch.OnUserResult is then skipped.
			LocalRegistration reg = null;
			reg = new LocalRegistration();
			reg.Load();
			m_orgName = reg.OrgNameConfigured
				? reg.OrgName
				: "";

		}

        /// <summary>
        /// Copy constructor that copies every field, so per-domain copies keep the server, port,
        /// page size and organization of the source.
        /// </summary>
        public ExchangeDirectoryProviderConfig(ExchangeDirectoryProviderConfig config)
        {
            m_server = config.m_server;
            m_port = config.m_port;
            m_maxResults = config.m_maxResults;
            m_queryProtocol = config.m_queryProtocol;
            m_orgName = config.m_orgName;
            m_authDomain = config.m_authDomain;
        }

		// Properties

		/// <summary>
		/// Organization name property
		/// </summary>
		[RegistryIgnore]
		public string OrgName
		{
			get { return m_orgName; }
			set { m_orgName = value; }
		}
		
		/// <summary>
		/// Server name
		/// </summary>
		public string Server
		{
			get { return m_server; }
			set { m_server = value; }
		}
		
		/// <summary>
		/// Port number
		/// </summary>
		public int Port
		{
			get { return m_port; }
			set { m_port = value; }
		}

		/// <summary>
		/// Max results returned per query
		/// </summary>
		public int MaxResults
		{
			get { return m_maxResults; }
			set { m_maxResults = value; }
		}

		/// <summary>
		/// Protocol used to query E2K AD
		/// </summary>
		public virtual string QueryProtocol // LDAP or GC
		{
			get { return m_queryProtocol; }
		}

		/// <summary>
		/// DC string used to query E2K AD
		/// </summary>
		public virtual string QueryDomain  //dc=a,dc=b,dc=com
		{
			// The base config has no domain. Callers get null unless a subclass overrides this.
			get { return null; }
		}

    }

}
