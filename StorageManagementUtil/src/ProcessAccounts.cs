/*
 * Walks the directory's user accounts, runs the selected reports against each selected mailbox and
 * keeps one Result per selected account. Run initialises the mailbox provider for the current
 * thread and checks each selected account against the MAPI profile. It then opens a session, lists
 * the message folders once and hands that session and folder list to each chosen report in turn.
 * Progress is reported after each processed account. GenerateResultReport joins the Result texts
 * afterwards.
 */
using System;
using System.Threading;
using System.Text;
using System.Collections.Generic;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Synchronization.Directory;
using log4net;

namespace TELLERA.StorageManagementUtil
{
    public class ProcessAccounts
    {
        private static ILog _logger = LogManager.GetLogger(typeof(ProcessAccounts));
        private Action<int> _updateProgress;
        private Action _finished;
        /// <summary>
        /// Calendar and task folders, added in the constructor, are left out of every folder list
        /// the reports see.
        /// </summary>
        private ICollection<FolderType> _excludedFolderTypes = new List<FolderType>();
        /// <summary>
        /// One entry per selected account met, including skipped ones, in directory order.
        /// </summary>
        private List<Result> _results = new List<Result>();

        public ProcessAccounts(Action<int> updateProgress, Action finished)
        {
            _updateProgress = updateProgress;
            _finished = finished;
            _excludedFolderTypes.Add(FolderType.Calendar);
            _excludedFolderTypes.Add(FolderType.Task);
        }

        public void Run(object state)
        {
            using (var mailboxProvider = StorageManagementUtilApp.GetMailboxProvider())
            {
                if (mailboxProvider == null)
                {
                    _logger.Error("Mailbox Provider is null");
                    return;
                }

                try
                {
                    // The provider is initialised on the thread that uses it. On failure nothing
                    // runs and _finished is called at once.
                    mailboxProvider.ThreadInitialize();
                }
                catch (Exception ex)
                {
                    _logger.Error("Error calling ThreadInitialize for mailbox provider from thread " + Thread.CurrentThread.Name, ex);
                    _finished();
                    return;
                }

                // Set once the worker reaches its own call of _finished, so an exception thrown by
                // that call is not answered with a second one.
                bool finishing = false;
                try
                {
                    int cnt = 0;
                    // Accounts not in SelectedMailboxes are passed over and do not count toward
                    // progress.
                    foreach (UserAccount account in StorageManagementUtilApp.GetDirectoryProvider().GetUserAccountEnumerable(new string[0]))
                    {
                        if (StorageManagementUtilApp.Options.SelectedMailboxes.Contains(account.SystemID))
                        {
                            cnt++;

                            var result = new Result();
                            result.SystemID = account.SystemID;
                            result.DisplayName = account.DisplayName;
                            result.Server = account.HomeServerDisplayName;
                            // The Result is added before any check, so a skipped or unreachable
                            // account still appears in the report with its message.
                            _results.Add(result);

                            string reason = string.Empty;
                            // A failed check stores the reason as a string entry and moves to the
                            // next account without opening a session or updating progress.
                            if (!mailboxProvider.CheckUserAgainstConfiguredMAPIProfile(account, ref reason))
                            {
                                string skipResult = string.Format("Skipping {0}, the mailbox is not processed. Reason: {1}", account.DisplayName, reason);
                                result.ReportResults.Add(Environment.NewLine + skipResult);
                                continue;
                            }

                            using (var mailboxSession = mailboxProvider.ConnectToMailbox(account))
                            {
                                if (mailboxSession == null)
                                {
                                    result.ReportResults.Add(Environment.NewLine + "ERROR: Unable to connect to the mailbox: " + account.DisplayName);
                                    continue;
                                }

                                // The folder list is read once and shared by every report for this
                                // account.
                                var folders = GetMessageFolders(mailboxSession);

                                // Reports run in this fixed order and append their results in it,
                                // so Result.ToString prints them in the same order.
                                if (StorageManagementUtilApp.Options.CountAllMail || StorageManagementUtilApp.Options.CountStubbedMail)
                                    RunReport<CountMail>(result, account.SystemID, mailboxSession, folders);

                                if (StorageManagementUtilApp.Options.CollectUnstubbedMail)
                                    RunReport<CollectUnstubbedMail>(result, account.SystemID, mailboxSession, folders);

                                if (StorageManagementUtilApp.Options.CountClassifiedMail)
                                    RunReport<CountClassifiedMail>(result, account.SystemID, mailboxSession, folders);

                                if (StorageManagementUtilApp.Options.CollectStubbingMailWithWrongDates)
                                    RunReport<CollectStubbingMailWithWrongDates>(result, account.SystemID, mailboxSession, folders);
                            }

                            // Integer percentage of selected mailboxes done: with 3 selected, the
                            // second gives 200 / 3 = 66. Count is at least 1 here, because this
                            // account was found in the list.
                            _updateProgress((cnt * 100) / StorageManagementUtilApp.Options.SelectedMailboxes.Count);
                        }
                    }

                    // Reached only when every account finished without an unhandled exception; on
                    // error it is logged and _finished is called from the handler.
                    finishing = true;
                    _finished();
                }
                catch (Exception ex)
                {
                    _logger.Error("Unhandled exception in worker thread. " + Thread.CurrentThread.Name, ex);
                    if (!finishing)
                        _finished();
                    return;
                }
                finally
                {
                    // Runs on every path after a successful ThreadInitialize, including the return
                    // from the catch, and before the using disposes the provider.
                    mailboxProvider.ThreadUninitialize();
                }
            }
        }

        private void RunReport<T>(Result result, string userAccountSystemID, IMailboxSyncSession mailboxSession, List<MapiFolderInfo> folders) where T : IMailboxReport, new()
        {
            // A fresh report is built for each account and kind, so its instance fields start
            // empty.
            var report = new T();
            report.Init(userAccountSystemID, mailboxSession, folders);
            report.Execute();
            result.ReportResults.Add(report.Result);
        }

        private List<MapiFolderInfo> GetMessageFolders(IMailboxSyncSession syncSession)
        {
            var folderList = new List<MapiFolderInfo>();

            var mapiService = syncSession.GetService(typeof(IMapiMailboxService)) as IMapiMailboxService;
            var folders = mapiService.GetMessageFolders(_excludedFolderTypes);
            // The folders are copied into a new List, the type that Init takes.
            folderList.AddRange(folders);

            return folderList;
        }


        /// <summary>
        /// Meant to be called after Run has finished. Each Result text already ends in a line
        /// break, so AppendLine leaves a blank line between accounts.
        /// </summary>
        public string GenerateResultReport()
        {
            StringBuilder sb = new StringBuilder();

            foreach (var result in _results)
            {
                sb.AppendLine(result.ToString());
            }

            return sb.ToString();
        }
    }

}
