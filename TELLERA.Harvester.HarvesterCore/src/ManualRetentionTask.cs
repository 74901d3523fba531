/*
 * Runs a repeating manual retention pass over users' mailboxes. It fetches each user's folder
 * policies from the data center and scans that user's mailbox through a mail scan provider.
 * Messages in a policy folder and within the policy's retention window are either imported to
 * VaultBox or sent as classification requests and then tagged on the message. Run walks the sorted
 * users, and ApplyPolicy wraps each user's scan with SaveState calls so that an unfinished scan
 * resumes the same user and session state on the next run. Each batch given to ProcessBatch goes
 * through FilterAvailableMessage and ShouldTag, then a local cache lookup, then SendMessages and
 * TagMessages; stubbed messages go to TagStubbedMessages instead. m_currentManualClassification is
 * set only while a user's scan runs, and m_partialRunCount with m_lastScanTime decide between full
 * and modified-since scans.
 */
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Datacenter.Legacy.MessageService;

namespace TELLERA.Harvester.HarvesterCore
{
    using System;
    using System.Collections.Generic;
    using TELLERA.Components.Synchronization;
    using TELLERA.Components.Synchronization.Mailbox;
    using TELLERA.Components.MessageService;
    using TELLERA.Components.WebServices;
    using TELLERA.Harvester.HarvesterCore.MessageMatch;
    using TELLERA.Utils.Collections;

    /// <summary>
    /// The persisted ManualRetentionTaskState carries six values between runs: the user in
    /// progress, the partial-run count, the last scan time, the scan session state, the retry count
    /// and the forced-full flag.
    /// </summary>
    public class ManualRetentionTask : MailScanTask<ManualRetentionTaskParameters, MailScanItem, ManualRetentionStats>
    {
        /// <summary>
        /// Batch size passed to ScanMail for every user's scan.
        /// </summary>
        private const int MESSAGE_BATCH_SIZE = 100;
        /// <summary>
        /// Sentinel user ID for "no user scan in progress". It is saved when a cycle completes or a
        /// user's scan ends without Pending, and a saved ID outside the current user range is
        /// mapped to it.
        /// </summary>
        internal const int CURRENT_ID_NULL = -1;

        /// <summary>
        /// User policy set being scanned. It is non-null only inside ApplyPolicy, and SaveState,
        /// FilterAvailableMessage, GetTags and the request builders all read it assuming a scan is
        /// running.
        /// </summary>
        private ManualClassificationUserResponse m_currentManualClassification;
        /// <summary>
        /// Successful cycles since the last full scan. A value above zero makes the session config
        /// add a modified-time filter.
        /// </summary>
        private int m_partialRunCount;
        /// <summary>
        /// Loaded from the saved ForceFullFolderScan flag and cleared only after a successful
        /// cycle, so a requested full scan stays requested until a cycle completes.
        /// </summary>
        private bool m_forceFull;

        //initially set to value to ensure next run is a full run
        private DateTime m_lastScanTime = DateTime.MinValue;

        public ManualRetentionTask(TaskDesc desc, TaskContext context, ITaskStatus status)
         : base(desc, context, status)
        {
        }

