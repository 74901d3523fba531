/*
 * Identifies a scanned mailbox by a system id string plus an integer user id. Equality and hashing
 * use both parts, while ordering uses the system id alone.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace TELLERA.Components.Synchronization.MailScan
{
    /// <summary>
    /// Uniquely identifies a Exchange mailbox.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("SystemId: {SystemId}, ID: {UserId}")]
    public class MailScanUser : IComparable<MailScanUser>
    {
        private string m_systemId;
        private int m_userId;

        public MailScanUser() { }

        /// <summary>
        /// systemId must not be null, and userId is not range-checked.
        /// </summary>
        public MailScanUser(string systemId, int userId)
        {
            if (systemId == null)
            {
                throw new ArgumentException("systemId");
            }

            m_systemId = systemId;
            m_userId = userId;
        }

        public int UserId
        {
            get { return m_userId; }
            set { m_userId = value; }
        }

        public string SystemId
        {
            get { return m_systemId; }
            set { m_systemId = value; }
        }

        #region Overrides

        /// <summary>
        /// Compares system ids only, using the current culture, so two users that differ just in
        /// UserId compare as 0 even though Equals returns false for them.
        /// </summary>
        public int CompareTo(MailScanUser other)
        {
            return String.Compare(m_systemId, other.SystemId, StringComparison.CurrentCulture);
        }

        #endregion

        #region "Public Members"

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            MailScanUser other = obj as MailScanUser;
            if (other == null)
            {
                return false;
            }

            return Object.Equals(m_systemId, other.m_systemId) && (m_userId == other.m_userId);
        }

        public override int GetHashCode()
        {
            // Combines both parts: a user id of 3 adds 87 to the system id's hash, and a null
            // system id contributes 0.
            return (m_systemId != null ? m_systemId.GetHashCode() : 0) + 29 * m_userId;
        }

        public override string ToString()
        {
            // Returns only the system id, which is null for an instance built with the
            // parameterless constructor until SystemId is set.
            return m_systemId;
        }

        #endregion
    }
}
