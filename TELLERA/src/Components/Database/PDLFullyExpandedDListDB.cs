/*
 * Stores fully expanded distribution lists as XML in the PDL sync database for them, keyed by
 * distinguished name and read back by DN through one shared instance.
 */
using TELLERA.Components.Synchronization.Utils;
using TELLERA.Components.Synchronization.Directory;

namespace TELLERA.Components.Database
{
    public sealed class PDLFullyExpandedDListDB : SyncDBObjectSerializer
    {
        public static PDLFullyExpandedDListDB Instance { get { return instance; } }

        private static readonly PDLFullyExpandedDListDB instance = new PDLFullyExpandedDListDB(SyncDatabaseSettings.Instance.PDLFullyExpDListDBSetting);

        public PDLFullyExpandedDListDB(DatabaseSetting dbsetting) : base(dbsetting, typeof(DistributionList)) { }

        public bool SaveData(DistributionList dlist)
        {
            // Success means the base reported the row as inserted or updated; any other outcome or
            // an exception gives false.
            return SaveData(dlist.DistinguishedName, dlist);
        }

        public DistributionList GetDatabaseObject(string dlistDN)
        {
            return (DistributionList)GetFromDatabase(dlistDN);
        }
    }

}
