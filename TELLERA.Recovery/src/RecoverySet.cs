using System.Collections;

using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery
{
    /// <summary>
    /// A part of the archive chosen for recovery (all users, a site, a server, a store or one
    /// user): its name in the summary, its mailbox count and its mailboxes (MailboxDesc).
    /// </summary>
    public abstract class RecoverySet : IEnumerable
    {
        protected RecoverySet(string name, int count)
        {
            Name = name;
            Count = count;
        }

        public string Name { get; private set; }

        public int Count { get; private set; }

        /// <summary>True when a mailbox of the set has no user in the directory to import into.</summary>
        public virtual bool PromptForTarget
        {
            get
            {
                foreach (MailboxDesc mailbox in this)
                {
                    if (!mailbox.HasUserAccount)
                        return true;
                }
                return false;
            }
        }

        protected static RecoveryArchiveDirectory ArchiveDirectory
        {
            get { return RecoveryContext.Instance.ArchiveDirectory; }
        }

        public abstract IEnumerator GetEnumerator();

        public override string ToString()
        {
            return Name;
        }
    }
}
