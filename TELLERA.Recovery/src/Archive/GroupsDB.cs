/*
 * Stores and retrieves distribution lists, keyed by distinguished name, in a local database under
 * the archive path. A single shared instance is made by a static field initializer. It reads its
 * settings from GroupsDB.xml in the application directory and then redirects the database folder
 * to the state\group subfolder of the local archive path. If setup throws, the error is logged and
 * Instance stays null.
 */
using System;
using TELLERA.Components.Database;
using TELLERA.Components.Utils;
using TELLERA.Components.Synchronization.Directory;
using log4net;
using System.IO;

namespace TELLERA.Recovery.Archive
{
    /// <summary>
    /// DB Syncronous Object for Distribution List.
    /// </summary>
    public class GroupsDB : SyncDBObjectSerializer
    {
        private const string DatabaseSettingFile = "GroupsDB.xml";
        private const string DatabaseName = "GroupsDB";
        private const string TableName = "GroupsInXML";

        private static readonly ILog s_logger = LogManager.GetLogger(typeof(GroupsDB));
        
        /// <summary>
        /// Runs on first use of the type and depends on RecoveryContext options being available at
        /// that moment.
        /// </summary>
        static GroupsDB instance = GroupsDB.Initialize(RecoveryContext.Instance.Options.LocalArchivePath);
        private GroupsDB(DatabaseSetting dbsetting)
            : base(dbsetting, typeof(DistributionList))
        {
        }

        private static ILog GroupLogger
        {
            get { return s_logger; }
        }

        public static GroupsDB Instance
        {
            get
            {
                return instance;
            }
        }

        private static GroupsDB Initialize(string databasedirectory)
        {
            try
            {
                string dbdirectory = Path.Combine(databasedirectory, @"state\group");

                DatabaseSettingLoader settingLoader = new DatabaseSettingLoader(FileUtils.GetFileFullPathInAppDirectory(DatabaseSettingFile), DatabaseName, new string[] { TableName });
                DatabaseSetting setting = settingLoader.Load();
                // Overrides whatever directory the settings file names, so data always lands
                // beside the archive.
                setting.DatabaseDirectory = dbdirectory;
                return new GroupsDB(setting);
            }
            catch (Exception ex)
            {
                GroupLogger.Error("Exception occurred in GroupsDB.Initialize. Here is the exception message:\r\n",ex);
            }
            // Reached only after a logged failure; callers of Instance then get null.
            return null;
        }

        public bool SaveData(DistributionList dlist)
        {
            // The list's DN is the key, so saving a list with the same DN replaces the earlier
            // entry.
            return base.SaveData(dlist.DistinguishedName, dlist);
        }

        public DistributionList GetDatabaseObject(string dlistDN)
        {
            // The as cast yields null when nothing is stored or the stored object is not a
            // DistributionList.
            return base.GetFromDatabase(dlistDN) as DistributionList;
        }
    }
}
