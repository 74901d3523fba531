/*
 * Builds an in-memory directory of the mailboxes listed in a recovery archive's index file. It
 * matches them against directory users, stores and groups, and tracks which mailboxes still need
 * importing. Open reads the index and any saved status file. BeginAnalysis then resets
 * per-analysis state against a topology, after which UpdateMailbox is called per directory user
 * and UpdateGroup per distribution list, filling the per-store, per-server and per-email lookups.
 * Journal targets resolve through a chain of store, server, routing group and a default entry, and
 * can be saved to and reloaded from a pipe-separated file under the common application data
 * folder. Import progress is kept per mailbox as tab-separated lines written by
 * RecoveryStatus.Format and read back by RecoveryStatus.Parse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using TELLERA.Components.Database;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Utils;
using log4net;
using TELLERA.SyncManager.Core;
using System.Text;

namespace TELLERA.Recovery.Archive
{
    /// <summary>
    /// A directory of all the mailboxes in a TELLERA journal archive
    /// </summary>
    public class RecoveryArchiveDirectory
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(RecoveryArchiveDirectory));

        /// <summary>
        /// Key in m_countsByStore for importable mailboxes not yet matched to a store;
        /// BeginAnalysis seeds it with the whole recovery count, and UpdateMailbox moves one from
        /// here to the mailbox's store for each importable match.
        /// </summary>
        public const string NO_STORE_ID = "<none>";
        /// <summary>
        /// Fallback key in the journal map, used when store, server and routing group all inherit;
        /// it is a plain string, not a topology item, so SaveJournalConfig never writes it out.
        /// </summary>
        public const string DEFAULT_JOURNAL_ITEM = "Default";

        /// <summary>
        /// Loaded lazily on the first IsSecondarySyncManager call and reused afterwards.
        /// </summary>
        private DistributedMailboxSyncData m_distSyncData = null;
        private const string INDEX_SIGNATURE_STRING_25 = "TELLERA Recovery Archive 2.5";
        private const string INDEX_SIGNATURE_STRING_55 = "TELLERA Recovery Archive 5.5";
        private const string INDEX_SIGNATURE_STRING_60 = "TELLERA Active Recovery Archive 6.0";
        private const string TRANSITION_ID_PREFIX = "TransitionID: ";
        /// <summary>
        /// Set only for 2.5 archives, from the transition ID line that follows the signature.
        /// </summary>
        private int m_transitionID;
        private MailboxDesc m_dropbox;
        private IDictionary m_mailboxes = new Hashtable(); // TELLERAId string -> MailboxDesc
        private IDictionary m_usersByStore = new Hashtable(); // store internal name (String) -> (primary email -> MailboxDesc)
        private IDictionary m_countsByStore = new Hashtable(); // store internal name (String) -> int
        private IDictionary m_mailUsersByServer = new Hashtable(); // home server DN (String) -> (display name -> MailUser)
        private Dictionary<string, MailUser> m_mailUsersByEmail = new Dictionary<string, MailUser>(); // lower-case email -> MailUser
        private IDictionary m_journalMailboxes = new Hashtable(); // topology item -> JournalConfig
        private TopologyData m_topology;
        private IDictionary m_groupsByDN = new SortedList(); // group DN -> display name
        /// <summary>
        /// Lower-cased directory SystemID -&gt; DirectoryUser, filled by UpdateMailbox for every
        /// local user and used by UpdateGroup as a fallback lookup for members.
        /// </summary>
        private IDictionary m_mailboxesBySysId = new Hashtable();
        /// <summary>
        /// Counts matched users whose MailboxId differs from their DistinguishedName; BeginAnalysis
        /// resets it.
        /// </summary>
        private int m_matchedCount;
        /// <summary>
        /// Starts at TotalCount once the index is read, drops by one for each status line marked as
        /// already imported, and drops again through UpdateRecoveryCounts.
        /// </summary>
        private int m_recoveryCount;
        private string m_dropboxDisplayName = "TELLERA Dropbox";
        /// <summary>
        /// Brand company and product names joined by a space; names the folder under common
        /// application data that holds the saved journal configuration.
        /// </summary>
        private static readonly string m_brandAppDataFolder = string.Format("{0} {1}", Brander.GetBrandCompanyName(), Brander.GetBrandProductName());
        public RecoveryArchiveDirectory()
        {
            Brander brandSvc = Brander.getInstance();
            // The current display name is passed as the default for the branded text lookup.
            m_dropboxDisplayName = brandSvc.getBrandedText("BrandingText", "RecoveryWizard.RecoveryArchiveDirectory.mb_displayName", m_dropboxDisplayName);
            // Overrides the field initializer of 3, so the stale-data limit comes from the
            // recovery options.
            m_staleDataDays = RecoveryContext.Instance.Options.MaxStaleDataDays;
        }
        private ArchiveFormat m_format;
        private ArchiveType m_archiveType;
        private string m_statusFileName;
        private string m_workDir;
        private bool m_useBccJournaling;

        public bool BccJournaling
        {
            get { return m_useBccJournaling; }
            set { m_useBccJournaling = value; }
        }

        public int TranisitionID
        {
            get { return m_transitionID; }
        }

        public string StatusFileName
        {
            get { return m_statusFileName; }
        }

        public IDictionary Mailboxes
        {
            get { return m_mailboxes; }
        }

        public MailboxDesc Dropbox
        {
            get { return m_dropbox; }
        }

        public int TotalCount
        {
            // The dropbox is kept apart from m_mailboxes, so it adds one; for example five
            // mailboxes plus a dropbox give 6.
            get { return m_mailboxes.Count + (m_dropbox == null ? 0 : 1); }
        }

        public int MatchedCount
        {
            get { return m_matchedCount; }
        }

        public int RecoveryCount
        {
            get { return m_recoveryCount; }
        }

        public TopologyData Topology
        {
            get { return m_topology; }
        }

        public IDictionary GroupsByDN
        {
            get
            {
                return m_groupsByDN;
            }
        }

        public ArchiveFormat Format
        {
            get { return m_format; }
            set { m_format = value; }
        }

        public ArchiveType FormatType
        {
            get { return m_archiveType; }
            set { m_archiveType = value; }
        }
        /// <summary>
        /// Days after which directory data counts as stale; comparisons use whole days, so a limit
        /// of 3 accepts data up to 3 days and 23 hours old.
        /// </summary>
        private int m_staleDataDays = 3;

        public JournalConfig GetJournalConfig(object item)
        {
            lock (m_journalMailboxes)
            {
                // The first request for an item stores a new Inherit entry, so lookups alone grow
                // the map, and later calls return the same object, which callers such as
                // BeginAnalysis may change in place.
                JournalConfig config = m_journalMailboxes[item] as JournalConfig;
                if (config == null)
                {
                    config = new JournalConfig(item, JournalSetting.Inherit, null);
                    m_journalMailboxes[item] = config;
                }
                return config;
            }
        }

        private const string m_journalConfigFileName = "journalConfig.tellera";
        const string m_recoveryWizard = "RecoveryWizard";
        private const string m_journalConfigFormat = "{0}|{1}|{2}|{3}";
        private const Char m_journalConfigSeparator = '|';

        private string JournalConfigDir
        {
            get
            {
                {
                    // Resolves to the common application data folder, then the brand folder, then
                    // RecoveryWizard; the directory may not exist until SaveJournalConfig creates
                    // it.
                    string localAppDataFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), m_brandAppDataFolder);
                    return System.IO.Path.Combine(localAppDataFolder, m_recoveryWizard);
                }
            }
        }

        public bool HasSavedJournalConfig()
        {
            // Only checks that the file exists; its content is not read.
            string configFile = System.IO.Path.Combine(JournalConfigDir, m_journalConfigFileName);
            return System.IO.File.Exists(configFile);
        }

        bool m_journalConfigLoaded;

        /// <summary>
        /// This loads only once per analysis, and only after a file was found; an Inherit entry for an item is
        /// replaced by the saved one. It needs Topology, so BeginAnalysis must run first, and
        /// BeginAnalysis also clears what was loaded here.
        /// </summary>
        public void LoadJournalConfig()
        {
            lock (m_journalMailboxes)
            {
                // BeginAnalysis clears this flag together with the map the loaded entries are
                // written into.
                if (m_journalConfigLoaded)
                {
                    return;
                }

                string configFile = System.IO.Path.Combine(JournalConfigDir, m_journalConfigFileName);
                if (!System.IO.File.Exists(configFile))
                {
                    return;
                }

                string[] lines = System.IO.File.ReadAllLines(configFile);

                // Each line holds lookup name, setting, home server DN and display name, in the
                // order SaveJournalConfig writes them; lines whose topology item is not found are
                // ignored.
                foreach (string line in lines)
                {
                    string[] strings = line.Split(m_journalConfigSeparator);
                    string dn = strings[0];
                    string setting = strings[1];
                    string serverDN = strings[2];
                    string name = strings[3];

                    ITopology item = Topology.GetTopology(dn);
                    if (item != null)
                    {
                        // Enum.Parse takes the setting's name, which matches the text form used
                        // when the line was written.
                        JournalSetting mailboxSetting = (JournalSetting)Enum.Parse(typeof(JournalSetting), setting);
                        MailUser mailbox = null;
                        // A Mailbox entry is resolved through users registered by UpdateMailbox,
                        // first by home server DN and then by display name; if those users are not
                        // loaded yet, the entry is dropped and the item keeps its current setting.
                        if (mailboxSetting == JournalSetting.Mailbox)
                        {
                            if (m_mailUsersByServer.Contains(serverDN))
                            {
                                IDictionary serverMailboxes = m_mailUsersByServer[serverDN] as IDictionary;
                                if (serverMailboxes != null && serverMailboxes.Contains(name))
                                {
                                    mailbox = serverMailboxes[name] as MailUser;
                                }
                            }

                            if (mailbox == null)
                            {
                                continue;
                            }
                        }

                        JournalConfig config = new JournalConfig(item, mailboxSetting, mailbox);
                        m_journalMailboxes[item] = config;
                    }
                }
                // Set even when some lines were skipped, so a second call in the same analysis
                // does not retry them.
                m_journalConfigLoaded = true;
            }
        }

        public void SaveJournalConfig()
        {
            StringBuilder textBuilder = new StringBuilder();
            // Reads the same map that GetJournalConfig fills; entries whose item is not a topology
            // item, such as the default string key, are left out.
            foreach (JournalConfig config in m_journalMailboxes.Values)
            {
                ITopology item = config.Item as ITopology;

                if (item != null)
                {
                    if (config.Setting == JournalSetting.Mailbox)
                    {
                        // Mailbox entries record the target's home server DN and display name, the
                        // pair LoadJournalConfig uses to find the user again.
                        textBuilder.AppendFormat(m_journalConfigFormat, item.lookupName, config.Setting, config.Target.HomeServerDistinguishedName, config.Target.DisplayName);
                    }
                    else if (config.Setting == JournalSetting.None)
                    {
                        textBuilder.AppendFormat(m_journalConfigFormat, item.lookupName, config.Setting, String.Empty, String.Empty);
                    }
                    else if (config.Setting == JournalSetting.Inherit)
                    {
                        // Inherit entries are skipped so only explicit choices are saved; each
                        // lookup made by GetJournalMailUser can create such entries.
                        continue;
                    }

                    textBuilder.AppendLine();
                }
            }

            string fileDir = JournalConfigDir;
            if (!Directory.Exists(fileDir))
            {
                Directory.CreateDirectory(fileDir);
            }
            string fileName = System.IO.Path.Combine(fileDir, m_journalConfigFileName);
            // The old file is removed and the new text replaces it whole; an empty map yields an
            // empty file, which still makes HasSavedJournalConfig return true.
            if (System.IO.File.Exists(fileName))
            {
                System.IO.File.Delete(fileName);
            }
            System.IO.File.WriteAllText(fileName, textBuilder.ToString());
        }

        /// <summary>
        /// Gets journal config for store using the following logic:
        /// 1. Attempts to retrieve the journal config for the store
        /// 2. Attempts to retrieve the journal config for the store's server
        /// 3. Attempts to retrieve the journal config for the store's routing group
        /// 4. Falls back to the default journal config
        /// </summary>
        /// <param name="store">Store to retrieve journal config of</param>
        /// <returns>Mailbox object to journal to store</returns>
        public MailUser GetJournalMailUser(Store store)
        {
            // Each level is consulted only while the previous one is Inherit; for example, a store
            // set to Inherit on a server set to None stops at the server and returns null without
            // looking at the routing group.
            JournalConfig config = GetJournalConfig(store);
            if (config.Setting == JournalSetting.Inherit)
            {
                Server server = m_topology.GetServer(store.homeServerDistinguishedName);
                config = GetJournalConfig(server);

                if (config.Setting == JournalSetting.Inherit)
                {
                    Site routingGroup = m_topology.GetRoutingGroup(server.routingGroupDistinguishedName);
                    config = GetJournalConfig(routingGroup);

                    if (config.Setting == JournalSetting.Inherit)
                    {
                        // BeginAnalysis sets this default to None, so unless something changes it,
                        // a store with no setting at any level gets no journal user.
                        config = GetJournalConfig(DEFAULT_JOURNAL_ITEM);
                    }
                }
            }

            // None yields null, and so does a default that was left at Inherit; only Mailbox
            // returns its target.
            if (config.Setting != JournalSetting.Mailbox)
            {
                return null;
            }

            return config.Target;
        }

        private static readonly ICollection s_emptyCollection = new object[0];

        public ICollection GetMailUsersOnServer(Server server)
        {
            // Keyed by the user's home server DN; within a server, users are keyed by display
            // name, so a later user with the same display name replaces an earlier one.
            IDictionary dict = (IDictionary)m_mailUsersByServer[server.distinguishedName];
            ICollection ret = dict == null ? null : dict.Values;
            if (ret == null)
            {
                // A shared empty array stands in when the server has no users, so callers can
                // iterate without a null check.
                ret = s_emptyCollection;
            }
            return ret;
        }

        public void Open(string indexFileName, string workDir, string sourceFilter)
        {
            TextReader reader = File.OpenText(indexFileName);
            try
            {
                // Reading the index fills m_mailboxes, the dropbox and the recovery count before
                // the status file is applied, because status lines are matched against those
                // mailboxes.
                LoadIndexFile(reader, sourceFilter);
            }
            finally
            {
                reader.Close();
            }

            m_workDir = workDir;
            // For example, an index at C:\a\index.txt with work directory D:\w gives
            // D:\w\index.txt.status.
            m_statusFileName = Path.Combine(m_workDir,
                                            Path.GetFileName(indexFileName) + ".status");

            if (File.Exists(m_statusFileName))
            {
                reader = File.OpenText(m_statusFileName);
                try
                {
                    // An exception stops reading at that line; lines already read keep their
                    // status and their effect on the recovery count.
                    LoadStatusFile(reader);
                }
                catch (Exception)
                {
                    // The status file is corrupt - just continue reading
                }
                finally
                {
                    reader.Close();
                }
            }
        }

        public void Close()
        {
        }

        public void SaveStatus()
        {
            // Locks on the directory object itself and rewrites the file from scratch each time,
            // so Open must have set the status file name first.
            lock (this)
            {
                StreamWriter writer = new StreamWriter(m_statusFileName);
                try
                {
                    SaveStatusFile(writer);
                }
                finally
                {
                    writer.Close();
                }
            }
        }

        public ICollection GetMailboxesOnStore(Store store)
        {
            ICollection ret = s_emptyCollection;
            try
            {
                // Users on a store are keyed by primary email, so of two mailboxes sharing one,
                // only the later is kept.
                IDictionary dict = (IDictionary)m_usersByStore[store.internalName];
                if (dict != null && dict.Values != null)
                {
                    ret = dict.Values;
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and the shared empty collection is returned.
                s_logger.Error("Unable to get the users in store " + store.internalName, e);
            }
            return ret;
        }

        public int GetCountToRecoverForStore(Store store)
        {
            return GetCountToRecoverForStore(store.internalName);
        }

        public int GetCountToRecoverForStore(string storeInternalName)
        {
            // Stores never seen by UpdateMailbox read as 0.
            object ret = m_countsByStore[storeInternalName];
            if (ret != null)
            {
                return (int)ret;
            }
            return 0;
        }

        public void UpdateRecoveryCounts(MailboxDesc mailbox)
        {
            // Both the overall count and the per-store count stop at zero instead of going
            // negative.
            if (m_recoveryCount > 0)
                m_recoveryCount--;

            string storeName = mailbox.Store;
            // The store must already have an entry, which UpdateMailbox creates for each matched
            // mailbox.
            int val = (int)m_countsByStore[storeName];
            if (val > 0)
                m_countsByStore[storeName] = val - 1;
        }

        public void SetLastSuccessfulBDBDirUpdate(string dt)
        {
            try
            {
                // The time string is stored as given; IsCacheStale later reads it back with
                // DateTime.Parse.
                TELLERA.Components.Config.ConfigManager.Instance.SetValue("RECOVERY_COMPONENT", "lastSuccessfulBDBDirUpdate", dt);
            }
            catch (Exception e)
            {
                s_logger.Error("Exception occurred trying to write registry entries for registry key : " + "SOFTWARE/DalroNex/TELLERA/Recovery/lastSuccessfulBDBDirUpdate", e);
            }
        }

        public string GetLastSuccessfulBDBDirUpdate()
        {
            string ret = "";
            try
            {
                ret = TELLERA.Components.Config.ConfigManager.Instance.GetValue<string>("RECOVERY_COMPONENT", "lastSuccessfulBDBDirUpdate"); ;
            }
            catch(Exception e)
            {
                s_logger.Error("Exception occurred trying to retrieve registry entries for registry key", e);
                // Null signals a failed read, which IsCacheStale treats the same as never having
                // synced.
                ret = null;
            }
            return ret;
        }

        //
        // Determines whether the cache is stale.
        // if the number of days is greater than a certain number of days, e.g., 3, the
        // cache is stale.
        //
        public bool IsCacheStale()
        {
            //
            // If the last successful directory sync is too old, the cache is stale
            // and we need to resync.
            //
            string lastSyncedTime = GetLastSuccessfulBDBDirUpdate();
            if (lastSyncedTime == null || lastSyncedTime == "")
            {
                return true;
            }

            DateTime now = DateTime.Now;
            // Parsed with the current culture, so the stored text must be in a form that culture
            // accepts.
            DateTime parsedLastSyncedTime = DateTime.Parse(lastSyncedTime);
            TimeSpan diff = now.Subtract(parsedLastSyncedTime);
            s_logger.Debug("Number of days from last dir sync: " + diff.Days + ", Max number of stale data days: " + m_staleDataDays);
            // TimeSpan.Days truncates: with a limit of 3, a gap of 3 days 20 hours passes and a
            // gap of 4 days is stale.
            if (diff.Days > m_staleDataDays)
            {
                return true;
            }

            //
            // The directory database and the dlist or groups database must
            // also have been written recently enough.
            //
            bool hasDListdB = false;
            bool hasGroupsDB = false;
            // MinValue stands in when a file is missing; the has-flags, not these ages, decide
            // those cases below.
            DateTime lastDListDBWrite = DateTime.MinValue;
            DateTime lastGroupsDBWrite = DateTime.MinValue;
            try
            {
                if (File.Exists(DistributionListDB.Instance.DatabasePath))
                {
                    lastDListDBWrite = File.GetLastWriteTime(DistributionListDB.Instance.DatabasePath);
                    hasDListdB = true;
                }
                else
                {
                    s_logger.Debug("Dlist database does not exist.");
                }

                if (File.Exists(GroupsDB.Instance.DatabasePath))
                {
                    lastGroupsDBWrite = File.GetLastWriteTime(GroupsDB.Instance.DatabasePath);
                    hasGroupsDB = true;
                }
                else
                {
                    s_logger.Debug("Groups database does not exist.");
                }

            }
            catch (Exception e)
            {
                s_logger.Error("Exception occurred trying to get the date of the .db files", e);
                return true;
            }

            TimeSpan diffDlist = now.Subtract(lastDListDBWrite);
            TimeSpan diffGroups = now.Subtract(lastGroupsDBWrite);
            // The cache is fresh only if the directory database is fresh and one more condition
            // holds: dlist and groups data are ignored, or the dlist database exists and is fresh,
            // or it is absent and the groups database exists and is fresh. A stale dlist database
            // makes the cache stale even when the groups data is fresh.
            if (!IsDirectoryDBStale())
            {
                s_logger.Debug("Directory db is not stale.");

                if (!RecoveryContext.Instance.Options.IgnoreDListAndGroupsData)
                {
                    s_logger.Debug("IgnoreDListAndGroupsData is set to false, RecoveryManager will take into account dlist.dsb and groups.dsb when determining whether the cache is staled or not");

                    if (hasDListdB && diffDlist.Days <= m_staleDataDays)
                    {
                        s_logger.Debug("Dlist database is present and it is not stale.");
                        return false;
                    }
                    else if (!hasDListdB)
                    {
                        if (hasGroupsDB && diffGroups.Days <= m_staleDataDays)
                        {
                            s_logger.Debug("Dlist database is not present, however, the groups is present and it is not stale.");
                            return false;
                        }
                    }
                }
                else
                {
                    s_logger.Debug("IgnoreDListAndGroupsData is set to true. DList and Groups data will be ignored, the impact of this is that you may NOT be able to recover users by DList.");
                    return false;
                }
            }           

            return true;
        }

        public bool IsDirectoryDBStale()
        {
            try
            {
                // A missing file, a read error or a file older than the limit all count as stale.
                if (File.Exists(DirectoryDB.Instance.DatabasePath))
                {
                    DateTime lastDirDBWrite = File.GetLastWriteTime(DirectoryDB.Instance.DatabasePath);
                    TimeSpan diffDir = DateTime.Now.Subtract(lastDirDBWrite);
                    return diffDir.Days > m_staleDataDays;
                }
            }
            catch (Exception e)
            {
                s_logger.Error("Exception occurred trying to get the date of the .db files", e);
            }

            return true;
        }

        public bool IsSecondarySyncManager()
        {
            if (m_distSyncData == null)
            {
                m_distSyncData = MailboxSyncTask.LoadDistributedSyncLocation();
            }
            // Secondary means distributed sync is on and this node is not the primary.
            return m_distSyncData.DistributedSync == 1 && m_distSyncData.isPrimary == 0;
        }

        public void BeginAnalysis(TopologyData td, bool briefAnalyze)
        {
            // Per-analysis lookups are cleared here; the per-email and per-server user lookups and
            // the mailboxes read from the index are kept.
            m_topology = td;

            m_usersByStore.Clear();
            m_countsByStore.Clear();
            m_journalMailboxes.Clear();
            m_journalConfigLoaded = false;
            m_mailboxesBySysId.Clear();

            // Runs after the clear, so the default fallback is None at the start of every
            // analysis.
            GetJournalConfig(DEFAULT_JOURNAL_ITEM).Setting = JournalSetting.None;

            m_matchedCount = 0;
            // All recoverable mailboxes start unassigned, and UpdateMailbox moves each importable
            // match into its store's count; for example, with 10 to recover and 3 importable
            // matches in one store, the unassigned count ends at 7 and that store's at 3.
            m_countsByStore[NO_STORE_ID] = m_recoveryCount;

            m_groupsByDN.Clear();

            s_logger.Debug("Using brief analyze " + briefAnalyze);

            s_logger.Debug("Is secondary sync manager: " + IsSecondarySyncManager());

            // Only a brief analysis on a non-secondary node that uses dlist and groups data fails,
            // and only when neither database opens; otherwise a failing groups database is just
            // logged.
            if (briefAnalyze &&
                !IsSecondarySyncManager() &&
                !RecoveryContext.Instance.Options.IgnoreDListAndGroupsData &&
                !DistributionListDB.Instance.TestDatabase() &&
                !GroupsDB.Instance.TestDatabase())
            {
                s_logger.Error("RecoveryArchiveDirectory.BeginAnalysis Unable to open groups or dlist database");
                throw new ApplicationException("Unable to open groups or dlist database");
            }
            else if (!GroupsDB.Instance.TestDatabase())
            {
                s_logger.Info("RecoveryArchiveDirectory.BeginAnalysis Unable to verify GroupsDB existence ");
            }

        }

        public bool UpdateMailbox(DirectoryUser dirUser, bool briefAnalyze)
        {
            // Users outside the local organization are not indexed at all.
            if (dirUser == null || !dirUser.InLocalOrganization)
            {
                return false;
            }

            bool prepared = true;

            s_logger.Debug(string.Format("Processing dirUser: {0}",
                dirUser.DisplayName));

            MailUser mailUser = new MailUser(dirUser);

            // Users are indexed by email and by server before any archive match is checked, so
            // users with no archive mailbox can still be found by GetMailUserByEmail or chosen as
            // journal targets.
            m_mailUsersByEmail[mailUser.PrimaryEmail.ToLowerInvariant()] = mailUser;
            if (dirUser.HomeServerDistinguishedName != null)
            {
                AddToListMap(m_mailUsersByServer, dirUser.HomeServerDistinguishedName, mailUser.DisplayName, mailUser);
            }

            try
            {
                // A null SystemID throws here, and the user is then skipped with false; otherwise
                // the lower-cased SystemID is the key for this map and for the archive lookup
                // below.
                m_mailboxesBySysId[dirUser.SystemID.ToLower()] = dirUser;
            }
            catch (Exception e)
            {
                s_logger.Debug("Unable to add dirUser to the hash", e);
                return false;
            }

            // The archive map is searched with the lower-cased directory SystemID, so a user
            // matches only when the index key equals that form.
            MailboxDesc mailbox = (MailboxDesc)m_mailboxes[dirUser.SystemID.ToLower()];
            if (mailbox == null)
                return false;

            if (String.IsNullOrEmpty(dirUser.HomeStoreDistinguishedName))
            {
                s_logger.Error(string.Format("Unable to resolve user: {0}. Reason: the HomeStoreDistinguishedName is null. This is needed to resolve the user's Store",
                    dirUser.DisplayName));
                return false;
            }
            
            var store = m_topology.GetStore(dirUser.HomeStoreDistinguishedName);
            // An unknown store throws instead of returning false like the other failures.
            if (store == null)
                throw new ApplicationException("Unable to match user " + dirUser.DisplayName + " to a server");

            mailbox.Update(this, store, mailUser, dirUser.DistinguishedName);

            // The per-store maps below are keyed by mailbox.Store as it stands after the update
            // call.
            AddToListMap(m_usersByStore, mailbox.Store, mailbox.PrimaryEmail, mailbox);

            // Gives every matched store a count, even when none of its mailboxes can be imported.
            if (m_countsByStore[mailbox.Store] == null)
                m_countsByStore[mailbox.Store] = 0;

            // Mailboxes already imported stay out of both counts.
            if (mailbox.Status.CanImport)
            {
                m_countsByStore[NO_STORE_ID] = (int)m_countsByStore[NO_STORE_ID] - 1;
                m_countsByStore[mailbox.Store] = (int)m_countsByStore[mailbox.Store] + 1;
            }

            // Counted only for users whose MailboxId differs from their DN.
            if (dirUser.MailboxId != dirUser.DistinguishedName)
            {
                m_matchedCount++;
            }

            return prepared;

        }

        public void UpdateGroup(TELLERA.Components.Synchronization.Directory.DistributionList group, bool briefAnalyze)
        {
            try
            {
                bool found = false;

                // Collects the rewritten member list; its capacity matches the member count.
                ArrayList list = new System.Collections.ArrayList(group.Members.Length);
                int lastBatchIndex = 0;
                Hashtable hashBatch = null;

                // Members are looked up a batch of 100 at a time. When a batch returns nothing,
                // lastBatchIndex still moves forward, so the next batch is requested at its start.
                for (int i = 0; i < group.Members.Length; ++i)
                {
                    DistributionListMember member = group.Members[i];

                    // Batches begin at indexes 0, 100, 200 and so on.
                    if (i == lastBatchIndex)
                    {
                        hashBatch = GetNextBatchOfUsers(group, lastBatchIndex, 100);
                        lastBatchIndex += 100;
                    }

                    DirectoryUser dirUser = null;

                    try
                    {
                        if (hashBatch != null)
                            dirUser = hashBatch[member.DistinguishedName] as DirectoryUser;
                    }
                    catch (System.Exception e)
                    {
                        s_logger.Error("RecoveryArchiveDirectory.UpdateGroup encountered an error reading from mapdirectoryusers", e);
                    }

                    // A member missing from the batch is tried against m_mailboxesBySysId by its
                    // lower-cased DN; if that also misses, the member is dropped, group-type
                    // members included.
                    if (dirUser == null)
                    {
                        dirUser = m_mailboxesBySysId[member.DistinguishedName.ToLower()] as DirectoryUser;
                        if (dirUser == null)
                            continue;
                        found = true;
                        // A hit here ends the scan at once and leaves the list unfinished; the
                        // group is then recorded by name only, and its stored members are not
                        // rewritten.
                        break;
                    }

                    // Search for groups within groups
                    if (member.MemberType == DListDataType.GROUP) // group
                    {
                        // Group-type members found in the batch are kept in the new list
                        // unchanged.
                        list.Add(member);
                    }

                    if (dirUser != null && m_mailboxes.Contains(dirUser.SystemID))
                    {
                        // Members whose directory user has an archive mailbox are rewritten to
                        // carry the SystemID in place of the DN, so the saved group refers to
                        // archive keys.
                        member.DistinguishedName = dirUser.SystemID;
                        list.Add(member);
                    }
                }

                // When no member was found by system ID, a group with at least one kept member is
                // recorded and saved with only the kept members; a group with nothing kept is left
                // out of GroupsByDN.
                if (!found && list.Count > 0)
                {
                    m_groupsByDN[group.DistinguishedName] = group.DisplayName;
                    group.ReplaceMembers(list);
                    GroupsDB.Instance.SaveData(group);
                }
                else if (found)
                {
                    m_groupsByDN[group.DistinguishedName] = group.DisplayName;
                }
            }
            catch (Exception e)
            {
                // A failure for one group is logged and swallowed, so the caller can go on to the
                // next group.
                s_logger.Error("RecoveryArchiveDirectory.UpdateGroup failed", e);
            }
        }

        public TELLERA.Components.Synchronization.Directory.DistributionList LoadGroup(string dn)
        {
            return GroupsDB.Instance.GetDatabaseObject(dn);
        }

        /// <summary>
        /// Provide access to the global directory
        /// </summary>
        public IEnumerable GetDirectoryEnumerable()
        {
            // Returns the directory database instance itself as the enumerable.
            return DirectoryDB.Instance;
        }

        /// <summary>
        /// Provide access to the TELLERA group database
        /// </summary>
        public IEnumerable GetGroupEnumerable()
        {
            // The dlist database is preferred whenever its test succeeds.
            if (DistributionListDB.Instance.TestDatabase())
            {
                return DistributionListDB.Instance;
            }
            return GroupsDB.Instance;
        }

        /// <summary>
        /// Provide mailusers by email
        /// </summary>
        public MailUser GetMailUserByEmail(string email)
        {
            MailUser ret = null;
            // The lookup ignores case because keys are stored lower-cased; an unknown email yields
            // null.
            m_mailUsersByEmail.TryGetValue(email.ToLowerInvariant(), out ret);
            return ret;
        }

        #region Read and write files

        protected void LoadIndexFile(TextReader reader, string sourceFilter)
        {
            string signature = reader.ReadLine();
            // The first line picks the format: 6.0 archives add a type line, 2.5 archives add a
            // transition ID line, and any other signature or type is rejected.
            switch (signature)
            {
                case INDEX_SIGNATURE_STRING_25:
                    Format = ArchiveFormat.RECOVERY_ARCHIVE_25;
                    break;
                case INDEX_SIGNATURE_STRING_55:
                    Format = ArchiveFormat.RECOVERY_ARCHIVE_55;
                    break;
                case INDEX_SIGNATURE_STRING_60:
                    string type = reader.ReadLine();
                    Format = ArchiveFormat.RECOVERY_ARCHIVE_60;
                    if ("Discovery Type".Equals(type))
                    {
                        FormatType = ArchiveType.DISCOVERY;
                        break;
                    }
                    else if ("Mailbox Type".Equals(type))
                    {
                        FormatType = ArchiveType.MAILBOX;
                        break;
                    }
                    else {
                        throw new ApplicationException("Recovery Archive index file type is: '" + type + "'");
                    }
                default:
                    Format = ArchiveFormat.UNKNOWN;
                    throw new ApplicationException("Recovery Archive index file signature is: '"
                                                   + signature + "'");
            }

            if (Format == ArchiveFormat.RECOVERY_ARCHIVE_25)
            {
                signature = reader.ReadLine();
                if (!signature.StartsWith(TRANSITION_ID_PREFIX))
                    throw new ApplicationException("Recovery Archive index file is invalid");

                // For example, "TransitionID: 42" yields 42.
                m_transitionID = int.Parse(signature.Substring(TRANSITION_ID_PREFIX.Length));
            }

            // DN fixing applies only to 2.5 archives, and only when DN lookup is enabled.
            bool fixDn = (Format == ArchiveFormat.RECOVERY_ARCHIVE_25) &&
                         RecoveryContext.Instance.Options.EnableDNLookUp;

            while ((signature = reader.ReadLine()) != null)
            {
                MailboxDesc mailbox = new MailboxDesc(signature, fixDn);
                // A mailbox is kept when the archive is a discovery archive, the mailbox comes
                // from a discovery source, no filter is given, or its source equals the filter.
                if (FormatType == ArchiveType.DISCOVERY || "Discovery".Equals(mailbox.Source) ||
                   sourceFilter == null || sourceFilter == mailbox.Source)
                {
                    // The "emsroot" entry becomes the dropbox with the branded display name; a
                    // later emsroot line replaces an earlier one.
                    if (mailbox.SystemId == "emsroot")
                    {
                        mailbox.DisplayName = this.m_dropboxDisplayName;
                        m_dropbox = mailbox;
                    }
                    else
                    {
                        try
                        {
                            // Hashtable.Add throws on a repeated key, which is reported as
                            // duplicate SystemIds.
                            m_mailboxes.Add(mailbox.SystemId, mailbox);
                        }
                        catch (Exception ex)
                        {
                            throw new ApplicationException("Duplicate SystemIds found in the recovery index file. " + mailbox.SystemId, ex);
                        }
                    }
                }
            }

            // A discovery archive may hold at most one entry, the dropbox included.
            if (FormatType == ArchiveType.DISCOVERY && TotalCount > 1)
            {
                s_logger.Error("Recovery Archive index file is invalid. Discovery Archives can only have 1 user. This has " + TotalCount);
                throw new ApplicationException("Recovery Archive index file is invalid. Discovery Archives can only have 1 user. This has "
                                               + TotalCount);
            }

            // Every loaded entry starts as recoverable; LoadStatusFile then subtracts those
            // already imported.
            m_recoveryCount = TotalCount;
        }

        protected void LoadStatusFile(TextReader reader)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Splitting into at most two parts keeps the status text whole for
                // RecoveryStatus.Parse, since that text has tabs of its own.
                string[] fields = line.Split(new char[] { '\t' }, 2); // id, status
                MailboxDesc mbx = (MailboxDesc)m_mailboxes[fields[0]];
                if (mbx == null)
                {
                    // Unknown IDs are skipped, except the dropbox ID, which lives outside
                    // m_mailboxes.
                    if (fields[0] != "emsroot") continue;
                    mbx = m_dropbox;
                }

                mbx.Status.Parse(fields[1]);
                if (!mbx.Status.CanImport)
                {
                    // Only entries that can no longer be imported lower the count.
                    m_recoveryCount--;
                }
            }
        }

        protected void SaveStatusFile(TextWriter writer)
        {
            // Writes one line per mailbox and then one for the dropbox, in the ID, tab, status
            // form that LoadStatusFile reads.
            foreach (MailboxDesc mailbox in m_mailboxes.Values)
            {
                writer.Write(mailbox.SystemId);
                writer.Write('\t');
                writer.WriteLine(mailbox.Status.Format());
            }

            if (m_dropbox != null)
            {
                writer.Write(m_dropbox.SystemId);
                writer.Write('\t');
                writer.WriteLine(m_dropbox.Status.Format());
            }
        }

        #endregion

        #region Internal methods

        private void AddToListMap(IDictionary dict, object dictKey, string key, object val)
        {
            // Creates the inner table on first use of an outer key; an existing inner key is
            // overwritten.
            IDictionary list = (IDictionary)dict[dictKey];
            if (list == null)
            {
                list = new Hashtable();
                dict[dictKey] = list;
            }
            list[key] = val;
        }

        /// <summary>
        /// Fetches the directory users for the next batch of group members,
        /// so that matching DistributionListMembers to DirectoryUsers reads the
        /// directory database a batch at a time instead of going through the
        /// entire directory for each member.
        /// </summary>
        private Hashtable GetNextBatchOfUsers(TELLERA.Components.Synchronization.Directory.DistributionList group, int indexfrom, int batchSize)
        {
            Hashtable ret = null;
            try
            {
                int numToFetch;
                // For example, with 250 members, a start of 200 and a batch of 100, 50 members are
                // fetched.
                if (indexfrom + batchSize > group.Members.Length)
                {
                    numToFetch = group.Members.Length - indexfrom;
                }
                else
                {
                    numToFetch = batchSize;
                }

                if (numToFetch > 0)
                {
                    string[] listMembersDn = new string[numToFetch];
                    int i, j;
                    for (i = 0, j = indexfrom; i < batchSize && j < group.Members.Length; ++j)
                    {
                        listMembersDn[i++] = group.Members[j].DistinguishedName;
                    }

                    // The database returns only the users it finds; they are keyed here by
                    // DistinguishedName, which UpdateGroup matches against each member's DN.
                    IEnumerator iterator = DirectoryDB.Instance.GetEnumerator(listMembersDn);
                    while (iterator.MoveNext())
                    {
                        DirectoryUser temp = (DirectoryUser)iterator.Current;
                        // The result stays null when nothing matched, and UpdateGroup treats null
                        // as "no batch" for the members of that batch.
                        if (ret == null)
                            ret = new Hashtable();
                        ret[temp.DistinguishedName] = temp;
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the error is logged and whatever table was built so far, possibly
                // null, is returned.
                s_logger.Error("RecoveryArchiveDirectory.GetNextBatchOfUsers", e);
            }
            return ret;
        }
        #endregion
    }

    /// <summary>
    /// Container for information about the import status of a single mailbox
    /// </summary>
    public class RecoveryStatus
    {
        public ImportStatus ImportStatus
        {
            get { return m_status; }
            set { m_status = value; }
        }

        public string StatusText
        {
            get { return m_statusText; }
        }

        public DateTime ImportDate
        {
            get { return m_importDate; }
        }

        public bool CanImport
        {
            // Any status other than the two imported ones, failures included, still counts as
            // importable.
            get { return m_status != ImportStatus.ImportedOk &&
                         m_status != ImportStatus.ImportedWithErrors; }
        }
        
        public String CurrentChunkHint    { get; set; }
        public String MailServer          { get; set; }
        public String MailboxId           { get; set; }
        public String AlternateRecoveryFolder { get; set; }

        // ------------------------------
        public void Update(ImportStatus status, string statusText)
        {
            // Stamps the local time of the change.
            m_importDate = DateTime.Now;
            m_status = status;
            m_statusText = statusText;
        }

        public string Format()
        {
            StringBuilder data = new StringBuilder();
            // Seven tab-separated fields: status as an integer, date in invariant culture, text,
            // chunk hint, mail server, mailbox ID and alternate folder; null properties are
            // written as empty text.
            data.Append((int) m_status).Append('\t');
            data.Append(m_importDate.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append('\t');
            data.Append(m_statusText).Append('\t');
            data.Append(CurrentChunkHint).Append('\t');
            data.Append(MailServer).Append('\t');
            data.Append(MailboxId).Append('\t');
            data.Append(AlternateRecoveryFolder);
            m_log.DebugFormat("Saving recovery status: {0}", data.ToString());
            return data.ToString();
        }

        public void Parse(string data)
        {
            m_log.DebugFormat("Loading recovery status: {0}", data);
            // At most seven parts, so tabs inside the last field stay in it; three-field lines are
            // also accepted and leave the four extra properties as they were.
            string[] fields = data.Split(new char[] {'\t'}, 7);
            if (fields.Length != 3 && fields.Length != 7)
                throw new ApplicationException("Status file corrupted: " + data);

            // The integer is cast directly to the enum.
            m_status = (ImportStatus)int.Parse(fields[0]);
            // Invariant culture matches Format, so the date reads back the same under any machine
            // culture.
            m_importDate = DateTime.Parse(fields[1], System.Globalization.CultureInfo.InvariantCulture);
            m_statusText = fields[2];

            if (fields.Length == 7) {
                this.CurrentChunkHint = fields[3];
                this.MailServer = fields[4];
                this.MailboxId = fields[5];
                this.AlternateRecoveryFolder = fields[6];
            }
        }

        /// <summary>
        /// The defaults describe a mailbox never imported: empty text, the minimum date and the
        /// enum's default value.
        /// </summary>
        private string m_statusText = string.Empty;
        private DateTime m_importDate = DateTime.MinValue;
        private ImportStatus m_status;
        private static ILog m_log = LogManager.GetLogger(typeof(RecoveryStatus));
    }
}
