using System.Collections;

using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery
{
    /// <summary>One mailbox of the archive.</summary>
    public class SingleUserSet : RecoverySet
    {
        private MailboxDesc m_mailbox;

        public SingleUserSet(MailboxDesc mailbox) : base("User " + mailbox, 1)
        {
            m_mailbox = mailbox;
        }

        public override IEnumerator GetEnumerator()
        {
            return new MailboxDesc[] { m_mailbox }.GetEnumerator();
        }
    }
}
