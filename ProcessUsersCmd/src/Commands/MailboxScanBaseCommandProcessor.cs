/*
 * Turns three kinds of requests (one system ID, one SMTP address, or every user in the directory)
 * into ExecuteForMailbox calls on a task executer, logging the result of each call. Init must run
 * first: it fetches the directory provider from the provider manager and creates the executer, and
 * both Process paths rely on those fields. The SMTP path and the all-users path read mailboxes
 * from the directory provider, while the system-ID path goes straight to the executer. Subclasses
 * can change which providers are used by overriding the two ID getters.
 */
using System;
using log4net;
using TELLERA.Components;
using TELLERA.Components.Synchronization;
using TELLERA.Harvester.HarvesterCore;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Utils.Collections;
namespace ProcessUsersCommandLine.Commands
{
    /// <summary>
    /// The new() constraint lets Init construct the executer directly from the type argument.
    /// </summary>
    public class MailboxScanBaseCommandProcessor<TTaskExecuter> : IMailboxCommandProcessor, IDisposable
        where TTaskExecuter : IMailboxTaskExecuter, new()
    {
        /// <summary>
        /// These are the default provider IDs, returned by the virtual getters below so subclasses
        /// can substitute their own.
        /// </summary>
        private const string DIRECTORY_PROVIDER_ID = "E2K.Directory";
        private const string MAILSCAN_PROVIDER_ID = "E2K.MailScan";
        private readonly ILog _logger = LogManager.GetLogger(typeof(MailboxScanBaseCommandProcessor<TTaskExecuter>));
        /// <summary>
        /// These fields stay null until Init assigns them, so calling any Process method before
        /// Init fails on a null field.
        /// </summary>
        private IProviderManager _pm;
        private IDirectorySyncProvider m_directoryProvider = null;
        private IMailboxTaskExecuter m_taskExecuter = null;
        /// <summary>
        /// Makes Dispose(bool) do its work only once, however many times it is called.
        /// </summary>
        private bool _isDisposed;
        public void Init()
        {
            //
            // get sync provider manager & config data
            //
            _pm = ComponentContext.newInstance().synchronizationComponent.ProviderManager;

            //
            // get the E2K provider
            //
            m_directoryProvider = (IDirectorySyncProvider)_pm.GetProvider(GetDirectoryProviderId());

            // GetProvider returning null passes through the cast as null and is caught here, so
            // the executer is never created and Init throws.
            if (m_directoryProvider == null)
            {
                _logger.Error("Can't create the DirectorySyncProvider. Unable to retrieve directory access info. Please make sure that Harvester had run on this machine.");
                throw new ApplicationException("Can't create the DirectorySyncProvider. Unable to retrieve directory access info. Please make sure that Harvester had run on this machine.");
            }

            m_taskExecuter = new TTaskExecuter();
            // The executer gets its own fresh component context and the mailscan ID from the
            // overridable getter.
            m_taskExecuter.Init(ComponentContext.newInstance(), GetMailScanProviderId());
        }

        protected virtual string GetDirectoryProviderId()
        {
            return DIRECTORY_PROVIDER_ID;
        }

        protected virtual string GetMailScanProviderId()
        {
            return MAILSCAN_PROVIDER_ID;
        }

        /// <summary>
        /// No directory lookup happens here, so the given ID reaches the executer exactly as
        /// passed, and its boolean result is returned unchanged.
        /// </summary>
        public bool ProcessUserBySystemID(string systemID)
        {
            _logger.Info("Going to unstub on-premise mailbox with SystemID : " + systemID);

            //  Invoke mailscan provider to find the mailbox based on given systemID
            bool isOk = m_taskExecuter.ExecuteForMailbox(systemID);

            if (isOk)
            {
                _logger.Info("Completed processing on-premise mailbox with SystemID : " + systemID);
            }
            else
            {
                _logger.Error("Failed to unstub on-premise mailbox with SystemID : " + systemID);
            }
            return isOk;
        }

        /// <summary>
        /// The address is resolved through the directory provider, and the mailbox's MailboxID is
        /// converted to a system ID by ExchangeProviderUtils. An unknown address returns false
        /// without calling the executer.
        /// </summary>
        public bool ProcessUserBySMTPAddress(string smtpEmailAddress)
        {
            // Query E2K Provider to find out the mailbox based on given SMTP email address
            UserAccount mailbox = this.m_directoryProvider.GetUserAccountBySMTPEmailAddress(smtpEmailAddress);

            if (mailbox != null)
            {
                string systemID = ExchangeProviderUtils.FormatSystemId(mailbox.MailboxID);

                _logger.Info(String.Format(@"Going to unstub on-premise mailbox with SMTP email address {0}, SystemID {1}",
                    smtpEmailAddress, systemID));

                //  Invoke mailscan provider to process email based on systemID get from above
                bool isOk = m_taskExecuter.ExecuteForMailbox(systemID);

                if (isOk)
                {
                    _logger.Info(String.Format(@"Completed processing on-premise mailbox with SMTP email address {0}, SystemID {1}",
                        smtpEmailAddress, systemID));
                }
                else
                {
                    _logger.Error(String.Format(@"Failed to unstub on-premise mailbox with SMTP email address {0}, SystemID {1}",
                        smtpEmailAddress, systemID));
                }

                return isOk;
            }
            else
            {
                _logger.Error("Unable to find on-premise user mailbox with smtp email address: " + smtpEmailAddress);
                return false;
            }
        }


        /// <summary>
        /// A failure does not stop the loop; every user is attempted. The result is false if any
        /// mailbox failed, and true when the directory yields no users at all.
        /// </summary>
        public bool ProcessAllUsers()
        {
            bool allRet = true;

            int cntTotalMailboxes = 0;
            int cntProcessedMailboxes = 0;
            int cntFailedToProcessMailboxes = 0;

            // The using block disposes the enumeration even if the executer throws partway
            // through.
            using (IUserEnumerable usersEnumerable = this.m_directoryProvider.GetUserAccountEnumerable(new string[0]))
            {
                foreach (UserAccount user in Algorithms.Adapt<UserAccount>(usersEnumerable))
                {
                    cntTotalMailboxes++;

                    string extraInfo = string.Format(@"Display Name: {0}, UserName: {1}, MailBoxID: {2}, SystemID: {3}",
                        user.DisplayName, user.UserName, user.MailboxID, user.SystemID);


                    _logger.Info("Going to unstub on-premise mailbox " + extraInfo);

                    // Unlike the SMTP path, this passes the user's SystemID directly and does not
                    // format the MailboxID.
                    if (!m_taskExecuter.ExecuteForMailbox(user.SystemID))
                    {
                        cntFailedToProcessMailboxes++;

                        _logger.Error("Failed to unstub on-premise mailbox " + extraInfo);

                        // record error
                        allRet = false;
                    }
                    else
                    {
                        cntProcessedMailboxes++;

                        _logger.Info("Completed processing on-premise mailbox " + extraInfo);
                        // completed successfully
                    }
                }
            }

            // Every counted mailbox is either processed or failed. For example, with 5 total, 3
            // processed and 2 failed, the log ends ", failed to unstub 2 mailboxes"; with exactly
            // 1 failure it uses the singular "mailbox".
            string summaryString = string.Format("All Users - Unstub stat : Total {0} mailboxes, {1} mailboxes were processed",
                cntTotalMailboxes,
                cntProcessedMailboxes);

            if (cntFailedToProcessMailboxes > 0)
            {
                if (cntFailedToProcessMailboxes == 1)
                {
                    summaryString = summaryString + string.Format(", failed to unstub {0} mailbox",
                        cntFailedToProcessMailboxes);
                }
                else
                {
                    summaryString = summaryString + string.Format(", failed to unstub {0} mailboxes",
                        cntFailedToProcessMailboxes);
                }
            }

            _logger.Info(summaryString);

            return allRet;
        }


        public void Dispose()
        {
            this.Dispose(true);
            // The finalizer is suppressed because the cleanup has already run.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (this._isDisposed)
            {
                return;
            }
            // When called from the finalizer, isDisposing is false, so the provider is left alone
            // and only the flag is set.
            if (isDisposing && (this.m_directoryProvider != null))
            {
                this.m_directoryProvider.Dispose();

                this.m_directoryProvider = null;
            }
            this._isDisposed = true;
        }

        /// <summary>
        /// This runs only if Dispose was never called, and then it only marks the instance as
        /// disposed.
        /// </summary>
        ~MailboxScanBaseCommandProcessor()
        {
            this.Dispose(false);
        }
    }
}
