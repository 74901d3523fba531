/*
 * Runs a migration pass over the stubbed messages of one mailbox. Init must be called first: it
 * stores the component context and provider id, loads the vault box configuration and builds the
 * message component. ExecuteForMailbox looks up the stubbing policy for the mailbox owner and
 * starts a stubbed-message scan for that single user. It passes the scanned items to
 * ProcessMessageBatch in batches, and each batch is disposed once processed. ProcessMessageBatch
 * calls MigrateStubbing only on items whose stub status is STUBBED and logs the outcome of each
 * call.
 */
using System;
using System.Collections.Generic;

using TELLERA.Components;
using TELLERA.Components.Replication;
using TELLERA.Datacenter.Utils;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Harvester.HarvesterCore.MessageMatch;
using System.ServiceModel;
using TELLERA.Utils;
using TELLERA.Utils.Collections;
using TELLERA.Components.Synchronization;
using log4net;
using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.Harvester.HarvesterCore
{
    public class StubMigrateTask : IMailboxTaskExecuter
    {
        readonly ILog m_logger = LogManager.GetLogger(typeof(StubMigrateTask));
        /// <summary>
        /// Batch size handed to the batching helper; the items of each batch are disposed before
        /// the loop moves on to the next batch.
        /// </summary>
        const int MESSAGE_BATCH_SIZE = 100;

        /// <summary>
        /// Set by Init; ExecuteForMailbox reads its synchronization component to reach the provider
        /// manager.
        /// </summary>
        private ComponentContext ComponentContext { get; set; }
        /// <summary>
        /// Id passed to the provider manager to fetch the mail scan provider for each mailbox run.
        /// </summary>
        string m_mailScanProviderId; //providerid
        /// <summary>
        /// Loaded in Init; its registration builds m_msgComponent and is also the first argument of
        /// the policy lookup.
        /// </summary>
        VaultBoxParameters m_vbParameters = null;
        IMessageComponent m_msgComponent;

        #region public methods
        /// <summary>
        /// Must run before ExecuteForMailbox, which uses every field set here.
        /// </summary>
        public void Init(ComponentContext context, string mailScanProviderId)
        {
            this.ComponentContext = context;
            m_mailScanProviderId = mailScanProviderId;
            m_vbParameters = VaultBoxParameters.LoadVaultBoxConfigurationData();
            m_msgComponent = new MessageComponent(ComponentContext.registrationComponent, m_vbParameters.VBRegistration);
        }

        /// <summary>
        /// Returns false only when no policy comes back for the mailbox, and true once all scanned
        /// items are processed. Exceptions from the scan propagate after the session and provider
        /// are disposed.
        /// </summary>
        public bool
        ExecuteForMailbox(string mailboxSystemId)
        {
            IProviderManager mgr = ComponentContext.synchronizationComponent.ProviderManager;

            using(IMailScanProvider provider =(IMailScanProvider) mgr.GetProvider(m_mailScanProviderId))
            {
                // The cast requires the provider to hand out a stubbing session config; any other
                // type throws InvalidCastException.
                IStubbingScanSessionConfig sessionConfig = (IStubbingScanSessionConfig)provider.CreateSessionConfig();
               
                //need to get the userid from the SystemID, and the policy for the user. if no policy is enforced, we stop
                var policyResponse  = m_msgComponent.GetStubbingPoliciesForUsers(m_vbParameters.VBRegistration, new string[] { mailboxSystemId });
                if (policyResponse == null || policyResponse.Length==0)
                {
                    m_logger.Error("Could not retrieve policy information for user: "+ mailboxSystemId);
                    return false;//we stop the scan
                }

                // The scan covers exactly one user: the mailbox id paired with the first user id
                // of the first policy response.
                IEnumerable<MailScanUser> users =new MailScanUser[] {new MailScanUser(mailboxSystemId,policyResponse[0].userIDs[0])};
                m_logger.Info("Migrated user:" + policyResponse[0].userIDs[0]+","+mailboxSystemId);
                sessionConfig.SetUsers(users);

                //start the scan
                IMailScanSession<StubbableMessageItem> scanSession = (IMailScanSession<StubbableMessageItem>)provider.StartStubbedMessageScan(sessionConfig);
                try
                {
                    IMailScanMailboxService mailboxSvc = (IMailScanMailboxService) scanSession.GetService(typeof(IMailScanMailboxService));
                    // RollupList receives the item stream from the scan, the batch size and
                    // DisposeBatch. The dispose scope below releases each batch it yields after
                    // processing.
                    foreach (IList<StubbableMessageItem> batch in Algorithms.RollupList<StubbableMessageItem>(scanSession.GetItems(), MESSAGE_BATCH_SIZE, DisposeBatch))
                    {
                        using (Algorithms.CreateDisposeScope<StubbableMessageItem>(batch))
                        {
                            ProcessMessageBatch(batch);
                        } //messages are disposed here
                    }
                }
                finally
                {
                    if (scanSession != null)
                        scanSession.Dispose();
                }
            }

            return true;
        }
        #endregion public methods

        /// <summary>
        /// Items without the stubbable service are logged and skipped, and so are items with any
        /// status other than STUBBED, though NOT_STUBBED items are skipped quietly. A false result
        /// from MigrateStubbing is logged, and the loop goes on to the next item.
        /// </summary>
        void ProcessMessageBatch(IList<StubbableMessageItem> batch)
        {
            IMailMessageStubbable mailMsgStubbable;

            foreach (StubbableMessageItem item in batch)
            {
                mailMsgStubbable = (IMailMessageStubbable)item.Message.GetService(typeof(IMailMessageStubbable));
                if (mailMsgStubbable == null)
                {
                    m_logger.Error("Message doesn't support stubbing");
                    continue;
                }

                if (mailMsgStubbable.StubbingStatus == StubStatus.NOT_STUBBED)
                {
                    continue;
                }
                else if (mailMsgStubbable.StubbingStatus != StubStatus.STUBBED)
                {
                    //We do not know why exchange has not stubbed the message
                    m_logger.Error("Message was not stubbed, but was reported by exchange to have been stubbed: " + mailMsgStubbable.TimeReceived + " - " + mailMsgStubbable.Subject);
                    continue;
                }


                // Reading item properties for the log line may throw; the exception is logged and
                // the item is still migrated.
                try
                {
                    m_logger.Debug(item.Message.TimeReceived + " - " + item.Message.Subject + " - " + item.PartitionId + " - " + item.StorageId);
                    Console.WriteLine(item.Message.TimeReceived + " - " + item.Message.Subject + " - " + item.PartitionId + " - " + item.StorageId);
                }
                catch (Exception ex)
                {
                    m_logger.Error("Error during getting properties of a mail scan item.", ex);
                }

                if (mailMsgStubbable.MigrateStubbing())
                {
                    m_logger.Debug("Successfully migrate Message: " + mailMsgStubbable.TimeReceived + " - " + mailMsgStubbable.Subject + " - " + item.PartitionId + " - " + item.StorageId);

                }
                else
                {
                    m_logger.Error("Failed to migrate Message: " + mailMsgStubbable.TimeReceived + " - " + mailMsgStubbable.Subject + " - " + item.PartitionId + " - " + item.StorageId);
                }

            }
        }
        /// <summary>
        /// Callback handed to RollupList; it ignores the exception and disposes the batch through
        /// Algorithms.Dispose.
        /// </summary>
        static void DisposeBatch(Exception ex, IList<StubbableMessageItem> batch)
        {
            Algorithms.Dispose<StubbableMessageItem>(batch);
        }

    }
}