        /// <summary>
        /// Returns Pending both when the whole cycle completes and when a user's scan is
        /// unfinished. It returns Failed when the policy list is null, the provider is missing, or
        /// a scan fails.
        /// </summary>
        public override TaskStatus.CompletionStatus Run()
        {
            m_logger.Info("Starting Manual Retention Task.");

            var ctxComponents = Context.Components;
            var providerManager = ctxComponents.synchronizationComponent.ProviderManager;

            // Captured before any work; after a full cycle it becomes m_lastScanTime, so the next
            // partial scans also cover mail modified while this cycle ran.
            DateTime intervalStart = DateTime.UtcNow;

            try
            {
                MessageFinder.TrimLocalDB();

                //get the response from the data center
                IMessageComponent msgComponent = MessageFinder.MsgComponent;
                ManualClassificationUserResponse[] tagingPolicies = msgComponent.GetManualClassificationPolicies();

                // A null list is a failure with no rerun delay set, unlike the empty list below,
                // which stays Pending and waits NextCycleDelayMinutes.
                if (tagingPolicies == null)
                {
                    m_logger.Error("Data center returned null list of manual policies");
                    var code = TaskStatus.CompletionStatus.Failed;

                    m_logger.Info("Exiting Manual Retention Task. Status= " + code);
                    return code;
                }

                if (tagingPolicies.Length == 0)
                {
                    m_logger.Error("Data center reported no manual policies. Exiting");
                    TaskRerunDelayMinutes = Parameters.NextCycleDelayMinutes;

                    var pending = TaskStatus.CompletionStatus.Pending;

                    m_logger.Info("Exiting Manual Retention Task. Status= " + pending);
                    return pending;
                }

                // The range check in ProcessManualRetentionTaskState and the skip test in the loop
                // both compare userIDs with the saved one. Both treat the sorted array as
                // ascending by userID.
                Array.Sort(tagingPolicies);

                ManualRetentionTaskState state = LoadState(tagingPolicies);
                // CurrentId -1 means a fresh cycle: the last cycle finished or failed, or no
                // usable state was found. Only then are Submitted entries purged from the local
                // cache.
                if (state.CurrentId == CURRENT_ID_NULL)
                {
                    MessageFinder.PurgeSubmitted();
                }

                TaskStatus.CompletionStatus status = TaskStatus.CompletionStatus.Success;

                using(var mailScanProvider = (IMailScanProvider)providerManager.GetProvider(Parameters.MailScanProviderID))
                {
                    if (mailScanProvider == null)
                    {
                        m_logger.Error("Could not retrieve Mail Scan Provider for the task");
                        return TaskStatus.CompletionStatus.Failed;
                    }

                    foreach (ManualClassificationUserResponse userReponse in tagingPolicies)
                    {
                        m_logger.Debug(string.Format("Applying policy: {0}  User id {1}  System Id {2}", userReponse.policies, userReponse.userID, userReponse.systemID));
                        IMailScanSessionState scanSessionState = null;
                        // Example: with saved CurrentId 7 and users 3, 7 and 12, user 3 is skipped
                        // as done, user 7 resumes from the saved session state, and user 12 starts
                        // with null session state. With CurrentId -1, every user whose userID is
                        // -1 or more starts fresh.
                        if (userReponse.userID >= state.CurrentId)
                        {

                            if (userReponse.userID == state.CurrentId)
                            {
                                scanSessionState = state.ScanSessionState;
                            }

                            // Any non-Success result stops the loop. Pending leaves this user's
                            // state saved for the next run, with no rerun delay set here; Failed
                            // ends the cycle early.
                            status = ApplyPolicy(userReponse, mailScanProvider, scanSessionState);
                            if (status != TaskStatus.CompletionStatus.Success)
                                break;

                            
                        }
                    }    
                }


                if (status == TaskStatus.CompletionStatus.Success)
                {
                    //scan succeeded next run will be after a delay  
                    TaskRerunDelayMinutes = Parameters.NextCycleDelayMinutes;
                    // This is set only when the value is MinValue, which holds after a full-scan
                    // reset. Partial cycles keep the start time of the last full cycle, so each
                    // partial scan searches from that point.
                    if (m_lastScanTime == DateTime.MinValue)
                    {
                        m_lastScanTime = intervalStart;
                    }
                    // Worked example with MaxPartialScansBetweenFullScans 3: a full cycle leaves
                    // the count at 1. Runs at counts 1, 2 and 3 are partial, and at count 4 the
                    // next run is full again.
                    ++m_partialRunCount;
                    m_forceFull = false;
                    // A completed cycle is reported as Pending so the task runs again after
                    // NextCycleDelayMinutes.
                    status = TaskStatus.CompletionStatus.Pending;
                    // No user is current after ApplyPolicy, so this save records CURRENT_ID_NULL
                    // along with the new count, the scan time and the cleared forced-full flag.
                    ManualRetentionTaskState st = (ManualRetentionTaskState) Status.GetState();
                    if (st != null)
                    {
                        SaveState(st.ScanSessionState);
                    }
                }


                m_logger.Info("Exiting Manual Retention Task. Status= " + status);
                return status;
            }
            catch (DatacenterAccessException ex)
            {
                TaskRerunDelayMinutes = Parameters.NextRunDelayMinutes;
                m_logger.Error(string.Format("Error communicating with the datacenter, backing off for {0} minutes", TaskRerunDelayMinutes), ex);

                return TaskStatus.CompletionStatus.Pending;
            }
            catch (Exception ex)
            {
                m_logger.Error(" Manual Retention Task Run failed.", ex);
                return TaskStatus.CompletionStatus.Failed;
            }
        }

        /// <summary>
        /// The user ID comes from m_currentManualClassification. A call made during a user's scan
        /// records that user, and any other call records CURRENT_ID_NULL.
        /// </summary>
        protected override void SaveState(IMailScanSessionState scanState)
        {
            int currentId = m_currentManualClassification == null ? CURRENT_ID_NULL : m_currentManualClassification.userID;
            Status.SetState(new ManualRetentionTaskState(currentId, m_partialRunCount, m_lastScanTime, scanState, RetryCount, m_forceFull));
        }
        
        /// <summary>
        /// A HasState whose GetState is null is logged and treated like no state, which restarts
        /// the cycle from the first user. RetryCount and the forced-full flag are copied into the
        /// task from the normalised result.
        /// </summary>
        private ManualRetentionTaskState LoadState(ManualClassificationUserResponse[] policies)
        {
            bool hasState = Status.HasState();
            ManualRetentionTaskState statusState = null;
            if (hasState)
            {
                statusState = (ManualRetentionTaskState)Status.GetState();
                if (statusState == null)
                {
                    m_logger.Error("Manual Retention task state corrupted. Discarding state and executing policies from the beginning.");
                }
            }
         
            ManualRetentionTaskState state = ProcessManualRetentionTaskState(statusState, policies, Parameters);
            RetryCount = state.RetryCount;
            m_forceFull = state.ForceFullFolderScan;
            return state;
        }

