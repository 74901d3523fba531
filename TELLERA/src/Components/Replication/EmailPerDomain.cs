/*
 * Holds the addresses seen for one domain, keyed by principal ID, and merges repeated sightings of
 * the same ID into one EmailAddress. AddNewEmail derives a classification from the principal's
 * sender and recipient flags: a new ID gets a new EmailAddress with that classification, and a
 * known ID has it passed to UpdateClassification. Enumeration yields only the map's values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using log4net;

namespace TELLERA.Components.Replication
{
    public class EmailPerDomain : IEnumerable<EmailAddress>
    {
        private readonly ILog _logger = LogManager.GetLogger(typeof (EmailPerDomain));
        protected ILog Logger { get { return _logger; } }

        public string Domain { get; set; }

        public Dictionary<string, EmailAddress> EmailMap { get; set; }


        public EmailPerDomain()
        {
            EmailMap = new Dictionary<string, EmailAddress>();
        }

        /// <summary>
        /// The given map is used as is, so with a null map every later add fails inside
        /// AddNewEmail's catch.
        /// </summary>
        public EmailPerDomain(string domain, Dictionary<string, EmailAddress> emailmap)
        {
            Domain = domain;
            EmailMap = emailmap;
        }

        public void AddNewEmail(ReplicationPrincipal replicant)
        {
            try
            {
                EmailAddress oldEmail;
                var isNewAddress = EmailMap.TryGetValue(replicant.ID, out oldEmail);
                // TryGetValue is true when the ID is already present, so this branch updates the
                // existing entry instead of adding one.
                if (isNewAddress)
                {
                    oldEmail.UpdateClassification(EmailAddress.GetEmailClassification(replicant.IsSender, replicant.IsRecipient));
                }
                else
                {
                    var emailAddress = new EmailAddress(replicant, EmailAddress.GetEmailClassification(replicant.IsSender, replicant.IsRecipient));
                    EmailMap.Add(replicant.ID, emailAddress);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed; the caller gets no signal that the address was
                // not recorded.
                Logger.Error("Exception while trying add an email our domain categorizer", e);
            }
        }

        public IEnumerator<EmailAddress> GetEnumerator()
        {
            return CreateEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return CreateEnumerator();
        }

        private IEnumerator<EmailAddress> CreateEnumerator()
        {
            return new EmailAddressEnumerator {InternalEnumeratorProvider = EmailMap.Values};
        }
    }
}
