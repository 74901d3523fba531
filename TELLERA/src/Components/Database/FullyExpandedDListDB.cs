/*
 * Stores fully expanded distribution lists as XML in their own sync database, keyed by
 * distinguished name; it uses the same DistributionList type as the unexpanded store but a
 * different database setting.
 */
using TELLERA.Components.Synchronization.Utils;
using TELLERA.Components.Synchronization.Directory;

namespace TELLERA.Components.Database
{
    public sealed class FullyExpandedDListDB : SyncDBObjectSerializer
    {
        public static FullyExpandedDListDB Instance { get { return instance; } }

        private static readonly FullyExpandedDListDB instance = new FullyExpandedDListDB(SyncDatabaseSettings.Instance.ExpDListDBSetting);

        public FullyExpandedDListDB(DatabaseSetting dbsetting) : base(dbsetting, typeof(DistributionList)) { }

        public bool SaveData(DistributionList dlist)
        {
            return SaveData(dlist.DistinguishedName, dlist);
        }

        public DistributionList GetDatabaseObject(string dlistDN)
        {
            // Null when the DN is absent or its XML fails to parse.
            return (DistributionList)GetFromDatabase(dlistDN);
        }
    }

}
