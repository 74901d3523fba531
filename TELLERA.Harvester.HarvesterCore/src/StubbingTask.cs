/*
 * Builds on MailScanTask. Run drives the loop over the policies, and ApplyStubbingPolicy
 * configures and runs one scan whose batches come back through the ProcessBatch override.
 * DumpStats writes the audit record when the scan of a policy ends. StubbingTaskParameters holds
 * the tunable intervals and limits, and StubbingTaskState is the serializable record that
 * LoadState and SaveState exchange with the task status. The spin cycle borrows
 * DeletedMessagesTask and gives it a SpinCycleStatus, so its saved scan state ends up in the same
 * StubbingTaskState.
 */
using System;
using System.Collections.Generic;

using TELLERA.Components;
using TELLERA.Components.MessageService;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.WebServices;
using TELLERA.Datacenter.Legacy.MessageService;
using TELLERA.Components.Replication;
using TELLERA.Datacenter.Services;
using TELLERA.Datacenter.Utils;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Harvester.HarvesterCore.MessageMatch;
using System.ServiceModel;
using TELLERA.Utils;
using TELLERA.Utils.Collections;
using TELLERA.Components.Synchronization;
using log4net;



namespace TELLERA.Harvester.HarvesterCore
{
    /// <summary>
    /// Runs the stubbing job over the vault box's stubbing policies, in policy id order. The stub
    /// cycle scans each policy's mailboxes for mail older than the policy's age threshold: messages
    /// the data center holds get their attachments replaced by stubs, messages it lacks are written
    /// to the vault box for import. Every SpinCycleIntervalDays a spin cycle takes the place of a
    /// stub cycle and reconciles the stubs left in the mailboxes with the data center
    /// (DeletedMessagesTask). Progress is kept in StubbingTaskState so an interrupted pass resumes at
    /// the same policy and scan session.
    /// </summary>
    public class StubbingTask : MailScanTask<StubbingTaskParameters, MailScanItem, StubbingStats>
    {
        /// <summary>
        /// Messages per batch handed to ScanMail.
        /// </summary>
        private const int MESSAGE_BATCH_SIZE = 100;
        /// <summary>
        /// Marks "no policy in progress"; below any policy id, so a pass starting from it visits
        /// every policy.
        /// </summary>
        internal const int POLICY_ID_NULL = -1;

        /// <summary>
        /// Stub or Spin; restored by LoadState and switched only at the start or end of a pass in
        /// Run.
        /// </summary>
        private ScanCycle m_cycle;
        /// <summary>
        /// Id of the policy in progress. It is saved before that policy's scan starts, so a rerun
        /// resumes at the same policy.
        /// </summary>
        private int m_policyID = POLICY_ID_NULL;
        /// <summary>
        /// Once this time has passed, the next fresh pass runs as a spin cycle.
        /// </summary>
        private DateTime m_nextSpinCycleTime;
        /// <summary>
        /// Set while a policy's stub cycle runs; ProcessBatch reads its size thresholds.
        /// </summary>
        private StubbingPolicyUserInfoResponse m_currentPolicy;

        public StubbingTask(TaskDesc desc, TaskContext context, ITaskStatus status)
            : base(desc, context, status)
        {
        }

