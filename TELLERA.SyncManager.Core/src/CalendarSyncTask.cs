/*
 * Synchronizes each user's calendar entries from the mailbox system to the TELLERA back end. For
 * each user it chooses between sending every entry and sending only the new and changed ones.
 * OnExecuteTask checks that the back end accepts the sync, reads the run log to decide between a
 * full run and a diff run, and then resets or opens the local calendar database. It then runs the
 * base WorkerThread on several threads, and the overrides here supply the per-user steps.
 * AddDataFromProviderToQueue compares the mailbox with the user's stored record (entry count, last
 * sync time, look-back start) and queues fulls or diffs. FlushDataInQueue sends a batch, saves the
 * deferred records and tallies the results.
 */
namespace TELLERA.SyncManager.Core
{
	using System;
	using System.Collections;
	using System.Threading;

	using TELLERA.Components.Database;
	using TELLERA.Components.Synchronization;
	using TELLERA.Components.Synchronization.Directory;
	using TELLERA.Components.Synchronization.Mailbox;
	using TELLERA.Datacenter.Legacy.DirectoryService;
	using UserAccount = TELLERA.Components.Synchronization.Directory.UserAccount;
	using CalendarEntry = TELLERA.Components.Synchronization.Mailbox.CalendarEntry;

	/// <summary>
	/// OnExecuteTask must set m_params before any other member runs, because CreateLastFullSyncTime
	/// and GetModifiedObjects read it.
	/// </summary>
	public class CalendarSyncTask : MailboxSyncTask
	{
		/// <summary>
		/// Default message for a back end that refuses the calendar sync. The constructor replaces
		/// it with branded text and passes this value to the brander as the fallback.
		/// </summary>
		private readonly string m_cannotAcceptCalanderSync =
			"TELLERA cannot accept a calendar sync.  Affected users may be in the active state.";

		/// <summary>
		/// Set from the task description at the start of each OnExecuteTask. It holds the thread
		/// count, thresholds, look-back days and clock skew.
		/// </summary>
		private CalendarTaskParameters m_params;

		/// <summary>The database record of each user whose entries wait in the send queue, saved when they are sent.</summary>
		private readonly Hashtable m_unsentRecords = Hashtable.Synchronized(new Hashtable());

		public CalendarSyncTask(TaskDesc desc, TaskExecutorContext context, ITaskStatus status)
			: base(desc, context, status)
		{
			Components.Utils.Brander brander = Components.Utils.Brander.getInstance();
			m_cannotAcceptCalanderSync = brander.getBrandedText(
				"BrandingText",
				"Core.CalendarSyncTask.cannotAcceptCalanderSync",
				m_cannotAcceptCalanderSync);
		}

