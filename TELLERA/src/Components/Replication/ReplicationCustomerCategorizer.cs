/*
 * Groups the principals of a replication message by the text after the last "@" in their ID, then
 * assigns each domain group to one customer. CategorizePerCustomer first calls GetEmailsPerDomain
 * to build a DomainCollection. For each domain it asks the message for vault-box information on
 * each address in turn, and the first address that returns information decides the customer for
 * the whole domain. Domains where no address resolves are filed under
 * CustomerVaultBoxInformation.InvalidCustomer. CustomerCategorizedCollection keys
 * CustomerCategorized entries by customer ID, so several domains of one customer end up in one
 * entry's linked list in the order they were added.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using log4net;

using TELLERA.Components.Valdera;

namespace TELLERA.Components.Replication
{
    public class ReplicationCustomerCategorizer
    {
        public const string EmailDomainPreceder = "@";

        ILog m_logger = log4net.LogManager.GetLogger(typeof(ReplicationCustomerCategorizer));
        protected ILog Logger
        {
            get { return m_logger; }
        }

        /// <summary>
        /// Set once by the constructor with no null check; every categorizing call reads the
        /// principals and ID from this message.
        /// </summary>
        private ReplicationMessage ReplicationMsg { get; set; }

        public ReplicationCustomerCategorizer(ReplicationMessage replicationMsg)
        {
            ReplicationMsg = replicationMsg;
        }

        /// <summary>
        /// We are doing this as a separate method so that we can do unit testing on the domain
        /// description
        /// </summary>
        /// <param name="replicant"></param>
        /// <returns></returns>
        public static string GetEmailAddressDomain(ReplicationPrincipal replicant)
        {
            // The domain comes from the principal's ID, not from its SMTPAddress or
            // NormalizedAddress; a null principal throws here.
            return GetEmailAddressDomain(replicant.ID);
        }

        public static string GetEmailAddressDomain(string email)
        {
            string domain = null;
            int indx = email.LastIndexOf(EmailDomainPreceder);
            // Requiring indx > 0 returns null both when there is no "@" (-1) and when "@" is the
            // first character (0). A trailing "@" as in "ann@" returns an empty string.
            if(indx > 0)
            {
                int precederLen = indx + EmailDomainPreceder.Length;
                domain = email.Substring(precederLen, email.Length - precederLen);
            }
            return domain;
        }
        /// <summary>
        /// Groups the principals of the replication message by their email domain
        /// </summary>
        /// <param name="rdomainToMap"></param>
        /// <returns></returns>
        private uint GetEmailsPerDomain(out DomainCollection rdomainToMap)
        {
            // Counts only principals that AddEmailToDomain accepted, so the count can be lower
            // than the number of principals.
            uint nSenderRecipTotalCnt = 0;
            rdomainToMap = null;

            try
            {
                // Created before the loop, so if an exception occurs partway through, the partly
                // filled collection and the count so far are still returned.
                rdomainToMap = new DomainCollection();
                
                foreach (ReplicationPrincipal principle in ReplicationMsg.ReplicationPrincipals)
                {
                    if (principle != null)
                    {
                        if (!String.IsNullOrEmpty(principle.ID))
                        {
                            string dmain = GetEmailAddressDomain(principle);
                            // Principals whose ID yields no domain are skipped without a warning,
                            // unlike null principals or empty IDs.
                            if (!String.IsNullOrEmpty(dmain)
                                && rdomainToMap.AddEmailToDomain(dmain, principle))
                            {
                                nSenderRecipTotalCnt++;
                            }
                        }
                        else
                        {
                            Logger.Warn("categorzing emails in to domains. replicant ID is null or empty");
                        }
                    }
                    else
                    {
                        Logger.Warn(string.Format("categorzing emails in to domains for Message ID {0}",
                            ReplicationMsg.ID));
                    }
                }
            }
            catch (Exception err)
            {
                // All exceptions are swallowed here, so the caller only sees a smaller count, not
                // the failure.
                Logger.Error("Getting domain count encountered a fatal error", err);
                LogIfDebug(string.Format("Error in disecting domains of emails of message {0}", ReplicationMsg.ID));
            }
            return nSenderRecipTotalCnt;
        }

        public uint CategorizePerCustomer(out CustomerCategorizedCollection rCustomerCatCol)
        {
            uint uMapCnt = 0;
            // Always assigned a new collection, so the caller gets an empty one (and 0) when no
            // principal was counted.
            rCustomerCatCol = new CustomerCategorizedCollection();
            DomainCollection domainToMap;
            uint senderRecipCnt = GetEmailsPerDomain(out domainToMap);
            if (senderRecipCnt > 0 && domainToMap != null)
            {
                LogIfDebug(string.Format("number of domains found ID {0}", ReplicationMsg.ID));

                // Search for Customerid for each email domain found
                foreach (KeyValuePair<string, EmailPerDomain> kvdomain in domainToMap)
                {
                    // Reset for every domain, so each domain is resolved on its own.
                    bool bCustomerFound = false;
                    // Get VaultBox-Tenent-Customer information per SMTP address of
                    // per Domain
                    foreach (EmailAddress emailAddr in kvdomain.Value)
                    {
                        if (!String.IsNullOrEmpty(emailAddr.ID))
                        {
                            // Looked up per address. Only addresses up to the first hit are
                            // queried, so later addresses in the same domain are never checked
                            // against another customer.
                            CustomerVaultBoxInformation cvbi = ReplicationMsg.GetCustomerVaultBoxInformation(emailAddr.ID);
                            // Sort each message per each customer per domain in email address
                            if (null != cvbi)
                            {
                                // The whole domain group goes to the customer found for one of its
                                // addresses.
                                rCustomerCatCol.SetDomain(cvbi, cvbi.CustomerID, kvdomain.Value);
                                bCustomerFound = true;
                                break;
                            }
                        }
                    }

                    // For each message per domain that could not find a customer, sort it in as invalid
                    if (!bCustomerFound)
                    {
                        LogIfDebug(string.Format("no customer found for domain {0} IN ID {1}", kvdomain.Key,
                            ReplicationMsg.ID));
                        // All unresolved domains merge into one entry under the invalid customer
                        // ID, with null vault-box information.
                        rCustomerCatCol.SetDomain(null, CustomerVaultBoxInformation.InvalidCustomer, kvdomain.Value);
                    }
                }
            }
            // Counts distinct customer IDs, not domains. Example: a.com and b.com resolve to
            // customer 7 and c.com resolves to none, giving 2.
            uMapCnt = (uint)rCustomerCatCol.Count;
            return uMapCnt;
        }

        private void LogIfDebug(string logmsg)
        {
            if (null != Logger && 
                Logger.IsDebugEnabled)
            {
                Logger.Debug(logmsg);
            }
        }
    }

    public class CustomerCategorizedCollectionEnumerator : GenericEnumeratorWrapper<KeyValuePair<int, CustomerCategorized>>
    {
    }

    ///<summary>
    ///For any given replication message associated a number of emails shared with VaultBox users
    ///this class will categorize the all the email containing customer domains, unique according
    ///to each vaultbox customer
    ///</summary>
    public class CustomerCategorizedCollection : System.Collections.Generic.IEnumerable<KeyValuePair<int, CustomerCategorized>>
    {
        public CustomerCategorizedCollection()
        {
            MapEmailsPerCustomer = new Dictionary<int, CustomerCategorized>();
        }
        private Dictionary<int, CustomerCategorized> MapEmailsPerCustomer { get; set; }

        #region IEnumerable<KeyValuePair<int,CustomerCategorized>> Members

        public IEnumerator<KeyValuePair<int, CustomerCategorized>> GetEnumerator()
        {
            return CreateEnumerator();
        }

        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return CreateEnumerator();
        }

        #endregion

        private IEnumerator<KeyValuePair<int, CustomerCategorized>> CreateEnumerator()
        {
            return new CustomerCategorizedCollectionEnumerator() { InternalEnumeratorProvider = MapEmailsPerCustomer };
        }

        public void SetDomain(CustomerVaultBoxInformation cvbi, int customerID, EmailPerDomain epd)
        {
            CustomerCategorized ccz;
            // A second domain for the same customer ID is appended to the existing entry rather
            // than replacing it.
            if (MapEmailsPerCustomer.TryGetValue(customerID, out ccz))
            {
                // Entries are created only in the else branch with a non-null value, so this check
                // does not skip entries made by this class.
                if (null != ccz)
                {
                    ccz.AddNewDomain(epd);
                }
            }
            else
            {
                // The vault-box information of the first domain seen for a customer is kept; later
                // domains for that ID do not replace it.
                ccz = new CustomerCategorized(cvbi, customerID);
                ccz.AddNewDomain(epd);
                MapEmailsPerCustomer[customerID] = ccz;
            }
        }

        public int Count
        {
            get
            {
                return MapEmailsPerCustomer.Count;
            }
        }
    }

    public class CustomerCategorizedEnumerator : GenericEnumeratorWrapper<EmailPerDomain>
    {
    }

    /// <summary>
    /// One customer's domain groups, kept in insertion order in a linked list.
    /// </summary>
    public class CustomerCategorized : IEnumerable<EmailPerDomain>
    {
        public int CustomerID { get; set; }
        public LinkedList<EmailPerDomain> EmailsPerDomain { get; set; }
        public CustomerVaultBoxInformation CVBI { get; set; }

        public CustomerCategorized(CustomerVaultBoxInformation cvbi, int customerID)
        {
            CVBI = cvbi;
            CustomerID = customerID;
            EmailsPerDomain = new LinkedList<EmailPerDomain>();
        }

        public CustomerCategorized(CustomerVaultBoxInformation cvbi, int customerID, 
            LinkedList<EmailPerDomain> epd)
        {
            CVBI = cvbi;
            CustomerID = customerID;
            // The given list is stored as is; if it is null, AddNewDomain and enumeration will
            // throw.
            EmailsPerDomain = epd;
        }

        #region IEnumerable<EmailPerDomain> Members

        public IEnumerator<EmailPerDomain> GetEnumerator()
        {
            return CreateEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return CreateEnumerator();
        }

        #endregion

        private IEnumerator<EmailPerDomain> CreateEnumerator()
        {
            return new CustomerCategorizedEnumerator() { InternalEnumeratorProvider = EmailsPerDomain };
        }

        public void AddNewDomain(EmailPerDomain customerDomain)
        {
            EmailsPerDomain.AddLast(customerDomain);
        }
    }

}
