/*
 * Holds one folder chosen for a MAPI mail scan: its entry ID, folder path and folder type. It can
 * be built from a MapiFolderInfo, turned back into one, and cloned. Because it is Serializable,
 * these three fields are what binary serialization stores.
 */
using System;
using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.Components.Synchronization.MailScan.Exchange
{
	[Serializable]
	public class MapiMailScanFolder : ICloneable
	{
		private string m_entryId;
		private string m_folderPath;
		private FolderType m_folderType;
		
		public MapiMailScanFolder()
		{
			// The parameterless form starts with an empty entry ID and the UserDefined type, and
			// leaves the path null; the FolderPath setter itself refuses null.
			m_entryId = string.Empty;
			m_folderType = FolderType.UserDefined;
		}

		private MapiMailScanFolder(MapiMailScanFolder folder) : this()
		{
			m_entryId = folder.EntryId;
			m_folderType = folder.FolderType;
			m_folderPath = folder.FolderPath;
		}

		public MapiMailScanFolder(MapiFolderInfo mfi) : this(mfi.EntryId, mfi.FolderPath, mfi.FolderType)
		{
		}

		public MapiMailScanFolder(string entryId, string folderPath, FolderType folderType)
		{
			// Only the entry ID is checked here; a null folderPath is accepted and stored.
			if (entryId == null)
			{
				throw new ArgumentNullException("entryId");
			}

			m_entryId = entryId;
			m_folderPath = folderPath;
			m_folderType = folderType;
		}

		public string EntryId
		{
			get { return m_entryId; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				
				m_entryId = value;
			}
		}

		public string FolderPath
		{
			get { return m_folderPath; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				m_folderPath = value;
			}
		}
		
		public FolderType FolderType
		{
			get { return m_folderType; }
			set { m_folderType = value; }
		}

		public MapiFolderInfo ToFolderInfo()
		{
			// A user-defined folder gets the fixed label "(user folder)"; any other type uses its
			// enum member name as the display name.
			string name = m_folderType == FolderType.UserDefined ? "(user folder)" : m_folderType.ToString();
			
			return new MapiFolderInfo(name, EntryId, FolderPath, FolderType);
		}
		
		public MapiMailScanFolder Clone()
		{
			return new MapiMailScanFolder(this);
		}
		
		// ICloneable impl
		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