		public override TaskState OnExecuteTask(RunType runType)
		{
			try
			{
				m_params = (CalendarTaskParameters)this.Desc.Parameters;
				// Any state other than Running from InitializeTask ends the run with that state,
				// before any provider is used.
				TaskState state = this.InitializeTask(runType, "calendar entries", m_params.DirectoryProviderID, m_params.ServerWorkerThreads);
				if (state != TaskState.Running)
				{
					return state;
				}

                // QueueCalendar is a 1/0 flag. With queuing on, whatever is left in the queue is
                // flushed after the workers join.
                this.QueueData = (m_params.QueueCalendar == 1);
				this.SendThreshold = m_params.CalendarSendThreshold;

				if (!m_syncComponent.CanSyncCalendar(runType))
				{
					updateText(m_cannotAcceptCalanderSync);
					return TaskState.Failed;
				}

				TaskRunLog log = TaskRunLog.Load();
				SyncStatusData statusData = this.CreateStatusData(m_runType);
				// isDiff is decided here, before any ForceFullCalendarRun is set below, so
				// BeginDataSend gets the log's choice as it stood at load time.
				bool isDiff = !log.ShouldScheduleFullCalendar(statusData);
				m_logger.DebugFormat(
					"Serial: {0}, "
					+ "Last Serial: {1}, "
					+ "RunType: {2}, "
					+ "IsDiff: {3}",
					m_serial,
					Status.LastSerial,
					runType,
					isDiff);

				// FinishDataSend below receives the same constant 2. The returned send logs are
				// kept in the inherited m_sendLogs.
				BeginSyncResult results = m_syncComponent.BeginDataSend(
					m_serial,
					Status.LastSerial,
					this.Desc.Name,
					2,
					runType,
					isDiff);

				if (results != null)
				{
					m_sendLogs = results.sendLogs;
					// A result code of 2 saves ForceFullCalendarRun to the log before OpenDatabase
					// loads the log again, so OpenDatabase's fresh copy carries the flag.
					if (results.resultCode == 2)
					{
						log.ForceFullCalendarRun = true;
						log.Save();
						m_logger.Info("TELLERA asked to do full Calendar sync.");
					}
				}
				else if (Status.LastSerial == 0 || Status.State == TaskState.Failed)
				{
					// With no back-end answer, a first run (LastSerial 0) or a failed previous run
					// forces a full sync in the same way.
					log.ForceFullCalendarRun = true;
					log.Save();
					m_logger.Info("Doing full Calendar sync: the last sync failed or was not run.");
				}

				// Must run before the workers start. A full run truncates the calendar database,
				// so every user then has no stored record and takes the full path in
				// AddDataFromProviderToQueue.
				this.OpenDatabase();

				// One thread per configured ThreadCount, each named after the task and its index,
				// for example "Calendar Sender Thread 0" for a task named Calendar.
				Thread[] thrs = new Thread[m_params.ThreadCount];
				updateText("Starting calendar synchronization ...");

				int i;
				Thread thr = null;
				try
				{
					for (i = 0; i < m_params.ThreadCount; i++)
					{
						thr = new Thread(new ThreadStart(this.WorkerThread));
						thrs[i] = thr;
						thr.Name = $"{this.Desc.Name} Sender Thread {i}";
						thr.Start();
					}

					// Waits for every worker before the cancel check, the final flush and
					// FinishDataSend.
					foreach (Thread thr2 in thrs)
					{
						thr2.Join();
					}

					// A stop skips the flush and FinishDataSend. The inner finally still updates
					// the status text, and the outer finally disposes the providers.
					if (this.StopSignalled)
					{
						return TaskState.Cancelled;
					}

					if (this.QueueData)
					{
						updateText("Sending all calendar entries left in queue.");
						this.FlushDataInQueue();
					}

					// Reports the end of the send with the same serial and constant as
					// BeginDataSend, plus the counts summary.
					m_syncComponent.FinishDataSend(
						this.m_serial,
						this.Desc.Name,
						2,
						runType,
						m_counts.ToString());
				}
				finally
				{
					updateText("Finished calendar synchronization ...");
				}

				updateText(m_counts.ToString());
				// Failed when every counted result failed, CompletedWithErrors when the errors
				// exceed ErrorThresholdPercent, otherwise Completed.
				if (m_counts.AreAllFailures)
				{
					return TaskState.Failed;
				}

				return m_counts.IsErrorCountOverThreshold(m_params.ErrorThresholdPercent) ? TaskState.CompletedWithErrors : TaskState.Completed;
			}
			catch (Exception e)
			{
				// Any exception from setup, the database step or the send ends the task as Failed.
				// The status text stays generic while the log holds the exception.
				m_logger.Error("Error during calendar sync", e);
				Status.Text = "Exception occurred while doing calendar sync";
				return TaskState.Failed;
			}
			finally
			{
				// Runs on every exit, including the early returns. It disposes both providers and
				// clears the fields.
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
		/// Sets the calendar entries to be changed or new based on the creation and last modified times.
		/// </summary>
		/// <param name="lastSyncTime">Last sync time for use in determining new vs. changed entries.</param>
		/// <param name="allCalendarEntries">All calendar entries from the mailsystem corresponding to a user's mailbox.</param>
		/// <param name="changedCalendarEntries">The calendar entries that were changed since the last sync.</param>
		/// <param name="newCalendarEntries">New calendar entries.</param>
		/// <param name="userName">The user's name.</param>
		private string SetChangedAndNew(DateTime lastSyncTime, IList allCalendarEntries, IList changedCalendarEntries, IList newCalendarEntries, string userName)
		{
			// Creation wins over modification: an entry created after lastSyncTime counts as new
			// even if it was modified too, and an older one counts as changed only if modified
			// after lastSyncTime. Example with lastSyncTime 09:00: created 09:30 is new; created
			// 08:00 and modified 09:10 is changed; created 08:00 and modified 08:30 is skipped.
			foreach (CalendarEntry item in allCalendarEntries)
			{
				if (item != null)
				{
					if (item.CreatedTime > lastSyncTime)
					{
						newCalendarEntries.Add(item);
					}
					else if (item.LastModifiedTime > lastSyncTime)
					{
						changedCalendarEntries.Add(item);
					}

                    // Replacement entries of recurrence exceptions are classified by their own
                    // times, apart from the parent, so a changed occurrence is sent even when the
                    // series itself is unchanged.
                    if (item.IsRecurringEvent 
                        && item.RecurrencePattern.Exceptions != null 
                        && item.RecurrencePattern.Exceptions.Count > 0)
                    {
                        foreach (RecurrenceException ex in item.RecurrencePattern.Exceptions)
                        {
                            if (ex.ReplacementEntry != null)
                            {
                                if (ex.ReplacementEntry.CreatedTime > lastSyncTime)
                                {
                                    newCalendarEntries.Add(ex.ReplacementEntry);
                                }
                                else if (ex.ReplacementEntry.LastModifiedTime > lastSyncTime)
                                {
                                    changedCalendarEntries.Add(ex.ReplacementEntry);
                                }
                            }
                        }
                    }
				}
			}

			// The total is the size of the input list, so it includes null items and leaves out
			// replacement entries.
			return $"Found {newCalendarEntries.Count} new calendar entries and {changedCalendarEntries.Count} changed calendar entries out of {allCalendarEntries.Count} total entries for user {userName}.";
		}

		/// <summary>
		/// Returns null when the user needs nothing sent, otherwise the package that was queued.
		/// Takes the full path when there is no stored record or when deletes are detected, and the
		/// diff path otherwise.
		/// </summary>
		protected override MailboxSendData AddDataFromProviderToQueue(UserAccount user, IMailboxSyncSession session, RunType runType)
		{
			if (user == null)
			{
				throw new Exception("Cannot get mailbox information. User account is null.");
			}

			CalendarDatabaseData userData = GetUserData(user.SystemID);

			IList allCalendarEntries = null;
			int totalCalendarEntries = 0;
			CalendarSendData data = null;
			// Captured before the mailbox is read, so an entry changed during the read is later
			// than the stored time and is picked up on the next run.
			DateTime lastSyncTime = DateTime.UtcNow;
			// No stored record means the user was never synced or the database was truncated, so
			// all entries in the look-back window are sent.
			if (userData == null)
			{
				m_logger.Debug($"No data in database, getting full {this.m_objectName} for user {user.DisplayName}.");

				allCalendarEntries = GetAllObjects(session, null);
				data = PackageFulls(user, allCalendarEntries, session) as CalendarSendData;
				totalCalendarEntries = data.GetCount();
			}
			else
			{
				totalCalendarEntries = this.GetObjectCount(session, userData);
				if (totalCalendarEntries == 0)
				{
					// Zero entries now and zero stored means nothing changed, so null is returned
					// without queuing or saving. Zero now but some stored queues an empty full
					// package, so the back end receives the empty set.
					if (totalCalendarEntries == userData.NumberCalendarEntries)
					{
						return null;
					}

					data = this.PackageFulls(user, new ArrayList(), session) as CalendarSendData;
				}
				else
				{
					IList calendarEntries = this.GetModifiedObjects(session, userData);
					// A diff cannot show deletes, so a detected delete switches to a full resend.
					if (this.HasBeenDeletes(userData, session, calendarEntries, totalCalendarEntries))
					{
						IList allEntries = this.GetAllObjects(session, userData);
						// Cleared so that SaveMailboxData builds a fresh record with the current
						// time and a new look-back start.
						userData = null;
						data = PackageFulls(user, allEntries, session) as CalendarSendData;
					}
					else
					{
						data = this.PackageDiffs(userData, user, calendarEntries, session) as CalendarSendData;
					}
				}
			}

			// Only the diff and empty-full paths keep a record here, and SaveMailboxData copies
			// this LastSyncTime into the saved record.
			if (userData != null)
			{
				userData.LastSyncTime = lastSyncTime;
			}

			// Only a diff with no new or changed entries arrives here with data null. Its record
			// is saved now because nothing waits to be sent.
			if (data == null)
			{
				this.SaveMailboxData(user.SystemID, totalCalendarEntries, userData);
			}
			else
			{
				// The user's record is saved once the entries are sent (FlushDataInQueue), so that a failed send is sent again.
				IMailboxDatabaseData record = userData;
				// Replaces any earlier pending save for the same user. The lambda captures this
				// call's count and record.
				m_unsentRecords[user.SystemID] = (Action)(() => this.SaveMailboxData(user.SystemID, totalCalendarEntries, record));
				// The queue size passed is the entry count plus one, so a user with no entries
				// still has size 1.
				this.AddToQueue(data.TranslateObjects(this.Desc.Name, this.m_syncComponent, this.m_statusData, this.m_serial), data.GetCount() + 1, user);
			}

			return data;
		}

		/// <summary>
		/// Flattens the entries for a full send: each non-null entry, followed by the replacement
		/// entries of its recurrence exceptions. The status text counts the input list, which can
		/// differ from the number packaged.
		/// </summary>
		protected override MailboxSendData PackageFulls(UserAccount user, IList allObjects, IMailboxSyncSession session)
		{
			updateText($"Sending {allObjects.Count} calendar entries for user {user.DisplayName}.");

			ArrayList allCalEntries = new ArrayList(allObjects.Count);

			foreach (CalendarEntry item in allObjects)
			{
				if (item != null)
				{
					allCalEntries.Add(item);

                    if (item.IsRecurringEvent && item.RecurrencePattern.Exceptions != null && item.RecurrencePattern.Exceptions.Count > 0)
                    {
                        foreach (RecurrenceException ex in item.RecurrencePattern.Exceptions)
                        {
                            if (ex.ReplacementEntry != null)
                            {
                                allCalEntries.Add(ex.ReplacementEntry);
                            }
                        }
                    }
				}
			}
        
			return new CalendarSendData(user, allCalEntries, m_runType);
		}

		/// <summary>
		/// Splits the modified list against the record's LastSyncTime. Returns null when nothing is
		/// new or changed, and AddDataFromProviderToQueue then saves the record without a send.
		/// </summary>
		protected override MailboxSendData PackageDiffs(IMailboxDatabaseData userData, UserAccount user, IList modifiedList, IMailboxSyncSession session)
		{
			DateTime lastSyncTime = ((CalendarDatabaseData)userData).LastSyncTime;

			ArrayList modifiedCalendarEntries = new ArrayList();
			ArrayList newCalendarEntries = new ArrayList();
			string resultsString = this.SetChangedAndNew(lastSyncTime, modifiedList, modifiedCalendarEntries, newCalendarEntries, user.DisplayName);

			CalendarSendData data = null;
			if (modifiedCalendarEntries.Count == 0 && newCalendarEntries.Count == 0)
			{
				resultsString = "Skipping sending data.  No new or changed calendar entries found for user " + user.DisplayName;
			}
			else
			{
				data = new CalendarSendData(user, newCalendarEntries, modifiedCalendarEntries, this.m_runType);
			}
			updateText(resultsString);
			return data;
		}

		/// <summary>
		/// A missing session, record or list counts as a delete, which forces a full resend.
		/// </summary>
		protected override bool HasBeenDeletes(IMailboxDatabaseData userData, IMailboxSyncSession session, IList modifiedList, int totalObjects)
		{
			if (session == null || userData == null || modifiedList == null)
			{
				return true;
			}

			CalendarDatabaseData calendarData = userData as CalendarDatabaseData;
			if (calendarData == null)
			{
				throw  new InvalidCastException(
					"Unable to perform type conversion from MailboxDatabaseData to CalendarDatabaseData");
			}
        
			// Entries created since the last sync were not in the stored count, so they are taken
			// off the current total before comparing. Example: stored 10, total 12 and 3 new
			// leaves 9 older entries, fewer than 10, so a delete is reported; with 2 new it leaves
			// 10 and none is reported.
			int newEntriesSentSinceLastSync = 0;
 
			if (modifiedList.Count > 0)
			{
				// Only top-level entries are counted here, not the replacement entries of
				// recurrence exceptions.
				foreach (CalendarEntry entry in modifiedList)
				{
					if (entry != null && entry.CreatedTime > calendarData.LastSyncTime)
					{
						newEntriesSentSinceLastSync++;
					}
				}
			}

			if (calendarData.NumberCalendarEntries > (totalObjects - newEntriesSentSinceLastSync))
			{
				this.m_logger.Debug($"There have been deletes:  Entries from DB : {calendarData.NumberCalendarEntries} Total Entries {totalObjects} New Entries {newEntriesSentSinceLastSync} for user {calendarData.SystemID}");
				return true;
			}

			this.m_logger.Debug($"No deletes detected for {userData.SystemID}");
			return false;
		}

		/// <summary>
		/// Saves a new CalendarDatabaseData with the given count on both paths and returns it.
		/// Without a record, the last sync time is now and the look-back start is freshly computed;
		/// with a record, both times are copied from it.
		/// </summary>
		protected IMailboxDatabaseData SaveMailboxData(string systemID, int totalCalendarEntries, IMailboxDatabaseData mailboxData)
		{
			if (mailboxData == null)
			{
				mailboxData = new CalendarDatabaseData(systemID, totalCalendarEntries, DateTime.UtcNow, this.CreateLastFullSyncTime());
			}
			else
			{
				mailboxData = new CalendarDatabaseData(systemID, totalCalendarEntries, mailboxData.LastSyncTime, ((CalendarDatabaseData)mailboxData).LastFullSyncTime);	
			}

			CalendarInfoDB.Instance.SaveData((CalendarDatabaseData)mailboxData);
			return mailboxData;
		}

		/// <summary>
		/// Sends one batch and settles it; an empty queue returns at once. After the send returns,
		/// each mapped user's pending record is saved and removed, and only then are the results
		/// processed. That order lets ProcessResult overwrite a failed user's record with its reset
		/// record.
		/// </summary>
		protected override void FlushDataInQueue(ArrayList sendQueue, Hashtable emailToUserMap, int sizeOfDataInQueue)
		{
			if (sendQueue.Count == 0)
			{
				return;
			}

			try
			{
				DateTime start = DateTime.Now;
				m_logger.Info($"Thread {Thread.CurrentThread.Name} Sending {sendQueue.Count} users' {sizeOfDataInQueue - sendQueue.Count} {this.m_objectName} to TELLERA.");
				// If this send throws, the loop below never runs, so these users' pending records
				// stay unsaved and their stored records are unchanged.
				SaveResultSet results = new SaveResultSet(this.SendMailboxData(sendQueue), emailToUserMap);
				foreach (UserAccount user in emailToUserMap.Values)
				{
					// A user with no pending record yields null, and nothing is saved for that
					// user.
					Action saveRecord = (Action)m_unsentRecords[user.SystemID];
					m_unsentRecords.Remove(user.SystemID);
					saveRecord?.Invoke();
				}

				TimeSpan duration = DateTime.Now - start;
				m_logger.Info($"Thread {Thread.CurrentThread.Name} send took: {duration} ");

				if (results.Results != null)
				{
                    m_logger.Debug($"Got {results.Results.Length} rensponse objects from the server");

					foreach (TELLERA.Datacenter.Legacy.DirectoryService.DiffSavedResult result in results.Results)
					{
						this.ProcessResult(result, results.EmailToUserMap);
					}
				}
				else
				{
                    m_logger.Debug("null response from the server");
				}
			}
			catch (System.Exception e)
			{
				// The exception is rethrown after logging, so the caller sees the failed send.
				m_logger.Error($"Thread {Thread.CurrentThread.Name} Error sending contact data array to the TELLERA back end.", e);
				throw;
			}
		}

		/// <summary>
		/// Tallies one back-end result. An error raises the error count and, when the e-mail
		/// matches a queued user, resets that user's record; a success raises the success count.
		/// </summary>
		protected void ProcessResult(DiffSavedResult result, Hashtable emailToUserMap)
		{
			if (result == null || emailToUserMap == null)
			{
				m_logger.Error("Error processing result.  The result or email map is null.");
				return;
			}

            if (result.errorCode != 0)
            {
                m_logger.Error($"[{result.primaryEmail}] [{result.distinguishedName}] had error code [{result.errorCode}] with error {result.errorString}.");

                if (result.primaryEmail != null)
                {
                    // The lookup uses the lower-cased e-mail, so only lower-case keys in the map
                    // can match.
                    UserAccount user = (UserAccount)emailToUserMap[result.primaryEmail.ToLower()];

                    if (user != null)
                    {
                        // A failed user is saved with count 0 and no last sync time, so every entry
                        // in the look-back window is sent again next run.
                        this.SaveMailboxData(user.SystemID, 0, new CalendarDatabaseData(user.SystemID, 0, DateTime.MinValue, this.CreateLastFullSyncTime()));
                    }
                }

                m_counts.IncErrorCount(1);
            }
            else
            {
                m_logger.Info($"{result.primaryEmail} had {result.newCount} new, {result.updatedCount} updated, and {result.fullCount} full.");
                m_counts.IncSuccessCount(1);
            }
		}

		/// <summary>
		/// Start of the look-back window: the current UTC time minus DaysToLookBack whole days, for
		/// example 30 days before now.
		/// </summary>
		private DateTime CreateLastFullSyncTime()
		{
			return DateTime.UtcNow.Subtract(new TimeSpan(m_params.DaysToLookBack, 0, 0, 0));
		}

		protected CalendarDatabaseData GetUserData(string systemID)
		{
			// A null result makes AddDataFromProviderToQueue treat the user as never synced.
			return CalendarInfoDB.Instance.GetDatabaseObject(systemID);
		}

		/// <summary>
		/// Decides again from the run log whether this is a full run. A full run truncates the
		/// calendar database when it tests good and resets CalendarRuns and ForceFullCalendarRun;
		/// otherwise CalendarRuns grows by one. Errors are only logged, so the task goes on with
		/// whatever the database holds.
		/// </summary>
		private void OpenDatabase()
		{
			try
			{
				TaskRunLog log = TaskRunLog.Load();

				// force all users in the database to be updated
				SyncStatusData statusData = this.CreateStatusData(m_runType);

				if (log.ShouldScheduleFullCalendar(statusData))
				{
					m_logger.Info($"Doing full mailbox having run {log.CalendarRuns} times.");
					if (CalendarInfoDB.Instance.TestDatabase())
					{
						CalendarInfoDB.Instance.Truncate();
					}
					else
					{
						m_logger.Info("CalendarSyncTask.TestDatabase failed");
					}

					log.CalendarRuns = 0;
					log.ForceFullCalendarRun = false;
				}
				else
				{
					m_logger.Info($"Opening mailbox database having run {log.CalendarRuns} times.");
					if (CalendarInfoDB.Instance.TestDatabase() == false)
					{
						m_logger.Info("CalendarSyncTask.TestDatabase failed");
					}

					log.CalendarRuns++;
				}

				log.Save();
			}
			catch (Exception e)
			{
				m_logger.Error("Error occurred opening database.", e);
			}
		}

		/// <summary>
		/// Sends the batch through the sync component's calendar call, and FlushDataInQueue pairs
		/// the result with the e-mail map.
		/// </summary>
		protected override DiffSavedResultSet SendMailboxData(ArrayList sendQueue)
		{
			return this.m_syncComponent.SendCalendarData(sendQueue);
		}

		/// <summary>
		/// Gets all objects from the given session and sets the LastFullSyncTime of the mailboxData provided.
		/// </summary>
		/// <param name="session">The session used to get a user's calendar entries.</param>
		/// <param name="mailboxData">The DB data that will have its LastFullSyncTime set.</param>
		/// <returns>All calendar entries meeting the LastFullSyncTime criteria.</returns>
		protected override System.Collections.IList GetAllObjects(IMailboxSyncSession session, IMailboxDatabaseData mailboxData)
		{
			//If mailboxData is null, this is a new sync.  If it's NOT null, this user was synced completely before.
			if (mailboxData != null)
			{
				((CalendarDatabaseData)mailboxData).LastFullSyncTime = this.CreateLastFullSyncTime();
				// Reads with the look-back start just written into the record.
				return session.GetAllCalendarEntries(((CalendarDatabaseData)mailboxData).LastFullSyncTime);
			}
			
			//No entry in the db for this user, so they haven't been synced before, get all entries.
			return session.GetAllCalendarEntries(this.CreateLastFullSyncTime());
		}

		/// <summary>
		/// Reads the entries in the record's look-back window that were modified after its
		/// LastSyncTime less the clock skew.
		/// </summary>
		protected override IList GetModifiedObjects(IMailboxSyncSession session, IMailboxDatabaseData mailboxData)
		{
			CalendarDatabaseData userData = mailboxData as CalendarDatabaseData;
			DateTime modifiedDate = userData.LastSyncTime;

			// DateTime.MinValue marks a user reset by ProcessResult; subtracting from it would
			// throw, and the whole window is wanted anyway. Example: last sync 10:00 with
			// ClockSkewMinutes 15 reads from 09:45.
			if (modifiedDate > DateTime.MinValue)
			{
				//If a user already has an entry in the db, the diff time needs to be adjusted by the configured clock skew, so
				//users whose clocks are skewed or a couple minutes off do not miss any calendar entries.
				modifiedDate = modifiedDate.Subtract(new TimeSpan(0, m_params.ClockSkewMinutes, 0));
			}

			return session.GetModifiedCalendarEntries(userData.LastFullSyncTime, modifiedDate);
		}

		/// <summary>
		/// Gets a count of all objects from the given session meeting the LastFullSyncTime criteria.
		/// </summary>
		/// <param name="session">The session used to get a user's calendar entries.</param>
		/// <param name="mailboxData">The DB data whose LastFullSyncTime is used.</param>
		/// <returns>A count of all calendar entries meeting the LastFullSyncTime criteria.</returns>
		protected override int GetObjectCount(IMailboxSyncSession session, IMailboxDatabaseData mailboxData)
		{
			//If mailboxData is null, this is a new sync.  If it's NOT null, this user was synced completely before.
			if (mailboxData != null)
			{
				// Counts within the stored look-back window, the same start that
				// GetModifiedObjects uses.
				return session.GetCountOfCalendarEntries(((CalendarDatabaseData)mailboxData).LastFullSyncTime);
			}
			else
			{
				//No entry in the db for this user, so they haven't been synced before, get all entries.
				return session.GetCountOfCalendarEntries(this.CreateLastFullSyncTime());
			}
		}
    }
}