        /// <summary>
        /// Returns Pending while work remains and after a full pass, which reruns the task after
        /// NextCycleDelayMinutes; Failed without policies, without the mail scan provider or when a
        /// policy's scan fails.
        /// </summary>
        public override TaskStatus.CompletionStatus Run()
        {
            m_logger.Info("Starting Stubbing Task.");
            // Short back-off used while a pass is unfinished; it is replaced by
            // NextCycleDelayMinutes only when the pass completes.
            TaskRerunDelayMinutes = Parameters.NextRunDelayMinutes;

            try
            {
                MessageFinder.TrimLocalDB();

                StubbingPolicyUserInfoResponse[] response = MessageFinder.MsgComponent.GetUsersToStubForVaultBox();
                // A null or empty answer fails the run and leaves the saved state untouched.
                if (response == null || response.Length == 0)
                {
                    m_logger.Error("Data center reported no stubbing policies for this vault box");
                    return TaskStatus.CompletionStatus.Failed;
                }

                // Sorted by policy id, so a resumed pass skips the policies below the saved one.
                var policies = new List<StubbingPolicyUserInfoResponseComparable>(response.Length);
                foreach (StubbingPolicyUserInfoResponse policy in response)
                {
                    policies.Add(new StubbingPolicyUserInfoResponseComparable(policy));
                }
                policies.Sort();

                // LoadState also restores m_cycle, m_policyID, m_nextSpinCycleTime and RetryCount;
                // the scan state it returns belongs to the saved m_policyID.
                IMailScanSessionState scanState = LoadState();
                // The cycle switches only on a fresh pass with no policy in progress, so an
                // interrupted stub pass still finishes as a stub pass after the spin time has
                // passed.
                if (m_policyID == POLICY_ID_NULL && m_cycle == ScanCycle.Stub && DateTime.Now >= m_nextSpinCycleTime)
                {
                    m_cycle = ScanCycle.Spin;
                }

                var providerManager = Context.Components.synchronizationComponent.ProviderManager;
                using (var provider = (IMailScanProvider)providerManager.GetProvider(Parameters.MailScanProviderID))
                {
                    if (provider == null)
                    {
                        m_logger.Error("Could not retrieve Mail Scan Provider for the task");
                        return TaskStatus.CompletionStatus.Failed;
                    }

                    foreach (StubbingPolicyUserInfoResponseComparable policy in policies)
                    {
                        int policyID = policy.StubbingPolicyUserInfoResponse.policyID;
                        // Example: with saved id 7 and policies 3, 7 and 12, policy 3 is skipped,
                        // policy 7 resumes with the saved scan state and policy 12 starts fresh.
                        // With POLICY_ID_NULL all three are visited.
                        if (policyID < m_policyID)
                        {
                            continue;
                        }
                        // Only the policy the saved state names continues its scan session.
                        IMailScanSessionState policyScanState = policyID == m_policyID ? scanState : null;
                        m_policyID = policyID;
                        // Saving before the scan records which policy is in progress, so an
                        // interruption mid-scan resumes at this policy.
                        SaveState(policyScanState);

                        TaskStatus.CompletionStatus status = m_cycle == ScanCycle.Spin
                            ? ApplySpinCycle(provider, policy.StubbingPolicyUserInfoResponse, policyScanState)
                            : ApplyStubbingPolicy(provider, policy, policyScanState);
                        // Pending (unfinished scan) or Failed ends the run here and leaves
                        // m_policyID saved, so the next run picks up the same policy.
                        if (status != TaskStatus.CompletionStatus.Success)
                        {
                            m_logger.Info("Exiting Stubbing Task. Status= " + status);
                            return status;
                        }
                    }
                }

                // The pass is over: a spin cycle schedules the next one, and the next pass starts
                // from the first policy after the cycle delay.
                if (m_cycle == ScanCycle.Spin)
                {
                    m_cycle = ScanCycle.Stub;
                    m_nextSpinCycleTime = DateTime.Now.AddDays(Parameters.SpinCycleIntervalDays);
                }
                m_policyID = POLICY_ID_NULL;
                SaveState(null);
                TaskRerunDelayMinutes = Parameters.NextCycleDelayMinutes;

                m_logger.Info("Stubbing pass finished, next pass in " + TaskRerunDelayMinutes + " minutes");
                return TaskStatus.CompletionStatus.Pending;
            }
            catch (DatacenterAccessException ex)
            {
                // Data center errors count as transient: the run returns Pending with the short
                // delay, and the state stays as last saved.
                TaskRerunDelayMinutes = Parameters.NextRunDelayMinutes;
                m_logger.Error(string.Format("Error communicating with the datacenter, backing off for {0} minutes", TaskRerunDelayMinutes), ex);
                return TaskStatus.CompletionStatus.Pending;
            }
            catch (Exception ex)
            {
                m_logger.Error("Stubbing Task Run failed.", ex);
                return TaskStatus.CompletionStatus.Failed;
            }
        }

