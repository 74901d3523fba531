/*
 * Stores directory users as XML in the PDL directory sync database, separate from the main
 * directory store, keyed by distinguished name and read back by DN.
 */
using TELLERA.Components.Synchronization.Utils;
using TELLERA.Components.Synchronization.Directory;

namespace TELLERA.Components.Database
{
    public sealed class PDLDirectoryDB : SyncDBObjectSerializer
    {
        public static PDLDirectoryDB Instance { get { return instance; } }

        private static readonly PDLDirectoryDB instance = new PDLDirectoryDB(SyncDatabaseSettings.Instance.PDLDirectoryDBSetting);

        public PDLDirectoryDB(DatabaseSetting dbsetting) : base(dbsetting, typeof(DirectoryUser)) { }

        public bool SaveData(DirectoryUser user)
        {
            return SaveData(user.DistinguishedName, user);
        }

        public DirectoryUser GetDatabaseObject(string userDN)
        {
            // Null when nothing is stored under the DN or the XML cannot be deserialized.
            return (DirectoryUser)GetFromDatabase(userDN);
        }
    }
}
