/*
 * Stores fully expanded personal distribution lists as XML in a separate sync database, keyed by
 * distinguished name and read back by DN through one shared instance.
 */
using TELLERA.Components.Synchronization.Utils;
using TELLERA.Components.Synchronization.Directory;

namespace TELLERA.Components.Database
{
    public sealed class FullyExpandedPersonalDListDB : SyncDBObjectSerializer
    {
        public static FullyExpandedPersonalDListDB Instance { get { return instance; } }

        private static readonly FullyExpandedPersonalDListDB instance = new FullyExpandedPersonalDListDB(SyncDatabaseSettings.Instance.FullyExpPersonalDBSetting);

        public FullyExpandedPersonalDListDB(DatabaseSetting dbsetting) : base(dbsetting, typeof(DistributionList)) { }

        public bool SaveData(DistributionList dlist)
        {
            // A null list throws when its DN is read; a null DN is rejected by the base save,
            // which logs and returns false.
            return SaveData(dlist.DistinguishedName, dlist);
        }

        public DistributionList GetDatabaseObject(string dlistDN)
        {
            return (DistributionList)GetFromDatabase(dlistDN);
        }
    }

}