        /// <summary>
        /// Returns Success when the scan finishes and Pending when ScanMail stops short of
        /// Finished. Any exception except DatacenterAccessException returns Failed; that one is
        /// rethrown to the back-off handler in Run.
        /// </summary>
        private TaskStatus.CompletionStatus ApplyStubbingPolicy(IMailScanProvider provider, StubbingPolicyUserInfoResponseComparable policy, IMailScanSessionState scanSessionState)
        {
            StubbingPolicyUserInfoResponse info = policy.StubbingPolicyUserInfoResponse;
            string message = string.Format("{0} stubbing of mail older than {1} days for policy '{2}' at {3:T} on {3:d}",
                scanSessionState == null ? "Starting" : "Continuing", info.ageThreshold, info.policyName, DateTime.Now);
            m_logger.Info(message);
            m_audit.Info(message);

            // ProcessBatch reads its thresholds from this field, and the finally clears it on
            // every exit path.
            m_currentPolicy = info;
            try
            {
                var cfg = (IStubbingScanSessionConfig)provider.CreateSessionConfig();
                cfg.SetUsers(policy.GetPolicyUsers());
                // Steps back from the age threshold, ScanIntervalDays at a time.
                cfg.StartTimeUtc = DateTime.UtcNow.AddDays(-info.ageThreshold);
                cfg.IterationInterval = TimeSpan.FromDays(Parameters.ScanIntervalDays);
                cfg.MaxIterations = Parameters.ScanMaxIterations;
                // Narrows the scan to standard messages with attachments, the only ones
                // ProcessBatch can stub.
                cfg.SearchOnlyMailWithAttachments = true;
                cfg.SearchOnlyStandardMessageClass = true;
                cfg.IncludeDeletedItemsFolder = Parameters.ScanDeletedItems;

                using (IMailScanSession<MailScanItem> session = provider.StartMailScan(cfg))
                {
                    SetMailServerAttribute(session);
                    // Only a resumed policy restores the saved scan position; a fresh one starts
                    // from StartTimeUtc.
                    if (scanSessionState != null)
                    {
                        session.LoadSessionState(scanSessionState);
                    }

                    if (ScanMail(session, MESSAGE_BATCH_SIZE) != ScanState.Finished)
                    {
                        return TaskStatus.CompletionStatus.Pending;
                    }
                    // Stats are dumped and cleared only on completion or failure; a Pending exit
                    // leaves them uncleared.
                    DumpStats(info, MailScanStatus.Completed);
                    return TaskStatus.CompletionStatus.Success;
                }
            }
            catch (DatacenterAccessException)
            {
                throw;
            }
            catch (Exception ex)
            {
                m_logger.Error("Stubbing scan failed", ex);
                DumpStats(info, MailScanStatus.Failure);
                return TaskStatus.CompletionStatus.Failed;
            }
            finally
            {
                m_currentPolicy = null;
            }
        }

        /// <summary>
        /// The SpinCycleStatus starts from the saved scan state and writes each state that
        /// DeletedMessagesTask saves back into this task's StubbingTaskState. Run handles the
        /// returned status the same way as a stub cycle's status.
        /// </summary>
        private TaskStatus.CompletionStatus ApplySpinCycle(IMailScanProvider provider, StubbingPolicyUserInfoResponse policy, IMailScanSessionState scanSessionState)
        {
            m_audit.Info(string.Format("Spin cycle for policy '{0}' at {1:T} on {1:d}", policy.policyName, DateTime.Now));
            using (var spin = new DeletedMessagesTask { Status = new SpinCycleStatus(this, scanSessionState), Provider = provider, MessageComponent = MessageFinder.MsgComponent })
            {
                return spin.ApplyPolicy(policy);
            }
        }

