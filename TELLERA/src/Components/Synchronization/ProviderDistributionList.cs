using log4net;
using TELLERA.Components.Synchronization.Directory;

namespace TELLERA.Components.Synchronization
{
	/// <summary>
	/// The class wraps an TELLERA.Components.Synchronization.Directory.DistributionList 
	/// object with ProviderClient specific functionality.
	/// </summary>
	public class ProviderDistributionList
	{
		private bool m_isDiff = false;
		private bool m_hasBeenModified = false;
		private DistributionList m_dl = null;
		private SortedStringMap m_addMembers = new SortedStringMap();
		private SortedStringMap m_deleteMembers = new SortedStringMap();

		/// <summary>Creates a ProviderDistributionList object.</summary>
		public ProviderDistributionList(DistributionList dl)
		{
			// With a null list, m_dl stays null, and FullMembers then throws on access.
			if (dl == null) return;
			m_dl = dl;
		}

		/// <summary>
		/// Gets a TELLERA.Components.Synchronization.Directory.DistributionList object.
		/// </summary>
		public DistributionList DList
		{
			get { return m_dl; }
		}


		/// <summary>
		/// Writes to the debug log either the added and deleted members, or a note that the full
		/// list is being sent.
		/// </summary>
		public void PrintDiffInformation()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if (m_isDiff)
			{
				sb.Append("Diffing distribution list\n");
				int count = 0;
				// The setters accept null, so each section is skipped when its map has been
				// replaced with null.
				if (AddMembers != null)
				{
					sb.Append("Added Members\n");
					foreach (DistributionListMember dlm in AddMembers.Values)
					{
						sb.Append("\t");
						sb.Append(count++);
						sb.Append(" ");
						sb.Append(dlm.EmailAddress);
						sb.Append("\t");
						sb.Append(dlm.DistinguishedName);
						sb.Append("\n");
					}
				}
				if (DeletedMembers != null)
				{
					// Numbering restarts at 0 for the deleted section.
					count = 0;
					sb.Append("Deleted Members\n");
					foreach (DistributionListMember dlm in DeletedMembers.Values)
					{
						sb.Append("\t");
						sb.Append(count++);
						sb.Append(" ");
						sb.Append(dlm.EmailAddress);
						sb.Append("\t");
						sb.Append(dlm.DistinguishedName);
						sb.Append("\n");
					}
				}
				sb.Append("\n");
			}
			else
			{
				sb.Append("Full Distribution list data send\n");
			}
			s_logger.Debug(sb.ToString());
		}

		#region Public Properties
		/// <summary>
		/// Gets if the distribution list has diff changes or is full.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool isDiff
		{
			get { return m_isDiff; }
			set { m_isDiff = value; }
		}
		/// <summary>
		/// Gets or sets a SortedStringMap object, which contains the list of the full
		/// members
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public SortedStringMap FullMembers
		{
			get { return m_dl.FullMembers; }
			set { m_dl.FullMembers = value; }
		}
		/// <summary>
		/// Gets or sets a SortedStringMap object, which contains the list of the members
		/// that should be added to the distribution list
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public SortedStringMap AddMembers
		{
			get { return m_addMembers; }
			set { m_addMembers = value; }
		}
		/// <summary>
		/// Gets or sets a SortedStringMap object, which contains the list of the members
		/// that should be removed from the distribution list
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public SortedStringMap DeletedMembers
		{
			get { return m_deleteMembers; }
			set { m_deleteMembers = value; }
		}

		/// <summary>
		/// Gets or sets will be set to true if the distribution list has been modified 
		/// by anyone else. This holds even for new distribution list, which is not 
		/// full when they are created.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool HasBeenModified
		{
			get { return m_hasBeenModified; }
			set { m_hasBeenModified = value; }
		}
		#endregion

		private static readonly ILog s_logger = LogManager.GetLogger(typeof(ProviderDistributionList));
	}
}
