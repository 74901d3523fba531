/*
 * Builds, on first use, the set of importable mailboxes reachable from one distribution list,
 * walking nested groups depth-first. The DN is given at construction, but nothing is loaded until
 * Count, Remove or enumeration first reads Members. Then ExpandMembers loads each group through
 * the archive directory and recurses into member groups not yet visited. It looks up every
 * non-group member in the directory's mailbox table and keeps it only if its status allows import.
 * The visited-group set lives only for the length of one expansion.
 */
using System;
using System.Collections;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Recovery.Util;

namespace TELLERA.Recovery.Archive
{
    /// <summary>
    /// ExpandedGroup contains all primary mailbox's users in a distribution list.
    /// It will expand the nested groups in the distribution lists.
    /// </summary>
    public class ExpandedGroup : IEnumerable
    {
        /// <summary>
        /// Distinguished name of the root group; expansion always starts here.
        /// </summary>
        private string m_dn;
        private string m_name;
        /// <summary>
        /// Null until the first read of Members, which fills it exactly once.
        /// </summary>
        private Set m_members;
        /// <summary>
        /// Non-null only while an expansion runs; stops cycles between nested groups.
        /// </summary>
        private Set m_visitedGroups;

        public ExpandedGroup(string dn, string name)
        {
            m_dn = dn;
            m_name = name;
        }

        private Set Members
        {
            get
            {
                if (m_members == null)
                {
                    ExpandMembers();
                }

                return m_members;
            }
        }

        public int Count
        {
            get { return Members.Count; }
        }

        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Forces expansion first if needed, so the removal sticks: expansion never reruns
        /// afterwards.
        /// </summary>
        public void Remove(MailboxDesc mailbox)
        {
            Members.Remove(mailbox);
        }

        private void ExpandMembers()
        {
            m_members = new Set();
            m_visitedGroups = new Set();
            ExpandMembers(m_dn);
            m_visitedGroups = null;
        }
        private void ExpandMembers(string dn)
        {
            // Marked before loading, so a group listing itself, or A→B→A, is not expanded twice.
            m_visitedGroups.Add(dn);

            DistributionList dlist = RecoveryContext.Instance.ArchiveDirectory.LoadGroup(dn);
            // A group that cannot be loaded adds nothing but stays marked as visited.
            if (dlist == null)
            {
                return;
            }

            foreach (DistributionListMember member in dlist.Members)
            {
                if (member.MemberType == DListDataType.GROUP)
                {
                    if (!m_visitedGroups.Contains(member.DistinguishedName))
                        ExpandMembers(member.DistinguishedName);
                }
                else
                {
                    // Non-group members are resolved by DN; unknown DNs or mailboxes whose status
                    // forbids import are dropped.
                    MailboxDesc mailbox = RecoveryContext.Instance.ArchiveDirectory.Mailboxes[member.DistinguishedName] as MailboxDesc;
                    if (mailbox != null && mailbox.Status.CanImport)
                        m_members.Add(mailbox);
                }
            }
        }

        #region IEnumerable Members
        public override string ToString()
        {
            return this.Name;
        }

        public IEnumerator GetEnumerator()
        {
            return Members.GetEnumerator();
        }
        #endregion
    }
}
