using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;

using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.SyncManager.Mailbox;
using TELLERA.Components.Database;
using TELLERA.Components.Config;
using TELLERA.Utils.Registry;
using TELLERA.Components.Utils;
using TELLERA.Datacenter.Legacy.DirectoryService;
using UserAccount = TELLERA.Components.Synchronization.Directory.UserAccount;

namespace TELLERA.SyncManager.Core
{
    /// <summary>
    /// Base class for per-user mailbox sync. Worker threads take users from the work manager, queue
    /// each user's data, and send it in batches once the queued object count reaches the threshold.
    /// </summary>
    public abstract class MailboxSyncTask : TaskExecutor
    {
        /// <summary>
        /// This counts objects, not queue entries, because a single entry can hold many items.
        /// </summary>
        private const int SEND_THRESHOLD = 1000;

        private int         m_sendThreshold     = SEND_THRESHOLD;
        private int         m_sizeOfDataInQueue = 0;
        private ArrayList   m_sendQueue         = new ArrayList();
        private object      m_sendQueueLock     = new object();
        private Hashtable   m_emailToUserMap    = new Hashtable();
        private bool        m_queueData         = true;

        protected string            m_objectName;
        protected IDirectorySyncProvider  m_directoryProvider;
        protected IMailboxSyncProvider    m_mailboxProvider;        
        protected Counts            m_counts;
        protected SynchronizationComponent m_syncComponent;
        protected SyncStatusData    m_statusData;
        protected RunType           m_runType               = RunType.MANUAL;
        protected MailboxWorkManager       m_workManager;        

        protected abstract DiffSavedResultSet SendMailboxData(ArrayList sendQueue);
        protected abstract bool HasBeenDeletes(IMailboxDatabaseData userData, IMailboxSyncSession session, IList modifiedList, int totalObjects);
        protected abstract MailboxSendData PackageDiffs(IMailboxDatabaseData userData, UserAccount user, IList modifiedList, IMailboxSyncSession session);
        protected abstract MailboxSendData PackageFulls(UserAccount user, IList allObjects, IMailboxSyncSession session);
        protected abstract int GetObjectCount(IMailboxSyncSession session, IMailboxDatabaseData mailboxData);
        protected abstract IList GetAllObjects(IMailboxSyncSession session, IMailboxDatabaseData mailboxData);
        protected abstract IList GetModifiedObjects(IMailboxSyncSession session, IMailboxDatabaseData mailboxData);
        protected abstract MailboxSendData AddDataFromProviderToQueue(UserAccount user, IMailboxSyncSession session, RunType runType);
        protected abstract void FlushDataInQueue(ArrayList sendQueue, Hashtable emailToUserMap, int sizeOfDataInQueue);
		#region Constructors
		protected MailboxSyncTask(TaskDesc desc, TaskExecutorContext context, ITaskStatus status)
			: base(desc, context, status)
		{
		}
		#endregion


        /// <summary>
        /// Loads the directory and mailbox providers, opens the work manager and reports the
        /// schedule. Returns Failed with status text if either provider cannot be loaded, and
        /// Running otherwise.
        /// </summary>
        protected TaskState InitializeTask(RunType runType, string name, string DirectoryProviderID, int ServerWorkerThreads)
        {
            if (m_mailboxProvider != null)
            {
                m_logger.Warn("MailboxSyncTask::InitializeTask - m_mailboxProvider was not null on entry");
            }

            if (m_directoryProvider != null)
            {
                m_logger.Warn("MailboxSyncTask::InitializeTask - m_directoryProvider was not null on entry");
            }

            m_objectName     = name;
            m_runType        = runType;
            m_counts         = new Counts(m_objectName);
            // Captured before any work starts, so it holds the status as it was before this run.
            m_statusData     = this.CreateStatusData(runType);


            IProviderManager providerManager = this.TaskExecutorContext.SynchronizationComponent.ProviderManager;
         
            // Load the Directory
            m_directoryProvider = (IDirectorySyncProvider)providerManager.GetProvider(DirectoryProviderID);
            if (m_directoryProvider == null)
            {
                Status.Text = "Unable to load provider '" + DirectoryProviderID + "'";
                return TaskState.Failed;
            }

            // Load the mailbox provider
            m_mailboxProvider = (IMailboxSyncProvider)providerManager.GetProvider(Desc.ProviderID);
            if (m_mailboxProvider == null)
            {
                Status.Text = "Unable to load provider '" + Desc.ProviderID + "', check to be sure MAPI has been successfully configured.";
                return TaskState.Failed;
            }

            // Needs m_directoryProvider to be set already, because the work manager is built from
            // it.
            OpenWorkManager(TaskExecutorContext.RegistrationComponent, ServerWorkerThreads);
            m_syncComponent = TaskExecutorContext.SynchronizationComponent;

            SendScheduleChangeToTELLERA(m_runType);

            return TaskState.Running;
        } // InitializeTask