        /// <summary>
        /// Normalises a loaded state against the current policy list and chooses a full or partial
        /// scan. It also sets m_partialRunCount and m_lastScanTime as a side effect, not only in
        /// the returned state.
        /// </summary>
        public ManualRetentionTaskState ProcessManualRetentionTaskState(ManualRetentionTaskState oldState, ManualClassificationUserResponse[] policies, ManualRetentionTaskParameters stparms)
        {
            if (oldState == null)
            {
                oldState = new ManualRetentionTaskState(CURRENT_ID_NULL, 0, DateTime.MinValue, null, 0 , false);
            }
            int currentId = oldState.CurrentId;
            // A saved user outside the first-to-last userID range resets the cycle. An ID inside
            // the range but absent from the list is kept; Run then starts at the next higher
            // userID with no session to resume.
            if (policies.Length == 0 || currentId < policies[0].userID || currentId > policies[policies.Length-1].userID)
            {
                currentId = CURRENT_ID_NULL;
            }

            int partialRunCount = oldState.PartialScanCount;
            DateTime lastScanTime = oldState.LastScanTime;

            // On the first run the count is 0, so the partial branch is taken. With a count of 0
            // and a MinValue scan time, though, the session config adds no modified filter and
            // uses the widest interval, so the run scans like a full one.
            if (partialRunCount > Parameters.MaxPartialScansBetweenFullScans || oldState.ForceFullFolderScan || Parameters.AlwaysDoFullScan)
            {
                m_logger.Debug("Doing a full scan");
                m_partialRunCount = partialRunCount = 0;
                m_lastScanTime = lastScanTime = DateTime.MinValue;
            }
            else
            {
                m_logger.Debug("Doing a partial scan of mail since: " + oldState.LastScanTime);
                m_partialRunCount = oldState.PartialScanCount;
                m_lastScanTime = oldState.LastScanTime;
            }

            // The forced-full flag passes through unchanged; Run clears it only after a successful
            // cycle.
            return new ManualRetentionTaskState(currentId, partialRunCount, lastScanTime, oldState.ScanSessionState, oldState.RetryCount, oldState.ForceFullFolderScan);
        }

        /// <summary>
        /// Writes one user's audit summary from the stats gathered since the last clear: totals,
        /// then one CSV line per entry. It then clears the stats so the next user starts empty. The
        /// folder count is the number of policy entries for the user.
        /// </summary>
        private void DumpStats(ManualClassificationUserResponse policy, MailScanStatus status)
        {
            IList<ManualRetentionStats> list = GetTaskStats();
            int foldersScanned = policy.policies.Length;
            ManualRetentionStats totals = new ManualRetentionStats();
            list.ForEach(totals.Add);
            m_audit.Info(string.Format("Manual classification scan for user {0} {1} at {2:T} on {2:d}", policy.systemID, MailScanStats.InterpretScanStatus(status), DateTime.Now));
            m_audit.Info(string.Format("Processed {0:N0} folders. {1:counts}", foldersScanned, totals));
            m_audit.Info("User,Status,Messages Tagged,Messages Imported,Errors");
            foreach (ManualRetentionStats stat in list)
            {
                m_audit.Info(string.Format("\"{0}\",{1},{2},{3},{4}", stat.Name, stat.Status, stat.MessagesTagged, stat.MessagesImported, stat.Errors));
            }
            m_audit.Info("----------------------------------------------");

            ClearTaskStats();
        }

        /// <summary>
        /// Saving before the scan means that if the run stops mid-scan, the stored state names this
        /// user and the session state the scan started from.
        /// </summary>
        private TaskStatus.CompletionStatus ApplyPolicy(ManualClassificationUserResponse policy, IMailScanProvider provider, IMailScanSessionState scanSessionState)
        {
            TaskStatus.CompletionStatus rval = TaskStatus.CompletionStatus.Failed;
            // Saves the state as the new user's scan begins, so the record names this user together
            // with the incoming session state.
            m_currentManualClassification = policy;
            SaveState(scanSessionState);

            try
            {
                rval = ApplyManualRetentionPolicy(provider, scanSessionState, policy);
            }
            finally
            {
                // Cleared in finally so an exception cannot leave the user current; later
                // SaveState calls then record CURRENT_ID_NULL.
                m_currentManualClassification = null;
            }
            // For Success or Failed, the stored state becomes CURRENT_ID_NULL with no session, so
            // it stops pointing at this user. For Pending, the state saved for this user stays.
            if (rval != TaskStatus.CompletionStatus.Pending)
            {
                SaveState(null);
            }

            return rval;
        }

