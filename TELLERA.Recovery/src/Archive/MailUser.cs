/*
 * A read-only snapshot of a mailbox user, built from either a UserAccount or a DirectoryUser and
 * turned back into a UserAccount when needed. Every property has a private setter and is filled
 * only by the constructors. So the cached AccountDisplayName text cannot go stale.
 */
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Database;

using System;

namespace TELLERA.Recovery.Archive
{
    public class MailUser
    {
        /// <summary>
        /// Cache for AccountDisplayName; built on first read.
        /// </summary>
        private string m_accountName;

        public MailUser(UserAccount userAccount)
        {
            SystemId = userAccount.SystemID;
            DisplayName = userAccount.DisplayName;
            ServerDisplayName = userAccount.HomeServerDisplayName;
            MailboxId = userAccount.MailboxID;
            MailboxLocation = userAccount.MailboxLocation;
            InLocalOrganization = userAccount.InLocalOrganization;
            UserName = userAccount.UserName;
            // Only the first entry of the account's address list is kept as the primary email.
            PrimaryEmail = userAccount.EmailAddresses[0];
            OnPreExchange2013Server = userAccount.OnPreExchange2013Server;
        }

        public MailUser(DirectoryUser directoryUser)
        {
            SystemId = directoryUser.SystemID;
            DisplayName = directoryUser.DisplayName;
            ServerDisplayName = directoryUser.HomeServerDisplayName;
            MailboxId = directoryUser.MailboxId;
            MailboxLocation = directoryUser.MailboxLocation;
            InLocalOrganization = directoryUser.InLocalOrganization;
            PrimaryEmail = directoryUser.EmailAddress;
            UserName = directoryUser.UserName;
            HomeServerDistinguishedName = directoryUser.HomeServerDistinguishedName;
            // The directory gives this flag as text and it becomes three states. Null or empty
            // gives null (unknown), "true" in any case gives true, and any other text such as
            // "yes" gives false.
            if (String.IsNullOrEmpty(directoryUser.OnPreExchange2013Server))
            {
                OnPreExchange2013Server = null;
            }
            else
            {
                if (directoryUser.OnPreExchange2013Server.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                {
                    OnPreExchange2013Server = true;
                }
                else
                {
                    OnPreExchange2013Server = false;
                }
            }
        }


        /// <summary>
        /// Null means the server generation is unknown, not false.
        /// </summary>
        public bool? OnPreExchange2013Server { get; private set; }

        public bool InLocalOrganization { get; private set; }

        public string SystemId { get; private set; }

        public string DisplayName
        {
            get;
            private set;
        }


        public string ServerDisplayName
        {
            get;
            private set;
        }

        public string MailboxId
        {
            get;
            private set;
        }

        public string MailboxLocation
        {
            get;
            private set;
        }

        public string PrimaryEmail
        {
            get;
            private set;
        }
        public string UserName
        {
            get;
            private set;
        }

        public string AccountDisplayName
        {
            get
            {
                // Example: server "SRV1" and name "Ann" give "SRV1/Ann"; a null part becomes
                // empty, giving "/Ann".
                if (m_accountName == null)
                    m_accountName = ServerDisplayName + "/" + DisplayName;
                return m_accountName;
            }
        }

        /// <summary>
        /// Set only by the DirectoryUser constructor; null for users built from a UserAccount.
        /// </summary>
        public string HomeServerDistinguishedName {get; private set;}

        /// <summary>
        /// InLocalOrganization and HomeServerDistinguishedName are not carried over. The address
        /// list gets only the primary email.
        /// </summary>
        public UserAccount ToUserAccount()
        {
          var userAccount = new UserAccount();
          userAccount.SystemID = SystemId;
          userAccount.DisplayName = DisplayName;
          userAccount.MailboxID = MailboxId;
          userAccount.MailboxLocation = MailboxLocation;
          userAccount.UserName = UserName;
          userAccount.OnPreExchange2013Server = OnPreExchange2013Server;
          userAccount.HomeServerDisplayName = ServerDisplayName;
          userAccount.EmailAddresses.Add(PrimaryEmail);
          return userAccount;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
