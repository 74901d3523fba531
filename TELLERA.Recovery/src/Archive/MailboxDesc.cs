using System;
using TELLERA.Components.Synchronization.Directory;
using log4net;
using TELLERA.Components.ActiveDirectory;

namespace TELLERA.Recovery.Archive
{
    /// <summary>
    /// Describes one archived mailbox and its import status. It is usually built from one
    /// tab-separated line of the archive index. That constructor parses the counters, sets the
    /// initial status from the message count, and may then replace the SystemId through a directory
    /// lookup. It may also fill in the home server display name. Update later binds the description
    /// to a store, its server and a user, overwriting the name, SystemId and server display name
    /// taken from the index.
    /// </summary>
    public class MailboxDesc
    {
        /// <summary>
        /// Text returned by Store when no mail store has been bound by Update.
        /// </summary>
        public const string NULL_SERVER_NAME = "<none>";

        /// <summary>
        /// One status object per mailbox. Status hands out this same instance, so callers change it
        /// in place.
        /// </summary>
        RecoveryStatus m_status = new RecoveryStatus();

        private static readonly ILog _logger = LogManager.GetLogger(typeof(MailboxDesc));
        #region Constructors
        public MailboxDesc()
        {
        }

        public MailboxDesc(string indexLine, bool enableDNLookUp)
        {
            // At most 10 fields; any further tabs stay inside the tenth. Lines with fewer than
            // nine fields are rejected.
            string[] values = indexLine.Split(new char[] { '\t' }, 10);
            if (values.Length < 9)
                throw new Exception("Index file corrupted");

            // Int32.Parse and Int64.Parse throw on non-numeric text, so a malformed numeric field
            // fails the whole line.
            Id = Int32.Parse(values[0]);
            DataPath = values[1];
            // Lowercased on load; the comparison with the primary email later ignores case anyway.
            SystemId = values[2].ToLower();
            Source = values[3];
            PrimaryEmail = values[4];
            DisplayName = values[5];
            MessageCount = Int64.Parse(values[6]);
            SizeOfMessages = Int64.Parse(values[7]);

            // Example: a count of 0 gives ImportedOk with "No messages to import", while 250 gives
            // Ready with "Ready to import 250 messages".
            if (MessageCount == 0)
            {
                m_status.Update(ImportStatus.ImportedOk, "No messages to import");
            }
            else
            {
                m_status.Update(ImportStatus.Ready, string.Format("Ready to import {0} messages", MessageCount));
            }
            // Must come after SystemId and PrimaryEmail are set, because it compares the two.
            SetAdditionalProperties(PrimaryEmail, enableDNLookUp);
        }
        #endregion
        #region Properties
        /// <summary>
        /// N in Mailboxes/N/item
        /// </summary>
        public Int32 Id
        {
            get;
            set;
        }

        public string SystemId
        {
            get;
            set;
        }

        public string Source
        {
            get;
            set;
        }

        public string Store
        {
            get
            {
                if (MailStore != null)
                    return MailStore.internalName;
                return NULL_SERVER_NAME;
            }
        }


        public Store MailStore
        {
            get;
            private set;
        }

        public Server Server
        {
            get;
            private set;
        }

        public string ServerDisplayName
        {
            get; set;
        }

        /// <summary>
        /// True only after Update has assigned a user.
        /// </summary>
        public bool HasUserAccount
        {
            get { return User != null; }
        }

        public MailUser User
        {
            get;
            private set;
        }

        public string PrimaryEmail
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        public string DataPath
        {
            get;
            set;
        }

        public Int64 MessageCount
        {
            get;
            set;
        }
        public Int64 SizeOfMessages
        {
            get;
            set;
        }

        public RecoveryStatus Status
        {
            get { return m_status; }
        }


        public MailUser TargetUser { get; set; }

        public string DistinguishedName
        {
            get;
            set;
        }

        /// <summary>
        /// Dereferences store and mailUser, so neither may be null. The server is found through the
        /// directory topology by the store's home server DN.
        /// </summary>
        public void Update(RecoveryArchiveDirectory directory, Store store, MailUser mailUser, string DN)
        {
            MailStore = store;
            Server = directory.Topology.GetServer(store.homeServerDistinguishedName);
            User = mailUser;
            DisplayName = mailUser.DisplayName;
            SystemId = mailUser.SystemId;
            DistinguishedName = DN;
            ServerDisplayName = mailUser.ServerDisplayName;
        }
        /// <summary>
        /// use for the treeview
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
        #endregion
        #region AD Lookup
        /// <summary>
        /// Query the Legacy Exchange DN from AD.  
        /// </summary>
        private string QuerySystemID(string userPrimaryEmailAddress)
        {
          //Return empty if querying the legacy exchange DN from AD has failed. 
            try{
              // Any failure in the lookup or conversion is logged and turned into an empty string,
              // which the caller treats as failure.
              string userLegExDN = UserFinder.GetUserLegacyExchangeDN(userPrimaryEmailAddress);
              return GeneralADHelper.ConvertDNtoLegacyDN(userLegExDN);
            }
            catch (Exception ex){
              _logger.Error("Unable to query Legacy Exchange DN for primary email address: " + userPrimaryEmailAddress, ex);
            }
            return string.Empty;
        }

        private void SetAdditionalProperties(string userPrimaryEmailAddress, bool enableDNLookUp)
        {

            // Without a primary email neither the SystemId lookup nor the home server lookup runs.
            if (userPrimaryEmailAddress != null)
            {
              //  In Office 365, the user account, once in O365 console, the primary email becomes the SystenId.  
              //Naturally, the email address that used to be the SystemId becomes an alias.
              if (userPrimaryEmailAddress.Equals(SystemId, StringComparison.OrdinalIgnoreCase))
              {
                //We want to query the SystemId from AD instead of using 
                if (enableDNLookUp)
                {
                  string systemID = QuerySystemID(userPrimaryEmailAddress);
                  if (string.IsNullOrEmpty(systemID))
                  {
                    _logger.Error("Unable to get Legacy Exchange DN for primary email address: " + userPrimaryEmailAddress + ", thus, the SystemId is left as is.");
                    // Returning here also skips the home server lookup below.
                    return;
                  }
                  else
                  {
                    _logger.Info("Replaces the original SystemId: " + SystemId + " with SystemId from AD: " + systemID);
                    SystemId = systemID;
                  }
                }
                else
                {
                  _logger.Warn("The SystemId is equal to the primary email address: " + SystemId + ", however, EnableDNLookUp is set to false, thus, the SystemId is left as is (not queried).");
                }

              }
                // Runs whether or not the SystemId matched. On failure ServerDisplayName keeps its
                // previous value.
                try
                {
                    //We cannot make the chian of comand, since it will let this fail if it fails.
                    ServerDisplayName = UserFinder.GetUserHomeServerDisplayName(userPrimaryEmailAddress);
                    _logger.Debug("Set Home server display name to " + ServerDisplayName + " for user: " + userPrimaryEmailAddress);
                }
                catch(Exception ex)
                {
                    _logger.Warn("Unable to retrieve home server display name for user primary email address: " + userPrimaryEmailAddress + ". This information may be used to connect to the mailbox if the client fails to connect using system id.", ex);
                }
            }
        }
        #endregion
    }
}