        /// <summary>
        /// The session config reads m_currentManualClassification, which is the same object as
        /// policy when called from ApplyPolicy.
        /// </summary>
        private TaskStatus.CompletionStatus ApplyManualRetentionPolicy(IMailScanProvider provider, IMailScanSessionState scanSessionState, ManualClassificationUserResponse policy)
        {
            string message = string.Format("{0} mailbox scan for manual retention policy '{1}' at {2:T} on {2:d}",
                                           scanSessionState == null ? "Starting" : "Continuing", policy, DateTime.Now);

            m_logger.Info(message);
            m_audit.Info(message);


            try
            {
                IStubbingScanSessionConfig cfg = CreateManualRetentionSessionConfig(provider, m_currentManualClassification);

                using (IMailScanSession<MailScanItem> session = provider.StartMailScan(cfg))
                {
                    SetMailServerAttribute(session);

                    // Only a resumed scan loads saved state; a new user's scan uses the session as
                    // created.
                    if (scanSessionState != null)
                    {
                        session.LoadSessionState(scanSessionState);
                    }

                    var mailboxService = (IMailScanMailboxService) session.GetService(typeof (IMailScanMailboxService));
                    // A session without the mailbox service fails this user, which ends the cycle
                    // in Run.
                    if (mailboxService == null)
                    {
                        m_logger.Error("IMailScanMailboxService not supported on session.");
                        return TaskStatus.CompletionStatus.Failed;
                    }

                    ScanState scanState = ScanMail(session, MESSAGE_BATCH_SIZE);

                    if (m_logger.IsDebugEnabled)
                    {
                        m_logger.Debug(
                            string.Format("ScanMail returned {0} for user '{1}'", scanState, policy.systemID));
                    }

                    // Any result other than Finished makes this a Pending user to continue next
                    // run. No audit summary is written until the scan finishes or fails.
                    if (scanState != ScanState.Finished)
                    {
                        return TaskStatus.CompletionStatus.Pending;
                    }


                    DumpStats(policy, MailScanStatus.Completed);

                    return TaskStatus.CompletionStatus.Success;
                }
            }
            catch (DatacenterAccessException)
            {
                // Rethrown so Run backs off instead of treating the error as a scan failure.
                throw;
            }
            catch (Exception ex)
            {
                // Other errors write a Failure audit summary and return Failed.
                m_logger.Error("Manutal Retention scan failed", ex);
                DumpStats(policy, MailScanStatus.Failure);

                return TaskStatus.CompletionStatus.Failed;
            }
        }

        /// <summary>
        /// Gives the shorter of two spans: the time since intervalStart, and the longest retainDays
        /// among the policies. Example: with policies of 30 and 90 days and intervalStart 2 days
        /// ago, the result is 2 days; with intervalStart MinValue the elapsed span is huge, so 90
        /// days wins.
        /// </summary>
        private TimeSpan CalculateInterval(DateTime intervalStart, ManualClassificationPolicyResponse[] policies)
        {
            TimeSpan result;
            // Used only when the computed interval is negative.
            TimeSpan halfHour = new TimeSpan(0,0,30,0);

            TimeSpan sinceLastScanInterval = DateTime.UtcNow - intervalStart.ToUniversalTime();

            // Starting at MinValue means an empty policy array leaves MinValue as the result,
            // which is negative and turns into the half-hour fallback.
            TimeSpan maxPolicyInterval = TimeSpan.MinValue;
            TimeSpan policyInterval;
            foreach (ManualClassificationPolicyResponse policy in policies)
            {
                // Equals retainDays as a span, allowing for the gap between the two UtcNow reads.
                // AddDays throws if the date falls outside the DateTime range.
                policyInterval = DateTime.UtcNow - DateTime.UtcNow.AddDays(-policy.retainDays); 
                if (policyInterval > maxPolicyInterval)
                {
                    maxPolicyInterval = policyInterval;
                }
            }

            result = maxPolicyInterval;
            if (sinceLastScanInterval < maxPolicyInterval)
            {
                result = sinceLastScanInterval;
            }

            if (result.Ticks < 0)
            {
                result = halfHour;
            }
            return result;
        }

        private IStubbingScanSessionConfig CreateManualRetentionSessionConfig(IMailScanProvider provider, ManualClassificationUserResponse policy)
        {
            IStubbingScanSessionConfig cfg = (IStubbingScanSessionConfig)provider.CreateSessionConfig();

            cfg.SearchOnlyStandardMessageClass = true;
            cfg.IncludeDeletedItemsFolder = false;
            cfg.SetUsers(policy.GetUser());
            cfg.MaxIterations = 0;
            // After a full-scan reset this covers the longest policy retention. On partial cycles
            // it covers the time since the last full cycle began, capped at that retention.
            cfg.RetentionInterval = CalculateInterval(m_lastScanTime, policy.policies);
            m_logger.Debug("Last scan time: " + m_lastScanTime.ToUniversalTime());
            m_logger.Debug("UTC Now: " + DateTime.UtcNow);
            m_logger.Debug("Scanning with interval: " + cfg.RetentionInterval);
            // Partial cycles also filter on modification since m_lastScanTime. ModifiedInterval is
            // the longest policy retention, because CalculateInterval is given MinValue here.
            if(m_partialRunCount > 0)
            {
                cfg.SearchModifiedTime = true;
                // Hands the provider the last scan time as local time.
                cfg.ModifiedTime = m_lastScanTime.ToUniversalTime().ToLocalTime(); 
                cfg.ModifiedInterval = CalculateInterval(DateTime.MinValue, policy.policies); 
            }

            // Only folders of policies flagged createFolder are listed for creation.
            List<string> folders = new List<string>();
            foreach (ManualClassificationPolicyResponse p in policy.policies)
            {

                if (p.createFolder)
                {
                    folders.Add(p.folder);
                }
            }
            cfg.CreateFolders = folders;

            // The scanned path is lowercased and gets a trailing backslash before the prefix test.
            // So a policy folder of inbox\projects accepts Inbox\Projects and Inbox\Projects\A but
            // not Inbox\ProjectsOld. The policy side is compared as GetFolder returns it, and
            // StartsWith is case-sensitive.
            cfg.AcceptFolder = (path) =>
                {
                    if (path != null)
                    {
                        var normalizedPath = path.ToLowerInvariant() + "\\";
                        m_logger.Debug("Checking path: " + normalizedPath);
                        foreach (ManualClassificationPolicyResponse policyResponse in policy.policies)
                        {
                            m_logger.Debug("Checking policy: " + policyResponse.GetFolder());
                            var normalizedFolder = policyResponse.GetFolder() + "\\";
                            if (normalizedPath.StartsWith(normalizedFolder))
                            {
                                return true;
                            }
                        }
                    }
                    // Null paths, and paths under no policy folder, are rejected.
                    return false;
                };

            return cfg;
        }

