/*
 * Stores distribution lists as XML in the distribution list sync database, keyed by distinguished
 * name, and reads them back by DN.
 */
using TELLERA.Components.Synchronization.Utils;
using TELLERA.Components.Synchronization.Directory;
namespace TELLERA.Components.Database
{
    public sealed class DistributionListDB : SyncDBObjectSerializer
    {
        public static DistributionListDB Instance { get { return instance; } }

        private static readonly DistributionListDB instance = new DistributionListDB(SyncDatabaseSettings.Instance.DListDBSetting);

        /// <summary>
        /// Unlike the private constructors of the calendar, contacts and directory stores, this one
        /// is public, so instances with other settings can exist besides Instance.
        /// </summary>
        public DistributionListDB(DatabaseSetting dbsetting) : base(dbsetting, typeof(DistributionList)) { }

        public bool SaveData(DistributionList dlist)
        {
            return SaveData(dlist.DistinguishedName, dlist);
        }

        public DistributionList GetDatabaseObject(string dlistDN)
        {
            return (DistributionList)GetFromDatabase(dlistDN);
        }
    }

}
