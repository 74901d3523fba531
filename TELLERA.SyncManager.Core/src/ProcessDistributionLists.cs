/*
 * Reads mailing lists and custom accounts from a directory provider, flattens nested lists into
 * plain member sets, and sends them to the back end in batches. Process runs the steps in a fixed
 * order. It clears the distribution-list store and prepares the fully expanded store. It then
 * handles custom accounts. It stores every provider list in DistributionListDB, then expands each
 * list from that store by recursive lookups and optionally diffs it against the expansion saved on
 * the previous run. Expanded lists go into a shared send queue, which is flushed whenever its
 * member weight passes a threshold and once more at the end, before the data set is finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using log4net;

using TELLERA.Utils.Mail;
using TELLERA.Components.Database;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Utils;

namespace TELLERA.SyncManager.Core
{

    /// <summary>
    /// Holds the state of one run: the send queue and its member weight, a flush counter, and a
    /// user cache that grows as members are resolved. None of these are reset except by FlushDL, so
    /// a fresh instance is expected per run.
    /// </summary>
    public class ProcessDistributionLists
    {
        #region Thread Variables
        private DirectoryTaskParameters m_parms;
        private TaskDesc m_taskDesc;

        private ITaskStatus m_status;

        private ILog m_logger = LogManager.GetLogger(typeof(ProcessDistributionLists));

        /// <summary>
        /// Starts at -1 and is always overwritten by the constructor; it is passed unchanged to
        /// translation and to the final finish call.
        /// </summary>
        private int m_serial = -1;
        private RunType m_runType;

        private Rfc822AddressParser m_emailParser = new Rfc822AddressParser();

        /// <summary>
        /// Running weight of the queued lists: for each list, its member count plus its added and
        /// deleted counts plus one. FlushDL resets it to 0 only after a successful send.
        /// </summary>
        private int m_dlistMembersInQueue;
        /// <summary>
        /// Taken from the task parameters; the queue is flushed once the weight becomes strictly
        /// greater than this value.
        /// </summary>
        private int m_dlistSendThreshold;
        /// <summary>
        /// Incremented once per successful send in FlushDL.
        /// </summary>
        private int m_chunkCount;
        private DirectorySyncTask m_syncTask;

        private SyncFileManager m_fileManager;

        /// <summary>
        /// Supplied by the caller and updated by isUser, so users fetched from DirectoryDB here
        /// also stay in the caller's dictionary.
        /// </summary>
        private Dictionary<string, DirectoryUser> m_userCache;
        /// <summary>
        /// Holds lists waiting to be sent, and is also the object that SendDLToBackEnd and FlushDL
        /// lock on.
        /// </summary>
        private ArrayList m_dListSendQueue = new ArrayList();
        //branding
        private string m_statusSendingMailingLists = "Sending {0} mailing lists with {1} members to TELLERA";
        private string m_statusSendingDistLists = "Sending distribution lists to TELLERA.";

        /// <summary>
        /// Passed to the provider when custom accounts are requested.
        /// </summary>
        private bool m_office365Enabled;

        /// <summary>
        /// May be null, in which case CheckCustomUserAgainstCapturePolicy never changes a member
        /// type.
        /// </summary>
        private CapturePolicyReport m_capturePolicyReport;
        #endregion
        /// <summary>
        /// Stores the run context and replaces both status templates with branded text, keeping the
        /// built-in strings as the fallback values.
        /// </summary>
        public ProcessDistributionLists(DirectorySyncTask syncTask, TaskDesc taskDesc, DirectoryTaskParameters parms, ITaskStatus status, int serial, RunType runType, TELLERA.Components.Synchronization.SyncFileManager syncFileManager, Dictionary<string, DirectoryUser> userCache, bool office365Enabled, CapturePolicyReport capturePolicyReport)
        {
            m_syncTask = syncTask;
            m_parms = parms;
            m_status = status;
            m_serial = serial;
            m_runType = runType;
            m_dlistSendThreshold = parms.DListSendThreshold;
            m_taskDesc = taskDesc;

            m_fileManager = syncFileManager;

            m_userCache = userCache;

            m_office365Enabled = office365Enabled;

            m_capturePolicyReport = capturePolicyReport;

            Brander brander = Brander.getInstance();

            m_statusSendingMailingLists = brander.getBrandedText("BrandingText", "Core.processDistributionLists.statusSendingMailingLists", m_statusSendingMailingLists);
            m_statusSendingDistLists = brander.getBrandedText("BrandingText", "Core.sendingDistLists", m_statusSendingDistLists);
        }

        /// <summary>
        /// Returns Cancelled if a stop was signalled by the end of the list phase, Completed
        /// otherwise, and CompletedWithErrors if any step throws. A stop during the custom-account
        /// phase only ends that phase, so list retrieval still starts.
        /// </summary>
        public TaskState Process(IDirectorySyncProvider provider, SynchronizationComponent syncComponent, TopologyData topologyData)
        {
            try
            {
                string error = null;
                
                // The status text at entry is kept so the final message can be appended to it
                // rather than replacing it.
                string LogStatus = m_status.Text;

                // Clearing the store matters because GetDLMembers and isGroup resolve lists from
                // it; stale lists would be expanded as nested groups. If the test fails, the error
                // is only reported and the run carries on.
                if (DistributionListDB.Instance.TestDatabase())
                {
                    DistributionListDB.Instance.Truncate();
                }
                else
                {
                    error = "distributionlist db does not exist";
                    m_status.Text = error;
                    m_logger.Error(error);
                }
                // Must run before any list is diffed, because it decides whether the previous
                // expansions are kept or wiped.
                OpenExpandedDB();

                // Custom accounts are written to DirectoryDB before lists are expanded, so isUser
                // can resolve them as list members.
                ProcessCustomUsers(provider, syncComponent);

                m_status.Text = "Starting retrieval of mailing lists from the directory";

                string result = ProcessAllDistributionLists(provider, syncComponent, topologyData);
                if (m_syncTask.StopSignalled)
                {
                    m_status.Text = string.Format("{0} {1}", LogStatus, "Processing of mailing lists was cancelled");
                    return TaskState.Cancelled;
                }

                // Example: an entry status of "Sync started." and a result of "Processed 3 mailing
                // lists." give "Sync started. Processed 3 mailing lists.".
                m_status.Text = string.Format("{0} {1}", LogStatus, result);
                return TaskState.Completed;
            }
            catch (Exception e)
            {
                m_logger.Error("Error occurred syncing mailing lists.", e);
                m_status.Text = "Error occurred synchronizing mailing lists.";
                return TaskState.CompletedWithErrors;
            }
        }

        /// <summary>
        /// A null enumerable skips the phase and leaves the status untouched. Each account with a
        /// primary address containing an inner space is skipped: " a b@x " trims to "a b@x" and is
        /// dropped, while " ab@x " passes. Other addresses with spaces are stripped, the account is
        /// saved to DirectoryDB, and accounts in the local organization are also queued as
        /// single-member lists.
        /// </summary>
        private void ProcessCustomUsers(IDirectorySyncProvider provider, SynchronizationComponent syncComponent)
        {
            ICustomAccountEnumerable customUsers = provider.GetCustomAccounts(m_office365Enabled);
            if (customUsers != null)
            {
                int customUsersCount = 0;
                m_status.Text = "Starting retrieval of custom accounts from the directory";
                // The using block disposes the enumerable even when the loop returns early on a
                // stop signal.
                using (ICustomAccountEnumerable custEnum = customUsers)
                {
                    foreach (UserAccount user in customUsers)
                    {
                        // With a null primary address the space checks are skipped and the account
                        // still goes on to be saved.
                        if (user.EmailAddresses[0] != null)
                        {
                            var primaryEmail = user.EmailAddresses[0].ToString();
                            if (primaryEmail.Trim().Contains(" "))
                            {
                                m_logger.Warn(string.Format("Skipping custom user {0} because the primary email address contains space. Primary email address: {1}", user.DisplayName, primaryEmail));
                                continue;
                            }
                            EmailAddressUtil.RemoveEmailAddressesWithSpace(user.EmailAddresses);
                        }

                        // The boolean result is ignored; failures are only logged inside the call.
                        AddCustomUserToDirectoryDatabase(user);
                               
                        if (user.InLocalOrganization)
                        {
                            SendDLToBackEnd(CreateDLFromUser(user), syncComponent);
                        }
                        
                        m_logger.Debug(string.Format("Adding custom Account {0} with address {1}", user.DisplayName, user.EmailAddresses[0]));
                        customUsersCount++;
                        // Stop is checked after an account is fully handled, and returning here
                        // skips the "Retrieved" status update.
                        if (m_syncTask.StopSignalled)
                        {
                            return;
                        }
                    }
                }
                m_status.Text = "Retrieved " + customUsersCount + " custom accounts from the directory";
            }
        }

        /// <summary>
        /// Wraps a custom account as a list whose only member is the account itself. Addresses are
        /// de-duplicated in first-seen order, so [a, b, a] becomes [a, b]. isDiff is false, so the
        /// list is sent whole rather than as changes.
        /// </summary>
        private ProviderDistributionList CreateDLFromUser(UserAccount user)
        {
            ProviderDistributionList syncedList = new ProviderDistributionList(new DistributionList());

            syncedList.DList.DisplayName = user.DisplayName;
            syncedList.DList.DistinguishedName = user.DistinguishedName;

            ArrayList al = new ArrayList(user.EmailAddresses.Count);
            
            foreach (string emailAddress in user.EmailAddresses)
            {
                if (!al.Contains(emailAddress))
                   al.Add(emailAddress);
            }

            syncedList.DList.EmailAddresses = al;

            // The address-list visibility flag is stored as 1 when shown and 0 when hidden.
            syncedList.DList.DisplayList = (user.ShowInAddressList ? 1 : 0);            
            syncedList.DList.Type = GetDListType(user);
            DListDataType memberType = CheckCustomUserAgainstCapturePolicy(user);
            syncedList.DList.AddMember(new DistributionListMember(user.DistinguishedName, user.DisplayName, user.EmailAddresses[0], memberType));
            syncedList.isDiff = false;

            return syncedList;
        }

        /// <summary>
        /// Only a USER-type account with a policy report present can change type. It becomes
        /// EXTERNAL_WITH_ENVELOPEJOURNALINGENABLED only if it is hidden or disabled, is a special
        /// mailbox, and has a primary address listed in the capture policy. FOLDER accounts and all
        /// other cases keep their type.
        /// </summary>
        private DListDataType CheckCustomUserAgainstCapturePolicy(UserAccount user)
        {
            DListDataType memberType = GetMemberType(user);
            if (m_capturePolicyReport != null && memberType == DListDataType.USER)
            {
                if (user.HiddenMailbox || user.DisabledAccount)
                {
                    if (user.EmailAddresses[0] != null && user.SpecialMailbox && m_capturePolicyReport.IsUserEmailInCapturePolicy(user.EmailAddresses[0].ToString()))
                        memberType = DListDataType.EXTERNAL_WITH_ENVELOPEJOURNALINGENABLED;
                }
            }
            return memberType;
        }

        /// <summary>
        /// Returns true without saving anything when DirectoryDB.Instance is null. Otherwise it
        /// saves a record keyed by the distinguished name. If the legacy DN differs, it saves a
        /// second record keyed by that DN, so a member referencing either name resolves. It returns
        /// false on a missing primary address or on a failed save.
        /// </summary>
        private bool AddCustomUserToDirectoryDatabase(UserAccount user)
        {
            if (DirectoryDB.Instance != null)
            {
                if (user.EmailAddresses != null && user.EmailAddresses[0] != null)
                {
                    // The account object is modified in place, so the caller's copy also has a
                    // lower-cased SystemID afterwards.
                    user.SystemID = user.SystemID.ToLower();
                    DirectoryUser dbUser = new DirectoryUser(user.DistinguishedName, user.SystemID, user.EmailAddresses[0], user.DisplayName, user.HomeServerDisplayName, user.HomeServerDistinguishedName, user.HomeStoreDistinguishedName, user.MailboxID, user.MailboxLocation, user.DomainName, user.UserName, user.InLocalOrganization, GetMemberType(user), user.OnPreExchange2013Server);

                    if (!DirectoryDB.Instance.SaveData(dbUser))
                    {
                        m_logger.Error(string.Format("Error saving user {0}", user.DistinguishedName));
                        return false;
                    }

                    if (user.LegacyExchangeDN != null && !user.LegacyExchangeDN.Equals(user.DistinguishedName))
                    {
                        // The second record carries the distinguished name where the first carries
                        // the SystemID, and it is always typed USER rather than using
                        // GetMemberType.
                        dbUser = new DirectoryUser(user.LegacyExchangeDN, user.DistinguishedName, user.EmailAddresses[0], user.DisplayName, user.HomeServerDisplayName, user.HomeServerDistinguishedName, user.HomeStoreDistinguishedName, user.MailboxID, user.MailboxLocation, user.DomainName, user.UserName, user.InLocalOrganization, DListDataType.USER, user.OnPreExchange2013Server);                       
                        if (!DirectoryDB.Instance.SaveData(dbUser))
                        {
                            m_logger.Error(string.Format("Error saving user {0}", user.LegacyExchangeDN));
                            return false;
                        }
                    }
                }
                else
                {
                    m_logger.Debug(string.Format("No email address for user {0}", user.DistinguishedName));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same rule as GetMemberType: a public-folder marker in the notes gives FOLDER, and
        /// anything else gives USER.
        /// </summary>
        private DListDataType GetDListType(UserAccount user)
        {
            if (IsPublicFolder(user.Notes))
            {
                return DListDataType.FOLDER;
            }
            return DListDataType.USER;
        }

        private DListDataType GetMemberType(UserAccount user)
        {
            if (IsPublicFolder(user.Notes))
            {
                return DListDataType.FOLDER;
            }
            return DListDataType.USER;
        }

        /// <summary>
        /// Case-insensitive substring test. "Type=PublicFolder" and "PUBLIC-FOLDER" match, "public
        /// folder" with a space does not, and null gives false.
        /// </summary>
        private bool IsPublicFolder(string s)
        {
            if (s != null)
            {
                if (s.ToLower().IndexOf("publicfolder") != -1 ||
                    s.ToLower().IndexOf("public-folder") != -1)
                {
                    return true;
                }
            }
            return false;
        }

        private void OpenExpandedDB()
        {
            // Runs only when diffing is enabled with the value 1.
            if (m_parms.DListDiffEnabled == 1 && m_parms.DListDiffEnabled == 1)
            {
                TaskRunLog runLog = TaskRunLog.Load();

                SyncStatusData dirStatusData = m_syncTask.StatusData;

                bool bFetchDirectory;

                // On a full run the stored expansions are wiped. Each list then finds no prior
                // copy and is sent undiffed, while its new expansion is saved for the next run.
                // The run counter and force flag are reset.
                if (runLog.ShouldScheduleFullDirectory(dirStatusData))
                {
                    bFetchDirectory = FullyExpandedDListDB.Instance.TestDatabase();
                    if (bFetchDirectory)
                    {
                        FullyExpandedDListDB.Instance.Truncate();
                    }
                    runLog.DirectoryRuns = 0;
                    runLog.ForceFullDirectoryRun = false;
                }
                else
                {
                    // On an incremental run the stored expansions are kept for diffing, and the
                    // run counter is incremented.
                    bFetchDirectory = FullyExpandedDListDB.Instance.TestDatabase();
                    runLog.DirectoryRuns += 1;
                }
                // A failure is only reported here; later code checks FullyExpandedDListDB.Instance
                // to decide whether to diff.
                if (!bFetchDirectory)
                {
                    string log = "Could not open the fully expanded mailing list db";
                    m_status.Text = log;
                    m_logger.Error(log);
                }
                // The run log is saved whether or not the database opened, so counter changes
                // persist either way.
                runLog.Save();
            }
        }

        /// <summary>
        /// Works in two passes. The first stores every provider list in DistributionListDB and
        /// records its DN, name and count. Expansion must wait for that pass, because nested lists
        /// are resolved from the store. The second pass expands, optionally diffs, and queues each
        /// list. The method then flushes the remainder, sends an empty data set if no file was
        /// produced, and finishes the data set.
        /// </summary>
        private string ProcessAllDistributionLists(IDirectorySyncProvider provider, SynchronizationComponent syncComponent, TopologyData topologyData)
        {
            //DListInfo is cached to allow giving updates during the DList expansion. If not cached no feedback is given until all of the lists are processed.
            ArrayList resultsDLs = new ArrayList();

            using (IDListEnumerable dlistEnum = provider.GetDistributionLists(topologyData))
            {
                // The enumerable is disposed when the first pass ends, before any expansion
                // starts.
                foreach (DistributionList dlist in dlistEnum)
                {
                    m_logger.Debug("Started retrieving mailing list " + dlist.DisplayName);
                    m_status.Text = "Started retrieving mailing list " + dlist.DisplayName;

                    if (dlist.EmailAddresses[0] != null)
                    {
                        var primaryEmail = dlist.EmailAddresses[0].ToString();
                        if (primaryEmail.Trim().Contains(" "))
                        {
                            m_logger.Warn(string.Format("Skipping DList {0} because the DList primary email address contains space. Primary email address: {1}", dlist.DisplayName, primaryEmail));
                            continue;
                        }
                        EmailAddressUtil.RemoveEmailAddressesWithSpace(dlist.EmailAddresses);
                    }

                    // Every non-skipped list is stored, so it can later be expanded as a top-level
                    // list or found as a nested group.
                    DistributionListDB.Instance.SaveData(dlist);

                    resultsDLs.Add(new DLInfo(dlist.DistinguishedName, dlist.DisplayName, dlist.MemberCount));
                    m_logger.Debug("Finished retrieving mailing list " + dlist.DisplayName);
                }
            }//using

            int dlCount = 0;
            foreach (DLInfo info in resultsDLs)
            {
                /* Our members hash table is 2 times larger than probably needed. */
                Hashtable members = new Hashtable(info.MemberCount * 2 + 1);
                // Fresh tables per top-level list, so a group expanded for one list is still
                // expanded again for the next.
                Hashtable groups = new Hashtable();

                m_status.Text = "Processing mailing list " + info.DisplayName;
                m_logger.Debug("Starting to expand mailing list " + info.DisplayName);
                ProviderDistributionList indList = GetDLMembers(info.DistinguishedName, members, groups);
                // Null means the DN was missing from DistributionListDB; the list is skipped and
                // not counted.
                if (indList == null)
                {
                    continue;
                }
                // The table is keyed by member DN, so a user reached through several nested groups
                // is added once, and nested group entries are replaced by their users.
                indList.DList.ReplaceMembers(members.Values);
                m_logger.Debug("Finished expanding mailing list " + info.DisplayName);
                if (m_logger.IsDebugEnabled)
                {
                    indList.DList.Print();
                }

                ProviderDistributionList sendList = CreateSendingDistributionList(indList);

                if (m_logger.IsDebugEnabled)
                {
                    indList.PrintDiffInformation();
                }

                SendDLToBackEnd(sendList, syncComponent);
                dlCount++;
                // Cancelling here returns before FlushDL and FinishDistributionListData, so lists
                // still in the queue are not sent.
                if (m_syncTask.StopSignalled)
                {
                    return "Processing mailing lists was cancelled.";
                }
            }//foreach

            // Sends whatever stayed below the threshold. With an empty queue it still calls send
            // with zero lists.
            FlushDL(syncComponent);

            // Ok if we have NO mailing lists we want to call SendEmptyDistributionListData
            if (m_fileManager.Count() < 1)
            {
                syncComponent.SendEmptyDistributionListData(m_taskDesc.Name, m_fileManager);
            }

            // Closes the data set using the run serial, run type, retry count and send timeout.
            syncComponent.FinishDistributionListData(m_serial, m_runType, m_taskDesc.Name, m_fileManager, m_parms.RetryCount, m_parms.SendTimeout);
            m_logger.Info("Finishing up distribution list sync.");

            return string.Format("Processed {0} mailing lists.", dlCount);
        }

        /// <summary>
        /// Returns the input unchanged when diffing is off or the store is unavailable. Otherwise
        /// it loads the previous expansion before saving the current one, since the reverse order
        /// would compare the list with itself. When no previous copy exists, the list is returned
        /// undiffed but still saved, so the next run can diff it.
        /// </summary>
        private ProviderDistributionList CreateSendingDistributionList(ProviderDistributionList syncedList)
        {
            if (m_parms.DListDiffEnabled == 0 || FullyExpandedDListDB.Instance == null)
            {
                m_logger.Debug("Dlist Diff disabled or database is not available.");
                return syncedList;
            }

            // Looked up by the list's distinguished name, the same key SaveFullyExpandedDList
            // writes.
            DistributionList storedList = GetFullyExpandedDList(syncedList.DList.DistinguishedName);
            ProviderDistributionList result = new ProviderDistributionList(storedList);

            SaveFullyExpandedDList(syncedList.DList);

            if (syncedList == null || result.DList == null)
            {
                return syncedList;
            }

            // Fills the change sets on syncedList in place; the same object is then returned.
            DiffDistributionLists(syncedList, result);

            return syncedList;
        }

        /// <summary>
        /// A merge walk over two member maps. It assumes both enumerate in ascending key order
        /// consistent with the culture-sensitive compare. Example: stored [a, c] and synced [b, c]
        /// give a deleted, b added, and c compared field by field.
        /// </summary>
        private void DiffDistributionLists(ProviderDistributionList syncedList, ProviderDistributionList storedList)
        {
            m_logger.Debug("Starting diff of mailing list " + syncedList.DList.DisplayName);

            /* This is a diff algorithm. Psudeo Code:
             * while SyncProcessor Has Next or StoreProcessor Has Next
             *      if No SyncProcessor && Has StoreProcessor
             *          Add StoreProcessor.Next To Delete List
             *          StoreProcessor.MoveNext()
             *      else if No StoreProcessor && Has SyncProcessor
             *          Add SyncProcessor.Next To Add List
             *          SyncProcessor.MoveNext()
             *      else if StoreProcessor.Next.Key &lt; SyncProcessor.Next.KEy
             *          Add StoreProcessor.Next To Delete List
             *          StoreProcessor.MoveNext()
             *      else if StoreProcessor.Next.Key &gt; SyncProcessor.Next.KEy
             *          Add SyncProcessor.Next To Add List
             *          SyncProcessor.MoveNext()
             *       else // Member Exists
             *          if StoreProcessor.Next != SyncProcessor.Next
             *              Add StoreProcessor.Next To Delete List
             *              Add SyncProcessor.Next To Add List
             *          end if
             *          StoreProcessor.MoveNext()
             *          SyncProcessor.MoveNext()
             *      end if
             * end while
             */

            IDictionaryEnumerator storedMemberEnum = storedList.FullMembers.GetEnumerator();
            IDictionaryEnumerator syncedMemberEnum = syncedList.FullMembers.GetEnumerator();

            //Must enumerate to the first element.
            bool storedHasRows = storedMemberEnum.MoveNext();
            // Each enumerator starts before its first entry, and the flags record whether a
            // current entry exists.
            bool syncedHasRows = syncedMemberEnum.MoveNext();

            while (storedHasRows || syncedHasRows)
            {
                // The stored side is exhausted, so every remaining synced member is new.
                if (!storedHasRows && syncedHasRows != false)
                {
                    syncedList.AddMembers.Add(syncedMemberEnum.Key, syncedMemberEnum.Value);
                    syncedHasRows = syncedMemberEnum.MoveNext();
                }
                else if (storedHasRows && !syncedHasRows)
                {
                    // The synced side is exhausted, so every remaining stored member was removed.
                    syncedList.DeletedMembers.Add(storedMemberEnum.Key, storedMemberEnum.Value);
                    storedHasRows = storedMemberEnum.MoveNext();
                }
                else if (string.Compare((string)storedMemberEnum.Key, (string)syncedMemberEnum.Key, StringComparison.CurrentCulture) > 0)
                {
                    // The stored key sorts after the synced key, so the synced key cannot appear
                    // later in the stored order and is an addition.
                    syncedList.AddMembers.Add(syncedMemberEnum.Key, syncedMemberEnum.Value);
                    syncedHasRows = syncedMemberEnum.MoveNext();
                }
                else if (string.Compare((string)storedMemberEnum.Key, (string)syncedMemberEnum.Key, StringComparison.CurrentCulture) < 0)
                {
                    // The stored key sorts first, so it is absent from the synced set and counts
                    // as a deletion.
                    syncedList.DeletedMembers.Add(storedMemberEnum.Key, storedMemberEnum.Value);
                    storedHasRows = storedMemberEnum.MoveNext();
                }
                //KEY COMPARISON IS EQUAL
                else if (string.Compare((string)storedMemberEnum.Key, (string)syncedMemberEnum.Key, StringComparison.CurrentCulture) == 0)
                {
                    // A changed member is sent as a delete of the old values plus an add of the
                    // new ones.
                    if (!CompareDistributionListMembers((DistributionListMember)storedMemberEnum.Value, (DistributionListMember)syncedMemberEnum.Value))
                    {
                        syncedList.DeletedMembers.Add(storedMemberEnum.Key, storedMemberEnum.Value);
                        syncedList.AddMembers.Add(syncedMemberEnum.Key, syncedMemberEnum.Value);
                    }
                    syncedHasRows = syncedMemberEnum.MoveNext();
                    storedHasRows = storedMemberEnum.MoveNext();
                }
            }//while

            // Don't serialize the FullMembers because we don't need it for disconnected DLists.
            syncedList.FullMembers = null;
            // Tells later translation that this list carries only its change sets.
            syncedList.isDiff = true;
            m_logger.Debug("Finished diff of mailing list " + syncedList.DList.DisplayName);
        }

        /// <summary>
        /// Two nulls match, and one null does not. Otherwise the members are compared by display
        /// name, email and member type, with case-sensitive ordinal string equality. The DN is not
        /// compared because the caller has already matched the keys.
        /// </summary>
        private Boolean CompareDistributionListMembers(DistributionListMember one, DistributionListMember two)
        {
            if (one == null && two == null)
            {
                return true;
            }
            if (one == null || two == null)
            {
                return false;
            }
            return string.Equals(one.DisplayName, two.DisplayName) && string.Equals(one.EmailAddress, two.EmailAddress) && one.MemberType == two.MemberType;
        }

        /// <summary>
        /// Saves the expansion under its distinguished name. When the legacy DN differs, it also
        /// saves a POINTER record keyed by the legacy DN that holds the distinguished name. Save
        /// failures are logged and not thrown.
        /// </summary>
        private void SaveFullyExpandedDList(DistributionList dlist)
        {
            if (FullyExpandedDListDB.Instance != null)
            {
                if (!FullyExpandedDListDB.Instance.SaveData(dlist))
                {
                    m_logger.Error(string.Format("Error saving fully expanded mailing list {0}", dlist.DistinguishedName));
                }

                //Store the x500 DN if it is different from the Exchange DN. This is because the members store the
                // exchange dn and to retrieve the stored mailing list we need the other dn.
                if (dlist.LegacyExchangeDN != null && !dlist.DistinguishedName.Equals(dlist.LegacyExchangeDN))
                {
                    DistributionList pointerDlist = new DistributionList();
                    pointerDlist.DistinguishedName = dlist.LegacyExchangeDN;
                    pointerDlist.LegacyExchangeDN = dlist.DistinguishedName;
                    pointerDlist.Type = DListDataType.POINTER;
                    if (!FullyExpandedDListDB.Instance.SaveData(pointerDlist))
                    {
                        m_logger.Error(string.Format("Error saving pointer to the mailing list {0}", dlist.LegacyExchangeDN));
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no store instance exists. CreateSendingDistributionList then gets a
        /// wrapper with a null list and skips the diff.
        /// </summary>
        private DistributionList GetFullyExpandedDList(string distinguishedName)
        {
            if (FullyExpandedDListDB.Instance != null)
            {
                return FullyExpandedDListDB.Instance.GetDatabaseObject(distinguishedName);
            }
            return null;
        }

        /// <summary>
        /// Queues a list under the queue lock and adds its weight. Example: with a threshold of
        /// 100, three full lists of 40 members weigh 41, 82 and then 123. The third triggers a
        /// flush, and the status reports 3 lists with 120 members.
        /// </summary>
        private void SendDLToBackEnd(ProviderDistributionList pdlist, SynchronizationComponent syncComponent)
        {
            bool gotLock = false;
            ArrayList tmpList = null;
            try
            {
                // The ref flag ensures Exit runs only if the lock was actually taken. Monitor
                // locks are reentrant, so the nested Enter inside FlushDL does not block.
                System.Threading.Monitor.Enter(tmpList = m_dListSendQueue, ref gotLock);

                m_dlistMembersInQueue += pdlist.DList.MemberCount + pdlist.AddMembers.Count + pdlist.DeletedMembers.Count + 1;
                m_dListSendQueue.Add(pdlist);

                if (m_dlistMembersInQueue > m_dlistSendThreshold)
                {
                    m_status.Text = string.Format(m_statusSendingMailingLists, m_dListSendQueue.Count, m_dlistMembersInQueue - m_dListSendQueue.Count);
                    m_logger.Info(m_status.Text);
                    FlushDL(syncComponent);
                }
            }
            finally
            {
                if (gotLock)
                    System.Threading.Monitor.Exit(tmpList);
            }
        }

        /// <summary>
        /// Copies the queue into an array, translates it with the task name, serial and run type,
        /// and sends it. Only after a successful send are the weight and the queue cleared. A send
        /// failure is logged and rethrown with the queue still holding its lists, and Process turns
        /// that into CompletedWithErrors.
        /// </summary>
        private void FlushDL(SynchronizationComponent syncComponent)
        {
            //Copy to the send array and clear and send outside of a synchronization lock.
            ProviderDistributionList[] sendList;
            bool gotLock = false;
            ArrayList tmpList = null;
            try
            {
                System.Threading.Monitor.Enter(tmpList = m_dListSendQueue, ref gotLock);
                sendList = new ProviderDistributionList[m_dListSendQueue.Count];
                m_dListSendQueue.CopyTo(sendList);

                try
                {
                    m_status.Text = m_statusSendingDistLists;
                    syncComponent.SendDistributionListData(syncComponent.TranslateDistributionLists(sendList, m_taskDesc.Name, m_serial, m_runType), m_fileManager);
                    m_chunkCount++;
                }
                catch (Exception e)
                {
                    m_logger.Error("Error sending distribution lists to TELLERA.", e);
                    throw;
                }

                // Reset after sending, so a rethrown failure leaves the weight in step with the
                // uncleared queue.
                m_dlistMembersInQueue = 0;
                m_dListSendQueue.Clear();
            }
            finally
            {
                if (gotLock)
                    System.Threading.Monitor.Exit(tmpList);
            }
        }

        /// <summary>
        /// Recursively flattens nested lists into expandedMembers, keyed by member DN so a user
        /// reached through several groups appears once. processedGroups is filled before recursing
        /// so that cyclic nesting terminates. Returns null when the DN is not in
        /// DistributionListDB; the caller then skips that list.
        /// </summary>
        private ProviderDistributionList GetDLMembers(string dlDN, Hashtable expandedMembers, Hashtable processedGroups)
        {
            // Each call reloads the list from the store. For the top-level call the returned
            // object therefore keeps the list's own metadata, and its direct members are replaced
            // later by the caller.
            ProviderDistributionList pdlist = new ProviderDistributionList(DistributionListDB.Instance.GetDatabaseObject(dlDN));

            if (pdlist.DList == null)
            {
                m_logger.Error(string.Format("Could not find DLName {0} in database skipping.", dlDN));
                return null;
            }

            // Marked before iterating, so a list that contains itself or a cycle such as A→B→A
            // stops instead of recursing forever.
            processedGroups[pdlist.DList.DistinguishedName] = pdlist.DList.DistinguishedName;

            // Each member is tried as a user, then as a nested list, then as a parseable address.
            // A DN found as a user is never expanded as a group.
            foreach (string key in pdlist.DList.FullMembers.GetKeyList())
            {
                DistributionListMember member = (DistributionListMember)pdlist.DList.FullMembers[key];

                object o;
                if ((o = isUser(member.DistinguishedName)) != null)
                {
                    DirectoryUser user = (DirectoryUser)o;
                    // Keyed by the member's DN, so reaching the same user through another group
                    // overwrites the entry rather than duplicating it. The email is lower-cased.
                    expandedMembers[member.DistinguishedName] = new DistributionListMember(user.DistinguishedName, user.EmailAddress.ToLower(), user.Type);
                }
                else if ((o = isGroup(member.DistinguishedName)) != null)
                {
                    if (!(processedGroups.ContainsKey(member.DistinguishedName)))
                    {
                        // The nested result is discarded; the recursion adds its members directly
                        // to the shared table.
                        GetDLMembers(member.DistinguishedName, expandedMembers, processedGroups);
                    }
                }
                else if ((o = isEmail(member.DistinguishedName)) != null)
                {
                    string email = ((String)o).ToLower();
                    // The address is lower-cased, while the key stays the member string as given.
                    expandedMembers[member.DistinguishedName] = new DistributionListMember(email, email, DListDataType.EMAIL);
                }
                else
                {
                    // A member that resolves to nothing is dropped from the expansion.
                    m_logger.Debug(string.Format("Could not find reference for DN [{0}]", member.DistinguishedName));
                    continue;
                }
            }
            return pdlist;
        }

        /// <summary>
        /// Returns the stored list, or null when the DN is not in DistributionListDB.
        /// </summary>
        public DistributionList isGroup(string dn)
        {
            DistributionList dlist = DistributionListDB.Instance.GetDatabaseObject(dn);
            if (dlist == null)
            {
                return null;
            }
            else
            {
                return dlist;
            }
        }

        /// <summary>
        /// Checks the shared cache first, then DirectoryDB. Users found in the database are cached,
        /// but misses are not, so an unknown DN is queried again each time it appears.
        /// </summary>
        public DirectoryUser isUser(string dn)
        {
            DirectoryUser user = null;

            if (m_userCache.ContainsKey(dn))
                user = m_userCache[dn];

            if (user == null)
            {
                if (m_logger.IsDebugEnabled)
                {
                    m_logger.Debug("Could not find user in cache with dn: " + dn);
                }
                user = DirectoryDB.Instance.GetDatabaseObject(dn);

                if (user != null)
                    m_userCache.Add(dn, user);
            }

            return user;
        }

        /// <summary>
        /// Returns the input unchanged when the address parser accepts it, and null otherwise.
        /// </summary>
        public string isEmail(string email)
        {
            if(m_emailParser.Parse(email))
                return email;
            
            return null;
        }
    }

    /// <summary>
    /// Immutable record from the first pass holding only what the second pass needs: the DN to
    /// reload the list, the name for status text, and the member count to size the expansion table.
    /// </summary>
    class DLInfo
    {
        private string m_distinguishedName;
        private string m_displayName;
        private int m_memberCount;

        public DLInfo(string distinguishedName, string displayName, int memberCount)
        {
            m_distinguishedName = distinguishedName;
            m_displayName = displayName;
            m_memberCount = memberCount;
        }

        public string DistinguishedName
        {
            get
            {
                return m_distinguishedName;
            }
        }

        public string DisplayName
        {
            get
            {
                return m_displayName;
            }
        }

        public int MemberCount
        {
            get
            {
                return m_memberCount;
            }
        }
    }
}