        /// <summary>
        /// Splits one batch into three groups: messages to import, messages already stored that
        /// only need tagging, and stubbed messages. Each group is then sent. A failure on one
        /// message adds one error; an exception escaping the batch adds the whole batch size to
        /// Errors.
        /// </summary>
        protected override void ProcessBatch(IMailScanSession<MailScanItem> session, MailScanUser user, List<MailScanItem> currentBatch)
        {
            try
            {
                if (m_logger.IsDebugEnabled)
                {
                    m_logger.Debug("Analyzing messages in Message Batch.");
                }

                IList<MailScanItem> stubbedMessages;
                // Only messages accepted by ShouldTag go on. Stubbed ones are split off, and their
                // stub identity later supplies the partition and storage IDs used for tagging.
                var messageBatch = FilterAvailableMessage(currentBatch, out stubbedMessages);

                var resolvedMsgs = new List<MailScanItem>(messageBatch.Count);
                var resolvedMsgsLocalResults = new List<MessageMatchResult>(messageBatch.Count);
                var resolvedMsgConstraintsBatch = new List<MessageMatchConstraints>(messageBatch.Count);

                var messagesToImport = new List<MailScanItem>(messageBatch.Count);
                var messagesToImportLocalResults = new List<MessageMatchResult>(messageBatch.Count);
                var messagesToImportMessageConstraints = new List<MessageMatchConstraints>(messageBatch.Count);

                IList<string> uniqueIDs = GetUniqueIDs(messageBatch);
                // Results are read by position, so the i-th cache result is paired with
                // messageBatch[i]; the loop runs over the result count.
                IList<MessageMatchResult> localCacheResults = MessageFinder.FindMessagesByUniqueIds(uniqueIDs);

                for (int i = 0; i < localCacheResults.Count; ++i)
                {
                    MailScanItem scanItem = messageBatch[i];
                    IMailMessageTaggable taggableItem = (IMailMessageTaggable)scanItem.Message.GetService(typeof(IMailMessageTaggable));
                    MessageImportStatus msgImportStatus = localCacheResults[i].Status;
                    try
                    {
                        if (m_logger.IsDebugEnabled)
                        {
                            m_logger.Debug(String.Format("{0}: cached status {1}", MsgInfo(taggableItem), msgImportStatus));
                        }

                        // Submitted messages are skipped in this pass. Run purges Submitted
                        // entries only when a new cycle starts.
                        if (msgImportStatus != MessageImportStatus.Submitted)
                        {
                            MessageHashCriteria messageHash;
                            // Messages needing import get a full CalculateHash and are sent with
                            // StoreAlways. The rest get only the keys added by AddKeysToHash and
                            // are sent with StoreUpdateOnly.
                            if (NeedToImport(localCacheResults[i].Status))
                            {
                                messageHash = taggableItem.CalculateHash();
                                
                                // The three lists of each group are appended together so
                                // SendMessages can pair constraints, messages and cache results by
                                // index.
                                messagesToImportMessageConstraints.Add(CreateMessageConstraints(scanItem, messageHash));
                                messagesToImport.Add(scanItem);
                                messagesToImportLocalResults.Add(localCacheResults[i]);
                            }
                            else
                            {
                                messageHash = new ImportableMessageHashCriteria();

                                taggableItem.AddKeysToHash(messageHash);
                                resolvedMsgConstraintsBatch.Add(CreateMessageConstraints(scanItem, messageHash));
                                resolvedMsgs.Add(scanItem);
                                resolvedMsgsLocalResults.Add(localCacheResults[i]);
                            }
                            m_logger.Debug("Hash is " + messageHash);
                        }
                    }
                    catch (Exception ex)
                    {
                        CurrentStats.Errors++;
                        m_logger.Error(string.Format("Failed to retrieve message {0}. Continuing with next message.", MsgInfo(taggableItem)), ex);
                    }
                }

                if (m_logger.IsDebugEnabled)
                {
                    m_logger.Debug("Matching messages with the data center.");
                }

                SendMessages(resolvedMsgConstraintsBatch, resolvedMsgs, resolvedMsgsLocalResults, MessageStoreMatches.StoreUpdateOnly);

                SendMessages(messagesToImportMessageConstraints, messagesToImport, messagesToImportLocalResults, MessageStoreMatches.StoreAlways);

                if (stubbedMessages.Count > 0)
                {
                    // Stubbed messages are tagged after both sends. TagStubbedMessages does not
                    // catch its TagMessages failure, so the handler below then counts the whole
                    // batch as errors.
                    TagStubbedMessages(stubbedMessages);
                }

            }
            catch (Exception ex)
            {
                m_logger.Error("Unexpected error in manual retention run, skipping batch", ex);
                CurrentStats.Errors += currentBatch.Count;
            }
        }

