/*
 * Recovers the selected mailboxes from an archive using several threads. StartImport totals the
 * selected recovery sets, opens the log and starts a background dispatcher. The dispatcher gives
 * each importable mailbox with an account or target to a thread-pool worker. If prompting is on,
 * mailboxes without one are queued for a single prompt thread; otherwise they are skipped. Shared
 * counters are guarded by locking this instance, and finishing threads pulse it so the dispatcher
 * can hand out more work or end. Each mailbox is imported chunk by chunk with retries. Results go
 * to ImportedCallback, the HTML log and the progress callback.
 */
using System;
using System.Threading;
using System.Collections;
using log4net;
using TELLERA.Components.Utils;
using TELLERA.Utils.Collections;
using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery
{
	public delegate void ImportProgressCallback(string message, int percent);
	public delegate void MailboxImportedCallback(MailboxDesc mailbox);
	public delegate MailUser PromptForTargetCallback(MailboxDesc sourceMbox);

	public class MailboxImporter: IDisposable
	{
		/// <summary>
		/// Passed as the percent of the final progress message, whether the import finished, was
		/// canceled or failed; it lies outside 0–100.
		/// </summary>
		public const int ImportPostProgressId = 101;

		private static readonly ILog logger = LogManager.GetLogger(typeof(MailboxImporter));
		private readonly MailboxImportSession _importSession = new MailboxImportSession();
		private readonly ReaderWriterQueue _queue = new ReaderWriterQueue(10);
		private readonly Log _importLog = RecoveryContext.Instance.Session.RecoveryLog;
		private int _totalCount;
		private int _processedCount;
		private readonly int _maxWorkerCount = RecoveryContext.Instance.Options.ThreadCount;
		private readonly int _maxRetries = RecoveryContext.Instance.Options.MaxRetries;
		private bool _stopSignalled;
		/// <summary>
		/// Counts queued work items, including the prompt thread. _promptThreadBusy allows at most
		/// one prompt at a time.
		/// </summary>
		private int _workerCount;
		private bool _promptThreadBusy;
		private Queue _promptQueue;
		private Enumeration _rse;
		private bool _isDisposed = false;
		private readonly string _tellera_string = "TELLERA";

		/// <summary>
		/// Flattens the selected recovery sets into one sequence of their mailboxes, passing over
		/// any whose status says it cannot be imported.
		/// </summary>
		private class RecoverySetEnumerator : ExpandingEnumerator
		{
			public RecoverySetEnumerator(ICollection rs): base(rs)
			{
			}

			protected override IEnumerator ToEnumerator(object obj)
			{
				return ((RecoverySet)obj).GetEnumerator();
			}

			public override bool MoveNext()
			{
				while (base.MoveNext() == true)
				{
					if (((MailboxDesc)Current).Status.CanImport)
						return true;
				}
				return false;
			}
		}

		public MailboxImporter()
		{
			Brander brander = Brander.getInstance();

			_tellera_string = brander.getBrandedText("BrandingText", "RecoveryWizard.MailboxImporter.tellera_string", _tellera_string);
		}

		public event ImportProgressCallback ProgressCallback;
		public event MailboxImportedCallback ImportedCallback;
		public event PromptForTargetCallback PromptCallback;

		private IArchiveImage ArchiveImage
		{
			get { return RecoveryContext.Instance.ArchiveImage; }
		}

		public bool StartImport()
		{
			try
			{
				if (!_importSession.Initialize())
					return false;

				_importLog.Open();
				_totalCount = 0;
				// The total includes every mailbox in the selection, and progress percent is
				// processed count × 100 / this total.
				foreach (RecoverySet set in RecoveryContext.Instance.Session.RecoverySetSelection)
				{
					_totalCount += set.Count;
				}

				_queue.Restart();
				logger.Info("Starting import of " + _totalCount + " mailboxes");
				// A background thread does not keep the process alive if the application exits
				// during an import.
				Thread t = new Thread(new ThreadStart(DispatcherThread));
				t.IsBackground = true;
				t.Name = "Import dispatcher thread";
				t.Start();
				return true;
			}
			catch (Exception e)
			{
				logger.Error("Exception staring import process", e);
				return false;
			}
		}

		public void StopImport()
		{
			lock (this)
			{
				// PulseAll wakes the dispatcher from Monitor.Wait so it sees the flag. Running
				// workers notice it only at their next attempt check.
				_stopSignalled = true;
				Monitor.PulseAll(this);
			}
		}

		private void OnImportProgress(string msg, int count)
		{
			if (ProgressCallback != null)
				ProgressCallback(msg, count);
		}

		private void DispatcherThread()
		{
			try
			{
				_rse = new Enumeration(new RecoverySetEnumerator(RecoveryContext.Instance.Session.RecoverySetSelection));
				_promptQueue = new Queue();
				_workerCount = 0;
				_promptThreadBusy = false;
				int _queueCount = 0;

				lock (this)
				{
					// Each pass hands out one item or waits for a pulse; the loop ends on stop, or
					// when no mailboxes and no prompts remain.
					while (_stopSignalled == false && (_promptQueue.Count > 0 || _rse.HasNext))
					{
						if(!AllThreadsBusy())
						{
							// Queued prompts go before new mailboxes, but only while no prompt
							// thread runs, and the prompt thread counts toward the worker limit.
							if (_promptQueue.Count > 0 && !_promptThreadBusy)
							{
								_workerCount++;
								_promptThreadBusy = true;
								ThreadPool.QueueUserWorkItem(new WaitCallback(PromptedRecoveryThread), _promptQueue.Dequeue());
								_queueCount++;
							}
							else if (_rse.HasNext)
							{
								MailboxDesc mbox = _rse.Next() as MailboxDesc;

								// A session-wide target user, when set, overrides every mailbox's
								// target, so all of them are imported into that one mailbox.
								MailUser targetMailbox = RecoveryContext.Instance.Session.TargetUser;

								if(targetMailbox != null && mbox != null)
								{
									mbox.TargetUser = targetMailbox;
								}

								if (null != mbox
									&& ( mbox.HasUserAccount || mbox.TargetUser != null ))
								{
									_workerCount++;
									ThreadPool.QueueUserWorkItem(new WaitCallback(AutoRecoveryThread), mbox);
									_queueCount++;
								}
								else if (RecoveryContext.Instance.Session.PromptForMailboxes && PromptCallback != null)
								{
									_promptQueue.Enqueue(mbox);
								}
								else
								{
									SkipMailbox(mbox);
									_queueCount++;
								}
							}

							// Example: handing out the 3rd of 40 mailboxes with 1 processed
							// reports "Processing mailbox 3 of 40" at 1*100/40 = 2 percent, by
							// integer division.
							OnImportProgress(string.Format("Processing mailbox {0} of {1}", _queueCount, _totalCount), _processedCount * 100 / _totalCount);
						}
						else
						{
							// Wait releases the lock so workers can update the counts;
							// UninitThread, the prompt thread and StopImport wake it.
							Monitor.Wait(this);
						}
					}

					// Once dispatching stops, waits for every running worker and the prompt thread
					// before reporting the final count.
					while (_promptThreadBusy || _workerCount > 0)
						Monitor.Wait(this);

					if (_stopSignalled)
						OnImportProgress("Import canceled after " + _processedCount + " users.", ImportPostProgressId);
					else
						OnImportProgress("Imported mail for " + _processedCount + " users.", ImportPostProgressId);
				}
			}
			catch (Exception e)
			{
				logger.Error("Error in import dispatcher thread", e);
				OnImportProgress("Error during recovery. Please restart " + _tellera_string + " RecoveryManager.", ImportPostProgressId);
			}
		}

		private bool AllThreadsBusy()
		{
			// Reports idle after a stop request and busy at the worker limit. Otherwise it is busy
			// only when nothing can be dispatched: no mailboxes left and no prompt that can start.
			if (_stopSignalled)
				return false;

			if (_workerCount == _maxWorkerCount)
				return true;
			if (_rse.HasNext)
				return false;
			if (_promptQueue.Count > 0 && !_promptThreadBusy)
				return false;
			return true;
		}

		private void UninitThread()
		{
			// Runs in every worker's finally, freeing its slot and waking the dispatcher.
			_importSession.ThreadUninit();
			lock (this)
			{
				_workerCount--;
				Monitor.PulseAll(this);
			}
		}

		private void AutoRecoveryThread(object o)
		{
			try
			{
				_importSession.ThreadInit();
				RecoverMailbox((MailboxDesc)o);
			}
			finally
			{
				UninitThread();
			}
		}

		private void PromptedRecoveryThread(object o)
		{
			try
			{
				_importSession.ThreadInit();

				MailboxDesc source = o as MailboxDesc;
				try
				{
					if (source != null && PromptCallback != null)
					{
						// The prompt runs on the pool thread; a null answer leaves no target, so
						// the mailbox is skipped.
						source.TargetUser = PromptCallback(source);
					}
				}
				finally
				{
					// The prompt slot is freed as soon as the prompt returns or throws, before
					// recovery starts. The next prompt can then be shown while this mailbox
					// imports.
					lock (this)
					{
						_promptThreadBusy = false;
						Monitor.PulseAll(this);
					}
				}

				if (source != null && source.TargetUser != null)
				{
					RecoverMailbox(source);
				}
				else
				{
					SkipMailbox(source);
				}
			}
			finally
			{
				UninitThread();
			}
		}

		private void SkipMailbox(MailboxDesc mailbox)
		{
			// Skipped mailboxes are still reported, logged and counted toward progress.
			logger.Info("Skipping over " + mailbox);
			mailbox.Status.Update(ImportStatus.Ready, "Skipped");
			FinishMailboxImport(mailbox);
		}

		private void FinishMailboxImport(MailboxDesc mailbox)
		{
			// Reports one finished mailbox: callback, log entry, then progress with the updated
			// count.
			if (ImportedCallback != null)
				ImportedCallback(mailbox);
			LogMailboxStatus(mailbox.Status.ImportStatus, mailbox);
			_processedCount++;
			OnImportProgress(null, _processedCount * 100 / _totalCount);
		}

		private void RecoverMailbox(MailboxDesc mailbox)
		{
		
				string mbname = mailbox.DisplayName;
				
				if (mailbox.HasUserAccount)
					mbname = mbname += "/" + mailbox.ServerDisplayName;
				try
				{
					try
					{
						bool result;
						MailboxImportStats stats = new MailboxImportStats(mailbox);

						logger.DebugFormat("Initializing with chunk hint '{0}'", mailbox.Status.CurrentChunkHint);
						// Resumes from the chunk hint saved in the mailbox status, so an
						// interrupted import continues from the chunk it had reached.
						ArchiveImage.SetChunkHint(mailbox, mailbox.Status.CurrentChunkHint);

						do
						{
							using (IUserArchive userArchive = ArchiveImage.GetUserArchive(mailbox))
							{
								if (userArchive == null)
								{
									logger.Info("Mailbox data not available for " + mbname);
									mailbox.Status.Update(ImportStatus.DataNotAvailable, "Mailbox data not available");
									return;
								}
								int numRetries = 0;
								// Example: with MaxRetries 3 and RetrySleep 2, a failing chunk is
								// tried three times, sleeping 2*60*1000 = 120000 ms after the
								// first two failures. There is at least one attempt even if
								// MaxRetries is zero.
								do
								{
									// Returning here still runs the outer finally, so the mailbox
									// is reported with whatever status it had.
									if (_stopSignalled)
										return;

									if (_importSession.ImportMailboxWithCacheSession(mailbox, userArchive, ref stats))
									{
										result = true;
										break;
									}

									// NOTE: this timer doesn't take into account for how long the mailbox recovery took.
									// so if the recovery fails real quick, this retry mechanism would not work.
									logger.Debug("Failed to recover mailbox " + mailbox.DisplayName + " this is attempt " + numRetries);
									result = false;
									numRetries++;
									if (numRetries < _maxRetries)
										Thread.Sleep((RecoveryContext.Instance.Options.RetrySleep * 60) * 1000);
								} while (numRetries < _maxRetries);
							}
							// The chunk hint and status are saved after every chunk, successful or
							// not, so progress survives a restart.
							mailbox.Status.CurrentChunkHint = ArchiveImage.GetChunkHint(mailbox);
							logger.DebugFormat("setting chunk hint in status '{0}'", mailbox.Status.CurrentChunkHint);
							RecoveryContext.Instance.ArchiveDirectory.SaveStatus();

						} while (ArchiveImage.HasMoreChunks(mailbox) && result != false);

						if (result)
						{
							mailbox.Status.ImportStatus = ImportStatus.ImportedOk;
							RecoveryContext.Instance.ArchiveDirectory.UpdateRecoveryCounts(mailbox);
						}
					}
					catch (Exception e)
					{
						logger.Error("Error importing messages for " + mbname, e);
						mailbox.Status.Update(ImportStatus.ImportFailed, "Error in import");
					}
				}
				finally
				{
					// Reached on success, failure, missing data and stop alike, so each dispatched
					// mailbox is reported once and its status saved.
					FinishMailboxImport(mailbox);
					RecoveryContext.Instance.ArchiveDirectory.SaveStatus();
				}
		}

		private void LogMailboxStatus(ImportStatus status, MailboxDesc mailbox)
		{
			string mbname = mailbox.DisplayName;
			
			if (mailbox.HasUserAccount)
				mbname = mailbox.User.AccountDisplayName;
			
			// Locking the shared log keeps each mailbox's start, end and flush together when
			// workers finish concurrently.
			lock (_importLog)
			{
				_importLog.StartMailboxStatus(mbname, mailbox.PrimaryEmail);
				_importLog.EndMailboxStatus(status == ImportStatus.ImportedOk, mailbox.Status.StatusText);
				_importLog.FlushMailboxStatus();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool isDisposing)
		{
			if (_isDisposed)
				return;

			if (isDisposing)
			{
				// Dispose managed resources.
				if (_importSession != null)
				{
					_importSession.Close();
				}

				if (_importLog != null)
				{
					// Close writes the log's closing tags before closing its file.
					_importLog.Close();
				}
			}

			_isDisposed = true;
		}

		~MailboxImporter()
		{
			Dispose(false);
		}

	}
}
