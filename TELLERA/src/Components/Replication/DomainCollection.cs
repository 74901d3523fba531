/*
 * Groups replication principals by domain: each domain key maps to an EmailPerDomain, which holds
 * one EmailAddress per principal ID. AddEmailToDomain creates the per-domain entry the first time
 * a domain is seen and otherwise passes the principal to the existing entry, which merges its
 * sender/recipient classification. Enumeration walks the domain map through
 * DomainCollectionEnumerator, whose provider is the dictionary itself. Failures are logged and
 * reported through the return value, not thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using log4net;

namespace TELLERA.Components.Replication
{
// ReSharper disable once RedundantExtendsListEntry
    public class DomainCollectionEnumerator : GenericEnumeratorWrapper<KeyValuePair<string, EmailPerDomain>>
    {
    }

    public class DomainCollection : IEnumerable<KeyValuePair<string, EmailPerDomain>>
    {
        // This approach improves code readability during the compare
        // operations in the rest of the code.
        public const bool AddressIsSender = true;
        public const bool AddressIsNotSender = false;
        public const bool AddressIsRecipient = true;
        public const bool AddressIsNotRecipient = false;

        private readonly ILog _logger = LogManager.GetLogger(typeof (DomainCollection));
        protected ILog Logger { get { return _logger; } }

        /// <summary>
        /// Keys are the domain strings exactly as passed to AddEmailToDomain; the dictionary uses
        /// the default ordinal comparer, so domains differing only in case get separate entries.
        /// </summary>
        public Dictionary<string, EmailPerDomain> DomainsToEmails { get; set; }

        internal DomainCollection()
        {
            // A capacity of 10 is only a sizing hint, and the map grows past it as needed.
            DomainsToEmails = new Dictionary<string, EmailPerDomain>(10);
        }

        public IEnumerator<KeyValuePair<string, EmailPerDomain>> GetEnumerator()
        {
            return CreateEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return CreateEnumerator();
        }

        private IEnumerator<KeyValuePair<string, EmailPerDomain>> CreateEnumerator()
        {
            // The enumerator is given the live dictionary, so each call starts a fresh walk over
            // the domains present at that time.
            return new DomainCollectionEnumerator {InternalEnumeratorProvider = DomainsToEmails};
        }

        public bool AddEmailToDomain(string domain, ReplicationPrincipal replicant)
        {
            // The result is true only when this call created the domain entry; adding to a domain
            // that is already known leaves it false, even when the address is stored.
            var success = false;
            try
            {
                EmailPerDomain perDomainCollection;
                if (DomainsToEmails.TryGetValue(domain, out perDomainCollection))
                {
                    // A key can map to null because the dictionary is publicly settable; such an
                    // entry is logged and the address is dropped.
                    if (perDomainCollection != null)
                    {
                        perDomainCollection.AddNewEmail(replicant);
                    }
                    else
                    {
                        Logger.Error($"Error in adding address {replicant.SMTPAddress} of domain {domain}");
                    }
                }
                else
                {
                    perDomainCollection = new EmailPerDomain {Domain = domain};
                    perDomainCollection.AddNewEmail(replicant);
                    DomainsToEmails[domain] = perDomainCollection;
                    success = true;
                }
            }
            catch (Exception e)
            {
                // Any exception is logged here and false is returned, for example the
                // ArgumentNullException that TryGetValue raises on a null domain.
                Logger.Error("error adding email to email categorized map", e);
            }
            return success;
        }
    }
}
