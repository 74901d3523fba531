/*
 * Base settings shared by sync tasks: a file location, a file-only flag, a retry count and a send
 * timeout, all with defaults. It also holds an Editor type name that is kept out of the registry.
 */
using System;
using System.IO;

using TELLERA.Components.Utils;
using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.SyncManager.Core
{
	#region class TaskParameters
    [Serializable]
	public class TaskParameters
    {
        private const string SYNC_MANAGER_FOLDER_NAME = "SyncManager";

        private bool m_alwaysUseFiles = false;
        private string m_editorTypeName;
        /// <summary>
        /// Defaults to a SyncManager folder inside the brand-named folder under the common
        /// application data directory, worked out when each instance is created.
        /// </summary>
        private string m_fileLocation = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), FileUtils.GetBrandNameFolder()), SYNC_MANAGER_FOLDER_NAME);
        private int m_sendTimeOut = 15;
        private int m_retryCount = 3;

        /// <summary>
        /// RegistryIgnore keeps the editor type name from being saved or loaded with the other
        /// settings.
        /// </summary>
        [RegistryIgnore]
        public string Editor
        {
            get { return m_editorTypeName; }
            set { m_editorTypeName = value; }
        }
        
        public string FileLocation
        {
            get { return m_fileLocation; }
            set { m_fileLocation = value; }
        }
	
        public bool AlwaysUseFiles
        {
            get { return m_alwaysUseFiles; }
            set { m_alwaysUseFiles = value; }
        }
	
        public int RetryCount
        {
            get { return m_retryCount; }
            set { m_retryCount = value; }
        }
	
        public int SendTimeout
        {
            get { return m_sendTimeOut; }
            set { m_sendTimeOut = value; }
        }
	}
	#endregion
}
