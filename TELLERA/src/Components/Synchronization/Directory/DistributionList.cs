/*
 * Holds one distribution list read from a directory, along with its XML form, which uses short
 * attribute names and one "mem" element per member. Members are kept in a SortedStringMap keyed by
 * distinguished name. ReplaceMembers and AddMember fill that map and skip repeated names, while
 * the Members array property gives the XML serializer a copy to write and a way to reload the map.
 * Email addresses sit in a separate ArrayList without duplicates, and Print writes every field and
 * member to the debug log.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using log4net;


namespace TELLERA.Components.Synchronization.Directory
{
	[XmlRoot("DL")]
	public class DistributionList
	{
		
		private static readonly ILog logger = LogManager.GetLogger(typeof(DistributionList));

        /// <summary>
        /// Keyed by each member's DistinguishedName; FullMembers exposes this same map, and Members
        /// copies it to or from an array.
        /// </summary>
        private SortedStringMap _members = new SortedStringMap();
		/// <summary>
		/// Clears the map first, so the result holds only members of coll. When two share a
		/// distinguished name the first is kept, since AddMember ignores later ones. Every element
		/// must be a DistributionListMember or the loop throws an invalid cast.
		/// </summary>
		public void ReplaceMembers(ICollection coll)
		{
			_members.Clear();
			_members.Capacity = coll.Count + 1;
			foreach (DistributionListMember m in coll)
				AddMember(m);
		}
		
		public void ReplaceMembers(IList list)
		{
			// The cast sends the call to the ICollection overload; without it, overload resolution
			// would pick this IList method again and recurse without end.
			ReplaceMembers((ICollection)list);
		}

		public void AddMember(DistributionListMember member)
		{
			// A member whose distinguished name is already a key is dropped, leaving the earlier
			// entry in place.
			if (!_members.ContainsKey(member.DistinguishedName))
                _members.Add(member.DistinguishedName, member);
		}

		#region Properties
		[XmlIgnore()]
		public SortedStringMap FullMembers
		{
			get{return _members;}
			// Swaps in another map object; if it is null, MemberCount reports 0.
			set{_members = value;}
		}

		[XmlElement("mem")]
		public DistributionListMember[] Members
		{
			get
			{
				// Builds a fresh array on each call, so changing the array does not change the
				// map, though the member objects themselves are shared.
				DistributionListMember[] members = new DistributionListMember[_members.Count];
				_members.Values.CopyTo(members, 0);
				return members;
			}
			set
			{
				// A null array leaves the current members untouched rather than clearing them.
				if(value == null)
					return;
				
				_members.Clear();
				// Unlike AddMember, this loop adds every element without first checking for an
				// existing key.
				foreach (DistributionListMember m in value)
					_members.Add(m.DistinguishedName, m);
			}
		}

		private string m_distinguishedName;
        private string m_legacyExchangeDN;
		private string m_displayName;
		private string m_description;
		private string m_owner;
		private DateTime m_lastModifiedTime;
		private DateTime m_createdTime;
		private ArrayList m_emailAddresses = new System.Collections.ArrayList();

		/// <summary>
		/// New lists have a DisplayList of 1 and a Type of GROUP until set or deserialized.
		/// </summary>
		private int m_displayList = 1;
		private DListDataType m_type = DListDataType.GROUP;

		public void AddEmailAddress(string emailAddress)
		{
			// ArrayList.Contains uses string equality, so addresses that differ only in letter
			// case are both kept.
			if (!m_emailAddresses.Contains(emailAddress))
				m_emailAddresses.Add(emailAddress);
		}

		/// <summary>
		/// The public name of this DL object
		/// Printable Unicode String (LDAPDisplayName=displayName)
		/// </summary>
		[XmlAttribute("dispn")]
		public string DisplayName
		{
			get{return this.m_displayName;}
			set{this.m_displayName = value;}
		}

		/// <summary>
		/// The description of this DL object
		/// Printable Unicode String (LDAPDisplayName=description)
		/// </summary>
		[XmlAttribute("desc")]
		public string Description
		{
			get{return this.m_description;}
			set{this.m_description = value;}
		}

		/// <summary>
		/// The zero or one manager of this DL object
		/// Object Dn (LDAPDisplayName=managedBy)
		/// </summary>
		[XmlAttribute("own")]
		public string Owner
		{
			get{return this.m_owner;}
			set{this.m_owner = value;}
		}

		/// <summary>
		/// Unmodifiable full name in X.500 namespace.
        /// LDAP: Short name: distinguishedName DN
        /// LDAP Description: the LDAP distinguished name
        /// </summary>
		[XmlAttribute("dn")]
		public string DistinguishedName
		{
			get{return this.m_distinguishedName;}
			set{this.m_distinguishedName = value;}
		}
		
		[XmlAttribute("ledn")]
		public string LegacyExchangeDN
		{
			get{return this.m_legacyExchangeDN;}
			set{this.m_legacyExchangeDN=value;}
		}

		[XmlAttribute("lmt")]
		public DateTime LastModifiedTime
		{
			get{return this.m_lastModifiedTime;}
			set{this.m_lastModifiedTime = value;}
		}
		
		[XmlAttribute("ct")]
		public DateTime CreatedTime
		{
			get{return this.m_createdTime;}
			set{this.m_createdTime = value;}
		}
		
		[XmlAttribute("disp")]
		public int DisplayList
		{
			get{return this.m_displayList;}
			set{this.m_displayList = value;}
		}
		
		[XmlAttribute("type")]
		public DListDataType Type
		{
			get{return this.m_type;}
			set{this.m_type = value;}
		}
		
		public DistributionList()
		{
		}

		[XmlArrayItem("emailAddresses",typeof(string))]
		public ArrayList EmailAddresses
		{
			set
			{
				this.m_emailAddresses = value;
			}
			get
			{
				return m_emailAddresses;
			}
		}

		[XmlIgnore()]
		public int MemberCount
		{
			get
			{
				if(this._members != null)
					return _members.Count;
				else
					return 0;
			}
		}

		/// <summary>
		/// Print the data in the class
		/// </summary>
		public void Print()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("\nMailing List\n");
			sb.Append("DistingName").Append("\t").Append(m_distinguishedName).Append("\n");
			sb.Append("DisplayName").Append("\t").Append(m_displayName).Append("\n");
			sb.Append("Description").Append("\t").Append(m_description).Append("\n");
			sb.Append("Owner").Append("\t").Append(m_owner).Append("\n");
			sb.Append("LastModifie").Append("\t").Append(m_lastModifiedTime).Append("\n");
			sb.Append("CreatedTime").Append("\t").Append(m_createdTime).Append("\n");
			sb.Append("DisplayList").Append("\t").Append(m_displayList).Append("\n");
			sb.Append("Type       ").Append("\t").Append(m_type).Append("\n");
			
			// Members are numbered from 1 in the order the Members array returns them.
			int num = 1;
			foreach(DistributionListMember member in this.Members)
			{
				sb.Append("\t");
				sb.Append(num);
				sb.Append(" ");
				sb.Append(member.EmailAddress);
				sb.Append("\t");
				sb.Append(member.DistinguishedName);
				sb.Append("\n");
				num ++;
			}
			sb.Append("\n");
			// The text is built in full even when debug logging is off.
			logger.Debug(sb.ToString());
		}
		#endregion
	}
}