        /// <summary>
        /// Sorts out the messages that are kept local, not stubbable, already stubbed or without
        /// attachments to stub, asks the data center for the rest, stubs the attachments of those
        /// it holds and writes those it lacks to the vault box for import.
        /// </summary>
        protected override void ProcessBatch(IMailScanSession<MailScanItem> session, MailScanUser user, List<MailScanItem> messages)
        {
            // Thresholds come from m_currentPolicy, which ApplyStubbingPolicy sets before the scan
            // starts.
            int attachThreshold = m_currentPolicy.attachmentSizeThreshold;
            int embeddedThreshold = m_currentPolicy.inlineSizeThreshold;
            // The four lists are filled in step, so index i in each refers to the same message;
            // the data center results are read by the same index.
            var items = new List<MailScanItem>(messages.Count);
            var stubbables = new List<IMailMessageStubbable>(messages.Count);
            var hashes = new List<StubbableMessageHashCriteria>(messages.Count);
            var constraints = new List<MessageMatchConstraints>(messages.Count);
            try
            {
                foreach (MailScanItem item in messages)
                {
                    // Counted before any skip, so the total includes skipped and failed messages.
                    CurrentStats.TotalMessagesProcessed++;
                    try
                    {
                        var stubbable = (IMailMessageStubbable)item.Message.GetService(typeof(IMailMessageStubbable));
                        if (stubbable == null || !stubbable.IsStubbableMessageType)
                        {
                            CurrentStats.MessagesSkippedWrongType++;
                            continue;
                        }
                        if (stubbable.KeepLocal)
                        {
                            CurrentStats.MessagesSkippedUserKeptLocal++;
                            continue;
                        }
                        // Already stubbed messages are skipped without touching any counter.
                        if (stubbable.StubbingStatus == StubStatus.STUBBED)
                        {
                            continue;
                        }

                        // The same hash criteria object is later passed to StubAttachments for the
                        // messages the data center holds.
                        StubbableMessageHashCriteria hash = stubbable.CalculateStubbableHashes(attachThreshold, embeddedThreshold, true);
                        // A message with nothing to stub is dropped. An unsupported attachment
                        // type is counted ahead of undersized attachments, and a message with
                        // neither is dropped uncounted.
                        if (!hash.HasStubbableAttachments)
                        {
                            if (hash.HasUnspportedAttachmentTypes)
                            {
                                CurrentStats.MessagesSkippedUnsupportedAttachments++;
                            }
                            else if (hash.HasUndersizedAttachments)
                            {
                                CurrentStats.MessagesSkippedAttchementsSmaller++;
                            }
                            continue;
                        }

                        constraints.Add(CreateMessageConstraints(item, hash));
                        items.Add(item);
                        stubbables.Add(stubbable);
                        hashes.Add(hash);
                    }
                    catch (Exception ex)
                    {
                        // A failure counts one error and leaves this message out of all four
                        // lists, so they stay aligned.
                        CurrentStats.Errors++;
                        m_logger.Error(string.Format("Failed to compute hashes for message {0}. Continuing with next message.", MsgInfo(item.Message)), ex);
                    }
                }

                // No data center call is made when nothing in the batch qualifies.
                if (constraints.Count == 0)
                {
                    return;
                }

                MessageMatchResponse[] results = MessageFinder.ResolveMessages(constraints, VaultBoxInfo, MessageSource.Stubbing, MessageStoreMatches.StoreAlways);
                for (int i = 0; i < items.Count; i++)
                {
                    MessageImportStatus status = results[i].MatchStatusGet();
                    m_logger.Debug(string.Format("{0}: datacenter status {1}", MsgInfo(items[i].Message), status));
                    // Found or PresentForSpecifiedUsers means the data center holds a copy, so the
                    // attachments are stubbed against its partition and storage ids. Statuses
                    // accepted by NeedToImport send the message to the vault box, and any other
                    // status leaves it as it is.
                    if (status == MessageImportStatus.Found || status == MessageImportStatus.PresentForSpecifiedUsers)
                    {
                        StubMessage(stubbables[i], results[i], hashes[i], attachThreshold, embeddedThreshold);
                    }
                    else if (NeedToImport(status))
                    {
                        ImportMessage(items[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                m_logger.Error("Unexpected error stubbing messages, skipping current batch", ex);
                // Adds an error for every message queued for the data center, including any
                // already stubbed or imported before the failure.
                CurrentStats.Errors += constraints.Count;
            }
        }

        /// <summary>
        /// StubAttachments returns the sizes of the attachments it stubbed, and an empty list
        /// leaves the stats unchanged. Example: sizes 2000 and 5000 add one message, two
        /// attachments and 7000 to the size total.
        /// </summary>
        private void StubMessage(IMailMessageStubbable message, MessageMatchResponse match, StubbableMessageHashCriteria hashes, int attachThreshold, int embeddedThreshold)
        {
            try
            {
                IList<long> sizes = message.StubAttachments(match.partitionID, match.storageID, attachThreshold, embeddedThreshold,
                    MessageFinder.MsgComponent.MessageServerAuthority, hashes);
                if (sizes.Count == 0)
                {
                    return;
                }
                CurrentStats.MessagesStubbed++;
                CurrentStats.AttachmentsStubbed += sizes.Count;
                foreach (long size in sizes)
                {
                    CurrentStats.StubbedAttachmentSize += size;
                }
            }
            catch (Exception ex)
            {
                CurrentStats.Errors++;
                m_logger.Error(string.Format("Failed to stub message {0}. Continuing with next message.", MsgInfo(message)), ex);
            }
        }

        /// <summary>
        /// Copies the message into the vault box; a failure counts one error and the batch
        /// continues.
        /// </summary>
        private void ImportMessage(MailScanItem item)
        {
            using (var replMessage = new HarvesterReplicationMessage(item, VaultBoxInfo, MailServerAttribute))
            {
                try
                {
                    replMessage.ProcessMessage(StoreDriverParms);
                    CurrentStats.MessagesImported++;
                }
                catch (Exception ex)
                {
                    CurrentStats.Errors++;
                    m_logger.Error(string.Format("Failed to copy message {0} to the VaultBox. Continuing with next message.", MsgInfo(item.Message)), ex);
                }
            }
        }

        /// <summary>
        /// Writes the policy's audit summary and one CSV-style line per user, then clears the stats
        /// so the next policy starts from zero.
        /// </summary>
        private void DumpStats(StubbingPolicyUserInfoResponse policy, MailScanStatus status)
        {
            IList<StubbingStats> list = GetTaskStats();
            var totals = new StubbingStats();
            // The totals add up the stats of every user for the summary line; the lines per user
            // follow the column order of the header below.
            list.ForEach(totals.Add);
            m_audit.Info(string.Format("Stubbing for policy '{0}' {1} at {2:T} on {2:d}: {3:counts}", policy.policyName, MailScanStats.InterpretScanStatus(status), DateTime.Now, totals));
            m_audit.Info("User,Status,Messages Processed,Messages Stubbed,Attachments Stubbed,Messages Imported,Errors");
            foreach (StubbingStats stat in list)
            {
                m_audit.Info(string.Format("\"{0}\",{1},{2},{3},{4},{5},{6}", stat.Name, stat.Status, stat.TotalMessagesProcessed, stat.MessagesStubbed, stat.AttachmentsStubbed, stat.MessagesImported, stat.Errors));
            }
            m_audit.Info("----------------------------------------------");

            ClearTaskStats();
        }

        #region Serialization of Session State

        /// <summary>
        /// A missing state, or one of another type, starts a stub cycle from the first policy.
        /// </summary>
        private IMailScanSessionState LoadState()
        {
            StubbingTaskState state = (Status.HasState() ? Status.GetState() as StubbingTaskState : null) ?? new StubbingTaskState();
            m_cycle = state.Cycle;
            m_policyID = state.PolicyID;
            m_nextSpinCycleTime = state.NextSpinCycleTime;
            // RetryCount is held by the base class and travels inside the same state.
            RetryCount = state.RetryCount;
            return state.ScanSessionState;
        }

        protected override void SaveState(IMailScanSessionState scanState)
        {
            // Each save builds a new state from the current fields, so m_cycle, m_policyID and
            // m_nextSpinCycleTime must be set before calling.
            Status.SetState(new StubbingTaskState(m_cycle, m_policyID, scanState, m_nextSpinCycleTime, RetryCount));
        }

        /// <summary>
        /// The status the spin cycle's DeletedMessagesTask keeps its scan session state in: each
        /// state it saves is kept in the stubbing task's own state.
        /// </summary>
        private class SpinCycleStatus : ITaskStatus
        {
            private readonly StubbingTask m_task;
            private ICloneable m_state;

            public SpinCycleStatus(StubbingTask task, IMailScanSessionState state)
            {
                m_task = task;
                // The cast requires the scan state to implement ICloneable; null passes through,
                // and HasState then reports false.
                m_state = (ICloneable)state;
            }

            public bool StopSignalled()
            {
                // Stop requests for the stubbing task reach the spin cycle through here.
                return m_task.Status.StopSignalled();
            }

            public void SetState(ICloneable value)
            {
                m_state = value;
                // The state is kept here for GetState and also persisted straight away, so an
                // interrupted spin cycle resumes from it.
                m_task.SaveState((IMailScanSessionState)value);
            }

            public ICloneable GetState()
            {
                return m_state;
            }

            public bool HasState()
            {
                return m_state != null;
            }
        }

        #endregion
    }

    /// <summary>
    /// Settings for StubbingTask; each field holds the default below until it is set.
    /// </summary>
    [Serializable]
    public class StubbingTaskParameters : HarvesterTaskParameters
    {
        //magic constants
        private const int DEFAULT_SCAN_INTERVAL = 90; //90 days for search of user data;
        private const int DEFAULT_MAX_ITERATIONS = 8; // 8 batch size 

        /// <summary>
        /// Public so the default constructor of StubbingTaskState can schedule the first spin
        /// cycle.
        /// </summary>
        public const int DEFAULT_SPIN_CYCLE_INTERVAL_DAYS = 60;
        const int NEXT_CYCLE_DELAY_MINUTES = 1440; //spin cycle delay 1 day

        int m_scanIntervalDays = DEFAULT_SCAN_INTERVAL;
        int m_scanMaxIterations = DEFAULT_MAX_ITERATIONS;
        int m_spinCycleIntervalDays = DEFAULT_SPIN_CYCLE_INTERVAL_DAYS;
        int m_nextCycleDelayMinutes = NEXT_CYCLE_DELAY_MINUTES;

        #region properities
        public int ScanIntervalDays
        {
            get { return m_scanIntervalDays; }
            set { m_scanIntervalDays = value; }
        }

        public int ScanMaxIterations
        {
            get { return m_scanMaxIterations; }
            set { m_scanMaxIterations = value; }
        }

        public int SpinCycleIntervalDays
        {
            get { return m_spinCycleIntervalDays; }
            set { m_spinCycleIntervalDays = value; }
        }

        public int NextCycleDelayMinutes
        {
            get { return m_nextCycleDelayMinutes; }
            set { m_nextCycleDelayMinutes = value; }
        }

        //hidden properties
        bool m_scanDeletedItems;
        /// <summary>
        /// Feeds IncludeDeletedItemsFolder of the stub scan; false unless set.
        /// </summary>
        public bool ScanDeletedItems
        {
            get { return m_scanDeletedItems; }
            set { m_scanDeletedItems = value; }
        }
        #endregion properities
    }


    /// <summary>
    /// What StubbingTask keeps in its task status: the cycle, the policy in progress and the next
    /// spin time, on top of the base scan state and retry count.
    /// </summary>
    [Serializable]
    public class StubbingTaskState : MailScanTaskState
    {
        int m_policyID;
        ScanCycle m_cycle;
        DateTime m_nextSpinCycleTime;

        /// <summary>
        /// The lastSpinCycleTime argument is stored as the next spin cycle time; SaveState passes
        /// m_nextSpinCycleTime.
        /// </summary>
        public StubbingTaskState(ScanCycle cycle, int policyID, IMailScanSessionState scanState, DateTime lastSpinCycleTime, int retryCount)
            : base(scanState, retryCount)
        {
            this.m_cycle = cycle;
            this.m_policyID = policyID;
            this.m_nextSpinCycleTime = lastSpinCycleTime;
        }

        /// <summary>
        /// Fresh state: stub cycle, no policy in progress, and the first spin cycle one default
        /// interval from now.
        /// </summary>
        public StubbingTaskState()
            : base(null, 0)
        {
            m_cycle = ScanCycle.Stub;
            m_policyID = StubbingTask.POLICY_ID_NULL;
            m_nextSpinCycleTime = DateTime.Now.AddDays(StubbingTaskParameters.DEFAULT_SPIN_CYCLE_INTERVAL_DAYS);
        }

        public ScanCycle Cycle
        {
            get { return m_cycle; }
            set { m_cycle = value; }
        }

        public int PolicyID
        {
            get { return m_policyID; }
            set { m_policyID = value; }
        }

        public DateTime NextSpinCycleTime
        {
            get { return m_nextSpinCycleTime; }
            set { m_nextSpinCycleTime = value; }
        }

        public override object Clone()
        {
            // CloneScanSessionState copies the scan state of the base class for the new instance.
            return new StubbingTaskState(this.Cycle, this.PolicyID, CloneScanSessionState(), this.NextSpinCycleTime, this.RetryCount);
        }
    }
}
