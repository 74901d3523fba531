/*
 * Writes Outlook authentication tokens from the registration component into users' mailboxes,
 * using the directory and mailbox sync providers. The single-user path finds one account by SMTP
 * address, gets its token and writes it into that mailbox. The all-users path lists accounts into
 * auth_users.xml beside the assembly and then works through that file in batches. It removes
 * processed entries and rewrites the file after each batch, so the work still to do stays on disk,
 * and it collects failures in failed_users.xml. In distributed sync, the constructor builds
 * per-server user enumerables from the include and exclude server files, and the listing step uses
 * them up. Both public methods return 0 or 1 and pass back a status message through an out
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using log4net;

using TELLERA.Components;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Registration;
using TELLERA.Components.Utils;
using TELLERA.Components.Serialization;
using TELLERA.Utils.Collections;

namespace TELLERA.SyncManager.Core
{
    public class PrepOutlookAuthentication: IDisposable
    {
        #region Constants

        /// <summary>
        /// Sets how many users share one token request and one set of open mailbox sessions; it
        /// also sizes the per-batch dictionaries.
        /// </summary>
        private const int BATCH_SIZE = 200;
        private const string MAILBOX_PROVIDER_ID = "E2K.Mailbox";
        private const string DIRECTORY_PROVIDER_ID = "E2K.Directory";
        /// <summary>
        /// Every public and internal step reports 0 for success and 1 for failure.
        /// </summary>
        private const int EXIT_CODE_SUCCESS = 0;
        private const int EXIT_CODE_FAILURE = 1;
        /// <summary>
        /// Both work files are resolved against the assembly folder, not the distributed directory.
        /// </summary>
        private const string FAILED_FILE_NAME = "failed_users.xml";
        private const string USER_FILE_NAME = "auth_users.xml";

        /// <summary>
        /// Read from the distributed directory only when distributed sync is on.
        /// </summary>
        public const string INCLUDE_FILE_NAME = "IncludeServers.txt";
        public const string EXCLUDE_FILE_NAME = "ExcludeServers.txt";

        #endregion

        #region Fields

        /// <summary>
        /// Created once per type and shared by every instance; the provider manager comes from this
        /// same context.
        /// </summary>
        private static ComponentContext s_cx = ComponentContext.newInstance();
        private static IProviderManager s_pm = s_cx.synchronizationComponent.ProviderManager;

        /// <summary>
        /// When false, a mailbox that already holds a token is left alone and counted as not
        /// updated.
        /// </summary>
        private bool m_rewrite;
        private bool m_noCommit;

        private IDirectorySyncProvider m_directoryProvider;
        private IMailboxSyncProvider m_mailboxProvider;

        /// <summary>
        /// Collects the latest message and is copied to the out parameter in each public method's
        /// finally block. It is also passed by ref to CheckUserAgainstConfiguredMAPIProfile, which
        /// can write its reason into it.
        /// </summary>
        private string m_statusText = string.Empty;

        protected readonly ILog m_logger;

        /// <summary>
        /// Fields found in a sync agreement that will provide the details needed to
        /// distribute processing a mailbox syncs.
        /// </summary>
        private DistributedMailboxSyncData m_distributedSyncData;

        /// <summary>
        /// This collection holds member names that have been found in a server's IncludeServers.txt file.
        /// </summary>
        private StringCollection m_includeCollection;

        /// <summary>
        /// This collection holds member names that have been found in a primary server's ExcludeServers.txt file.
        /// </summary>
        private StringCollection m_excludeCollection;

        /// <summary>
        /// This collection holds member names that points to the enumerables passed in to the constructor.
        /// </summary>
        private IList<IUserEnumerable> m_serverEnumerableCollection = new List<IUserEnumerable>();

        private bool m_isDisposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Throws ApplicationException if either provider cannot be resolved, so no instance is
        /// handed back without both. In distributed mode it also resolves the server topology and
        /// creates the user enumerables here, before any update method runs.
        /// </summary>
        public PrepOutlookAuthentication(bool enableRewrite)
        {
            m_logger = LogManager.GetLogger(GetType());

            m_rewrite = enableRewrite;

            m_directoryProvider = (IDirectorySyncProvider)s_pm.GetProvider(DIRECTORY_PROVIDER_ID);
            if (m_directoryProvider == null)
            {
                m_logger.Error("Can't retrieve directory access info");
                throw new ApplicationException("Can't retrieve directory access info");
            }

            m_mailboxProvider = (IMailboxSyncProvider)s_pm.GetProvider(MAILBOX_PROVIDER_ID);
            if (m_mailboxProvider == null)
            {
                string error = "Can't retrieve mailbox access information.  Check that the MAPI configuration has been successfully validated";
                m_logger.Error(error);
                throw new ApplicationException(error);
            }

            // DistributedSync here later decides whether ListUsers enumerates the whole directory
            // or only the per-server enumerables.
            m_distributedSyncData = MailboxSyncTask.LoadDistributedSyncLocation();

            m_includeCollection = new StringCollection();
            m_excludeCollection = new StringCollection();

            if (m_distributedSyncData.DistributedSync != 0)
            {
                // Since UserEnumerables enumerate the directory to get users on demand, 
                // we need to create the enumerators once and reuse them.
                m_logger.Debug("Sync is distributed.");
                PopulateServerTablesFromFiles();
            }
        }

        #endregion
        #region Public Methods
        /// <summary>
        /// Steps: look up the account by SMTP address, check that it has a mailbox ID, get one
        /// token, check the MAPI profile, open the mailbox, then write the token. Each failing step
        /// sets the status text and returns 1 without going further.
        /// </summary>
        public int UpdateSingleUSer(string smtpEmailAddress, out string statusText)
        {
            try
            {
                string error = string.Empty;
                UserAccount user = m_directoryProvider.GetUserAccountBySMTPEmailAddress(smtpEmailAddress);
                if (user == null)
                {
                    error = "Single user mode - Can't find on-premise user mailbox with smtp email address: " + smtpEmailAddress;
                    m_logger.Error(error);
                    m_statusText = error;
                    return EXIT_CODE_FAILURE;
                }

                string mailboxId = user.MailboxID;

                if (String.IsNullOrEmpty(mailboxId))
                {
                    error = "Single user mode - the user mailboxID is null or empty for smtp email address: " + smtpEmailAddress;
                    m_logger.Error(error);
                    m_statusText = error;
                    return EXIT_CODE_FAILURE;

                }

                string systemId = ExchangeProviderUtils.FormatSystemId(mailboxId);
                // The request carries one formatted mailbox ID, so the reply must hold exactly one
                // non-empty entry to be usable.
                string[] systemIdStringArray = { ExchangeProviderUtils.FormatSystemId(mailboxId) };

                string[] tokenData = s_cx.registrationComponent.GetOutlookAuthToken(systemIdStringArray);
                if (tokenData == null || tokenData.Length != 1 || String.IsNullOrEmpty(tokenData[0]))
                {
                    error = "Unable to obtain authentication information for " + mailboxId;
                    m_logger.Error(error);
                    m_statusText = error;
                    return EXIT_CODE_FAILURE;
                }

                // A failed profile check returns 1 with whatever reason the provider wrote into
                // m_statusText.
                if (!m_mailboxProvider.CheckUserAgainstConfiguredMAPIProfile(user, ref m_statusText)) 
                {
                    return EXIT_CODE_FAILURE;
                }
                
                IMailboxSyncSession session = ConnectToMailbox(user);
                try
                {
                    if (session == null)
                    {
                        m_statusText = "Failed to connect to mailbox " + user.DisplayName;
                        return EXIT_CODE_FAILURE;
                    }
                    // An existing token with rewrite off counts as success. HasToken also returns
                    // true when the token store cannot be read, so such a mailbox ends here as
                    // well.
                    if (HasToken(user, session) && !m_rewrite)
                    {
                        m_statusText = "Authentication token for " + user.DisplayName + " was not updated since the overwrite token flag is disabled.";
                        return EXIT_CODE_SUCCESS;
                    }

                    if (WriteToken(user, session, tokenData[0]))
                    {
                        m_statusText = "Authentication token for " + user.DisplayName + " was updated successfully";
                    }
                    else
                    {
                        m_statusText = "Failed to update Authentication token for " + user.DisplayName;
                        return EXIT_CODE_FAILURE;
                    }
                }
                finally
                {
                    // Runs on every exit from the inner block, early returns included, so the
                    // session is always released.
                    if (session != null)
                        session.Dispose();
                }

                return EXIT_CODE_SUCCESS;
            }
            catch (Exception e)
            {
                m_logger.Error("Error when trying to update a single user.", e);
                // The exception is only logged; the out status keeps the last message set before
                // the throw, which may be empty.
                return EXIT_CODE_FAILURE;
            }
            finally 
            {
                // Assigning the out parameter in finally means it is set on every path, including
                // after an exception.
                statusText = m_statusText;
            }
        }

        /// <summary>
        /// Lists users to auth_users.xml, reads that file back and configures the users from it.
        /// The file is deleted only when ConfigureUsers returns 0.
        /// </summary>
        public int UpdateAllUsers(out string statusText)
        {
            try
            {
                string error = string.Empty;
                UserAuthSet userAuthSet = null;

                FileInfo userFile = new FileInfo(
                                Path.Combine(FileUtils.GetAssemblyFolder(), USER_FILE_NAME));

                // ListUsers rewrites the file from scratch and returns 0 unless it throws, so the
                // file is always reread from disk here.
                if (ListUsers() == EXIT_CODE_SUCCESS)
                {
                    userAuthSet = ReadUserFile(userFile);
                }

                // A null set means the file was missing or deserialized to null, and this is
                // reported as an AD listing error.
                if (userAuthSet != null)
                {
                    string strStatus = string.Empty;

                    int retCode = ConfigureUsers(userAuthSet, out strStatus);

                    if (retCode == EXIT_CODE_SUCCESS)
                    {
                        m_statusText = strStatus;
                        // If an exception ends the batch loop, this line is skipped, and the file
                        // keeps the entries that were not yet processed.
                        userFile.Delete();
                    }

                    return retCode;
                }

                error = "Error in trying to build list of users from AD";
                m_logger.Error(error);
                m_statusText = error;
                return EXIT_CODE_FAILURE;
            }
            catch (Exception e)
            {
                m_logger.Error("Error when trying to update all users.", e);
                return EXIT_CODE_FAILURE;
            }
            finally 
            {
                statusText = m_statusText;
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Takes batches from the front of the set until it is empty. For each batch it builds
        /// accounts from the stored data, filters them by MAPI profile, optionally skips mailboxes
        /// that already hold tokens, writes tokens for the rest, and saves progress. It then builds
        /// a summary status and returns 0; problems appear only in the status text and the failed
        /// file.
        /// </summary>
        private int ConfigureUsers(UserAuthSet userAuthSet, out string statusText)
        {
            // userMap pairs each account with its session; the session is null when rewrite is on
            // and no mailbox has been opened yet. userDataMap, keyed by DN, maps failed accounts
            // back to their stored data.
            Dictionary<UserAccount, IMailboxSyncSession> userMap = new Dictionary<UserAccount, IMailboxSyncSession>(BATCH_SIZE);
            Dictionary<string, UserAuthData> userDataMap = new Dictionary<string, UserAuthData>(BATCH_SIZE);

            List<UserAuthData> userAuthBatch = GetBatch(userAuthSet, BATCH_SIZE);

            List<UserAuthData> failedList = new List<UserAuthData>();

            int successfulCount = 0;
            // Counted before the loop, so it includes users later skipped by the profile check.
            int processedCount = userAuthSet.UserAuthList.Count;

            int failedCount = 0;
            int failedOutlookCheckCount = 0;

            // For example, 450 users are taken as batches of 200, 200 and 50, after which GetBatch
            // returns an empty list and the loop ends.
            while (userAuthBatch.Count > 0)
            {
                List<UserAuthData> failedBatchList = new List<UserAuthData>();

                foreach (UserAuthData userData in userAuthBatch)
                {
                    // Removing each entry is what moves GetBatch forward, and it leaves only
                    // unprocessed users in the file rewritten below.
                    userAuthSet.UserAuthList.Remove(userData);

                    string dn = userData.DN;

                    // SystemID is set to the DN so that accounts returned by WriteTokenForUsers
                    // can be found again in userDataMap.
                    UserAccount account = new UserAccount
                    {
                        SystemID = userData.DN,
                        DisplayName = userData.Name,
                        MailboxLocation = userData.MailboxLocation,
                        MailboxID = userData.MailboxId,
                        OnPreExchange2013Server = userData.OnPreExchange2013Server,
                        HomeServerDisplayName = userData.HomeServerDisplayName,
                        UserID = userData.UserId,
                        DomainName = userData.DomainName
                    };

                    if (userData.EmailAddresses != null)
                    {
                        foreach (EmailAddress email in userData.EmailAddresses)
                        {
                            if (email != null && !String.IsNullOrWhiteSpace(email.SmtpEmailAddress))
                            {
                                account.EmailAddresses.Add(email.SmtpEmailAddress);
                            }
                        }
                    }

                    // A profile mismatch counts as skipped, not failed, and the user gets no token
                    // request.
                    if (!m_mailboxProvider.CheckUserAgainstConfiguredMAPIProfile(account, ref m_statusText))
                    {
                        failedOutlookCheckCount++;
                    }
                    else
                    {
                        // Dictionary.Add throws on a DN repeated within one batch; that exception
                        // leaves this method and is caught in UpdateAllUsers.
                        userDataMap.Add(dn, userData);

                        IMailboxSyncSession session = null;

                        // With rewrite off, each mailbox is opened now to test for an existing
                        // token. A connection failure goes into the failed file, and an existing
                        // token only raises failedCount; neither case requests a token.
                        if (!m_rewrite)
                        {
                            session = ConnectToMailbox(account);
                            if (session == null)
                            {
                                failedBatchList.Add(userData);
                                failedCount++;
                                continue;
                            }

                            if (HasToken(account, session))
                            {
                                session.Dispose();
                                failedCount++;
                                continue;
                            }
                        }

                        // With rewrite on, the session is still null here, and WriteTokenForUsers
                        // opens it on demand.
                        userMap[account] = session;
                    }
                }

                if (userMap.Count > 0)
                {
                    // Failed accounts are mapped back to their UserAuthData through SystemID,
                    // which holds the DN set above.
                    List<UserAccount> failedUserList = WriteTokenForUsers(userMap);
                    if (failedUserList.Count > 0)
                    {
                        foreach (UserAccount account in failedUserList)
                        {
                            failedBatchList.Add(userDataMap[account.SystemID]);
                        }
                    }

                    // For example, 180 accounts in the map with 5 failures add 175 to the success
                    // count.
                    successfulCount += (userMap.Count - failedUserList.Count);

                    // The sessions are disposed and both maps emptied, so no session stays open
                    // across batches.
                    userMap.Values.Dispose();
                    userMap.Clear();
                }

                failedList.AddRange(failedBatchList);
                userDataMap.Clear();

                // Both files are rewritten after each batch: failed_users.xml with all failures so
                // far, and auth_users.xml with what remains. An interrupted run therefore leaves
                // its unfinished work on disk.
                if (failedList.Count > 0)
                {
                    WriteUserFile(FAILED_FILE_NAME, new UserAuthSet(failedList));
                }

                WriteUserFile(USER_FILE_NAME, userAuthSet);

                userAuthBatch = GetBatch(userAuthSet, BATCH_SIZE);
            }

            // For example, with rewrite on, 450 accounts, 440 written and 10 write failures, the
            // text is "Processed 450 accounts: 440 accounts were successfully updated. 10 accounts
            // were not updated."
            if (!m_rewrite) 
                statusText = "Overwrite Token Authentication is disabled, ";
            else
                statusText = "Processed " + processedCount + " accounts: ";

            if (successfulCount >= 0)
            {
                if (successfulCount == 0)
                    statusText += "No account was updated.";
                else if (successfulCount == 1)
                    statusText += "One account was successfully updated. ";
                else
                    statusText += successfulCount + " accounts were successfully updated. ";
            }

            // Adds the accounts in the failed list to failedCount, which counts connection
            // failures and existing-token skips.
            int tempFailedCount = failedList.Count + failedCount;
            if (tempFailedCount > 0)
            {
                if (tempFailedCount == 1)
                    statusText += "One account was not updated. ";
                else
                    statusText += (failedList.Count + failedCount) + " accounts were not updated.";
            }

            if (failedOutlookCheckCount > 0)
            {
                statusText += " Skipped: " + failedOutlookCheckCount;
            }

            m_logger.Info(statusText);

            return EXIT_CODE_SUCCESS;
        }

        /// <summary>
        /// Copies up to batchSize entries from the front of the set without removing them;
        /// ConfigureUsers does the removal. An empty set gives an empty list.
        /// </summary>
        private List<UserAuthData> GetBatch(UserAuthSet userAuthSet, int batchSize)
        {
            List<UserAuthData> batchList = new List<UserAuthData>();

            foreach (UserAuthData userAuthData in userAuthSet.UserAuthList)
            {
                batchList.Add(userAuthData);

                if (batchList.Count >= batchSize)
                {
                    break;
                }
            }

            return batchList;
        }

        /// <summary>
        /// Sends one token request for the whole batch and returns the accounts whose token could
        /// not be obtained or written; the others succeeded.
        /// </summary>
        private List<UserAccount> WriteTokenForUsers(
            Dictionary<UserAccount, IMailboxSyncSession> userMap)
        {
            List<UserAccount> failedList = new List<UserAccount>();

            m_logger.Info("Requesting authentication info for " + userMap.Count + " users");

            // This snapshot fixes the order used both to build the request and to pair each
            // returned token with its account by index.
            List<UserAccount> userList = new List<UserAccount>(userMap.Keys);

            string[] tokens = GetTokens(userList);

            // A null reply, which GetTokens returns on error, or a count mismatch fails every
            // account in the batch, because tokens can no longer be matched by position.
            if (tokens == null || tokens.Length != userList.Count)
            {
                failedList.AddRange(userList);
                return failedList;
            }

            for (int i = 0; i < tokens.Length; ++i)
            {
                UserAccount user = userList[i];

                if (!String.IsNullOrEmpty(tokens[i]))
                {
                    string msg = string.Empty;
                    // The profile is checked again for each user; on a mismatch the provider's
                    // message is logged as a warning.
                    if (m_mailboxProvider.CheckUserAgainstConfiguredMAPIProfile(user, ref msg))
                    {
                        IMailboxSyncSession session;
                        userMap.TryGetValue(user, out session);

                        // A null session means rewrite was on, so the mailbox is opened now and
                        // stored back into the map; the caller's dispose of the map values then
                        // covers it.
                        if (session == null)
                        {
                            session = userMap[user] = ConnectToMailbox(user);
                        }

                        // WriteToken returns false for a null session, so a failed connection is
                        // counted as a failure here.
                        if (!WriteToken(user, session, tokens[i]))
                        {
                            failedList.Add(user);
                        }
                    }
                    else
                    {
                        failedList.Add(user);
                        m_logger.Warn(msg);
                    }
                }
                else
                {
                    m_logger.Warn("No authentication information for " + user.MailboxID);
                    failedList.Add(user);
                }
            }

            return failedList;
        }

        /// <summary>
        /// Returns null both when the provider gives no session and when it throws; every caller
        /// treats null as a failed connection.
        /// </summary>
        private IMailboxSyncSession ConnectToMailbox(UserAccount user)
        {
            try
            {
                IMailboxSyncSession session = m_mailboxProvider.ConnectToMailbox(user);
                if (session != null)
                {
                    return session;
                }

                m_logger.Warn("Unable to connect to mailbox " + user.MailboxID);
            }
            catch (Exception e)
            {
                m_logger.Error("Unable to connect to mailbox " + user.MailboxID, e);
            }

            return null;
        }

        /// <summary>
        /// Success needs the auth store service to be present and, after StoreToken, to report
        /// HasToken. A null session, a missing store or an exception each give false.
        /// </summary>
        private bool WriteToken(UserAccount user, IMailboxSyncSession session, string token)
        {
            bool success = false;

			if (session != null)
			{
                if (String.IsNullOrEmpty(token))
                {
                    m_logger.Error("   Unable to write the token, the Auth Token is not empty or null for user: " + user.DisplayName);
                    success = false;
                }

				try
				{
					m_logger.Info("Writing authentication info for " + user.DisplayName);

					IAuthTokenStore authStore = (IAuthTokenStore)session.GetService(typeof(IAuthTokenStore));
					if (authStore == null)
					{
						m_logger.Warn("Unable to obtain auth store service for user " + user.MailboxID);
					}
					else
					{
						if (m_noCommit)
						{
							m_logger.Info("Would have written token for user: " + user.DisplayName);
							success = true;
						}
						else
						{
                            m_logger.Debug("   Starting calling StoreToken for user: " + user.DisplayName);
							authStore.StoreToken(token);
                            m_logger.Debug("   Finished calling StoreToken for user: " + user.DisplayName);

                            // Reading the token back confirms that the store kept it, rather than
                            // relying only on StoreToken not throwing.
                            if (authStore.HasToken())
                            {
                                m_logger.Debug("   Successfully check that user: " + user.DisplayName + " has token");
                                success = true; // There were no exceptions
                            }
                            else
                            {
                                m_logger.Error("   The user: " + user.DisplayName + " does not have token after calling StoreToken");
                                success = false;
                            }
						}
					}
				}
				catch (Exception e)
				{
					m_logger.Error("Error writing auth info for user " + user.MailboxID, e);
                    success = false;
				}
			}
		
		    return success;
        }

        /// <summary>
        /// Returns true when the store service is missing or reading fails, so callers with rewrite
        /// off skip that mailbox instead of writing to it.
        /// </summary>
        private bool HasToken(UserAccount user, IMailboxSyncSession session)
        {
            try
            {
                m_logger.Info("Checking " + user.DisplayName);

                IAuthTokenStore authStore = (IAuthTokenStore)session.GetService(typeof(IAuthTokenStore));
                if (authStore != null)
                {
                    return authStore.HasToken();
                }

                m_logger.Warn("Unable to obtain auth store service for user " + user.MailboxID);
            }
            catch (Exception e)
            {
                m_logger.Error("Error reading information for user " + user.MailboxID, e);
            }

            return true;
        }

        /// <summary>
        /// Sends each account's SystemID, which is its DN in the batch path, in list order, and
        /// returns null if the request throws.
        /// </summary>
        private string[] GetTokens(List<UserAccount> userList)
        {
            try
            {
                string[] userIds = Algorithms.BuildArray<UserAccount, string>(userList, u => 
                    u.SystemID);

                return s_cx.registrationComponent.GetOutlookAuthToken(userIds);
            }
            catch (Exception e)
            {
                m_logger.Error("Can't obtain authentication information from the server", e);
                return null;
            }
        }
        
        /// <summary>
        /// FileMode.Create replaces any existing file. Errors are logged and rethrown, which ends
        /// the batch loop and reaches UpdateAllUsers' catch.
        /// </summary>
        private void WriteUserFile(string filename, UserAuthSet userAuthSet)
        {
            try
            {
                FileInfo userAuthFile = new FileInfo(Path.Combine(FileUtils.GetAssemblyFolder(), filename));

                ComponentSerializer paramSerializer = new ComponentSerializer(typeof(UserAuthSet));

                using (Stream outFile = new FileStream(userAuthFile.FullName, FileMode.Create, FileAccess.Write))
                {
                    paramSerializer.Serialize(outFile, userAuthSet);
                }
            }
            catch (Exception e)
            {
                m_logger.Error("Error trying to write the user file", e);
                throw;
            }
        }

        /// <summary>
        /// Returns null when the file does not exist; read or deserialization errors are logged and
        /// rethrown.
        /// </summary>
        private UserAuthSet ReadUserFile(FileInfo fileInfo)
        {
            UserAuthSet userAuthSet = null;

            try
            {
                if (fileInfo.Exists)
                {
                    ComponentSerializer paramSerializer = new ComponentSerializer(typeof(UserAuthSet));

                    using (Stream strmFile = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
                    {
                        userAuthSet = (UserAuthSet)paramSerializer.Deserialize(strmFile);
                        if (userAuthSet != null)
                        {
                            return userAuthSet;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_logger.Error("Error trying to load the user file", e);
                throw;
            }

            return userAuthSet;
        }

        /// <summary>
        /// Builds the full list fresh, which discards anything left in auth_users.xml from an
        /// earlier interrupted run, and returns 0 unless an exception escapes.
        /// </summary>
        private int ListUsers()
        {
            UserAuthSet userAuthSet = new UserAuthSet();

            if (m_distributedSyncData.DistributedSync == 0)
            {
                GetAllUsers(userAuthSet);
            }
            else
            {
                GetAllUsersInDistributedSync(userAuthSet);
            }

            WriteUserFile(USER_FILE_NAME, userAuthSet);

            return EXIT_CODE_SUCCESS;
        }

        /// <summary>
        /// Enumerates the directory with an empty attribute array and copies each account into a
        /// UserAuthData, converting OnPreExchange2013Server with Convert.ToBoolean.
        /// </summary>
        private void GetAllUsers(UserAuthSet userAuthSet)
        {
            using (IUserEnumerable enumerable = m_directoryProvider.GetUserAccountEnumerable(new string[0]))
            {
                foreach (UserAccount account in enumerable.Adapt())
                {
                    userAuthSet.AddUserAuth(new UserAuthData(
                        account.DisplayName, account.SystemID, account.MailboxLocation, account.MailboxID,
                        Convert.ToBoolean(account.OnPreExchange2013Server), account.HomeServerDisplayName, account.UserID, account.DomainName, account.EmailAddresses.ToList()));
                }
            }
        }

        private void GetAllUsersInDistributedSync(UserAuthSet userAuthSet)
        {
            // Also get all users if the sync is in "Single server sync" mode
            if (m_distributedSyncData.DistributedSync != 0 &&
                m_distributedSyncData.isPrimary != 0 &&
                m_includeCollection.Count <= 0 &&
                m_excludeCollection.Count <= 0)
            {
                GetAllUsers(userAuthSet);
                return;
            }

            // The enumerables were built in the constructor and are disposed after this one pass.
            // An error on one server is logged and the loop moves on to the next server.
            foreach (IUserEnumerable userEnumerable in m_serverEnumerableCollection)
            {
                try
                {
                    try
                    {
                        foreach (UserAccount account in userEnumerable.Adapt())
                        {
                            userAuthSet.AddUserAuth(new UserAuthData(
                                account.DisplayName, account.SystemID, account.MailboxLocation, account.MailboxID,
                                Convert.ToBoolean(account.OnPreExchange2013Server), account.HomeServerDisplayName, account.UserID, account.DomainName, account.EmailAddresses.ToList()));
                        }
                    }
                    catch (Exception exp)
                    {
                        m_logger.Error("Error enumerating users in a server, skip and continue to the next server", exp);
                    }
                }
                finally
                {
                    if (userEnumerable != null)
                    {
                        userEnumerable.Dispose();
                    }
                }
            }
        }

        #endregion Private Methods

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeated calls do nothing after the first. The providers are disposed only on an
        /// explicit Dispose; the finalizer path only sets the flag.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (m_isDisposed)
            {
                return;
            }

            if (isDisposing)
            {
                if (m_directoryProvider != null)
                {
                    m_logger.Debug("Going to call Dispose on DirectorySyncProvider");
                    m_directoryProvider.Dispose();
                    m_directoryProvider = null;
                    m_logger.Debug("Completed calling Dispose on DirectorySyncProvider");
                }

                if (m_mailboxProvider != null)
                {
                    m_logger.Debug("Going to call Dispose on MailboxSyncProvider");
                    m_mailboxProvider.Dispose();
                    m_mailboxProvider = null;
                    m_logger.Debug("Completed calling Dispose on MailboxSyncProvider");
                }
            }
            m_isDisposed = true;
        }

        ~PrepOutlookAuthentication()
        {
            Dispose(false);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This method reads a file containing the actual server member name.
        /// Each server member name is entered onto a separate line.
        /// </summary>
        /// <param name="fileName"></param>
        private void PopulateCollectionFromFile(string fileName, StringCollection serverCollection)
        {
            StreamReader sr = null;

            try
            {
                // A missing file leaves the collection as it was, which is empty when called from
                // PopulateServerTablesFromFiles.
                if (File.Exists(fileName))
                {
                    sr = new StreamReader(fileName);
                    string line = null;

                    //Read the listed servers
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Lowercasing and trimming lets entries match the lowercased network
                        // addresses. A blank line adds an empty entry.
                        serverCollection.Add(line.ToLower().Trim());
                    }
                }
            }
            catch (Exception exp)
            {
                // Errors are only logged; lines read before the failure stay in the collection.
                m_logger.Error("Error in opening server text file " + fileName, exp);
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }

        }

        /// <summary>
        /// This method uses two text files containing server member names to form a set to check 
        /// against provisioned users in Exchange.
        /// </summary>
        private void PopulateServerTablesFromFiles()
        {
            // Both collections are replaced, so results from an earlier call do not carry over.
            m_includeCollection = new StringCollection();
            m_excludeCollection = new StringCollection();

            PopulateCollectionFromFile(m_distributedSyncData.DistributedDirectory + "\\" + INCLUDE_FILE_NAME, m_includeCollection);

            // Only a primary server reads the exclude file, and only a primary picks up orphaned
            // servers below.
            if (m_distributedSyncData.isPrimary == 1)
            {
                PopulateCollectionFromFile(m_distributedSyncData.DistributedDirectory + "\\" + EXCLUDE_FILE_NAME, m_excludeCollection);
            }

            // For example, on a primary with include {a} and exclude {b}, topology servers a, b
            // and c give enumerables for a and c. On a non-primary with the same include file,
            // only a gets an enumerable.
            TopologyData topologyData = m_directoryProvider.GetTopology();

            foreach (TELLERA.Components.Synchronization.Directory.Server server in topologyData.Servers)
            {
                if (server.networkAddress != null)
                {
                    string serverName = server.networkAddress.ToLower();

                    if (m_includeCollection.Contains(serverName))
                    {
                        m_logger.Info(String.Format("Found for distributed processing included server : {0}", serverName));

                        AddServerToEnumerable(server);
                    }
                    else if (m_excludeCollection.Contains(serverName))
                    {
                        m_logger.Info(String.Format("Found for distributed processing excluded server : {0}", serverName));
                    }

                    //If the server is in neither collection and the sync is running the primary mode
                    //The server is an orphaned server.
                    if (m_distributedSyncData.isPrimary == 1 &&
                        !m_excludeCollection.Contains(serverName) &&
                        !m_includeCollection.Contains(serverName))
                    {
                        m_logger.Info(String.Format("Found for distributed processing ORPHANED server : {0}", serverName));

                        AddServerToEnumerable(server);
                    }
                }
                else
                {
                    // A server without a network address cannot match either file, so only a
                    // primary takes it, as an orphan.
                    if (m_distributedSyncData.isPrimary == 1)
                    {
                        //This is an orphaned server with no network address.
                        m_logger.Info(String.Format("Found for distributed processing ORPHANED server with no network address: {0}", server.displayName));

                        AddServerToEnumerable(server);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a per-server user enumerable and keeps it for GetAllUsersInDistributedSync; a
        /// null result is dropped without logging.
        /// </summary>
        private void AddServerToEnumerable(TELLERA.Components.Synchronization.Directory.Server server)
        {
            IUserEnumerable userEnumerable = null;

            userEnumerable = m_directoryProvider.GetUserAccountsByServer(server, new string[0]);
            if (userEnumerable != null)
            {
                m_serverEnumerableCollection.Add(userEnumerable);
            }
        }


        #endregion Private Methods
    }
}
