using TELLERA.Components.Database;
using TELLERA.Components.Utils;

namespace TELLERA.Components.Synchronization.Utils
{
    /// <summary>
    /// The settings of the sync tasks' local databases, read once from SyncDatabaseSettings.xml in the
    /// application folder. The PDL databases name the same file and table as the databases that
    /// DatabaseMisc.CopyDirectoryFiles copies into their folders.
    /// </summary>
    public sealed class SyncDatabaseSettings
    {
        private const string SettingsFile = "SyncDatabaseSettings.xml";

        private static readonly SyncDatabaseSettings instance = new SyncDatabaseSettings();

        public static SyncDatabaseSettings Instance { get { return instance; } }

        public DatabaseSetting DirectoryDBSetting { get; private set; }
        public DatabaseSetting DListDBSetting { get; private set; }
        public DatabaseSetting ExpDListDBSetting { get; private set; }
        public DatabaseSetting FullyExpPersonalDBSetting { get; private set; }
        public DatabaseSetting PDLDirectoryDBSetting { get; private set; }
        public DatabaseSetting PDLFullyExpDListDBSetting { get; private set; }
        public DatabaseSetting ContactDBSetting { get; private set; }
        public DatabaseSetting CalendarDBSetting { get; private set; }

        private SyncDatabaseSettings()
        {
            DirectoryDBSetting = Load("DirectoryDB", "DirectoryInXML");
            DListDBSetting = Load("DistributionListDB", "DListInXML");
            ExpDListDBSetting = Load("FullyExpandedDListDB", "FullyExpDListInXML");
            FullyExpPersonalDBSetting = Load("FullyExpandedPersonalDListDB", "FullyExpPersonalDListInXML");
            PDLDirectoryDBSetting = Load("PDLDirectoryDB", "DirectoryInXML");
            PDLFullyExpDListDBSetting = Load("PDLFullyExpandedDListDB", "FullyExpDListInXML");
            ContactDBSetting = Load("ContactsInfoDB", "ContactsInXML");
            CalendarDBSetting = Load("CalendarInfoDB", "CalendarInXML");
        }

        private static DatabaseSetting Load(string database, string table)
        {
            return new DatabaseSettingLoader(FileUtils.GetFileFullPathInAppDirectory(SettingsFile), database, table).Load();
        }
    }
}
