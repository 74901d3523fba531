/*
 * Restores stubbed attachments for one mailbox. Init loads the vault box configuration and builds
 * the message component that every later step uses, so it must run before ExecuteForMailbox.
 * ExecuteForMailbox requires the mailbox to appear in exactly one policy entry, and that entry's
 * policyID must be zero. It then scans the mailbox's stubbed messages and passes them on in
 * batches of 100. ProcessMessageBatch downloads each stubbed message's attachments through
 * DownloadAttachments, writes them back into the message and deletes the temporary files. It then
 * sends the handled messages in one UnstubMessages call per batch.
 */
namespace TELLERA.Harvester.HarvesterCore {
    using System;
    using System.Collections.Generic;
    using System.IO;

    using TELLERA.Components;
    using TELLERA.Components.Replication;
    using TELLERA.Components.Synchronization;
    using TELLERA.Components.Synchronization.MailScan;
    using TELLERA.Components.Synchronization.Mailbox;

    using TELLERA.Harvester.HarvesterCore.MessageMatch;
    using TELLERA.Utils;
    using TELLERA.Utils.Collections;
    using TELLERA.Datacenter.Legacy.MessageService;

    using log4net;

    public class UnstubTask : IMailboxTaskExecuter {
        /// <summary>
        /// Batch size given to RollupList; each batch it yields leads to exactly one UnstubMessages
        /// call in ProcessMessageBatch.
        /// </summary>
        private const int UNSTUB_MESSAGE_BATCH_SIZE = 100;

        public void Init(ComponentContext context, string mailScanProviderId) {
            m_componentContext = context;
            m_mailScanProviderId = mailScanProviderId;

            // Loaded once per Init. Its VBRegistration keys the message component and is also sent
            // with the policy lookup and every attachment request.
            m_vbParameters = VaultBoxParameters.LoadVaultBoxConfigurationData();
            m_msgComponent = new MessageComponent(m_componentContext.registrationComponent, m_vbParameters.VBRegistration);
        }

        public bool ExecuteForMailbox(string mailboxSystemId) {
            var providerManager = m_componentContext.synchronizationComponent.ProviderManager;
            // The provider is disposed when the method returns, including on the early false
            // returns below.
            using (IMailScanProvider mailScanProvider = (IMailScanProvider)providerManager.GetProvider(m_mailScanProviderId)) {
                // The cast throws InvalidCastException if the provider's session config does not
                // implement IStubbingScanSessionConfig.
                IStubbingScanSessionConfig mailScan = (IStubbingScanSessionConfig)mailScanProvider.CreateSessionConfig();

                StubbingPolicyUserInfoResponse[] userResponse;
                userResponse = m_msgComponent.GetStubbingPoliciesForUsers(m_vbParameters.VBRegistration, new string[] { mailboxSystemId });
                // A null or empty response, more than one entry, or a nonzero policyID each return
                // false before any message is touched. Only a single entry with policyID 0 goes on
                // to the scan.
                if (userResponse == null || userResponse.Length == 0) {
                    m_logger.Error("Could not retrieve policy information for user: " + mailboxSystemId);
                    return false;
                }
                if (userResponse.Length > 1) {
                    m_logger.Error("Cannot unstub user " + mailboxSystemId + ". User unexpectedly found in " + userResponse.Length + " policies.");
                    return false;
                }
                if (userResponse[0].policyID != 0) {
                    m_logger.Error("The user " + mailboxSystemId + " is still in a stubbing policy. You must remove this user from all stubbing policies before restoring attachments");
                    return false;
                }

                // Only the first of the entry's userIDs is used, paired with the mailbox id as the
                // scan's only user.
                IEnumerable<MailScanUser> users = new MailScanUser[] { new MailScanUser(mailboxSystemId, userResponse[0].userIDs[0]) };
                m_logger.Info("Unstubbing user:" + userResponse[0].userIDs[0] + "," + mailboxSystemId);
                mailScan.SetUsers(users);

                using (IMailScanSession<StubbableMessageItem> mailScanSession = mailScanProvider.StartStubbedMessageScan(mailScan)) {
                    ((IServiceProvider)mailScanSession).GetService(typeof(IMailScanMailboxService));

                    IEnumerable<IList<StubbableMessageItem>> rollupBatches =
                        Algorithms.RollupList<StubbableMessageItem>(mailScanSession.GetItems(), UNSTUB_MESSAGE_BATCH_SIZE, new CleanupHandler<IList<StubbableMessageItem>>(DisposeBatch));

                    foreach (IList<StubbableMessageItem> batch in rollupBatches) {
                        using (Algorithms.CreateDisposeScope<StubbableMessageItem>(batch)) {
                            ProcessMessageBatch(batch);
                        }
                    }
                }
                // True means the policy checks passed and the scan ran. Per-message failures are
                // only logged and do not change this result.
                return true;
            }
        }

