/*
 * Stores directory users as XML in the directory sync database, keyed by distinguished name, and
 * reads them back by that DN through one shared instance.
 */
using TELLERA.Components.Synchronization.Utils;
using TELLERA.Components.Synchronization.Directory;

namespace TELLERA.Components.Database
{
    public sealed class DirectoryDB : SyncDBObjectSerializer
    {      
        public static DirectoryDB Instance { get { return instance; } }

        private static readonly DirectoryDB instance = new DirectoryDB(SyncDatabaseSettings.Instance.DirectoryDBSetting);

        private DirectoryDB(DatabaseSetting dbsetting) : base(dbsetting, typeof(DirectoryUser)) {}

        public bool SaveData(DirectoryUser user)
        {
            // A null DN makes the base save log an error and return false.
            return SaveData(user.DistinguishedName, user);
        }

        public DirectoryUser GetDatabaseObject(string userDN)
        { 
            return (DirectoryUser)GetFromDatabase(userDN);
        }
    }
}
