using System;

namespace TELLERA.Components.Synchronization
{
	using System.Xml;
	using System.Xml.Serialization;

	/// <summary>
	/// Provider description
	/// </summary>
	[Serializable]
	public class ProviderDesc
	{
		private SyncType m_syncType;
		private SyncCapabilities m_capabilities;
		private String m_systemType;
		private String m_classType;
		private String m_name;
		private String m_id;

		public ProviderDesc()
		{}

		/// <summary>
		/// The type of synchronization this provider supports.
		/// </summary>
		[XmlAttribute("sync")]
		public SyncType SyncType
		{
			get { return m_syncType; }
			set { m_syncType = value; }
		}

		/// <summary>
		/// Capabilities of the provider.
		/// </summary>
		[XmlAttribute("capabilities")]
		public SyncCapabilities Capabilities 
		{
			get {return m_capabilities;}
			set {m_capabilities = value;}
		}

		/// <summary>
		/// The name of the system this provider works with.
		/// </summary>
		[XmlAttribute("system")]
		public String SystemType
		{
			get { return m_systemType; }
			set { m_systemType = value; }
		}

		/// <summary>
		/// The class of data this provider knows about.
		/// </summary>
		[XmlAttribute("class")]
		public String ClassType
		{
			get { return m_classType; }
			set { m_classType = value; }
		}

		/// <summary>
		/// The display name.
		/// </summary>
		[XmlAttribute("name")]
		public String Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// The unique provider id.
		/// </summary>
		[XmlAttribute("provider")]
		public String ID
		{
			get { return m_id; }
			set { m_id = value; }
		}
	}
}