        /// <summary>
        /// Each item ends one of four ways. It is skipped when it lacks IMailMessageStubbable,
        /// queued at once when Orphan, or skipped when not STUBBED. Otherwise it is unstubbed and
        /// queued only if UnstubAttachments returns UNSTUB_COMPLETE.
        /// </summary>
        private void ProcessMessageBatch(IList<StubbableMessageItem> batch) {
            List<StubbingMessageRequest> restubRequests = new List<StubbingMessageRequest>();

            foreach (StubbableMessageItem msgItem in batch) {
                IMailMessageStubbable stubMessage = (IMailMessageStubbable)msgItem.Message.GetService(typeof(IMailMessageStubbable));
                if (stubMessage == null) {
                    m_logger.Error("Message did not support stubbing");
                    continue;
                }
                // Orphan messages are queued for UnstubMessages without downloading any
                // attachments.
                if (stubMessage.StubbingStatus ==  StubStatus.Orphan) {
                    restubRequests.Add(new StubbingMessageRequest(msgItem.User.UserId, msgItem.PartitionId, msgItem.StorageId));
                    continue;
                }
                if (stubMessage.StubbingStatus != StubStatus.STUBBED) {
                    m_logger.Error("Message was not stubbed, but was reported by exchange to have been stubbed: " + stubMessage.TimeReceived + " - " + stubMessage.Subject);
                    continue;
                }

                IDictionary<String, String> attachmentFiles = null;
                try {
                    // Errors while reading properties for logging are caught here, so they do not
                    // stop the unstub of this message.
                    try {
                        m_logger.Debug(msgItem.Message.TimeReceived + " - " + msgItem.Message.Subject + " - " + msgItem.PartitionId + " - " + msgItem.StorageId);
                        Console.WriteLine(msgItem.Message.TimeReceived + " - " + msgItem.Message.Subject + " - " + msgItem.PartitionId + " - " + msgItem.StorageId);
                    } catch (Exception ex) {
                        m_logger.Error("Unstub task failed processing a mail scan item.", ex);
                    }

                    attachmentFiles = DownloadAttachments(msgItem);
                    if (stubMessage.UnstubAttachments(attachmentFiles) == UnstubResult.UNSTUB_COMPLETE) {
                        restubRequests.Add(new StubbingMessageRequest(msgItem.User.UserId, msgItem.PartitionId, msgItem.StorageId));

                    } else {
                        m_logger.Error("Failed to unstub Message: " + stubMessage.TimeReceived + " - " + stubMessage.Subject + " - " + msgItem.PartitionId + " - " + msgItem.StorageId);
                    }
                } catch (Exception ex) {
                    m_logger.Error("Failed to unstub Message: " + msgItem.PartitionId + " - " + msgItem.StorageId, ex);
                } finally {
                    // Temporary files are deleted whether the unstub succeeded, failed or threw. A
                    // failed delete is logged and the next file is still tried.
                    if (attachmentFiles != null) {
                        foreach (String file in attachmentFiles.Values) {
                            try {
                                File.Delete(file);
                            } catch (Exception ex) {
                                m_logger.Error("Could not delete temporary attachment file: " + file, ex);
                            }
                        }
                    }
                }
            }

            // Called once per batch even when nothing was queued, in which case an empty array is
            // sent.
            m_msgComponent.UnstubMessages(restubRequests.ToArray());
        }

        /// <summary>
        /// Only attachments whose status is STUBBED are requested, each identified by partition id,
        /// storage id and stubbing hash. The values of the returned dictionary are file paths that
        /// ProcessMessageBatch deletes afterwards.
        /// </summary>
        private IDictionary<string, string> DownloadAttachments(StubbableMessageItem msgItem) {
            int partitionId = msgItem.PartitionId;
            long msgId = msgItem.StorageId;

            MessageAttachmentRequester requester = new MessageAttachmentRequester(m_msgComponent.MessageServerAuthority, m_vbParameters.VBRegistration);

            IEnumerable<IAttachment> attachments = msgItem.Message.Attachments;
            foreach (IAttachment attachment in attachments) {
                if (attachment.StubbingStatus() == StubStatus.STUBBED) {
                    MessageAttachmentIdentifier ident = new MessageAttachmentIdentifier(partitionId, msgId, attachment.StubbingHash);
                    requester.AttachmentIds.Add(ident);
                }
            }

            return requester.RequestAttachmentFiles(msgId);
        }

        /// <summary>
        /// Matches the CleanupHandler signature; the exception argument is ignored and the whole
        /// batch is disposed.
        /// </summary>
        private static void DisposeBatch(Exception ex, IList<StubbableMessageItem> batch) { Algorithms.Dispose<StubbableMessageItem>(batch); }


        #region Member Variables

        ComponentContext m_componentContext;
        string m_mailScanProviderId;
        VaultBoxParameters m_vbParameters;

        IMessageComponent m_msgComponent = null;
        ILog m_logger = LogManager.GetLogger(typeof(UnstubTask));

        #endregion
    }
}
