/*
 * Archives the mailboxes of users downloaded for the registration key. It resolves each email to a
 * directory account, starts a mail scan session and lets the base class's ScanMail feed batches of
 * messages back into ProcessBatch. Each message not yet marked as archived is hashed and checked
 * with the data center through MessageFinder. Messages the data center lacks are written to
 * VaultBox, and messages reported present for the specified users get the archive mark. DumpStats
 * writes an audit summary when the scan finishes or fails. A normal return reports Pending so the
 * scheduler runs the task again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELLERA.Components.Mail;
using TELLERA.Components.Replication;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Valdera;
using TELLERA.Components.Utils;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Datacenter.Legacy.MessageService;
using TELLERA.Utils.Collections;
using TELLERA.Components;
using TELLERA.Harvester.HarvesterCore.MessageMatch;

namespace TELLERA.Harvester.HarvesterCore
{
  public class ArchivingTask : MailScanTask<ArchivingTaskParameters, MailScanItem, ArchivingStats>
  {
    /// <summary>
    /// Batch size handed to ScanMail, so at most 100 messages go into one ResolveMessages call.
    /// </summary>
    private const int MESSAGE_BATCH_SIZE = 100;

    /// <summary>
    /// Static, so every ArchivingTask instance shares it, and each Run replaces it with a new
    /// context.
    /// </summary>
    private static ComponentContext _componentContext;

    private IDirectorySyncProvider _directoryProvider;
    /// <summary>
    /// Looked up in the provider manager in Run, and the result is cast to IDirectorySyncProvider.
    /// </summary>
    private string DirectoryProviderName = "E2K.Directory";

    public ArchivingTask(TaskDesc desc, TaskContext context, ITaskStatus status)
      : base(desc, context, status) {}

    public override TaskStatus.CompletionStatus Run()
    {
      m_logger.Info("Starting Archiving Task.");

      // Set before any setup work, so the normal delay is already in place if an exception leaves
      // Run before the scan starts.
      TaskRerunDelayMinutes = Parameters.NextRunDelayMinutes;
      _componentContext = ComponentContext.newInstance();

      var valderaSettings = new ValderaSettings();
      valderaSettings.Load();

      // Registered with the registration key from the loaded Valdera settings.
      TELLERAUnhandledExceptionHandler.RegisterUnhandledExceptionHandler(_componentContext, valderaSettings.RegistrationKey);

      IProviderManager providerManager = _componentContext.synchronizationComponent.ProviderManager;
      _directoryProvider = (IDirectorySyncProvider)providerManager.GetProvider(DirectoryProviderName);

      var downloader = new ArchiveUsersDownloader();
      IList<string> emails = downloader.DownloadArchiveUsers(valderaSettings.RegistrationKey);
      // Emails with no directory account are dropped with a warning, so the user list can be
      // shorter than the download.
      var users = GetMailScanUsers(emails);

      TaskStatus.CompletionStatus taskStatus = TaskStatus.CompletionStatus.Success;

      // The provider ID comes from the task parameters, and the provider is disposed when Run
      // leaves this block.
      using (var mailScanProvider = (IMailScanProvider)providerManager.GetProvider(Parameters.MailScanProviderID))
      {
        var config = CreateSessionConfig(mailScanProvider, users);

        using (var session = mailScanProvider.StartMailScan(config))
        {
          try
          {
            // Must run before scanning, because HarvesterReplicationMessage is built with
            // MailServerAttribute. If the session is not an IMailServerAttributeProvider, the
            // error is logged and the attribute keeps its earlier value.
            SetMailServerAttribute(session);
            // "Continuing" is written when the task status already holds saved state from an
            // earlier run.
            m_audit.Info(
              String.Format("{0} archiving at {1:T} on {1:d}",
                            Status.HasState() ? "Continuing" : "Starting",
                            DateTime.Now));

            // Must come before ScanMail so the session resumes from the restored position instead
            // of the start.
            LoadState(session);
            ScanState scanState = ScanMail(session, MESSAGE_BATCH_SIZE);
            // Stats are dumped and cleared only on Finished. An Interrupted scan keeps its stored
            // stats, so the next run keeps adding to them.
            if(scanState == ScanState.Finished)
            {
              DumpStats(MailScanStatus.Completed);
            }
          }
            // ignoring exceptions, we must load state in any case
          catch(Exception ex)
          {
            // ScanMail rethrows after a mailbox failure. This writes the failure summary and
            // clears the stats, and because the exception is only logged, Run still returns
            // normally.
            DumpStats(MailScanStatus.Failure);
            m_logger.Error(ex);
          }
        }
      }

      // taskStatus is not changed after its initialisation, so this branch is taken whenever
      // execution reaches it.
      if(taskStatus == TaskStatus.CompletionStatus.Success)
      {
        TaskRerunDelayMinutes = Parameters.NextRunDelayMinutes;
        // Success is a terminal state for this task (archiving), so mark it as pending to go again.
        taskStatus = TaskStatus.CompletionStatus.Pending;
      }

      return taskStatus;
    }

    /// <summary>
    /// Audit line for each closed mailbox, e.g. "Archiving of all messages from ... for user X"
    /// followed by the wording FormatStats picks for the scan state.
    /// </summary>
    protected override void OnMailboxClosed(MailScanUser user, MailScanType scanType, Range<DateTime> dateRange, ScanState scanState)
    {
      m_audit.DebugFormat("Archiving of {0} messages from {1} to {2} for user {3} {4}",
        scanType == MailScanType.AllItems ? "all" : "modified",
        dateRange.Minimum, dateRange.Maximum, user.SystemId, FormatStats(scanState, CurrentStats));
    }

    /// <summary>
    /// Whole days only, e.g. RetentionPeriodDays = 30 gives a 30-day interval.
    /// </summary>
    public TimeSpan GetRetentionInterval()
    {
      return new TimeSpan(Parameters.RetentionPeriodDays, 0, 0, 0, 0);
    }

    #region Import items

    /// <summary>
    /// Resolves each address by SMTP lookup and builds a MailScanUser from the account's SystemID,
    /// with -1 as the second argument.
    /// </summary>
    private List<MailScanUser> GetMailScanUsers(IList<string> emails)
    {
      var users = new List<MailScanUser>();

      foreach (string email in emails)
      {
        var user = _directoryProvider.GetUserAccountBySMTPEmailAddress(email);
        if (user == null)
        {
          m_logger.Warn("Can't get user account from Active Directory for email " + email);
          continue;
        } else 
          m_logger.InfoFormat("Add system id {0} to scan batch", user.SystemID);

        users.Add(new MailScanUser(user.SystemID, -1));
      }

      return users;
    }

    /// <summary>
    /// Puts no size limit on messages (0 to int.MaxValue), does not require attachments, keeps only
    /// the standard message class, and starts now in UTC with the configured retention interval.
    /// </summary>
    private IStubbingScanSessionConfig CreateSessionConfig(IMailScanProvider provider, IEnumerable<MailScanUser> users)
    {
      var config = (IStubbingScanSessionConfig) provider.CreateSessionConfig();
      config.MinimumMessageSize = 0;
      config.MaximumMessageSize = int.MaxValue;
      config.SearchOnlyMailWithAttachments = false;
      config.SearchOnlyStandardMessageClass = true;
      config.StartTimeUtc = DateTime.UtcNow;
      config.RetentionInterval = GetRetentionInterval();
      config.SetUsers(users);

      return config;
    }

    /// <summary>
    /// Builds lists that stay index-aligned (constraints and their items) and passes them to
    /// SendMessages. Items without the archivable interface are logged and skipped, and items
    /// already marked as archived are skipped silently.
    /// </summary>
    protected override void ProcessBatch(IMailScanSession<MailScanItem> session, MailScanUser user, List<MailScanItem> currentBatch)
    {
      try
      {
        // Counts every item in the batch, including those skipped below, so visited can exceed
        // imported plus marked.
        CurrentStats.MessagesVisited += currentBatch.Count;
        var messageConstraintsBatch = new List<MessageMatchConstraints>();
        var messagesToResolve = new List<MailScanItem>();
        var constraintsBatchToMark = new List<MessageMatchConstraints>();

        foreach(MailScanItem msgItem in currentBatch)
        {
          // GetService returns null when the message does not offer IArchivableMessage, which is
          // handled next.
          var message = (IArchivableMessage)msgItem.Message.GetService(typeof(IArchivableMessage));

          if(message == null)
          {
            m_logger.Error(string.Format("Message {0} does not support archivable interface", MsgInfo(msgItem.Message)));
            continue;
          }

          if(message.WasMarkedAsArchived())
          {
            // Import items without archive watermark
            continue;
          }

          // Hash list, keys, subject and sent date from this result go into the match constraints.
          MessageHashCriteria hashInfo = message.CalculateHash();

          // This list is used to send information to the VaultBox which may match any messages.
          var checkMessage = CreateMessageConstraints(msgItem, hashInfo);

          // We resend a message to VaultBox if either no matching message found, or matching message is found but not for the current recipient.
          messageConstraintsBatch.Add(checkMessage);

          // This list is used to send information to the dataCenter to mark the found matches.
          constraintsBatchToMark.Add(CreateMessageConstraints(msgItem, hashInfo));

          // This list is parallel with messageConstrains list, and contains the corresponding mail scan items.
          messagesToResolve.Add(msgItem);
        }

        // Only messageConstraintsBatch and messagesToResolve are passed; StoreAlways is the store
        // mode sent with the request.
        SendMessages(messageConstraintsBatch, messagesToResolve, MessageStoreMatches.StoreAlways);
      }
      catch(Exception ex)
      {
        m_logger.Error("Unexpected error importing messages, skipping current batch", ex);
        // The whole batch is counted as errors, however far processing got before the exception.
        CurrentStats.Errors += currentBatch.Count;
      }
    }

    /// <summary>
    /// Response j is read for item j, which relies on ResolveMessages returning one response per
    /// constraint in the same order. A failure on one message is logged, and the loop goes on with
    /// the next.
    /// </summary>
    private void SendMessages(List<MessageMatchConstraints> messageConstraintsBatch, List<MailScanItem> messagesToResolve, MessageStoreMatches storeMatches)
    {
      if (m_logger.IsDebugEnabled)
      {
        m_logger.Debug("Sending Information to the data center: code " + storeMatches);
      }
      // With every item skipped, no call to the data center is made.
      if(messageConstraintsBatch.Count < 1)
      {
        if(m_logger.IsDebugEnabled)
        {
          m_logger.Debug("No Information send to the data center");
        }
        return;
      }

      MessageMatchResponse[] responses = MessageFinder.ResolveMessages(
        messageConstraintsBatch.ToArray(), VaultBoxInfo, MessageSource.Import, storeMatches);

      for(int j = 0; j < messagesToResolve.Count; j++)
      {
        IMailMessage importMessage = null;
        try
        {
          MessageMatchResponse resp = responses[j];
          // Get message status for current recipient
          MessageImportStatus msgStatus = resp.MatchStatusGet();
          importMessage = messagesToResolve[j].Message;

          // if not found, import and mark as processed
          if(NeedToImport(msgStatus))
          {
            if (m_logger.IsDebugEnabled)
            {
              m_logger.Debug("Sending message " + MsgInfo(importMessage) + " to VaultBox");
            }
            // Send VaultBox a maximal amount of info about this message ...
            using(var replMessage = new HarvesterReplicationMessage(messagesToResolve[j], VaultBoxInfo, MailServerAttribute))
            {
              try
              {
                // ... and allow it to add the transfer headers
                replMessage.ProcessMessage(StoreDriverParms);
                // Counted only when ProcessMessage returns without an exception.
                CurrentStats.MessagesImported += 1;
              }
              catch(Exception ex)
              {
                CurrentStats.Errors += 1;
                m_logger.Error(String.Format("Failed to write message {0} to VaultBox. Continuing with next message.", MsgInfo(importMessage)), ex);
              }
            }
          }

          // if matched for only for one user or store count is zero then mark message for store as copied by this user
          if ((msgStatus == MessageImportStatus.PresentForSpecifiedUsers))
          {
            // Only PresentForSpecifiedUsers leads to marking. A message imported just above in
            // this pass is not marked here, because its status was read before the import.
            m_logger.InfoFormat("Mark mail '{0}' as archived", importMessage.Subject);
            var message = (IArchivableMessage)importMessage.GetService(typeof(IArchivableMessage));
            message.MarkAsArchived();
            CurrentStats.MessagesMarked += 1;
          }
        }
        catch(Exception ex) // just in case it was cross without matching
        {
          if (importMessage != null)
          {
            m_logger.Error("Error occured during archiving message '" + importMessage.Subject + "'", ex);
          }
          else
          {
            m_logger.Error(ex);
          }
        }
      }
    }

    /// <summary>
    /// Imports on NotFound, Error or NotPresentForSpecifiedUsers; the test is the same as
    /// MailScanTask.NeedToImport.
    /// </summary>
    protected static bool NeedToImport(MessageImportStatus stat)
    {
      return (stat == MessageImportStatus.NotFound || 
        stat == MessageImportStatus.Error  || 
        stat == MessageImportStatus.NotPresentForSpecifiedUsers);
    }

    #endregion

    #region Statistics

    /// <summary>
    /// Completed mailboxes count as processed and succeeded, and any other status except NotStarted
    /// counts as processed only. Failed is mailboxCount minus successes, so NotStarted mailboxes
    /// count as failed. For example, 3 Completed, 1 Failure and 1 NotStarted give processed 4 of 5,
    /// 3 succeeded and 2 failed.
    /// </summary>
    private void DumpStats(MailScanStatus status)
    {
      IList<ArchivingStats> allStats = GetTaskStats();
      int mailboxCount = allStats.Count;
      int processed = 0, successes = 0;
      var totals = new ArchivingStats();
      allStats.ForEach(
        s =>
          {
            if(s.Status == MailScanStatus.Completed)
            {
              successes++;
              processed++;
            }
            else if(s.Status != MailScanStatus.NotStarted)
            {
              processed++;
            }

            totals.Add(s);
          });

      m_audit.Info(String.Format("Import {0} at {1:T} on {1:d}",
                                 MailScanStats.InterpretScanStatus(status), DateTime.Now));
      m_audit.Info(String.Format("Processed {0:N0} of {1:N0} mailboxes: {2:N0} succeeded, {3:N0} failed: {4:counts}",
                                processed, mailboxCount,
                                successes, mailboxCount - successes, totals));
      m_audit.Info("User,Status,Messages Examined,Messages Imported,Messages Marked,Errors");
      foreach (ArchivingStats stats in allStats)
      {
        // The user name is quoted so the audit rows read as CSV.
        m_audit.Info(String.Format("\"{0}\",{1},{2},{3},{4},{5}",
            stats.Name, stats.Status, stats.MessagesVisited, stats.MessagesImported, stats.MessagesMarked, 
            stats.Errors));
      }
      m_audit.Info("----------------------------------------------");
      // Cleared after the report so the next scan's totals start fresh.
      ClearTaskStats();
    }

    #endregion

    #region Persistence

    /// <summary>
    /// Restores RetryCount and the session position only when the stored state is an
    /// ArchivingTaskState. A session state of null leaves the session at its start.
    /// </summary>
    private void LoadState(IMailScanSession<MailScanItem> session)
    {
      if(Status.HasState())
      {
        var state = Status.GetState() as ArchivingTaskState;
        if(state != null)
        {
          RetryCount = state.RetryCount;
          if(state.ScanSessionState != null)
          {
            session.LoadSessionState(state.ScanSessionState);
          }
        }
      }
    }

    /// <summary>
    /// Left empty, so the positions the base class passes in are not stored by this task.
    /// </summary>
    protected override void SaveState(IMailScanSessionState scanState)
    {
    }

    #endregion
  }
}