        /// <summary>
        /// The three lists must match in length and order, because datacenterResult and the cache
        /// results are read by the same index as the messages. Requests for the group are tagged in
        /// one call at the end.
        /// </summary>
        private void SendMessages(List<MessageMatchConstraints> messageConstraintsBatch, List<MailScanItem> messagesToResolve, List<MessageMatchResult> resolvedMsgsLocalResults, MessageStoreMatches storeMatches)
        {

            if (m_logger.IsDebugEnabled)
            {
                m_logger.Debug("Sending Information to the data center: code " + storeMatches);
            }

            // An empty group makes no data center call.
            if (messageConstraintsBatch.Count < 1)
            {
                m_logger.Debug("No Information send to the data center");
                return ;
            }

            MessageMatchResponse[] datacenterResult = MessageFinder.ResolveMessages(messageConstraintsBatch.ToArray(), VaultBoxInfo, MessageSource.Import, storeMatches);

            List<MessageClassificationRequest> classificationRequests = new List<MessageClassificationRequest>(messagesToResolve.Count);
            List<MailScanItem> messagesToTag = new List<MailScanItem>(messagesToResolve.Count);

            for (int i = 0; i < messagesToResolve.Count; ++i)
            {
                MessageMatchResponse match = datacenterResult[i];
                MessageImportStatus msgImportStatus = match.MatchStatusGet();

                IMailMessage item = messagesToResolve[i].Message;
                List<ManualClassificationPolicyResponse> tags = GetTags(messagesToResolve[i]);

                // Messages matching no policy folder within retention are skipped, even when the
                // data center status asks for an import.
                if (tags.Count == 0)
                {
                    m_logger.Warn("Could not find policy for message: " + MsgInfo(item));
                    continue;
                }

                if (m_logger.IsDebugEnabled)
                {
                    m_logger.Debug(string.Format("{0}: datacenter status {1}", MsgInfo(item), msgImportStatus));
                }

                // Imported messages get no classification request in this pass. With WritePolicyId
                // set, the first matching policy's tag is set on the message before it is written
                // to VaultBox.
                if (NeedToImport(msgImportStatus))
                {
                    if (m_logger.IsDebugEnabled)
                    {
                        m_logger.Debug(string.Format("Sending message {0} to VaultBox", MsgInfo(item)));
                    }

                    using (HarvesterReplicationMessage hrMessage = new HarvesterReplicationMessage(messagesToResolve[i], VaultBoxInfo, MailServerAttribute))
                    {
                        try
                        {
                            if (Parameters.WritePolicyId)
                            {
                                hrMessage.SetPolicyTag(tags[0].tag);
                            }
                            hrMessage.ProcessMessage(StoreDriverParms);
                            CurrentStats.MessagesImported++;
                        }
                        catch (Exception ex)
                        {
                            CurrentStats.Errors++;
                            m_logger.Error(string.Format("Failed to write message {0} to VaultBox. Continuing with next message.", MsgInfo(item)), ex);
                        }
                    }
                }
                else
                {
                    MessageMatchResult localResult = resolvedMsgsLocalResults[i];

                    int partitionId = match.partitionID;
                    long storageId = match.storageID;
                    // Only messages the local cache reported as Found are tagged here; other cache
                    // statuses with a non-import data center status produce nothing.
                    if (localResult.Status == MessageImportStatus.Found)
                    {
                        // A mismatch is only logged; the request uses the data center's partition
                        // and storage IDs.
                        if (partitionId != localResult.PartitionId || storageId != localResult.StorageId)
                        {
                            m_logger.WarnFormat(
                                "Non-matching message IDs for {0}: Datacenter: {1}/{2}, Cache: {3}/{4}", MsgInfo(item), match.partitionID,
                                match.storageID, localResult.PartitionId, localResult.StorageId);
                        }

                        // One request per matching policy, and the message is added to
                        // messagesToTag once per request.
                        foreach (var tag in tags)
                        {
                            MessageClassificationRequest req = new MessageClassificationRequest();
                            if (m_logger.IsDebugEnabled)
                            {
                                m_logger.Debug(string.Format("tag: {0} partionId: {1} storageId: {2} userId: {3}",
                                                             tag.tag, partitionId, storageId,
                                                             m_currentManualClassification.userID));
                            }
                            req.partitionID = partitionId;
                            req.storageID = storageId;
                            req.userID = m_currentManualClassification.userID;
                            req.tag = tag.tag;
                            req.info = "";
                            req.subject = messagesToResolve[i].Message.Subject;
                            req.smtpID = messagesToResolve[i].Message.SMTPID;
                            classificationRequests.Add(req);
                            messagesToTag.Add(messagesToResolve[i]);
                        }
                    }
                }
            }


            // If TagMessages fails, every request in the group counts as an error and the batch
            // carries on.
            try
            {
                if (classificationRequests.Count > 0)
                {
                    TagMessages(classificationRequests, messagesToTag);
                }
                else
                {
                    m_logger.Debug("No messages tagged in this batch");
                }
            }
            catch (Exception ex)
            {
                CurrentStats.Errors += classificationRequests.Count;
                m_logger.Error(string.Format("Failed to tag messages for manual retention"), ex);
            }
        }

