/*
 * Models a mail principal as an ID, a user ID, an SMTP address, a normalized address and a sender
 * flag, all fixed at construction. Equals compares all five fields, and GetHashCode combines the
 * same fields, so equal principals hash alike. EmailAddress replaces the single sender flag with a
 * flags classification, so one address can be both sender and recipient. Its IsSender and
 * IsRecipient read those flags, while the base sender field copied from the source principal is
 * still what Equals, GetHashCode and ToString use.
 */
using System;
using System.Text;

namespace TELLERA.Components.Replication
{
	///<summary>
	///The Principal, that may own, send, or receive email
	///and be required to store it in an archive.
	///</summary>
	public class ReplicationPrincipal
	{
        private String m_ID;
        private bool m_isSender;
        private String m_smtpAddress;
        private String m_normalizedAddress;
        private int m_userId;

		/// <summary>
		/// Chains to the full constructor with userId 0.
		/// </summary>
		public ReplicationPrincipal(String id, string smtpAddress, 
			string normalizedAddress, bool isSender) : this(id, 0, smtpAddress, normalizedAddress, isSender)
		{
			//make call to other constructor to initialize the userId field to 
			//zero by default
		}

		public ReplicationPrincipal(String id, int userId, string smtpAddress,
			string normalizedAddress, bool isSender)
		{
			m_ID = id;
			m_userId = userId;
			m_isSender = isSender;
			m_smtpAddress = smtpAddress;
			m_normalizedAddress = normalizedAddress;
		}

		public String ID
		{
			get{return m_ID;}
		}

		public int UserId
		{
			get{return m_userId;}
		}

		/// <summary>
		/// Returns whether the current principal is a sender or a recipient for the
		/// addresses it owns.
		/// </summary>
		public virtual bool IsSender
		{
			get{return m_isSender;}
		}

		public virtual bool IsRecipient
		{
			// Virtual call, so a subclass that overrides IsSender changes this result unless it
			// overrides IsRecipient too.
			get{return !IsSender;}
		}

		public string SMTPAddress
		{
			get{return m_smtpAddress;}
		}

		public string NormalizedAddress
		{
			get{return m_normalizedAddress;}
		}

		/// <summary>
		/// Overridden equals method that compares each of the members of the
		/// ReplicationPrincipal if the object passed in was cast-able to that type.
		/// </summary>
		
		public override bool Equals(Object obj) 
        {
            // obj is typed as Object, so == is a reference comparison and serves only as a
            // shortcut.
            if (this == obj)
                return true;

            ReplicationPrincipal rp = obj as ReplicationPrincipal;

            if (rp == null)
                return false;

            // object.Equals treats two null fields as equal and one null field as unequal.
            if (!object.Equals(m_ID, rp.m_ID))
                return false;

            if (!object.Equals(m_isSender, rp.m_isSender))
                return false;

            if (!object.Equals(m_smtpAddress, rp.m_smtpAddress))
                return false;

            if (!object.Equals(m_normalizedAddress, rp.m_normalizedAddress))
                return false;

            if (m_userId != rp.m_userId)
                return false;
				
			return true;
		}

		
		public override int GetHashCode()
		{
			int result;
            result = m_ID != null ? m_ID.GetHashCode() : 0;
			// Each step is result = 29 * result + next field, with null strings counted as 0.
			result = 29 * result + m_isSender.GetHashCode();
			result = 29 * result + (m_smtpAddress == null ? 0: m_smtpAddress.GetHashCode());
            result = 29 * result + (m_normalizedAddress == null ? 0 : m_normalizedAddress.GetHashCode());
			result = 29 * result + m_userId;
			return result;
		}

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder("ReplicationPrincipal[");
            // Reads the field, not the virtual IsSender, so an EmailAddress prints its
            // construction-time flag rather than its classification.
            buf.Append(m_isSender ? "sender=" : "recip=");
            buf.Append(m_ID);
            buf.Append("]");
            return buf.ToString();
        }
	}

    public class EmailAddress : ReplicationPrincipal
    {
        [Flags]
        public enum AddressClassification
        {
            /// <summary>
            /// Bit values, so Sender | Recipient is 3 and marks an address that is both.
            /// </summary>
            None = 0,
            Sender = 0x01,
            Recipient = 0x02   
        }

        /// <summary>
        /// The base constructor used here does not take rep.UserId, so every EmailAddress has
        /// UserId 0, and Equals can then differ from the source principal.
        /// </summary>
        public EmailAddress(ReplicationPrincipal rep, AddressClassification classification) :
            base(rep.ID, rep.SMTPAddress, rep.NormalizedAddress, rep.IsSender)
        {
            Classification = classification;
        }

        public AddressClassification Classification { get; set; }

        public override bool IsSender
        {
            get
            {
                // True whenever the Sender bit is set, including when Recipient is set too.
                return (AddressClassification.Sender == (this.Classification & AddressClassification.Sender));
            }
        }

        public override bool IsRecipient
        {
            get
            {
                return (AddressClassification.Recipient == (this.Classification & AddressClassification.Recipient));
            }
        }

        /// <summary>
        /// Example: (true, true) gives Recipient | Sender, which is 3; (false, false) gives None.
        /// </summary>
        public static AddressClassification GetEmailClassification(bool sender, bool recipient)
        {
            AddressClassification ecModifier = AddressClassification.None;
            if (recipient)
            {
                ecModifier |= AddressClassification.Recipient;
            }
            if (sender)
            {
                ecModifier |= AddressClassification.Sender;
            }
            return ecModifier;
        }

        public void UpdateClassification(AddressClassification newclass)
        {
            // OR only adds bits and never clears them. Example: Sender updated with Recipient
            // becomes 3.
            Classification |= newclass;
        }
    }
}
