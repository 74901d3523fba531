/*
 * Describes one member of a distribution list, serialized as the XML attributes dn, dp, em and
 * typ. Each constructor fills whichever of distinguished name, display name and email address it
 * is given and leaves the rest null.
 */
using System.Xml.Serialization;
namespace TELLERA.Components.Synchronization.Directory
{
	public class DistributionListMember
	{
		private string m_distinguishedName;
		private string m_displayName;
		private string m_emailAddress;
		/// <summary>
		/// Stays UNKNOWN unless a constructor that takes a type, or the MemberType setter, changes
		/// it.
		/// </summary>
		private DListDataType	m_memberType = DListDataType.UNKNOWN;
		public DistributionListMember()
		{
		}
		
		public DistributionListMember(string distinguishedName )
		{
			this.m_distinguishedName = distinguishedName;
		}

		public DistributionListMember(string emailAddress, DListDataType type)
		{
			this.m_emailAddress = emailAddress;
			this.m_memberType = type;
		}

		public DistributionListMember(string distinguishedName, string emailAddress, DListDataType type)
		{
			this.m_distinguishedName = distinguishedName;
			this.m_emailAddress = emailAddress;
			this.m_memberType = type;
		}

		public DistributionListMember(string distinguishedName, string displayName, string emailAddress, DListDataType type)
		{
			this.m_distinguishedName = distinguishedName;
			this.m_displayName = displayName;
			this.m_emailAddress = emailAddress;
			this.m_memberType = type;
		}
	
		/// <summary>
		/// DistributionList uses this value as the member's key, so members sharing it count as one
		/// there.
		/// </summary>
		[XmlAttribute("dn")]
		public string DistinguishedName
		{
			get{ return m_distinguishedName; }
			set{ m_distinguishedName = value; }
		}

		[XmlAttribute("dp")]
		public string DisplayName
		{
			get{ return m_displayName; }
			set{ m_displayName = value; }
		}
		[XmlAttribute("em")]
		public string EmailAddress
		{
			get{ return this.m_emailAddress; }
			set{ this.m_emailAddress = value; }
		}

		[XmlAttribute("typ")]
		public DListDataType MemberType
		{
			get{ return m_memberType;}
			set{ m_memberType = value; }
		}
	}
}
