/*
 * Pairs the shared hash criteria fields with a StubbableMessageHashList created in the constructor
 * and returned by both MessageHashes and HashList. Three flags about attachments are plain
 * settable properties that nothing here computes.
 */
namespace TELLERA.Components.Synchronization.Mailbox
{
    public class StubbableMessageHashCriteria : MessageHashCriteria
    {
        private StubbableMessageHashList m_messageHashes;

        public StubbableMessageHashCriteria()
        {
            m_messageHashes = new StubbableMessageHashList();
        }

        public StubbableMessageHashList MessageHashes
        {
            get { return m_messageHashes; }
        }

        public bool HasUnspportedAttachmentTypes { get; set; }
        public bool HasUndersizedAttachments { get; set; }

        public bool HasStubbableAttachments { get; set; }

        public override IMessageHashList HashList
        {
            get { return m_messageHashes; }
        }
    }
}