        /// <summary>
        /// Body of one worker thread. The provider's per-thread initialise and uninitialise calls
        /// bracket all mailbox access, and each unit taken is returned whatever the outcome.
        /// </summary>
        protected void WorkerThread()
        {
            try
            {
                m_mailboxProvider.ThreadInitialize();
            }
            catch (Exception e)
            {
                m_logger.Error("Error initializing mailbox from thread " + Thread.CurrentThread.Name, e);
                // The exception is rethrown before the try block whose finally would uninitialise
                // the thread, so a failed initialise is never followed by an uninitialise.
                throw;
            }

            try
            {
                // Wait forever for the next work unit
                WorkUnit unit = m_workManager.GetNextWorkUnit();
                while (unit != null)
                {
                    // Check for Stop Signal.
                    if (this.StopSignalled)
                    {
                        updateText("Stop Signalled for thread " + Thread.CurrentThread.Name);
                        break;
                    }

                    // The outer finally returns the unit even if the error handler itself throws.
                    try
                    {
                        try
                        {
                            string status = string.Empty;
                            // First check the overrides (if specified).
                            if (!m_mailboxProvider.CheckUserAgainstConfiguredMAPIProfile(unit.WorkAccount, ref status))
                            {
                                m_logger.Info(string.Format("{0} - skipping {1}, the mailbox data is not processed/synced. Reason: " + status,
                                    Thread.CurrentThread.Name, unit.WorkAccount.DisplayName));

                                updateText(string.Format("Skipping {0} for {1}, the mailbox data is not processed/synced. Reason: {2}",
                                    m_objectName, unit.WorkAccount.DisplayName, status));

                                // Skipped users count as not processed and never add to the total
                                // or error counts.
                                m_counts.IncNotProcessedCount(1);

                            }
                            else
                            {
                                m_logger.Info(string.Format("{0} - Getting mailbox data for {1}", Thread.CurrentThread.Name, unit.WorkAccount.DisplayName));

                                m_counts.IncTotalCount(1);

                                // A false result means no mailbox session could be opened for this
                                // user.
                                bool countSucceeded = this.SendUsersObjects(unit.WorkAccount);
                                if (!countSucceeded)
                                {
                                    m_counts.IncErrorCount(1);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            m_counts.IncErrorCount(1);
                            m_logger.Error(this.Status.Text, e);
                        }
                    }
                    finally
                    {
                        m_workManager.ReturnWorkUnit(unit);
                    }

                    try
                    {
                        //Get the next one
                        unit = m_workManager.GetNextWorkUnit();
                    }
                    catch (Exception e)
                    {
                        m_logger.Error("Error getting next work unit", e);
                        // An error while fetching ends this thread's loop instead of retrying.
                        unit = null;
                    }
                }
                m_logger.Debug("Thread " + Thread.CurrentThread.Name + " is done working.");
            }
            catch (Exception e)
            {
                m_logger.Error("Unhandled exception in worker thread. " + Thread.CurrentThread.Name, e);
                throw;
            }
            finally
            {
                m_mailboxProvider.ThreadUninitialize();
            }
        } // WorkerThread

        protected void OpenWorkManager(TELLERA.Components.Registration.RegistrationComponent rc, int serverWorkerThreads)
        {
            //check for distributed sync
            DistributedMailboxSyncData distributedData = LoadDistributedSyncLocation();
            // Distributed mode needs both the local setting and the customer capability, but the
            // checks here only write log entries.
            if (distributedData.DistributedSync == 1 && HasDistributedSyncCapability())
            {
                if (System.IO.File.Exists(distributedData.DistributedDirectory + "\\" + MailboxWorkManager.INCLUDE_FILE_NAME))
                {
                    m_logger.Info("Distributed SyncManager isDistributed.");
                }

                if (distributedData.isPrimary == 1 && System.IO.File.Exists(distributedData.DistributedDirectory + "\\" + MailboxWorkManager.EXCLUDE_FILE_NAME))
                {
                    m_logger.Info("Distributed SyncManager isPrimary.");
                }
            }

            // The work manager is always given the raw distributed data, whether or not the
            // capability check passed.
            m_workManager = new MailboxWorkManager(this.m_directoryProvider, distributedData, serverWorkerThreads);

            // Logging distributed data is best effort, and a failure here does not stop the task.
            if (distributedData.DistributedSync == 1 || distributedData.isPrimary == 1)
            {
                try
                {
                    //to save time, only try to log this data when there might be some data to log
                    rc.LogDistributedSyncData(m_workManager.GetIncludedServers(), m_workManager.GetExcludedServers(), m_workManager.GetOrphanedServers());
                }
                catch (System.Exception e)
                {
                    m_logger.Error("Error saving distributed sync data.", e);
                }
            }
        }

        /// <summary>
        /// Check if the sync manager instance is distributed sync enabled.
        /// </summary>
        /// <returns></returns>
        public bool HasDistributedSyncCapability()
        {
            if (this.CustomerCapabilities.DistributedSyncEnabled)
            {
                m_logger.Info("Customer has distributed capability");
                return true;
            }
            m_logger.Debug("Customer is not distributed");
            return false;
        }

        #region internal methods

        /// <summary>
        /// Simple wrapper around the ConfigManager method to keep the layering clean.
        /// </summary>
        public static DistributedMailboxSyncData LoadDistributedSyncLocation()
        {
            DistributedMailboxSyncData data = ConfigManager.Instance.LoadObject<DistributedMailboxSyncData>("SYNC_MANAGER_COMPONENT", typeof(DistributedMailboxSyncData));
            if (data == null)
            {
                data = new DistributedMailboxSyncData();
            }

            //make sure the select registry is explicitly created
            ConfigManager.Instance.SaveObject("SYNC_MANAGER_COMPONENT", data, typeof(DistributedMailboxSyncData));

            return data;
        }

        /// <summary>
        /// Simple wrapper around the ConfigManager method to keep the layering clean.
        /// </summary>
        public static CloudConfigurationData LoadCloudConfigurationData()
        {
            CloudConfigurationData data = ConfigManager.Instance.LoadObject<CloudConfigurationData>("SYNC_MANAGER_COMPONENT", typeof(CloudConfigurationData));
            if (data == null)
            {
                data = new CloudConfigurationData();
            }

            //make sure the select registry is explicitly created
            ConfigManager.Instance.SaveObject("SYNC_MANAGER_COMPONENT", data, typeof(CloudConfigurationData));

            return data;
        }
     
        /// <summary>
        /// Add the passed data and ancillary tracking information to the send queue.
        /// User is also added to the customer to user map to allow the socket client to
        /// notify the appropriate outlook client instance.
        /// </summary>
        /// <param name="o">Send Data</param>
        /// <param name="objectCount">Count to add to object count</param>
        /// <param name="user">User that the send data came from</param>
        protected void AddToQueue(object o, int objectCount, UserAccount user)
        {
            // Locked on an object of its own, not the list, which SendDataInQueue swaps for a new
            // one under the same lock.
            lock (m_sendQueueLock)
            {
                m_sendQueue.Add(o);
                m_sizeOfDataInQueue += objectCount;

                // Track/save the user to send end sync notifications
                if (!m_emailToUserMap.Contains(user.EmailAddresses[0]))
                {
                    m_emailToUserMap.Add(user.EmailAddresses[0], user);
                }
            }
        } // AddToQueue


        /// <summary>
        /// Interval is set to 1000 (unused) by default. Each object sent
        /// can contain multiple items (e.g. 1 user, multiple GAL contacts),
        /// so the 1000 threshold is
        /// reached very quickly and data is forwarded/sent in a transaction after the query is complete so the MAPIFolder does not have
        /// a lock on it while sending data to the receiver.
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        private bool SendUsersObjects(UserAccount user)
        {
            MailboxSendData sendData = null;

            // Get the MAPI data
            using (IMailboxSyncSession session = m_mailboxProvider.ConnectToMailbox(user))
            {
                if (session != null)
                {
                    updateText(string.Format("Syncing {0} for {1}", this.m_objectName, user.DisplayName));

                    sendData = this.AddDataFromProviderToQueue(user, session, m_runType);
                }
                else
                {
                    return false;
                } // if session exists
            }


            if (sendData != null)
            {
                // Called after the session is disposed, so the mailbox is released before data is
                // sent to the server.
                this.SendDataInQueue();
                // The object count grows only when data was produced for this user.
                m_counts.IncObjectCount(sendData.GetCount());
            }
            else
            {
                m_logger.Debug(string.Format("The AddDataFromProvider returned NULL for user {0}, this indicates that we did not " + 
                    "want to send the Contact/Calendar data. This could be because the account is hidden.", user.DisplayName));
            }

            return true;
        } // SendUsersObjects

        /// <summary>
        /// Empties the queue and resets the current count to 0. Does not flush data in the queue
        /// until we have sent threshold items.
        /// </summary>
        protected void SendDataInQueue()
        {
            SendDataInQueue(false);
        } // SendDataInQueue


        /// <summary>
        /// Empties the queue and resets the current count to 0.
        /// </summary>
        /// <param name="flushQueue"></param>
        protected void SendDataInQueue(bool flushQueue)
        {
            // This update will occur for every folder but the updated data will only be sent when the queue
            // is full.
            if (flushQueue || (m_sizeOfDataInQueue >= m_sendThreshold))
            {
                updateText("Waiting for the server to process data ...");

                // The current queue is taken as a snapshot and replaced before flushing, so other
                // threads add to the new queue during the slow send. The swap is done under the
                // queue lock, so two threads never take the same list.
                ArrayList    sendListToFlush;
                Hashtable    emailMapToFlush;
                int          sizeInQueue;
                lock (m_sendQueueLock)
                {
                    sendListToFlush = m_sendQueue;
                    emailMapToFlush = m_emailToUserMap;
                    sizeInQueue = m_sizeOfDataInQueue;

                    // Reset these so we can get our next round of data
                    m_emailToUserMap    = new Hashtable();
                    m_sizeOfDataInQueue = 0;
                    m_sendQueue         = new ArrayList();
                }

                // The abstract flush gets the count that was captured before the reset, not the
                // live counter.
                FlushDataInQueue( sendListToFlush, emailMapToFlush, sizeInQueue );
            }
        } // SendDataInQueue


        /// <summary>
        /// Called from the task when work is complete and remaining items
        /// need to be sent.  Empties the queue and resets the current
        /// count to 0.
        /// </summary>
        public void FlushDataInQueue()
        {
            // Called at the end of a run to send any remainder below the threshold, including an
            // empty queue.
            SendDataInQueue(true);
        } // FlushDataInQueue


        #endregion internal methods


        #region event handling methods

        /// <summary>
        /// Used to change the send threshold from the default of 1000 objects.
        /// </summary>
        public int SendThreshold
        {
            get { return m_sendThreshold; }
            // A value of zero or less makes every call send immediately, because the size check
            // uses >=.
            set { m_sendThreshold = value; }
        }

        /// <summary>
        /// Used to let the task decide not to send data to send threshold is met.
        /// </summary>
        public bool QueueData
        {
            get { return m_queueData; }
            set { m_queueData = value; }
        }


        /// <summary>
        /// Update status text message in Task.
        /// </summary>        
        protected void updateText(string statusText)
        {
            // Worker threads share one Status object, so the text shows whichever thread wrote
            // last.
            this.Status.Text = statusText;
            m_logger.Info(statusText);
        } // updateText
        #endregion event handling methods
    } // class MailboxSyncTask
} // namespace TELLERA.SyncManager.Core