        /// <summary>
        /// Builds requests for stubbed messages from the IDs in their stub identity, without a data
        /// center lookup. Messages whose stub service or stub status no longer fits are skipped.
        /// </summary>
        private void TagStubbedMessages(IList<MailScanItem> stubbedMessage)
        {
            List<MailScanItem> messagesToTag = new List<MailScanItem>(stubbedMessage.Count);
            List<MessageClassificationRequest> classificationRequests = new List<MessageClassificationRequest>(stubbedMessage.Count);
            foreach (MailScanItem item in stubbedMessage)
            {
                IMailMessageStubbable service = (IMailMessageStubbable) item.Message.GetService(typeof (IMailMessageStubbable));
                if (service == null)
                {
                    continue;
                }

                if (service.StubbingStatus != StubStatus.STUBBED)
                {
                    continue;
                }

                StubbedMessageInfo stubInfo = service.GetStubIdentity;
                List<ManualClassificationPolicyResponse> tags = GetTags(item);
                foreach (var tag in tags)
                {
                    MessageClassificationRequest req = new MessageClassificationRequest();
                    if (m_logger.IsDebugEnabled)
                    {
                        m_logger.Debug(string.Format("tag: {0} partionId: {1} storageId: {2} userId: {3}",
                                                        tag.tag, stubInfo.PartitionId, stubInfo.StorageId,
                                                        m_currentManualClassification.userID));
                    }
                    req.partitionID = stubInfo.PartitionId;
                    req.storageID = stubInfo.StorageId;
                    req.userID = m_currentManualClassification.userID;
                    req.tag = tag.tag;
                    req.info = "";
                    req.subject = item.Message.Subject;
                    req.smtpID = item.Message.SMTPID;
                    classificationRequests.Add(req);
                    messagesToTag.Add(item);
                }
            }

            if (classificationRequests.Count > 0)
            {
                TagMessages(classificationRequests, messagesToTag);
            }
            else
            {
                m_logger.Debug("No stubbable messages tagged in this batch");
            }
        }

