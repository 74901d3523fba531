using System.Collections;

using TELLERA.Components.Synchronization.Directory;

namespace TELLERA.Recovery
{
    /// <summary>The archive's mailboxes of one mailbox store.</summary>
    public class StoreSet : RecoverySet
    {
        private Store m_store;

        public StoreSet(Store store, int count) : base("Store " + store.displayName, count)
        {
            m_store = store;
        }

        public override IEnumerator GetEnumerator()
        {
            return ArchiveDirectory.GetMailboxesOnStore(m_store).GetEnumerator();
        }
    }
}
