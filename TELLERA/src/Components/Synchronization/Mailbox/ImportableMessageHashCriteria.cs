/*
 * Pairs the shared hash criteria fields with an ImportableMessageHashList. The same instance is
 * exposed through both the typed MessageHashes property and the HashList override.
 */
namespace TELLERA.Components.Synchronization.Mailbox 
{
    public class ImportableMessageHashCriteria : MessageHashCriteria 
    {
        #region MessageHashes

        private readonly ImportableMessageHashList _messageHashes = new ImportableMessageHashList();

        public ImportableMessageHashList MessageHashes
        {
            get { return _messageHashes; }
        }

        #endregion

        #region Overrides of MessageHashCriteria

        public override IMessageHashList HashList
        {
            get { return _messageHashes; }
        }

        #endregion

        
    }
}
