using System;
using log4net;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// The Exchange mailbox provider over Exchange Web Services, configured by
    /// <see cref="EWSProviderConfig"/>: each mailbox is opened by impersonating its user.
    /// </summary>
    public class EWSMailboxProvider : SyncProviderBase, IMailboxSyncProvider
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(EWSMailboxProvider));

        /// <summary>
        /// The provider's settings become the EWS settings of every connection the process makes.
        /// </summary>
        public override void Initialize(IProviderManager pm, ProviderDesc desc, ProviderConfig config)
        {
            base.Initialize(pm, desc, config);
            EWSProviderConfigEditor.UpdateEwsGlobalSettings((EWSProviderConfig)config);
        }

        /// <summary>
        /// Opens the mailbox of the user's primary SMTP address (the first of its addresses); null
        /// when the user has none or the mailbox can't be opened.
        /// </summary>
        public IMailboxSyncSession ConnectToMailbox(UserAccount user)
        {
            if (user.EmailAddresses.Count == 0)
            {
                logger.Error("Unable to connect to the mailbox of " + user.DisplayName + ": the user has no e-mail address");
                return null;
            }

            string address = user.EmailAddresses[0];
            try
            {
                var service = new EwsMailboxConnection().CreateExchangeServiceToImpersonateUser(address);
                return new EWSMailboxSyncSession(service, new FolderHelper(service, address), user);
            }
            catch (Exception exception)
            {
                logger.Error("Unable to connect to the mailbox " + address, exception);
                return null;
            }
        }

        /// <summary>
        /// EWS needs no per-thread setup.
        /// </summary>
        public void ThreadInitialize()
        {
        }

        public void ThreadUninitialize()
        {
        }

        /// <summary>
        /// No MAPI profile is used: every user's mailbox is reached through EWS.
        /// </summary>
        public bool CheckUserAgainstConfiguredMAPIProfile(UserAccount user, ref string message)
        {
            return true;
        }
    }
}
