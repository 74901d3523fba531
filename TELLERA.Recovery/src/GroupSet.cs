using System.Collections;

using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery
{
    /// <summary>The archive's mailboxes that are members of a group (expanded through nested groups).</summary>
    public class GroupSet : RecoverySet
    {
        private ExpandedGroup m_group;

        public GroupSet(ExpandedGroup group) : base("Group " + group.Name, group.Count)
        {
            m_group = group;
        }

        public override IEnumerator GetEnumerator()
        {
            return m_group.GetEnumerator();
        }
    }
}
