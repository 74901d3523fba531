/*
 * Runs a BlackBerry user-to-PIN mapping sync as a task. A thread-pool worker reads every mapping
 * from the mobile device provider, drops incomplete entries and enqueues chunks on a
 * ReaderWriterQueue, while the task thread dequeues each chunk, sends it to the synchronization
 * component and adds up the returned counts. Once the loop ends, FinishRimChunks processes what
 * was sent, and the totals pick Failed, CompletedWithErrors or Completed. BeginDataSend must come
 * before any chunk is sent, and once it has been called, FinishDataSend runs in the finally block
 * on every outcome. The worker reports failures by enqueuing Exception objects, which the task
 * thread rethrows.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.MobileDevice;
using TELLERA.Datacenter.Legacy.DirectoryService;
using ChunkResults = TELLERA.Components.Synchronization.ChunkResults;
using TELLERA.Utils.Collections;

namespace TELLERA.SyncManager.Core
{
    public class RimSyncTask : TaskExecutor
    {
        private RunType m_runType;
        /// <summary>
        /// Built once per run from the run type and handed to FinishRimChunks at the end.
        /// </summary>
        private SyncStatusData m_statusData;

        public RimSyncTask(TaskDesc desc, TaskExecutorContext context, ITaskStatus status)
            : base(desc, context, status) { }

        /// <summary>
        /// Read by the worker thread for the chunk size; the cast throws InvalidCastException if
        /// the descriptor holds another parameter type.
        /// </summary>
        private RimTaskParameters TaskParameters
        {
            get
            {
                return (RimTaskParameters) Desc.Parameters; 
            }
        }

        /// <summary>
        /// Builds status text from the running totals, with an error suffix only when Errors is
        /// nonzero. For example, MANUAL_FORCED with 10 accounts, 2 additions and 3 errors gives
        /// "Processed 10 accounts: 2 additions, 0 changes, 0 deletions (forced). Encountered 3
        /// errors."
        /// </summary>
        private string FormatDirectoryStatus(RunType runType, RimTaskStatus taskStatus)
        {
            String ErrorText = "";
            if (taskStatus.Errors != 0)
            {
                ErrorText = String.Format(" Encountered {0} errors.", taskStatus.Errors);
            }
            switch (runType)
            {
                case RunType.MANUAL_NOCOMMIT:
                    return (String.Format("Processed {0} accounts: {1} additions, {2} changes, {3} deletions would have occurred.  No changes were made.{4}",
                                   taskStatus.TotalAccounts, taskStatus.Additions, taskStatus.Changes, taskStatus.Deletions, ErrorText));

                case RunType.MANUAL_FORCED:
                    return (String.Format("Processed {0} accounts: {1} additions, {2} changes, {3} deletions (forced).{4}",
                                   taskStatus.TotalAccounts, taskStatus.Additions, taskStatus.Changes, taskStatus.Deletions, ErrorText));

                default:
                    return (String.Format("Processed {0} accounts: {1} additions, {2} changes, {3} deletions.{4}",
                                   taskStatus.TotalAccounts, taskStatus.Additions, taskStatus.Changes, taskStatus.Deletions, ErrorText));
            }
        }

        public override TaskState OnExecuteTask(RunType runType)
        {
            m_runType = runType;

            SynchronizationComponent component = this.TaskExecutorContext.SynchronizationComponent;
            IProviderManager pmgr = component.ProviderManager;
            IMobileDeviceSyncProvider mobDevSyncProvider = (IMobileDeviceSyncProvider) pmgr.GetProvider(Desc.ProviderID);

            m_runType = runType;
            // Both early failures return before BeginDataSend, so FinishDataSend is not called for
            // them.
            if (mobDevSyncProvider == null)
            {
                Status.Text = "Unable to load provider '" + Desc.ProviderID + "'";
                m_logger.Error(Status.Text);
                return TaskState.Failed;
            }
            if (!component.CanSyncRim(runType))
            {
                Status.Text = "Cannot accept BlackBerry Sync";
                m_logger.Error(Status.Text);
                return TaskState.Failed;
            }

            // A random serial tags this run's send; the same value goes to BeginDataSend, every
            // SendRimData call, FinishRimChunks and FinishDataSend.
            m_serial = new System.Random().Next();
            m_statusData = CreateStatusData(m_runType);

            RimTaskStatus taskStatus = new RimTaskStatus();
            bool startedDataSend = false;
            try
            {
                SendScheduleChangeToTELLERA(m_runType);

                // Begin sending the mapping data to TELLERA to be processed
                component.BeginDataSend(m_serial, Status.LastSerial, Desc.Name, SyncDataType.RimUserData, runType, false);
                // Set only after BeginDataSend returns, so the finally block ends a send only if
                // one was actually begun.
                startedDataSend = true;

                Status.Text = "Retrieving BlackBerry information";

                // Spin up a background thread to do the data retrieval from the provider
                ReaderWriterQueue queue = new ReaderWriterQueue(1);
                
                // The worker gets the queue and provider through one state object, because
                // QueueUserWorkItem passes a single argument.
                System.Threading.ThreadPool.QueueUserWorkItem(RimDataRetriever, new RimDataRetrieverParams(queue, mobDevSyncProvider));

                object obj;
                // The loop runs until Dequeue yields null; the worker calls CancelWait on every
                // exit path.
                while ((obj = queue.Dequeue()) != null)
                {
                    if (StopSignalled)
                        break;

                    // Rethrowing the worker's exception here sends it to the catch below, so the
                    // task reports Failed with that message.
                    if (obj is Exception)
                        throw (Exception)obj;

                    // Should be the list of items to send
                    var mappingList = obj as List<RimUserMapping>;
                    if (mappingList == null)
                    {
                        m_logger.Error("Unexpected object queued: " + obj);
                        throw new ApplicationException("Unexpected failure retrieving BlackBerry mappings");
                    }

                    // Counts from each chunk add to the running totals, so the status text shows
                    // progress after every chunk.
                    ChunkResults results = component.SendRimData(mappingList, runType, m_serial);
                    taskStatus.incrementCounts(results);
                    Status.Text = FormatDirectoryStatus(runType, taskStatus);
                }

                // If stopped, skip the processing of data.
                if (StopSignalled)
                {
                    // The finally block still runs, so FinishDataSend receives this cancellation
                    // text.
                    Status.Text = "Rim sync cancelled.";
                    return TaskState.Cancelled;
                }

                // At this point we've retrieved all of our user data from the provider and are
                // ready to signal the component to process and sync
                ChunkResults chunkResults = component.FinishRimChunks(Desc.Name, m_serial, runType, m_statusData);
                // The counts from final processing are added to the chunk counts before the result
                // is decided.
                taskStatus.incrementCounts(chunkResults);
                Status.Text = FormatDirectoryStatus(runType, taskStatus);
                if (m_logger.IsDebugEnabled)
                {
                    m_logger.Debug("Updated: " + taskStatus.Changes + " Additions: " + taskStatus.Additions + " Deletions: " + taskStatus.Deletions + " Total: " + taskStatus.TotalAccounts);
                    m_logger.Debug("Errors: " + taskStatus.Errors + "  Error Text: " + taskStatus.ErrorText);
                }
                // AreAllFailures is checked first, so a run where every account failed is Failed
                // rather than CompletedWithErrors.
                if (taskStatus.AreAllFailures)
                    return TaskState.Failed;
                else if (taskStatus.HasErrors)
                    return TaskState.CompletedWithErrors;
                return TaskState.Completed;
            }
            catch (Exception e)
            {
                // Set before the finally block runs, so FinishDataSend receives this failure text
                // as the status.
                Status.Text = String.Format("Failed to Synchronize Blackberry User Information: {0}", e.Message);
                m_logger.Debug("Failed to sync RimUserData", e);
                return TaskState.Failed;
            }
            finally
            {
                // If we started the send, make sure it's ended.
                if (startedDataSend)
                    component.FinishDataSend(m_serial, Desc.Name, SyncDataType.RimUserData, runType, Status.Text);

                // Disposes the provider on every path that reached the try, including cancellation
                // and failure.
                mobDevSyncProvider.Dispose();
            }
        }

        /// <summary>
        /// Carries the queue and provider into RimDataRetriever through the thread pool's single
        /// state argument.
        /// </summary>
        internal class RimDataRetrieverParams
        {
            public ReaderWriterQueue Queue;
            public IMobileDeviceSyncProvider Provider;

            public RimDataRetrieverParams(ReaderWriterQueue queue, IMobileDeviceSyncProvider provider)
            {
                this.Queue = queue;
                this.Provider = provider;
            }
        }

        // Retrieves the RIM user mappings from the provider and queues them in chunks to be sent over to TELLERA
        private void RimDataRetriever(object parms)
        {
            var queue = ((RimDataRetrieverParams)parms).Queue;
            IMobileDeviceSyncProvider m_syncProvider = ((RimDataRetrieverParams)parms).Provider;

            // Resets the queue before producing anything.
            queue.Restart();
            try
            {
                // This sets the chunk size. A negative value makes the List constructor throw,
                // which the catch turns into a queued generic exception. A value of 0 ships every
                // user as a chunk of one.
                int throttleThreshold = TaskParameters.RimUserSendThreshold;

                var currentList = new List<RimUserMapping>(throttleThreshold);

                Status.Text = "Looking for devices...";

                string errorMsg = null;
                IList<RimUserMapping> allUsers = m_syncProvider.GetUserPinMappings(out errorMsg);
                // A provider error message ends retrieval with nothing queued but the exception;
                // the finally block still calls CancelWait.
                if (!String.IsNullOrEmpty(errorMsg))
                {
                    queue.Enqueue(new Exception(errorMsg));
                    return;
                }

                Status.Text = "Sending to server...";
                
                foreach (RimUserMapping user in allUsers)
                {
                    if (StopSignalled)
                        break;

                    // Users lacking a BES URL, primary email or PIN are logged and left out of
                    // every chunk.
                    if (user.besUrl == null || user.primaryEmail == null || user.userPin == null)
                    {
                        m_logger.Warn("Skipping user with missing data");
                        continue;
                    }

                    currentList.Add(user);

                    // Keep a running stash of our user chunks and only ship
                    // them out once we reach the send threshold
                    if (currentList.Count >= throttleThreshold)
                    {
                        queue.Enqueue(currentList);
                        // A fresh list is needed because the queued one now belongs to the
                        // consumer thread.
                        currentList = new List<RimUserMapping>(throttleThreshold);
                    }
                }

                // Flushes the partial final chunk; it is skipped when it holds nothing, including
                // after a stop.
                if (currentList.Count > 0)
                    queue.Enqueue(currentList);
            }
            catch (Exception ex)
            {
                m_logger.Warn("Uncaught exception during Rim Sync: ", ex);
                // The consumer sees only this generic message; the original exception goes only to
                // the log.
                queue.Enqueue(new Exception("Failed to Synchronize Blackberry User Information"));
            }
            finally
            {
                // Runs on every exit path so the task thread's dequeue loop can end.
                queue.CancelWait();
            }
        }

        /// <summary>
        /// Running totals for one run, summed across every chunk result and the final
        /// FinishRimChunks result.
        /// </summary>
        internal class RimTaskStatus
        {
            private int m_additions;
            private int m_changes;
            private int m_deletions;
            private int m_errors;
            private int m_totalAccounts;
            private string m_errorText;

            public void incrementCounts(ChunkResults result)
            {
                incrementCounts(result.GetAdditions(), result.GetChanges(), result.GetDeletions(), result.GetErrors(), result.GetTotalAccounts(), result.GetErrorText());
            }

            public void incrementCounts(int additions, int changes, int deletions, int errors, int total, string errorText)
            {
                Additions += additions;
                Changes += changes;
                Deletions += deletions;
                Errors += errors;
                TotalAccounts += total;
                // ErrorText is replaced by each call, not appended, so only the last result's text
                // remains, even when that text is null.
                ErrorText = errorText;
            }

            public int Additions
            {
                get { return m_additions; }
                private set { m_additions = value; }
            }

            public int Changes
            {
                get { return m_changes; }
                private set { m_changes = value; }
            }

            public int Deletions
            {
                get { return m_deletions; }
                private set { m_deletions = value; }
            }

            public int Errors
            {
                get { return m_errors; }
                private set { m_errors = value; }
            }

            public int TotalAccounts
            {
                get { return m_totalAccounts; }
                private set { m_totalAccounts = value; }
            }

            public bool AreAllFailures
            {
                // This is true when errors reach the account total and at least one count is
                // nonzero. For example, 5 accounts with 5 errors is true, and 0 accounts with 1
                // error is true. 10 accounts with 3 errors is false, and 0 accounts with 0 errors
                // is false, so an empty run completes normally.
                get { return (m_totalAccounts > 0 || m_errors > 0) && m_errors >= m_totalAccounts; }
            }

            public bool HasErrors
            {
                get { return m_errors > 0; }
            }

            public string ErrorText
            {
                get { return m_errorText; }
                private set { m_errorText = value; }
            }
        }
    }
}
