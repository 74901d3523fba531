/*
 * Describes one mailbox folder by name, entry ID, path and folder type, all fixed at construction
 * and exposed read-only. ContainsSentItems is derived from the type rather than stored. The
 * debugger display shows the name, type and path.
 */
using System;
using System.Diagnostics;

namespace TELLERA.Components.Synchronization.Mailbox
{
    [DebuggerDisplay("Name: {Name}, Type: {" + "FolderType" + "}, Path: {" + "FolderPath" + "}")]
    public class MapiFolderInfo
    {   
        private string m_name;
        private string m_entryId;
        private string m_folderPath;
        private FolderType m_folderType;

        public MapiFolderInfo(string name, string entryId, string folderPath, FolderType folderType)
        {
            // A null name or entry ID throws ArgumentNullException. folderPath is not checked and
            // may be null.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (entryId == null)
            {
                throw new ArgumentNullException("entryId");
            }
            this.m_name = name;
            this.m_entryId = entryId;
            this.m_folderPath = folderPath;
            this.m_folderType = folderType;            
        }

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public string EntryId
        {
            get
            {
                return m_entryId;
            }
        }

        public string FolderPath
        {
            get
            {
                return m_folderPath;
            }
        }

        public Boolean ContainsSentItems
        {
            get
            {
                // True only when the stored type is SentItems.
                return (FolderType == FolderType.SentItems);
            }
        }

        public FolderType FolderType
        {
            get
            {
                return m_folderType;
            }
        }

    }
}