        /// <summary>
        /// Sends all requests in one data center call, counts them as tagged, then tags each
        /// message itself.
        /// </summary>
        private void TagMessages(List<MessageClassificationRequest> classificationRequests, List<MailScanItem> messagesToTag)
        {
            MessageFinder.MsgComponent.TagMessages(classificationRequests.ToArray());
            CurrentStats.MessagesTagged += classificationRequests.Count;

            // An item appears here once per request, and each visit applies every tag GetTags
            // returns. So a message matching two policies gets both tags applied on each of its
            // two visits.
            foreach (MailScanItem item in messagesToTag)
            {
                List<ManualClassificationPolicyResponse> tags = GetTags(item);
                IMailMessageTaggable taggableItem = (IMailMessageTaggable)item.Message.GetService(typeof(IMailMessageTaggable));
                TagStatus originalTagStatus = taggableItem.TagStatus;
                if (m_logger.IsDebugEnabled)
                {
                    m_logger.Debug(string.Format("Tagging message {0}, old tag info {1}, adding tag info {2}",
                            MsgInfo(item.Message), taggableItem.TagStatus, taggableItem.Tag));
                }
                foreach (ManualClassificationPolicyResponse tag in tags)
                {
                    try
                    {
                        // A failure to tag the message is logged at Info only and is not added to
                        // Errors.
                        TagStatus newStatus = taggableItem.TagMessage(new TagInfo(tag.tag, tag.version));
                        if (m_logger.IsDebugEnabled)
                        {
                            m_logger.Debug(string.Format("New Tag Status: {0}  Old Tag Status: {1}  Tag: {2}", newStatus,
                                originalTagStatus, taggableItem.Tag));
                        }
                    }
                    catch (Exception ex)
                    {
                        m_logger.InfoFormat("Got an exception while trying to tag the message: {0}", ex.Message);
                        if (m_logger.IsDebugEnabled)
                        {
                            m_logger.Debug("Full trace", ex);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Returns the current user's policies, not tag values, that match the message; the list is
        /// empty when no user scan is current.
        /// </summary>
        private List<ManualClassificationPolicyResponse> GetTags(MailScanItem mail)
        {
            List<ManualClassificationPolicyResponse> tags = new List<ManualClassificationPolicyResponse>();
            if (m_currentManualClassification != null)
            {
                var policies = m_currentManualClassification.policies;
                foreach(ManualClassificationPolicyResponse policy in policies)
                {
                    int tag = GetPolicyTag(mail, policy);
                    if (tag != -1)
                    {
                        tags.Add(policy);
                    }
                }
            }
            return tags;
        }

        /// <summary>
        /// Returns the policy's tag when the message is within retainDays and its folder lies under
        /// the policy folder, otherwise -1. Because -1 also means "no match", a policy whose tag is
        /// -1 never matches. Example: with retainDays 30, a message received 45 days ago gives -1
        /// whatever its folder.
        /// </summary>
        private int GetPolicyTag(MailScanItem mail, ManualClassificationPolicyResponse policy)
        {
            if (policy != null)
            {
                if (mail.Message.TimeReceived < DateTime.UtcNow.AddDays(-policy.retainDays))
                {
                    return -1;
                }

                // Uses the same lowercase and trailing-backslash prefix test as AcceptFolder, so a
                // sibling folder sharing a name prefix does not match.
                var path = mail.Folder.ToLowerInvariant() + "\\";
                m_logger.Debug("MailScanItem Folder: " + path);
                var policyFolder = policy.GetFolder() + "\\";
                m_logger.Debug("PolicyFolder: " + policyFolder);
                if (policyFolder != null && path != null && path.StartsWith(policyFolder))
                {
                    return policy.tag;
                }
            }
            return -1;
        }

        /// <summary>
        /// Messages without the taggable service are logged and dropped without counting an error.
        /// An exception on one message adds one error and the loop continues. The policies come
        /// from the current user, so a user scan must be in progress.
        /// </summary>
        private IList<MailScanItem> FilterAvailableMessage(IList<MailScanItem> messageBatch, out IList<MailScanItem> stubbedMessages)
        {
            ManualClassificationPolicyResponse[] policies = m_currentManualClassification.policies;
            IList<MailScanItem> list = new List<MailScanItem>(messageBatch.Count);
            stubbedMessages = new List<MailScanItem>();
            foreach (var mailScanItem in messageBatch)
            {
                try
                {
                    var message = (IMailMessageTaggable)mailScanItem.Message.GetService(typeof(IMailMessageTaggable));
                    if (message == null)
                    {
                        m_logger.Error(string.Format("Message {0} does not support manual retention", MsgInfo(mailScanItem.Message)));
                        continue;
                    }

                    var stubInfo = (IMailMessageStubbable)mailScanItem.Message.GetService(typeof(IMailMessageStubbable));
                    // Stubbed messages never reach the returned list, so they skip the cache
                    // lookup and the data center match.
                    if (stubInfo != null && stubInfo.StubbingStatus == StubStatus.STUBBED)
                    {
                        var info = stubInfo.GetStubIdentity;
                        if (m_logger.IsDebugEnabled)
                        {
                            m_logger.Debug(string.Format("Message is stubbed with partition {0} id {1}", info.PartitionId, info.StorageId));
                        }


                        if (ShouldTag(mailScanItem, message, policies))
                        {
                            stubbedMessages.Add(mailScanItem);
                        }
                        continue;
                    }

                    if (ShouldTag(mailScanItem, message, policies))
                    {
                        list.Add(mailScanItem);
                    }
                }
                catch (Exception ex)
                {
                    CurrentStats.Errors++;
                    m_logger.Error(string.Format("Stubbing task failed processing message {0}", MsgInfo(mailScanItem.Message)), ex);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns true when at least one policy matches the message's folder and retention window
        /// and its tag and version pair is not already on the message. Existing tags count only
        /// when TagStatus is TAGGED. Example: a message already carrying the one matching policy's
        /// pair returns false, and adding a second matching policy not yet applied makes it true.
        /// </summary>
        private bool ShouldTag(MailScanItem item, IMailMessageTaggable message, ManualClassificationPolicyResponse[] policies)
        {

            if (m_logger.IsDebugEnabled)
            {
                m_logger.Debug(string.Format("{0} -- TagStatus={1}, Tag={2}",  MsgInfo(item.Message), message.TagStatus, message.Tag));
            }

            IList<TagInfo> tagInfos = new List<TagInfo>();
            if (message.TagStatus == TagStatus.TAGGED)
            {
                tagInfos = message.TagList;
            }

            bool tagIt = false;
            foreach (ManualClassificationPolicyResponse policy in policies)
            {
                TagInfo ti = new TagInfo(policy.tag, policy.version);
                // Presence is decided by the list's equality test for TagInfo.
                if (!tagInfos.Contains(ti))
                {
                    int tag = GetPolicyTag(item, policy);
                    if (tag != -1)
                    {
                        tagIt = true;
                    }
                }
            }
            return tagIt;
        }
    }
}
