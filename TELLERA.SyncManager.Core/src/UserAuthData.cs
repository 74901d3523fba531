/*
 * Serializable record of a user's directory identity, mailbox location and SMTP addresses, with
 * each address wrapped in its own EmailAddress object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELLERA.Components.Serialization;

namespace TELLERA.SyncManager.Core
{
    [Serializable]
    public class UserAuthData
    {
        /// <summary>
        /// Leaves every property unset, including EmailAddresses, which stays null until it is
        /// assigned.
        /// </summary>
        public UserAuthData()
        {            
        }

        public UserAuthData(string name, string dn, string mailboxLocation, string mailboxId, bool onPreExchange2013Server, 
            string homeServerDisplayName, string userId, string domainName, List<string> emailAddresses)
        {
            Name = name;
            DN = dn;
            MailboxLocation = mailboxLocation;
            MailboxId = mailboxId;
            OnPreExchange2013Server = onPreExchange2013Server;
            HomeServerDisplayName = homeServerDisplayName;
            UserId = userId;            
            DomainName = domainName;

            // Wraps each string in order; a null list makes Select throw ArgumentNullException.
            EmailAddresses = emailAddresses.Select(email => new EmailAddress { SmtpEmailAddress = email }).ToList(); 
        }

        public bool OnPreExchange2013Server { get; set; }

        public string Name { get; set; }

        public string DN { get; set; }

        public string MailboxLocation { get; set; }

        public string MailboxId { get; set; }

        public string HomeServerDisplayName { get; set; }

        public string UserId { get; set; }

        public string DomainName { get; set; }

        /// <summary>
        /// Persisted as content, so each EmailAddress is written inside this object.
        /// </summary>
        [SerializerPersistence(SerializerPersistenceMode.Content)]
        public List<EmailAddress> EmailAddresses { get; set; }
    }

    [Serializable]
    public class EmailAddress
    {
        public EmailAddress() { }

        public string SmtpEmailAddress { get; set; }
    }
}
