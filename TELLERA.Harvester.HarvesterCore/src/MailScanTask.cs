/*
 * Base class for tasks that walk a mail scan session item by item, group the items into batches of
 * a given size and hand each batch to the subclass's ProcessBatch. Mailbox events from the
 * session's IMailScanMailboxService drive the per-user work. Changing sets the current user and
 * loads the user's stored stats, Finished flushes the batch, Closed saves the position and folds
 * the stats into the store, and Error chooses between retrying later and carrying on. The fields
 * _user, _batch, _session and _state are shared between the ScanMail loop and these handlers, and
 * ScanMail sets them before any event can fire. The session position is handed to the abstract
 * SaveState after batches and events, and after an abort the last good position is used instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TELLERA.Components;
using TELLERA.Components.Mail;
using TELLERA.Components.Replication;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Components.Valdera;
using TELLERA.Components.Utils;
using TELLERA.Components.Synchronization;
using TELLERA.Datacenter.Legacy.MessageService;
using TELLERA.Harvester.HarvesterCore.MessageMatch;
using TELLERA.Utils.Collections;
using log4net;

namespace TELLERA.Harvester.HarvesterCore
{
  public abstract partial class MailScanTask<TParms, TItem, TStats> : TaskExecutor
    where TParms : HarvesterTaskParameters
    where TItem : IDisposable
    where TStats : MailScanStats, IAccumulator<TStats>, new()
  {
    /// <summary>
    /// Bytes per megabyte, e.g. 5,368,709,120 free bytes / MEGABYTES = 5120 MB.
    /// </summary>
    private const long MEGABYTES = 1024L * 1024L;
    protected readonly ILog m_logger;
    protected readonly ILog m_audit;
    /// <summary>
    /// Stays 0 when the transfer configuration can't be loaded, which turns off the disk space
    /// check.
    /// </summary>
    private readonly int m_diskMarginMB;
    /// <summary>
    /// Created lazily by CurrentStats and set to null by AccumulateStats, so each mailbox or flush
    /// starts counting from zero.
    /// </summary>
    private TStats _currentStats;
    /// <summary>
    /// Stored totals for the current user, loaded when a mailbox starts and replaced after each
    /// accumulation.
    /// </summary>
    private TStats _previousStats;
    private bool _isDisposed;
    private List<TItem> _batch;
    private int _batchSize;
    private MailScanUser _user;
    private IMailScanSession<TItem> _session;
    private ScanState _state;
    /// <summary>
    /// Session position taken before the scan and after each trusted step; it is saved again in
    /// place of the live position after an abort or connection error.
    /// </summary>
    private IMailScanSessionState _lastGoodMailScanState;
    private readonly StatsDAO<TStats> _statsDAO;

    protected abstract void ProcessBatch(
      IMailScanSession<TItem> session,
      MailScanUser user,
      List<TItem> currentBatch);

    protected abstract void SaveState(IMailScanSessionState scanState);

    protected MailScanTask(TaskDesc desc, TaskContext context, ITaskStatus status)
      : base(desc, context, status)
    {
      m_logger = LogManager.GetLogger(GetType());
      // Audit logger named from the runtime type, e.g. "Audit.ArchivingTask".
      m_audit = LogManager.GetLogger("Audit." + GetType().Name);
      // The "as" cast leaves Parameters null if the descriptor holds another parameter type.
      Parameters = Desc.Parameters as TParms;

      _statsDAO = StatTracker.GetStatsDAO<TStats>(desc.ID);

      StoreDriverParms = StoreDriverParameters.LoadStoreDriverConfigurationData();

      var vbParam = VaultBoxParameters.LoadVaultBoxConfigurationData();
      VaultBoxInfo = new CustomerVaultBoxInformation(vbParam.VBRegistration, -1);

      // Any exception while loading leaves m_diskMarginMB at 0, so the disk check is off.
      try
      {
        var tParam = TransferParameters.LoadTransferConfigurationData();
        m_diskMarginMB = tParam.DiskMarginMB;
      }
      catch{} // take default of 0.

      MessageFinder = new MessageFinder(context.Components, vbParam.VBRegistration);
    }

    /// <summary>
    /// A second call returns at once. MessageFinder is disposed only on the isDisposing path.
    /// </summary>
    protected override void Dispose(bool isDisposing)
    {
      if (_isDisposed)
      {
        return;
      }

      if (isDisposing)
      {
        MessageFinder.Dispose();
      }

      _isDisposed = true;

      base.Dispose(isDisposing);
    }

    protected TParms Parameters{ get; private set; }
    public TStats CurrentStats
    {
      get{ return _currentStats ?? (_currentStats = new TStats());}
    }
    protected CustomerVaultBoxInformation VaultBoxInfo { get; private set; }
    protected MessageFinder MessageFinder { get; private set; }
    public string WorkDirectory
    {
      get { return StoreDriverParms.CompressionDirectory; }
    }
    public StoreDriverParameters StoreDriverParms { get; private set; }
    public IMailServerAttribute MailServerAttribute { get; private set; }

    /// <summary>
    /// On a failed cast the error is logged and MailServerAttribute keeps its earlier value.
    /// </summary>
    public void SetMailServerAttribute(IMailScanSession<MailScanItem> mailscansession)
    {
      try
      {
        var provider = (IMailServerAttributeProvider)mailscansession;
        MailServerAttribute = provider.MailServerAttribute;
      }
      catch (Exception ex)
      {
        m_logger.Error("Error Setting Mail Server Attribute", ex);
      }
    }


    /// <summary>
    /// Number of retries attempted since last success. Logged so we can enhance the harvester to retry
    /// after encountering environmental errors
    /// </summary>
    public int RetryCount { get; set; }

    /// <summary>
    /// Returns null for a null batch; otherwise one UniqueID per item, in batch order.
    /// </summary>
    protected static IList<string> GetUniqueIDs(IList<MailScanItem> messageBatch)
    {
      if(messageBatch == null)
      {
        return null;
      }
      var uniqueIDs = new List<string>(messageBatch.Count);

      messageBatch.ForEach(item => uniqueIDs.Add(item.Message.UniqueID));

      return uniqueIDs;
    }

    /// <summary>
    /// Base64-encodes each hash and copies recipient IDs in order, e.g. 2 hashes and 3 recipients
    /// give arrays of length 2 and 3. senderId is left at its default when there is no sender.
    /// </summary>
    protected static MessageMatchConstraints CreateMessageConstraints(MailScanItem msgItem, MessageHashCriteria hashInfo)
    {
      var messageCheck = new MessageMatchConstraints { hashes = new string[hashInfo.HashList.Hashes.Count] };

      int index = 0;
      foreach(var hash in hashInfo.HashList.Hashes)
      {
        messageCheck.hashes[index++] = Convert.ToBase64String(hash);
      }

      messageCheck.mailServerKey = hashInfo.MailServerKey;
      messageCheck.sentTime = hashInfo.SentDate;
      messageCheck.smtpKey = hashInfo.SmtpKey;
      messageCheck.subject = hashInfo.Subject;
      messageCheck.recipientIds = new int[msgItem.Recipients.Count];

      index = 0;
      foreach(var recipient in msgItem.Recipients)
      {
        messageCheck.recipientIds[index++] = recipient.UserId;
      }

      if(msgItem.Sender != null)
      {
        messageCheck.senderId = msgItem.Sender.UserId;
      }

      return messageCheck;
    }

    /// <summary>
    /// True for NotFound, Error and NotPresentForSpecifiedUsers; every other status means no
    /// import.
    /// </summary>
    protected static bool NeedToImport(MessageImportStatus stat)
    {
      return (stat == MessageImportStatus.NotFound || 
        stat == MessageImportStatus.Error  || 
        stat == MessageImportStatus.NotPresentForSpecifiedUsers);
    }

    #region Mailbox Scanning

    #region Event Handlers
    /// <summary>
    /// Reads from the mailbox identified by the given session, accumulates messages into a batch up
    /// to the given size, and sends them into an abstract ProcessBatch that does additonal work
    /// on each message item. 
    /// </summary>
    protected ScanState ScanMail(IMailScanSession<TItem> session, int batchSize)
    {
      // These fields are set before the handlers are attached, since the handlers read _batch,
      // _session and _batchSize.
      _batchSize = batchSize;
      _batch = new List<TItem>(_batchSize);
      _session = session;

      var msmbxService = session.GetService(typeof(IMailScanMailboxService)) as IMailScanMailboxService;
      msmbxService.MailboxChanging += new EventHandler<MailboxChangingEventArgs>(MailboxChangingHandler);
      msmbxService.MailboxChanged += new EventHandler<MailboxScanEventArgs>(MailboxChangedHandler);
      msmbxService.MailboxFinished += new EventHandler<MailboxScanEventArgs>(MailboxFinishedHandler);     
      msmbxService.MailboxClosed += new EventHandler<MailboxScanEventArgs>(MailboxClosedHandler);
      msmbxService.MailboxError += new EventHandler<MailboxErrorEventArgs>(MailboxErrorHandler);

      // Snapshot taken before any item is read, so an abort on the first mailbox saves the
      // starting position.
      _lastGoodMailScanState = session.SaveSessionState();
      _state = ScanState.Running;
      try
      {
        // process the messages
        foreach(var msgItem in session.GetItems())
        { 
          // The item is added before the interrupt check, so after the break it is still processed
          // by the final flush below.
          _batch.Add(msgItem);
          if(IsInterrupted())
          { 
            _state = ScanState.Interrupted;
            break;
          }

          // With a batch size of 100, items 100, 200 and so on each trigger a flush.
          if(_batch.Count == _batchSize)
          {
            ProcessBatch();
          }
        }
        // process last bunch of messages
        ProcessBatch();
      }
      catch(Exception ex)
      {
        // The failure is recorded, the subclass is told, the remaining items are disposed and the
        // exception is rethrown, so no further mailboxes are scanned in this run.
        m_logger.Error("Mailbox scan failed for user " + _user, ex);
        var stats = CurrentStats;
        stats.Add(MailScanStatus.Failure);
        OnMailboxError(_user, ex, _state);
        _state = ScanState.Aborted;
        DisposeBatch();
        // processing of one mailbox failed so throw it again so we won't process more.
        // when we are run again we can retry this mailbox.
        throw;
      }
      finally // make sure our stats are accumulated even if we die at the end
      {
        // Runs after the rethrow as well, so the counts of a mailbox still open are saved; _user
        // is null once MailboxClosed has already accumulated.
        if(_user != null && _currentStats != null)
        {
          AccumulateStats(_user);
        }
      }

      // Only a scan that ends while still Running becomes Finished and resets RetryCount;
      // Interrupted, Aborted and ConnectionError states are kept.
      if(_state == ScanState.Running)
      {
        RetryCount = 0;
        _state = ScanState.Finished;
      }
      SaveState();

      return _state;
    }

    /// <summary>
    /// When _state is Aborted, the items are not processed, but they are still disposed and the
    /// position is still saved. RetryCount is reset after any batch that is not skipped.
    /// </summary>
    private void ProcessBatch()
    {
      try
      {
        // ProcessBatch sometimes aborts on its own.
        if(_state != ScanState.Aborted)
        { 
          if(_batch.Count > 0)
          {
            ProcessBatch(_session, _user, _batch);
          }
          RetryCount = 0;
        }
      }
      finally
      {
        DisposeBatch();
      }
      SaveState();
    }

    private void DisposeBatch()
    {
      // Disposes each item and then empties the list so it can take the next batch.
      Algorithms.Dispose(_batch);
      _batch.Clear();
    }

    private void SaveState()
    {
      // After an abort or connection error the session position isn't trusted, so the last good
      // state is saved again and a later run starts over from that point.
      if (_state != ScanState.Aborted && _state != ScanState.ConnectionError)
      {
        _lastGoodMailScanState = _session.SaveSessionState();
      }
      SaveState(_lastGoodMailScanState);
    }

    private void MailboxChangingHandler(object sender, MailboxChangingEventArgs e)
    {
      // Every later handler and ProcessBatch call uses this user until MailboxClosed sets it back
      // to null.
      _user = e.User;

      m_logger.InfoFormat(
        "Starting to scan {0} messages from {1} to {2} for user {3}",
        e.ScanType == MailScanType.AllItems ? "all" : "modified",
        e.DateRange.Minimum, e.DateRange.Maximum, e.User.SystemId);

      // Loaded so AccumulateStats adds to the user's stored totals instead of overwriting them.
      _previousStats = LoadStats(_user);

      OnMailboxChanging(e.User, e.ScanType, e.DateRange);
    }

    protected virtual void OnMailboxChanging(MailScanUser user, MailScanType scanType, Range<DateTime> dateRange) {}

    private void MailboxChangedHandler(object sender, MailboxScanEventArgs e)
    {
      var stats = CurrentStats;
      stats.Add(MailScanStatus.Processing);

      OnMailboxChanged(e.User, e.ScanType, e.DateRange);
    }

    protected virtual void OnMailboxChanged(MailScanUser user, MailScanType scanType, Range<DateTime> dateRange) {}

    private void MailboxFinishedHandler(object sender, MailboxScanEventArgs e)
    {
      // Flushes the partial batch so this mailbox's items are processed under its own user and not
      // carried into the next mailbox.
      ProcessBatch();
      var stats = CurrentStats;
      stats.Add(MailScanStatus.Completed);

      OnMailboxFinished(e.User, e.ScanType, e.DateRange);
    }

    protected virtual void OnMailboxFinished(MailScanUser user, MailScanType scanType, Range<DateTime> dateRange) {}

    private void MailboxClosedHandler(object sender, MailboxScanEventArgs e)
    {
      // Saves the position, logs, calls the subclass hook and then accumulates; the hook sees
      // CurrentStats before they are reset.
      SaveState();

      m_logger.InfoFormat("Scanned messages from {0} to {1} for user {2} with status {3}: {4:counts}",
        e.DateRange.Minimum, e.DateRange.Maximum, _user.SystemId, CurrentStats.Status, CurrentStats);

      OnMailboxClosed(_user, e.ScanType, e.DateRange, _state);

      AccumulateStats(_user);
      // Cleared so the finally block in ScanMail does not accumulate this mailbox a second time.
      _user = null;
    }

    protected virtual void OnMailboxClosed(
      MailScanUser user, MailScanType scanType, Range<DateTime> dateRange, ScanState scanState) {}

    private void MailboxErrorHandler(object sender, MailboxErrorEventArgs e)
    {
      // With MaxRetries = 3 and RetryCount going from 2 to 3, the batch is flushed, a Failure is
      // recorded and the scan continues. At a lower count the batch is dropped, the rerun is put
      // off by the backoff delay, and the scan ends as ConnectionError or Aborted.
      RetryCount++;
      if(RetryCount >= Parameters.MaxRetries)
      { 
        // Captured because ProcessBatch resets RetryCount to 0 when it processes the batch.
        int tempRetryCount = RetryCount; // reset before logging msg
        ProcessBatch();
        m_logger.WarnFormat("{1} errors attempting to scan mailbox {0}, continuing scan", _user, tempRetryCount);
        e.Response = MailScanIterationStep.Continue;  // Exception or not, continue processing messages.
        var stats = CurrentStats;
        stats.Add(MailScanStatus.Failure);
      } 
      else
      { 
        DisposeBatch();
        // let's schedule another run.
        TaskRerunDelayMinutes = Parameters.BackoffRunDelayMinutes;
        m_logger.InfoFormat("Will retry scanning of mailbox {0} ({1}/{2}) in {3} minutes", _user, RetryCount, Parameters.MaxRetries, TaskRerunDelayMinutes);
        var stats = CurrentStats;
        stats.Add(MailScanStatus.Processing);
        if (e.Exception is MailScanConnectionException)
        {
          _state = ScanState.ConnectionError;
        }
        else
        {
          _state = ScanState.Aborted;
        }
        // Ends the session's iteration; ScanMail then leaves _state alone, so the scan does not
        // become Finished.
        e.Response = MailScanIterationStep.EndScan;
      }
      // With _state set to Aborted or ConnectionError, this saves the last good position and not
      // the failed one.
      SaveState();

      OnMailboxError(_user, e.Exception, _state);
    }
    #endregion
    #region Safety Monitoring

    protected virtual void OnMailboxError(MailScanUser user, Exception ex, ScanState scanState) {}

    private bool IsDiskSpaceMarginal()
    {
      // A margin of zero or less turns the check off without looking at the disk.
      if(m_diskMarginMB <= 0)
      {
        // Disk space margin checking is disabled.
        return false;
      }

      var diskManager = new DriveInfo(WorkDirectory);
      // Integer division rounds down, e.g. 1.9 MB free counts as 1.
      long availableMB = diskManager.AvailableFreeSpace/MEGABYTES;

      // For example, a 500 MB margin with 499 MB free stops the scan.
      return (availableMB < m_diskMarginMB);
    }

    protected virtual bool IsInterrupted()
    {
      // A stop signal is checked first and leaves the rerun delay unchanged.
      if(Status.StopSignalled())
      {
        m_logger.Info("Task stopped by user or by scheduler.");
        return true;
      }

      if(IsDiskSpaceMarginal())
      {
        m_logger.Warn("Import stopping because disk is near full.");
        // A full disk resets the rerun delay to the normal delay before stopping.
        TaskRerunDelayMinutes = Parameters.NextRunDelayMinutes;
        return true;
      }

      return false;
    }

    protected static string MsgInfo(IMailMessage message)
    {
      return String.Format("{0} - '{1}'", message.TimeReceived, message.Subject);
    }

    #endregion

    #region Persistence

    /// <summary>
    /// Stamps the task ID and the user's SystemId so the store files the record under this task and
    /// user.
    /// </summary>
    private void SaveStats(MailScanUser user, TStats stats)
    {
      stats.TaskId = Desc.ID;
      stats.Name = user.SystemId;
      _statsDAO.SaveStats(stats);
    }

    /// <summary>
    /// Adds the stats gathered since the last call to the user's stored stats and saves them; the
    /// current stats start again from zero.
    /// </summary>
    private void AccumulateStats(MailScanUser user)
    {
      // Adds the delta since the last call to the previous totals. For example, stored visited 40
      // plus current 10 saves 50, and _previousStats becomes 50, so a later call for the same user
      // adds only newer counts.
      TStats stats = _previousStats ?? new TStats();
      stats.Add(CurrentStats);
      stats.Add(CurrentStats.Status);
      SaveStats(user, stats);
      _previousStats = stats;
      _currentStats = null;
    }

    // return new or previous stats for the user
    private TStats LoadStats(MailScanUser user)
    {
      // A user with no stored record starts from a new, empty stats object.
      return _statsDAO.GetUserStats(user.SystemId) ?? new TStats();
    }

    /// <summary>
    /// Clears only when the debug settings allow it, and errors are logged and never thrown.
    /// </summary>
    protected void ClearTaskStats()
    {
      try
      {
        // Clear stats only if it is allowed
        if(Settings.HarvesterDebugConfigLoader.IsAllowedToClearStatisticsRecords())
        {
          _statsDAO.ClearTaskStats();
        }
      }
      catch(Exception ex)
      {
        m_logger.Error("ClearTaskStats encountered an error", ex);
      }
    }

    protected IList<TStats> GetTaskStats()
    {
      return _statsDAO.GetTaskStats();
    }
    #endregion

    /// <summary>
    /// Connection errors get fixed wording, aborts and interrupts add the short counts, and any
    /// other state uses the full format with the current thread's number format.
    /// </summary>
    protected static string FormatStats(ScanState scanState, MailScanStats stats)
    {
      switch(scanState)
      {
        case ScanState.ConnectionError:
          return "temporarily suspended due to connection failure to the mailbox";
        case ScanState.Aborted:
          return String.Format("temporarily suspended due to scan failure: {0:counts}", stats);
        case ScanState.Interrupted:
          return String.Format("interrupted: {0:counts}", stats);
        default:
          return stats.ToString("full", Thread.CurrentThread.CurrentCulture.NumberFormat);
      }
    }

    #endregion
  }
}
