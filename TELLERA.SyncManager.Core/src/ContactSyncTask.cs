/*
 * Runs one contacts synchronization pass. It prepares the task, turns on personal distribution
 * list (PDL) sync only after checks and a wait on the directory task, applies the full-or-diff
 * decision to the local contact-state database, and starts sender threads running WorkerThread.
 * For each user passed to AddDataFromProviderToQueue, the mailbox is compared with the user's
 * stored row in ContactsInfoDB to choose a full or diff package; addresses are normalized, and the
 * package is queued with any changed PDLs. FlushDataInQueue splits queued items into contact and
 * PDL batches, sends them, and tallies the results into m_counts and m_pdlCounts. After the
 * threads join, leftover queue data is flushed, the finish calls are made, and the backend is
 * polled until it reports a final status.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

using TELLERA.Components;
using TELLERA.Components.Database;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Mailbox;

using TELLERA.Datacenter.Legacy.DirectoryService;
using UserAccount = TELLERA.Components.Synchronization.Directory.UserAccount;
using ContactAccount = TELLERA.Components.Synchronization.Mailbox.ContactAccount;
using TELLERA.Utils.Mail;
using System.Text;

namespace TELLERA.SyncManager.Core
{
    /// <summary>
    /// Contact-specific MailboxSyncTask: overrides the base hooks for counting, fetching, packaging
    /// and sending contacts, and adds PDL handling on top of them.
    /// </summary>
    public class ContactSyncTask : MailboxSyncTask
    {
        /// <summary>
        /// Assigned from Desc.Parameters at the start of OnExecuteTask; the other members read it,
        /// so none of them may run before that cast.
        /// </summary>
        private ContactTaskParameters m_params;

        /// <summary>
        /// Shared by every sender thread through NormalizeContactData; its result decides whether
        /// an address string is kept as is or looked up as an alias.
        /// </summary>
        private readonly TELLERA.Utils.Mail.Rfc822AddressParser m_emailParser = new TELLERA.Utils.Mail.Rfc822AddressParser();

        /// <summary>
        /// Default message used when the sync component refuses a contact sync; the constructor
        /// replaces it with branded text and passes this value as the fallback.
        /// </summary>
        private readonly string m_cannotAcceptContactSync =
            "TELLERA cannot accept a contacts sync.  Affected users may be in the active state.";
        
        private readonly TaskDesc m_taskDesc;
        /// <summary>
        /// Every sleep in this class goes through this service, both the directory-task wait and
        /// the backend poll.
        /// </summary>
        private readonly IThreadService m_threadService;
        /// <summary>
        /// Starts false and is decided once in OnExecuteTask; any PDL setup failure clears it, and
        /// the worker hook, OpenDatabase and the finish calls all check it.
        /// </summary>
        private bool m_pdlEnabled = false;
        
        /// <summary>
        /// Created only when both PDL databases open, so it is used only on paths guarded by
        /// m_pdlEnabled or reached by PDL items in the queue.
        /// </summary>
        private Counts m_pdlCounts;

        /// <summary>
        /// Built in OnExecuteTask under FileLocation\ContactData with the Contact-{0}.xml pattern;
        /// SendMailboxData and FinishContactData both hand it to the sync component, and its files
        /// are deleted after the run unless AlwaysUseFiles is set.
        /// </summary>
        private SyncFileManager m_contactFileManager;
        /// <summary>
        /// Takes the thread service as a parameter so the waits can be replaced; the three-argument
        /// constructor passes a new ThreadService.
        /// </summary>
        public ContactSyncTask(TaskDesc desc, TaskExecutorContext context, ITaskStatus status, IThreadService threadService)
            : base(desc, context, status)
        {
            m_threadService = threadService;
            m_taskDesc = desc;
            // The branded lookup uses the section and key below, with the current English message
            // passed in as the fallback value.
            var brander = TELLERA.Components.Utils.Brander.getInstance();
            m_cannotAcceptContactSync = brander.getBrandedText(
                                            "BrandingText",
                                            "Core.ContactSyncSyncTask.cannotAcceptContactsSync",
                                            m_cannotAcceptContactSync);
        }

        public ContactSyncTask(TaskDesc desc, TaskExecutorContext context, ITaskStatus status)
            : this(desc, context, status, new ThreadService())
        {
        }

        /// <summary>
        /// Runs the whole pass and maps the outcome to a TaskState. Any exception becomes Failed,
        /// and the outer finally disposes the directory and mailbox providers on every exit path,
        /// including the early returns.
        /// </summary>
        public override TaskState OnExecuteTask(RunType runType)
        {
            try
            {

                m_params = (ContactTaskParameters) Desc.Parameters;

                // Any state other than Running is returned unchanged, so the task ends before the
                // sync location or any database is touched.
                var currentState = InitializeTask(runType, "contacts", m_params.DirectoryProviderID, m_params.ServerWorkerThreads);
                if (currentState != TaskState.Running)
                {
                    return currentState;
                }
                
                var syncLocation = LoadDistributedSyncLocation();

                // All three conditions must hold: SyncPDLS equals 1, the backend capability is on,
                // and the sync location reports isPrimary equal to 1.
                m_pdlEnabled = (m_params.SyncPDLS == 1 && CustomerCapabilities.PDLSyncEnabled && syncLocation.isPrimary == 1);

                if (!m_pdlEnabled)
                {
                    // Builds one debug message that names every failing condition; more than one
                    // reason can be appended.
                    var temp =
                        "Sync personal DL is disabled because: ";
                    if (m_params.SyncPDLS != 1)
                        temp += "SyncPDLS registry is not 1";
                    if (!CustomerCapabilities.PDLSyncEnabled)
                        temp += " The TELLERA Backend Customer Capability PDLSyncEnabled is false";
                    if (syncLocation.isPrimary != 1)
                        temp += " This is NOT a primary Sync Manager";
                    m_logger.Debug(temp);
                }
                else
                {
                    m_logger.Debug(
                        "The customer is enabled for PDL's by checking the registry parameters and verifing that they have the capability with the back end");
                }

                if (m_pdlEnabled)
                {
                    // Make sure the Directory Sync Task has either run or completed
                    const string directoryTaskName = "Default Directory";
                    // PDL sync needs directory data, so a directory task that was never scheduled,
                    // or was cancelled, turns PDLs off for this run only.
                    var taskStatus = TaskExecutorContext.TaskManager.GetTaskStatus(directoryTaskName);
                    if (taskStatus.State == TaskState.NotScheduled
                        || taskStatus.State == TaskState.Cancelled)
                    {
                        m_logger.Error("The directory synchronization task has never been run. Disabling Personal Distribution List synchronization for this run.");
                        m_pdlEnabled = false;
                    }

                    if (m_pdlEnabled)
                    {
                        try
                        {
                            // Polls every 500 ms until the directory task stops running. A stop
                            // signal returns Cancelled from inside the loop; the inner finally
                            // still logs, and the outer finally disposes the providers.
                            while (true)
                            {
                                taskStatus = TaskExecutorContext.TaskManager.GetTaskStatus(directoryTaskName);
                                if (!taskStatus.IsRunning())
                                {
                                    break;
                                }
                                if (StopSignalled)
                                    return TaskState.Cancelled;
                                m_threadService.Sleep(500);
                                m_logger.Debug("Contacts task is waiting on the directory sync task.");
                            }
                        }
                        finally
                        {
                            m_logger.Debug("Done waiting on the directory sync task.");
                        }

                        try
                        {
                            // Directory files are copied first, then both PDL databases are
                            // tested. Either failure, or an exception, disables PDLs without
                            // failing the contact sync, and the PDL counters exist only when both
                            // steps succeed.
                            if (!DatabaseMisc.CopyDirectoryFiles())
                            {
                                m_pdlEnabled = false;
                                m_logger.Error("Disabling personal distribution list synchronization.");
                            }
                            else if (!OpenPDLDatabases())
                            {
                                m_logger.Error(
                                    "Could not open personal distribution lists databases.  Disabling synchronization of personal distribution lists.");
                                m_pdlEnabled = false;
                            }
                            else
                            {
                                m_pdlCounts = new Counts("Personal Distribution Lists");
                            }
                        }
                        catch (Exception ex)
                        {
                            m_logger.Error(
                                "Error gathering directory information for Personal Distribution List synchronization. Disabling PDL Synchronization for this run.",
                                ex);
                            m_pdlEnabled = false;
                        }
                    }
                }
                // Both are base-class settings used by the queueing code while the workers run, so
                // they must be set before the threads start.
                QueueData = m_params.QueueContacts == 1;
                SendThreshold = m_params.ContactSendThreshold;
                
                // A refusal from the sync component fails the task with the branded message before
                // any data is sent.
                if (!m_syncComponent.CanSyncContacts(runType))
                {
                    Status.Text = this.m_cannotAcceptContactSync;
                    m_logger.Error(Status.Text);
                    return TaskState.Failed;
                }

                var runLog = TaskRunLog.Load();
                var statusData = CreateStatusData(m_runType);
                // isDiff is computed from the run log as it stands now and is passed to both
                // BeginDataSend calls. A full run forced by the reply below does not change the
                // isDiff already sent.
                var isDiff = !runLog.ShouldScheduleFullContacts(statusData);

                var path = Path.Combine(m_params.FileLocation, "ContactData");
                m_contactFileManager = new SyncFileManager(path, "Contact-{0}.xml", m_params.RetryCount, m_params.SendTimeout, !m_params.AlwaysUseFiles);

                m_logger.DebugFormat("Serial: {0}, Last Serial: {1}, RunType: {2}, IsDiff: {3}", m_serial, Status.LastSerial, runType, isDiff);
                var begin = m_syncComponent.BeginDataSend(m_serial, Status.LastSerial,
                    Desc.Name, (int) LegacySyncType.Contacts, runType, isDiff);
                // A non-null reply supplies m_sendLogs and may ask for a full run; a null reply
                // falls back to local history.
                if (begin != null)
                {
                    m_sendLogs = begin.sendLogs;
                    // Result code 2 sets ForceFullContactRun and saves the log before OpenDatabase
                    // reloads it; a full schedule there clears the flag again.
                    if (begin.resultCode == 2)
                    {
                        runLog.ForceFullContactRun = true;
                        runLog.Save();
                        m_logger.Info("TELLERA asked to do full Contact sync.");
                    }
                }
                else
                {
                    // With no reply, a zero last serial or a failed previous state forces a full
                    // run through the same saved flag.
                    if (Status.LastSerial == 0 || Status.State == TaskState.Failed)
                    {
                        runLog.ForceFullContactRun = true;
                        runLog.Save();
                        m_logger.Info("Doing full Contact sync: the last sync failed or was not run.");
                    }
                }

                // PDLs get their own begin and finish pair under the PDLs sync type, sharing the
                // serial and isDiff of the contacts call; the reply to this begin call is ignored.
                if (m_pdlEnabled)
                {
                    m_logger.Debug("Call BeginDataSend for PDL");
                    m_syncComponent.BeginDataSend(m_serial, Status.LastSerial, 
                        Desc.Name, (int)LegacySyncType.PDLs, runType, isDiff);
                }

                // Must run after the run log may have been forced full and before the threads
                // start, because it can truncate ContactsInfoDB, which the workers read through
                // GetUserData.
                OpenDatabase();

                var workerThreads = new Thread[m_params.ThreadCount];
                // The calling thread is renamed only when it has no name or a name shorter than
                // three characters, so its log lines can be told apart.
                if (Thread.CurrentThread.Name == null || Thread.CurrentThread.Name.Length < 3)
                {
                    Thread.CurrentThread.Name = " Main " + Desc.Name + " Thread ";
                }

                updateText("Starting contacts synchronization ...");

                try
                {
                    int i;
                    // ThreadCount threads all run WorkerThread. A ThreadCount of 0 starts none,
                    // and the run goes straight to the final flush and finish calls.
                    for (i = 0; i < m_params.ThreadCount; i++)
                    {
                        var thread = new Thread(WorkerThread);
                        workerThreads[i] = thread;
                        thread.Name = Desc.Name + " Sender Thread " + i;
                        thread.Start();
                    }

                    // Join waits for every sender; the stop signal is checked only after all of
                    // them have ended.
                    foreach (var thread in workerThreads)
                    {
                        thread.Join();
                    }

                    if (StopSignalled)
                        return TaskState.Cancelled;
                    
                    // Items still queued after the workers end are sent here, so they reach the
                    // backend before the finish calls.
                    if (QueueData) // Send data left in queue
                    {
                        updateText("Sending all data left in queue.");
                        FlushDataInQueue();
                    }

                        // The finish calls go in this order: contact data with the file manager,
                        // then FinishDataSend for contacts with the m_counts summary, then the PDL
                        // finish with m_pdlCounts.
                        m_syncComponent.FinishContactData(m_serial, Desc.Name, runType, m_contactFileManager,
                            m_params.RetryCount, m_params.SendTimeout);
                    m_syncComponent.FinishDataSend(m_serial, Desc.Name, (int) LegacySyncType.Contacts,
                        runType, m_counts.ToString());
                    if(m_pdlEnabled)
                    {
                        m_logger.Debug("Call FinishDataSend for PDL");
                        m_syncComponent.FinishDataSend(m_serial, Desc.Name, (int)LegacySyncType.PDLs,
                               runType, m_pdlCounts.ToString());
                    }
                    updateText("Finished contact data synchronization ...");

                    // Manual runs wait MANUAL_POLL_TIME between status requests, and scheduled
                    // runs wait SCHEDULED_POLL_TIME.
                    var waitTime = MANUAL_POLL_TIME; // Running Manually
                    if (runType == RunType.SCHEDULED)
                    {
                        waitTime = SCHEDULED_POLL_TIME; // Running through scheduler
                    }

                    // The state PollBackend returns is not used here; the method's result comes
                    // from GetTaskStatus(m_counts) below.
                    PollBackend(waitTime);

                }
                finally
                {
                    // Temporary contact files are removed after success or an exception unless
                    // AlwaysUseFiles keeps them.
                    if (!m_params.AlwaysUseFiles)
                    {
                        m_contactFileManager.DeleteFiles(false);
                    }
                }

                return GetTaskStatus(m_counts);
            }
            catch (Exception e)
            {
                // Status text is replaced with a generic message; the exception detail goes only
                // to the log.
                m_logger.Error("Error during contact sync", e);
                Status.Text = "Exception occurred while doing contact sync";
                return TaskState.Failed;
            }
            finally
            {
                // Providers are disposed and set to null on every exit, including the early
                // Cancelled and Failed returns.
                if (m_directoryProvider != null)
                {
                    m_directoryProvider.Dispose();
                    m_directoryProvider = null;
                }

                if (m_mailboxProvider != null)
                {
                    m_mailboxProvider.Dispose();
                    m_mailboxProvider = null;
                }
            }
        }
        /// <summary>
        /// The all-failure check comes first and yields Failed. Otherwise the result is
        /// CompletedWithErrors when IsErrorCountOverThreshold reports true for
        /// ErrorThresholdPercent, and Completed when it does not.
        /// </summary>
        private TaskState GetTaskStatus(Counts taskResults)
        {
            if (taskResults.AreAllFailures)
            {
                return TaskState.Failed;
            }
            if (taskResults.IsErrorCountOverThreshold(m_params.ErrorThresholdPercent))
            {
                return TaskState.CompletedWithErrors;
            }
            return TaskState.Completed;
        }
        /// <summary>
        /// Requests the contacts status for m_serial and then sleeps waitInterval. This repeats
        /// while there is no result or its status is 0 or 1; any other status, or a stop signal,
        /// ends the loop. The request comes before the sleep, so every pass waits once even after a
        /// final answer.
        /// </summary>
        private TaskState PollBackend(int waitInterval)
        {
            SyncResult result = null;
            while (!StopSignalled && (result == null || result.status == 0
                || result.status == 1))
            {
                result = m_syncComponent.GetSyncStatus(m_serial, (int) LegacySyncType.Contacts);
                m_threadService.Sleep(waitInterval);
            }
            if (StopSignalled)
            {
                Status.Text = "Contact sync cancelled after information sent to the data center.";
                m_logger.Info(Status.Text);
                return TaskState.Cancelled;
            }
            m_logger.Info(string.Format("Total Users {0}, Total Contacts {2}, Adds {1}, Updates {3}", result.total, result.adds, result.removes, result.updates));

            // The summary mixes local counts with the backend's adds and updates. For example, 120
            // contacts for 4 users, 10 adds, 3 updates and 1 error gives "Successfully processed
            // 120 contacts for 4 users; with 10 adds and 3 updates. Encountered errors for 1
            // users."
            var sb = new StringBuilder();
            sb.AppendFormat("Successfully processed {0} contacts for {1} users", m_counts.ObjectCount, m_counts.TotalCount);
            sb.AppendFormat("; with {0} adds and {1} updates", result.adds, result.updates);
            sb.AppendFormat(". Encountered errors for {0} users.", m_counts.ErrorCount);

            // The skipped-users note is added only when some users were not processed.
            if (m_counts.NotProcessedCount > 0)
                sb.AppendFormat(" Skipped: {0} users.", m_counts.NotProcessedCount);

            m_logger.Info("Contact Sync status message from TELLERA Backend:" + sb);
            updateText(sb.ToString());

            return GetTaskStatus(m_counts);
        }

        /// <summary>
        /// Polls with the manual interval whatever the run type.
        /// </summary>
        protected TaskState ResultPolling()
        {
            return PollBackend(MANUAL_POLL_TIME);
        }

        /// <summary>
        /// Splits contacts against lastSyncTime. A creation time after it makes a contact new;
        /// otherwise a modification time after it makes it changed; nulls and contacts with neither
        /// are left out. With lastSyncTime 10:00: created 10:05 is new, created 09:00 and modified
        /// 10:02 is changed, and created 09:00 and modified 09:30 is neither. The output lists are
        /// filled in place.
        /// </summary>
        private string SetChangedAndNew(DateTime lastSyncTime, IList contacts, IList changedContacts, IList newContacts, string userName)
        {
            foreach (ContactAccount contact in contacts)
            {
                if (contact != null)
                {
                    DateTime createdTime = contact.CreatedTime;
                    // Both sides go through ToUniversalTime so the comparison uses one time scale;
                    // that call treats a time of Unspecified kind as local.
                    if (createdTime.ToUniversalTime() > lastSyncTime.ToUniversalTime())
                    {
                        newContacts.Add(contact);
                    }
                    else
                    {
                        DateTime modTime = contact.LastModifiedTime;
                        if (modTime.ToUniversalTime() > lastSyncTime.ToUniversalTime())
                        {
                            changedContacts.Add(contact);
                        }
                    }
                }
            }

            // Arguments are numbered as placed, so {2} is the user name and {3} the total contact
            // count.
            var retVal = string.Format("Found {0} new contacts and {1} changed contacts out of {3} total for user {2}.", newContacts.Count, changedContacts.Count, userName, contacts.Count);
            m_logger.Debug(retVal);
            return retVal;
        }

        /// <summary>
        /// Tests both PDL databases even when the first fails, so both errors are logged.
        /// Status.Text keeps the last failure, and the result is true only if both tests pass.
        /// </summary>
        private bool OpenPDLDatabases()
        {
            bool retVal = true;

            var directoryDB = PDLDirectoryDB.Instance;
            if (!directoryDB.TestDatabase())
            {
                var temp = "Could not open the directory db";
                Status.Text = temp;
                m_logger.Error(temp);
                retVal = false;
            }

            var fullyExpandedDB = PDLFullyExpandedDListDB.Instance;
            if (!fullyExpandedDB.TestDatabase())
            {
                var temp = "Could not open the fully expanded mailing list db";
                Status.Text = temp;
                m_logger.Error(temp);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Chooses per user between a full and a diff package. With no stored row, all contacts go
        /// as a full package. A mailbox count of 0 sends an empty full package only when the stored
        /// total was nonzero. Otherwise modified contacts are fetched, and HasBeenDeletes chooses
        /// between a full resend and a diff. The user's row is then saved with the new counts.
        /// </summary>
        protected override MailboxSendData AddDataFromProviderToQueue(UserAccount user,
                                                                      IMailboxSyncSession session,
                                                                      RunType runType)
        {
            if (user == null) throw new Exception("Cannot get mailbox information. User account is null.");

            var userData = GetUserData(user.SystemID);

            IList objectList = null;
            ContactSendData sendData = null;
            int count = 0;
            // Captured before any fetch, so contacts changed while this user is being read fall
            // after the saved sync time and are picked up next run.
            DateTime runStartTime = DateTime.UtcNow;

            if (userData == null)
            {
                m_logger.Debug(string.Format("No data in database, getting full contacts for user {0}.", user.DisplayName));
                var allObjects = GetAllObjects(session, null);

                // Addresses are normalized before packaging, so the queued contacts carry the
                // resolved forms.
                NormalizeContactData(allObjects);

                sendData = PackageFulls(user, allObjects, session) as ContactSendData;
                // count is saved by SaveMailboxData as the entry count that the next run's delete
                // check compares against.
                count = sendData.ContactCount;
            }
            else
            {
                count = GetObjectCount(session, userData);

                // A count of 0 with a stored TotalCount of, say, 5 means everything was removed,
                // so an empty full package replaces the backend's copy. A stored 0 and a current 0
                // queue nothing.
                if (count == 0)
                {
                    if (count != userData.TotalCount)
                    {
                        sendData =
                            PackageFulls(user, new ArrayList(), session) as
                            ContactSendData;
                    }
                }
                else
                {
                    objectList = GetModifiedObjects(session, userData);
                    // When deletes are detected, the modified list is dropped and all contacts are
                    // sent as a full package. userData is set to null, so the PDL fetch below
                    // starts from DateTime.MinValue and SaveMailboxData stamps the current UTC
                    // time.
                    if (HasBeenDeletes(userData, session, objectList, count))
                    {
                        var allObject = GetAllObjects(session, userData);
                        userData = null;
                        NormalizeContactData(allObject);
                        sendData = PackageFulls(user, allObject, session) as ContactSendData;
                    }
                    else
                    {
                        NormalizeContactData(objectList);
                        sendData = PackageDiffs(userData, user, objectList, session) as ContactSendData;
                    }
                }
            }
            // sendData stays null when no contact changed; then only PDLs, if any, are queued for
            // this user.
            if (sendData != null)
            {
                AddToQueue(sendData.TranslateContactData( Desc.Name, m_syncComponent, m_statusData, m_serial),
                           sendData.GetCount(), user);
            }

            int pdlsCount = 0;
            if (m_pdlEnabled)
            {
                // A null userData, from a first sync or a full resend, passes DateTime.MinValue so
                // every list is processed from the start.
                var pdlList = GetPDLS(session, userData == null ? DateTime.MinValue : userData.LastSyncTime);
                // The lists are counted into m_pdlCounts and queued only when CheckForPDLChanges
                // reports a change.
                if (CheckForPDLChanges(pdlList, userData))
                {
                    pdlsCount = pdlList.Count;
                    m_pdlCounts.IncObjectCount(pdlsCount);
                    AddToQueue(ContactSendData.TranslatePDLS(pdlList, user, Desc.Name, m_syncComponent,
                                                             m_statusData, m_serial, m_runType), pdlList.Count, user);
                }
            }

            // Only a user on the diff path gets runStartTime; with a null userData,
            // SaveMailboxData uses the current UTC time instead.
            if (userData != null)
                userData.LastSyncTime = runStartTime;

            // The row is saved even when nothing was queued, which refreshes the counts the next
            // run compares against.
            SaveMailboxData(user.SystemID, count, pdlsCount, userData);

            return sendData;
        }

        /// <summary>
        /// Reads every personal list from the session and lets ProcessPersonalDistributionLists
        /// reduce them against lastSyncTime. The result holds ProviderDistributionList items, which
        /// CheckForPDLChanges iterates.
        /// </summary>
        private ArrayList GetPDLS(IMailboxSyncSession session, DateTime lastSyncTime)
        {
            var allPersonalDistributionLists = session.GetAllPersonalDistributionLists();
            var pdl = new ProcessPersonalDistributionLists(m_taskDesc, Status);

            var pdlList = pdl.Process(allPersonalDistributionLists, lastSyncTime);
            return pdlList;
        }

        /// <summary>
        /// Reports a change when there is no stored row or the stored NumberPDLS differs from the
        /// list count. A list that is modified, is not a diff, or is a diff with added or deleted
        /// members also counts. Matching counts with only unchanged diff lists return false, as do
        /// an empty list and a stored count of 0.
        /// </summary>
        private bool CheckForPDLChanges(ArrayList pdlList, ContactDatabaseData contactDatabaseData)
        {
            if (contactDatabaseData == null) //no db data means we need it
                return true;

            //if the number of pdls is different, send it
            if (contactDatabaseData.NumberPDLS != pdlList.Count)
                return true;

            foreach (ProviderDistributionList pdl in pdlList)
            {
                if (pdl.HasBeenModified)
                    return true;
                if (pdl.isDiff && (pdl.AddMembers.Count > 0 || pdl.DeletedMembers.Count > 0))
                    return true;
                else if (!pdl.isDiff)
                    return true;
            }

            return false;
        }

        
        /// <summary>
        /// Rewrites each contact's address set in place. Strings of two characters or fewer are
        /// dropped and parsable addresses are kept. Any other string is looked up as an alias
        /// through the directory provider, and the original is kept when the lookup returns null.
        /// The HashSet removes duplicates, such as an alias that resolves to an address already
        /// present.
        /// </summary>
        protected void NormalizeContactData(IList list)
        {
            if (list == null) return;
            
            foreach (ContactAccount contact in list)
            {
                if (contact == null) continue;

                var set = new HashSet<string>();

                foreach (var email in contact.emailAddresses)
                {
                    if (email.Length > 2)
                    {
                        if (m_emailParser.Parse(email))
                        {
                            set.Add(email);
                        }
                        else
                        {
                            // try getting an email address for  the potential alias
                            var emailAddress = m_directoryProvider.GetEmailAddress(email);

                            if (emailAddress != null)
                            {
                                set.Add(emailAddress);
                            }
                            else
                            {
                                set.Add(email);
                                m_logger.Debug(String.Format("Could not find contact address [{0}]", email));
                            }
                        }
                    }
                }

                // Each contact gets its own new set, which replaces the original collection.
                contact.emailAddresses = set;
            }
        }

        /// <summary>
        /// Every call returns a ContactSendData holding all objects as a full list, even an empty
        /// list, which is how removal of all contacts is sent.
        /// </summary>
        protected override MailboxSendData PackageFulls(UserAccount user, IList allObjects, IMailboxSyncSession session)
        {
            updateText(string.Format("Sending {0} contacts for user {1}.", allObjects.Count, user.DisplayName));
            return new ContactSendData(user, allObjects, m_runType);
        }

        /// <summary>
        /// The cast means any IMailboxDatabaseData other than ContactDatabaseData throws.
        /// GetModifiedObjects fetched with ClockSkewMinutes subtracted, so entries between the
        /// skewed cutoff and LastSyncTime are filtered out here. The result is null when nothing
        /// newer remains, leaving the caller nothing to queue.
        /// </summary>
        protected override MailboxSendData PackageDiffs(IMailboxDatabaseData userData, UserAccount user, IList modifiedList, IMailboxSyncSession session)
        {
            var contactUserData = (ContactDatabaseData)userData;
            var lastSyncTime = contactUserData.LastSyncTime;
            var newList = new ArrayList(modifiedList.Count);
            var changedList = new ArrayList(modifiedList.Count);
            string retVal = SetChangedAndNew(lastSyncTime, modifiedList, changedList, newList, user.DisplayName);
            ContactSendData sendData = null;

            if (changedList.Count == 0 && newList.Count == 0)
            {
                retVal = "No new or changed contacts found for user " + user.DisplayName;
            }
            else
            {
                sendData = new ContactSendData(user, newList, changedList, m_runType);
            }
            updateText(retVal);
            return sendData;
        }
        /// <summary>
        /// The count comes from the session alone; the stored data is not consulted.
        /// </summary>
        protected override int GetObjectCount(IMailboxSyncSession session, IMailboxDatabaseData mailboxData)
        {
            return session.GetCountOfContacts();
        }

        /// <summary>
        /// Infers deletes from counts: contacts created after LastSyncTime are new, so totalObjects
        /// minus newCount is the number of older contacts still present. For example, stored 50,
        /// total 52 and 3 new leave 49 older contacts; 50 exceeds 49, so deletes are reported. A
        /// missing session, data or list returns true, which forces a full resend.
        /// </summary>
        protected override bool HasBeenDeletes(IMailboxDatabaseData userData, IMailboxSyncSession session, IList modifiedList, int totalObjects) // Override lets you do it differently.
        {
            if (session == null || userData == null || modifiedList == null)
            {
                return true;
            }
            var data = userData as ContactDatabaseData;
            if (data == null) throw new InvalidCastException("Unable to perform type conversion from MailboxDatabaseData to ContactDatabaseData");
            var newCount = 0;

            if (modifiedList.Count > 0)
            {
                foreach (ContactAccount contact in modifiedList)
                {
                    // A null contact is skipped and never counts as new.
                    if (contact != null && contact.CreatedTime > data.LastSyncTime)
                    {
                        m_logger.Debug(string.Format("New contact found : contactCreated Time is {0} DB.LastSyncTime is {1}", contact.CreatedTime, data.LastSyncTime));
                        newCount++;
                    }
                }
            }
            var hasBeenDelete = true;
            if (data.NumberContactEntries > (totalObjects - newCount))
            {
                m_logger.Debug(string.Format("There have been contact deletes:  Number of contacts from DB : {0} Total Contacts {1} New Contacts {2}",
                                              data.NumberContactEntries, totalObjects, newCount)); 
                hasBeenDelete = true;
            }
            else
            {
                m_logger.Debug("No contact deletes detected.");
                hasBeenDelete = false;
            }

            return hasBeenDelete;
        }

        /// <summary>
        /// A nonzero errorCode logs the failure, resets the user's stored row when the primary
        /// email maps to a user, and adds one error. Otherwise any errorString is logged as
        /// information and one success is added.
        /// </summary>
        protected void ProcessContactResult(DiffSavedResult result, Hashtable emailToUserMap)
        {
            if (result.errorCode != 0)
            {
                m_logger.Error(
                    string.Format("[{0}] [{1}] had error code [{2}] with error {3}.", 
                                  result.primaryEmail, 
                                  result.distinguishedName, 
                                  result.errorCode,
                                  result.errorString));

                if(emailToUserMap != null && result.primaryEmail != null)
                {
                    var user = (UserAccount)emailToUserMap[result.primaryEmail.ToLower()];
                    if(user != null)
                    {
                        // A failed user's row is reset to zero counts and no last sync time, so
                        // the next run sends all of that user's contacts and lists again. The map
                        // is keyed by lower-case primary email.
                        SaveMailboxData(user.SystemID, 0, 0, new ContactDatabaseData(user.SystemID, 0, 0, DateTime.MinValue));
                    }
                }
                m_counts.IncErrorCount(1);
                return;
            }
            m_logger.Info(string.Format("{0} had {1} new {2} updated {3} and full.", result.primaryEmail,
                                        result.newCount, result.updatedCount, result.fullCount));
            if (!string.IsNullOrEmpty(result.errorString))
            {
                m_logger.Info(string.Format("{0} had message {1}", result.primaryEmail, result.errorString));
            }
            m_counts.IncSuccessCount(1);
        }

        /// <summary>
        /// Counts into the Counts object the caller passes rather than m_pdlCounts, so
        /// FlushDataInQueue can fold a whole result set into one outcome.
        /// </summary>
        protected void ProcessPersonalDLResult(DiffSavedResult result, Counts counts)
        {
            if (result.errorCode != 0)
            {
                m_logger.Error(string.Format("[{0}] had error code [{1}] with error {2}.", result.primaryEmail,
                                             result.errorCode, result.errorString));
                counts.IncErrorCount(1);
                return;
            }
            if (!string.IsNullOrEmpty(result.errorString))
            {
                m_logger.Info(string.Format("{0} had message {1}", result.primaryEmail, result.errorString));
            }
            else
            {
                m_logger.Info(string.Format("{0} had {1} Personal Distribution List {2} new {3} updated {4} and full.", result.primaryEmail,
                                result.distinguishedName,
                                result.newCount, result.updatedCount, result.fullCount));
            }
            
            counts.IncSuccessCount(1);
        }
        /// <summary>
        /// Splits one queue into ContactData and PersonalDListWrapper items, sends contacts through
        /// SendMailboxData and PDLs through SendPersonalDistributionLists, and feeds each result to
        /// the matching processor. Nulls are skipped and unknown types are only logged. Any
        /// exception is logged with the thread name and rethrown to the caller.
        /// </summary>
        protected override void FlushDataInQueue(ArrayList sendQueue, Hashtable emailToUserMap, int sizeOfDataInQueue)
        {
            if (sendQueue.Count == 0)
                return;
            
            try
            {
                // The initial capacity assumes half the queue for each kind; the lists grow as
                // needed.
                var contacts = new ArrayList(sendQueue.Count / 2);
                var pdls = new ArrayList(sendQueue.Count / 2);
                int sizeOfPDLDataInQueue = 0;
                int numberOfContactsInSendQueue = 0;
                foreach (var item in sendQueue)
                {
                    if (item == null) continue;

                    if (item is ContactData)
                    {
                        var temp = item as ContactData;

                        // The sum of updated, new and full contacts across the queued records
                        // feeds only the log line below.
                        if (temp != null)
                            numberOfContactsInSendQueue = numberOfContactsInSendQueue + temp.updatedContacts.Length + temp.newContacts.Length + temp.contacts.Length;

                        contacts.Add(item);
                    }
                    else if (item is PersonalDListWrapper)
                    {
                        var temp = item as PersonalDListWrapper;
                        // Each PDL wrapper adds one to the PDL total, so m_pdlCounts counts
                        // wrappers, not individual lists.
                        m_pdlCounts.IncTotalCount(1);
                        pdls.Add(temp);
                        if (temp != null && temp.pdls != null)
                            sizeOfPDLDataInQueue = sizeOfPDLDataInQueue + temp.pdls.Length;
                    }
                    else
                    {
                        m_logger.Error("Unrecognized type in contacts send queue " + item.GetType());
                    }
                }

                if (contacts.Count > 0)
                {
                    var now = DateTime.Now;
                    m_logger.Info(String.Format("Thread {0} Sending {1} users' {2} {3} to TELLERA.", Thread.CurrentThread.Name, contacts.Count, numberOfContactsInSendQueue, m_objectName));
                    // SaveResultSet pairs the send results with emailToUserMap, so
                    // ProcessContactResult can find the user to reset when a result fails.
                    var resultSet = new TELLERA.Components.Synchronization.SaveResultSet(SendMailboxData(contacts),emailToUserMap);
                    var done = DateTime.Now - now;
                    m_logger.Info(String.Format("Thread {0} send took {1}", Thread.CurrentThread.Name, done.ToString()));

                    if (resultSet.Results != null)
                        foreach (DiffSavedResult result in resultSet.Results)
                        {
                            ProcessContactResult(result, resultSet.EmailToUserMap);
                        }
                }

                if (pdls.Count > 0)
                {
                    var now = DateTime.Now;

                    m_logger.Info(string.Format("Thread {0} sending {1} users {2} {3} to TELLERA.", Thread.CurrentThread.Name, pdls.Count, sizeOfPDLDataInQueue, "Personal Distribution Lists"));
                    PersonalDListResultWrapper result1 = m_syncComponent.SendPersonalDistributionLists(pdls);

                    var done = DateTime.Now - now;
                    m_logger.Info(string.Format("Thread {0} {1} Send took : {2} ", Thread.CurrentThread.Name, "Personal Distribution Lists", done.ToString()));

                    if (result1 != null)
                    {
                        // Each result set becomes one PDL success or one error; a single failing
                        // list in the set counts the whole set as an error.
                        foreach (DiffSavedResultSet set in result1.resultSets)
                        {
                            var successCounter = new Counts("");
                            foreach (DiffSavedResult result in set.results)
                            {
                                ProcessPersonalDLResult(result, successCounter);
                            }
                            if(successCounter.HasErrors)
                            {
                                m_pdlCounts.IncErrorCount(1);
                            }
                            else
                            {
                                m_pdlCounts.IncSuccessCount(1);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_logger.Error(string.Format("Thread {0} Error sending contact data array to the TELLERA back end.", Thread.CurrentThread.Name), e);
                throw;
            }
        }

        /// <summary>
        /// Applies the run log's full-or-diff decision to local storage. A full run truncates
        /// ContactsInfoDB, resets ContactRuns and clears the force flag; a diff run increments
        /// ContactRuns. The PDL database is truncated on a full run when PDLs are on, and whenever
        /// it exists when PDLs are off. Exceptions are logged without stopping the task.
        /// </summary>
        private void OpenDatabase()
        {
            try
            {
                // The log is reloaded so a ForceFullContactRun saved earlier in OnExecuteTask is
                // seen here.
                var runLog = TaskRunLog.Load();
                var statusData = CreateStatusData(m_runType);
                if (runLog.ShouldScheduleFullContacts(statusData))
                {
                    m_logger.Info(string.Format("Doing full mailbox sync having run {0} times.", runLog.ContactRuns));
                    if (ContactsInfoDB.Instance.TestDatabase())
                    {
                        ContactsInfoDB.Instance.Truncate();
                    }
                    else
                    {
                        m_logger.Info("ContactsInfoDB Database does not exist");
                    }
                    runLog.ContactRuns = 0;
                    runLog.ForceFullContactRun = false;
                }
                else
                {
                    m_logger.Info(string.Format("Opening mailbox database having run {0} times.", runLog.ContactRuns));
                    if (!ContactsInfoDB.Instance.TestDatabase())
                    {
                        m_logger.Info("ContactsInfoDB Database does not exist");
                    }
                    runLog.ContactRuns++;
                }
                if (m_pdlEnabled)
                {
                    // ShouldScheduleFullContacts is asked again after ContactRuns and the force
                    // flag were changed above, so its answer can differ from the first call.
                    if (runLog.ShouldScheduleFullContacts(statusData))
                    {
                        if (FullyExpandedPersonalDListDB.Instance.TestDatabase())
                        {
                            m_logger.Error("Error opening fully expanded personal distribution lists database.");
                            FullyExpandedPersonalDListDB.Instance.Truncate();
                        }
                        else
                        {
                            m_logger.Error("Error opening fully expanded personal distribution lists database.");
                        }
                    }
                    else
                    {
                        if(!FullyExpandedPersonalDListDB.Instance.TestDatabase())
                        {
                            m_logger.Error("Error opening fully expanded personal distribution lists database.");
                        }
                    }
                }
                else
                {
                    // With PDLs off, an existing fully expanded PDL database is emptied on each
                    // run.
                    if (FullyExpandedPersonalDListDB.Instance.TestDatabase())
                    {
                        FullyExpandedPersonalDListDB.Instance.Truncate();
                    }
                }
                // Saved on both paths, so a reset or an incremented ContactRuns persists.
                runLog.Save();
            }
            catch (Exception e)
            {
                m_logger.Error("Error occurred opening database", e);
            }
        }

        /// <summary>
        /// Stores a new row from the counts, taking the sync time from mailboxData or, when it is
        /// null, the current UTC time. ProcessContactResult passes a row with DateTime.MinValue, so
        /// a failed user's next diff fetch uses no skew and starts from the beginning.
        /// </summary>
        protected IMailboxDatabaseData SaveMailboxData(string systemID, int numContacts, int numPDLS, IMailboxDatabaseData mailboxData)
        {
            var lastSyncTime = mailboxData == null ? DateTime.UtcNow : mailboxData.LastSyncTime;
            var contactDatabaseData = new ContactDatabaseData(systemID, numContacts, numPDLS, lastSyncTime);

            ContactsInfoDB.Instance.SaveData(contactDatabaseData);
            return contactDatabaseData;
        }

        /// <summary>
        /// A null result sends the user down the full path in AddDataFromProviderToQueue.
        /// </summary>
        protected ContactDatabaseData GetUserData(string systemID)
        {
            return ContactsInfoDB.Instance.GetDatabaseObject(systemID);
        }

        /// <summary>
        /// The contact file manager goes with the queue to SendContactData, the same instance later
        /// given to FinishContactData.
        /// </summary>
        protected override DiffSavedResultSet SendMailboxData(ArrayList sendQueue)
        {

            return m_syncComponent.SendContactData(sendQueue, m_contactFileManager);
        }

        protected override IList GetAllObjects(IMailboxSyncSession session, IMailboxDatabaseData mailboxData)
        {
            return session.GetAllContacts();
        }

        /// <summary>
        /// Moves the cutoff back by ClockSkewMinutes; for example, a LastSyncTime of 10:00 with 5
        /// minutes asks for changes since 09:55. DateTime.MinValue is left alone, since subtracting
        /// from it would throw ArgumentOutOfRangeException.
        /// </summary>
        protected override IList GetModifiedObjects(IMailboxSyncSession session, IMailboxDatabaseData mailboxData)
        {
            var contactDatabaseData = mailboxData as ContactDatabaseData;
            var lastSyncTime = contactDatabaseData.LastSyncTime;
            if (lastSyncTime > DateTime.MinValue)
            {
                lastSyncTime = lastSyncTime.Subtract(new TimeSpan(0, m_params.ClockSkewMinutes, 0));
            }
            return session.GetModifiedContacts(lastSyncTime);
        }
    }
}
