using System.Collections;

namespace TELLERA.Recovery
{
    /// <summary>Every mailbox of the archive.</summary>
    public class AllUsersSet : RecoverySet
    {
        public AllUsersSet() : base("All users", ArchiveDirectory.Mailboxes.Count)
        {
        }

        public override IEnumerator GetEnumerator()
        {
            return ArchiveDirectory.Mailboxes.Values.GetEnumerator();
        }
    }
}
