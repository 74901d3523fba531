/*
 * Serializable record of one user's name, DN, mailbox location and mailbox id, plus a flag for a
 * server older than Exchange 2013.
 */
using System;

namespace PrepareOutlookAuth
{
    [Serializable()]
    public class UserAuthData
    {
        private string m_name;
        private string m_dn;
        private string m_mailboxLocation;
        private string m_mailboxId;

        /// <summary>
        /// Leaves every string null and the flag false until the setters fill them.
        /// </summary>
        public UserAuthData() {}
        public UserAuthData(string name, string dn, string mailboxLocation, string mailboxId, bool onPreExchange2013Server)
        {
            m_name = name;
            m_dn = dn;
            m_mailboxLocation = mailboxLocation;
            m_mailboxId = mailboxId;
            OnPreExchange2013Server = onPreExchange2013Server;
        }

        /// <summary>
        /// Auto-property, unlike the others, which wrap private fields.
        /// </summary>
        public bool OnPreExchange2013Server { get; set; }
        public string Name { get { return m_name; }  set { m_name = value; } }
        public string DN { get { return m_dn; } set { m_dn = value; } }
        public string MailboxLocation { get { return m_mailboxLocation; } set { m_mailboxLocation = value; } }
        public string MailboxId { get { return m_mailboxId; } set { m_mailboxId = value;  } }
     }
}
