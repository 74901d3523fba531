/*
 * Unstubs on-premise mailboxes by pairing a directory sync provider, used to find users, with an
 * UnstubTask that does the per-mailbox work. The constructor must succeed before any other call:
 * it loads the provider manager, fetches the directory provider, and initialises the task with the
 * mail-scan provider ID. Callers can unstub one mailbox by system ID, one by SMTP address resolved
 * through the directory, or every user the directory enumerates. Each entry point logs its
 * progress and returns true only if every unstub it attempted succeeded.
 */
using System;
using TELLERA.Components;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Harvester.HarvesterCore;
using TELLERA.Utils.Collections;

namespace TELLERA.Harvester.UnstubCore
{
    public class Unstubber : IDisposable
    {
        private log4net.ILog m_logger = log4net.LogManager.GetLogger(typeof(Unstubber));

        public Unstubber()
        {
            // s_pm is static, so each new Unstubber overwrites the manager shared by all
            // instances.
            s_pm = ComponentContext.newInstance().synchronizationComponent.ProviderManager;

            // The explicit cast runs before the null check, so a provider of another type throws
            // InvalidCastException here instead of reaching the error below.
            m_directoryProvider = (IDirectorySyncProvider)s_pm.GetProvider(DIRECTORY_PROVIDER_ID);
            if (m_directoryProvider == null)
            {
                m_logger.Error("Can't create the DirectorySyncProvider. Unable to retrieve directory access info. Please make sure that Harvester had run on this machine.");
                // The error is logged and then thrown, so construction fails and no half-built
                // instance is returned.
                throw new ApplicationException("Can't create the DirectorySyncProvider. Unable to retrieve directory access info. Please make sure that Harvester had run on this machine.");
            }

            m_unstubber = new UnstubTask();
            m_unstubber.Init(ComponentContext.newInstance(), MAILSCAN_PROVIDER_ID);
        }

        /// <summary>
        /// The ID goes to the task unchanged, with no directory lookup.
        /// </summary>
        public bool UnstubUserBySystemID(string systemID)
        {
            m_logger.Info("Going to unstub on-premise mailbox with SystemID : " + systemID);

            bool suceeded = m_unstubber.ExecuteForMailbox(systemID);
            if (suceeded)
            {
                m_logger.Info("Completed processing on-premise mailbox with SystemID : " + systemID);
            }
            else
            {
                m_logger.Error("Failed to unstub on-premise mailbox with SystemID : " + systemID);
            }

            return suceeded;
        }

        public bool UnstubUserBySMTPAddress(string smtpEmailAddress)
        {
            UserAccount mailboxInfo = m_directoryProvider.GetUserAccountBySMTPEmailAddress(smtpEmailAddress);
            // An unknown address returns false without calling the unstub task.
            if (mailboxInfo == null)
            {
                m_logger.Error("Unable to find on-premise user mailbox with smtp email address: " + smtpEmailAddress);
                return false;
            }
            // The system ID is built from the account's MailboxID, whereas UnstubAllUsers passes
            // the account's SystemID directly.
            string systemID = ExchangeProviderUtils.FormatSystemId(mailboxInfo.MailboxID);

            m_logger.Info(string.Format("Going to unstub on-premise mailbox with SMTP email address {0}, SystemID {1}", smtpEmailAddress, systemID));

            bool suceeded = m_unstubber.ExecuteForMailbox(systemID);
            if (suceeded)
            {
                m_logger.Info(string.Format("Completed processing on-premise mailbox with SMTP email address {0}, SystemID {1}", smtpEmailAddress, systemID));
            }
            else
            {
                m_logger.Error(string.Format("Failed to unstub on-premise mailbox with SMTP email address {0}, SystemID {1}", smtpEmailAddress, systemID));
            }

            return suceeded;
        }

        /// <summary>
        /// A failed mailbox does not stop the loop, and the result is false if any mailbox fails.
        /// An empty directory yields true.
        /// </summary>
        public bool UnstubAllUsers()
        {
            bool succeeded = true;

            int mailboxesCount = 0;
            int mailboxesGotUnstubbedCount = 0;
            int mailboxesFailedToUnstubCount = 0;

            // The using block disposes the enumerable even if an unstub call throws mid-loop.
            using (IUserEnumerable itemEnumerable = m_directoryProvider.GetUserAccountEnumerable(new string[0]))
            {
                foreach (UserAccount user in Algorithms.Adapt<UserAccount>(itemEnumerable))
                {
                    mailboxesCount++;

                    string userInfo = string.Format("Display Name: {0}, UserName: {1}, MailBoxID: {2}, SystemID: {3}",
                        user.DisplayName,
                        user.UserName,
                        user.MailboxID,
                        user.SystemID);

                    m_logger.Info("Going to unstub on-premise mailbox " + userInfo);

                    if (!m_unstubber.ExecuteForMailbox(user.SystemID))
                    {
                        mailboxesFailedToUnstubCount++;

                        m_logger.Error("Failed to unstub on-premise mailbox" + userInfo);

                        succeeded = false;
                    }
                    else
                    {
                        mailboxesGotUnstubbedCount++;

                        m_logger.Info("Completed processing on-premise mailbox " + userInfo);
                    }
                }
            }

            // Every mailbox lands in exactly one of the two outcome counts. For example, 5 users
            // with 4 successes give "Total 5 mailboxes, 4 mailboxes were processed, failed to
            // unstub 1 mailbox".
            string summary = string.Format("All Users - Unstub stat : Total {0} mailboxes, {1} mailboxes were processed",
                mailboxesCount, mailboxesGotUnstubbedCount);
            if (mailboxesFailedToUnstubCount > 0)
            {
                // The wording switches only between singular and plural, and the failure clause is
                // added only when at least one mailbox failed.
                if (mailboxesFailedToUnstubCount == 1)
                {
                    summary += string.Format(", failed to unstub {0} mailbox", mailboxesFailedToUnstubCount);
                }
                else
                {
                    summary += string.Format(", failed to unstub {0} mailboxes", mailboxesFailedToUnstubCount);
                }
            }
            m_logger.Info(summary);

            return succeeded;
        }

        public void Dispose()
        {
            // Clearing the field makes a second Dispose a no-op. Calls after disposal would then
            // hit a null directory provider.
            if (m_directoryProvider != null)
            {
                m_directoryProvider.Dispose();
                m_directoryProvider = null;
            }
        }

        private const string DIRECTORY_PROVIDER_ID = "E2K.Directory";
        private const string MAILSCAN_PROVIDER_ID = "E2K.MailScan";

        private static IProviderManager s_pm;

        // Member variables
        private UnstubTask m_unstubber;
        private IDirectorySyncProvider m_directoryProvider;
    }
}
