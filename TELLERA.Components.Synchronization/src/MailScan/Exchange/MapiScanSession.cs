/*
 * Scans a list of mailboxes through MAPI and yields the items that derived classes produce. Time
 * ranges form the outer loop, then users, then message folders. GetItems builds the time-range
 * enumerator and, when loaded state is pending, first rereads changed items from folders already
 * recorded as done. GetScanItems then connects to each user's mailbox, lists the folders not yet
 * processed and pulls items from GetAllMessages. Progress (time chunk, user index, finished
 * folders, last import time) lives in one state object exchanged by SaveSessionState and
 * LoadSessionState. Error handlers choose the next iteration step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using TELLERA.Components.Utils;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Directory.Exchange;

namespace TELLERA.Components.Synchronization.MailScan.Exchange
{
	//--------------------------------------------------
	// class MapiScanSession<TItem>
	// 
	// TELLERA framework:; MAPI backup session base class
	//--------------------------------------------------
	
	public abstract class MapiScanSession<TItem> : MailScanSessionBase<TItem, MapiMailScanSessionState>, IMailServerAttributeProvider
	{
		//--------------------------------------------------
		// static members
		//--------------------------------------------------
		
		private static readonly ILog s_logger = LogManager.GetLogger(typeof(MapiScanSession<TItem>));

		/// <summary>
		/// Floor for the retention time when RetentionInterval is unbounded.
		/// </summary>
		private static readonly DateTime m_minScanTime = new DateTime(1970, 1, 1);
		
		/// <summary>
		/// Keys under which the base class stores each event's handlers.
		/// </summary>
		private static readonly object EventMailboxChanging = new object();
		private static readonly object EventMailboxChanged = new object();
		private static readonly object EventMailboxError = new object();
		private static readonly object EventMailboxFinished = new object();
		private static readonly object EventMailboxClosed = new object();
		
		//--------------------------------------------------
		// private members
		//--------------------------------------------------
		
		private readonly MapiMailScanSessionConfig m_config;
		
		/// <summary>
		/// Obtained from the provider manager in the constructor; Dispose disposes and nulls them.
		/// </summary>
		private IMailboxSyncProvider m_mailboxProvider;
		private IDirectorySyncProvider m_directoryProvider;

		/// <summary>
		/// Holds all resumable progress: CurrentIterationTime, CurrentUserIndex, ProcessedFolders
		/// and LastImportTime.
		/// </summary>
		private MapiMailScanSessionState m_sessionState;
		private ICollection<FolderType> m_excludedFolderTypes;

		private bool m_isDisposed;
		/// <summary>
		/// Blocks a second concurrent GetItems enumeration and any LoadSessionState call while
		/// items are being produced.
		/// </summary>
		private bool m_isIterating;
		/// <summary>
		/// Set by LoadSessionState. While set, the next GetItems runs the modified-items pass over
		/// the loaded ProcessedFolders.
		/// </summary>
		private bool m_hasUnprocessedSessionState;
		/// <summary>
		/// Yields the time chunks; ScanRange reads its Current value.
		/// </summary>
		private IEnumerator<Range<DateTime>> m_timeRangeEnum;
		private MailScanType m_scanType;
		/// <summary>
		/// Shared by all nested loops. The code relies on the enum order Continue &lt; EndFolder
		/// &lt; steps that stop the mailbox &lt; EndScan.
		/// </summary>
		private MailScanIterationStep m_scanStep;

		//----------------------------------------
		// IMailScanMailboxService implementation
		//----------------------------------------
		
		private class MapiMailScanMailboxService : IMailScanMailboxService
		{
			/// <summary>
			/// Each member forwards to this session, so handlers added through the service land in
			/// the session's own event storage.
			/// </summary>
			private readonly MapiScanSession<TItem> m_session;
			
			public MapiMailScanMailboxService(MapiScanSession<TItem> session)
			{
				m_session = session;
			}
			
			#region IMailScanMailboxService Members

			public List<MailScanUser> UserList
			{
				get { return m_session.Config.Users; }
			}
			
			public MailScanUser CurrentUser
			{
				get { return m_session.CurrentUser; }
			}
			
			public event EventHandler<MailboxChangingEventArgs> MailboxChanging
			{
				add { m_session.MailboxChanging += value; }
				remove { m_session.MailboxChanging -= value; }
			}
			
			public event EventHandler<MailboxScanEventArgs> MailboxChanged
			{
				add { m_session.MailboxChanged += value; }
				remove { m_session.MailboxChanged -= value; }
			}
			
			public event EventHandler<MailboxScanEventArgs> MailboxFinished
			{
				add { m_session.MailboxFinished += value; }
				remove { m_session.MailboxFinished -= value; }
			}
			
			public event EventHandler<MailboxScanEventArgs> MailboxClosed
			{
				add { m_session.MailboxClosed += value; }
				remove { m_session.MailboxClosed -= value; }
			}
			
			public event EventHandler<MailboxErrorEventArgs> MailboxError
			{
				add { m_session.MailboxError += value; }
				remove { m_session.MailboxError -= value; }
			}

			#endregion
		}

		//--------------------------------------------------
		// Mail scan session lifetime methods
		//--------------------------------------------------

		#region Mail scan session lifetime methods
		
		//----------------------------------------
		// Session constructor
		//----------------------------------------
		
		protected
		MapiScanSession(ProviderDesc providerDesc, MapiMailScanSessionConfig config, IProviderManager manager)
		{
			if (config == null)
			{
				throw new ArgumentNullException("config");
			}
						
			m_config = config;
			
			InitializeProviders(manager, providerDesc);
			
			// An unbounded start time is accepted only when MaxIterations is 0.
			if ((config.StartTimeUtc == DateTime.MaxValue) && (config.MaxIterations != 0))
			{
				throw new ArgumentException("config: can't have unbounded StartTime with more than one iteration.");
			}

			m_sessionState = new MapiMailScanSessionState();
			// Seeds the resume point. GetItems starts the chunk iterator here, and GetScanItems
			// overwrites it with each chunk's maximum.
			m_sessionState.CurrentIterationTime = config.StartTimeUtc;
			
			m_isIterating = false;
			m_hasUnprocessedSessionState = false;

			ConstructExcludedFolderTypes(config);

			AddService(typeof(IMailScanMailboxService), new MapiMailScanMailboxService(this));	// add service provider for event forwarding
		}
		private void
		InitializeProviders(IProviderManager manager, ProviderDesc scanProviderDesc)
		{
			// Both providers are looked up by the scan provider's ID. The as-casts leave a field
			// null when the provider lacks the interface, and Dispose skips null fields.
			m_mailboxProvider = manager.GetCompatibleProvider(scanProviderDesc.ID, SyncType.Mailbox) as IMailboxSyncProvider;
			m_directoryProvider = manager.GetCompatibleProvider(scanProviderDesc.ID, SyncType.Directory) as IDirectorySyncProvider;
		}
		private void
		ConstructExcludedFolderTypes(MapiMailScanSessionConfig config)
		{
			// make list of excluded folder types
			
			m_excludedFolderTypes = new List<FolderType>(3);
			// The two dumpster variants are always excluded. Plain Dumpster is also excluded
			// unless the config includes the deleted-items folder, so the list holds two or three
			// types.
			m_excludedFolderTypes.Add(FolderType.DumpsterAlwaysenabled);
			m_excludedFolderTypes.Add(FolderType.DumpsterSoft);
			
			if (!config.IncludeDeletedItemsFolder)
			{
				m_excludedFolderTypes.Add(FolderType.Dumpster);
			}
		}
			
		
		//----------------------------------------
		// Session destructor
		//----------------------------------------
		
		protected override void
		Dispose(bool isDisposing)
		{
			// Repeated calls return at once.
			if (m_isDisposed)
			{
				return;
			}
			
			// The finally still sets the flag and calls the base Dispose when a provider's Dispose
			// throws.
			try
			{
				if (m_mailboxProvider != null)
				{
					m_mailboxProvider.Dispose();
					m_mailboxProvider = null;
				}
				if (m_directoryProvider != null)
				{
					m_directoryProvider.Dispose();
					m_directoryProvider = null;
				}
			}
			finally
			{
				m_isDisposed = true;
				base.Dispose(isDisposing);
			}
		}

		//----------------------------------------
		// Session enumeration methods
		//----------------------------------------

		public override IEnumerable<TItem> GetItems()
		{
			//----------------
			// Verify session
			//----------------

			if (m_isDisposed)
				throw new ObjectDisposedException(typeof(MapiMailScanSession).Name);
			// GetItems is an iterator, so these checks and everything below run only when
			// enumeration starts, not when GetItems is called.
			if (m_isIterating)
				throw new InvalidOperationException("Message iteration cannot be started while another message iteration is in progress.");
			
			//----
			// Iterate
			//----

			try
			{
				// Set inside the try, so the finally clears it however enumeration ends, including
				// when the caller disposes the enumerator early.
				m_isIterating = true;
				// Reset so that a step left over from an earlier run, such as EndScan, does not
				// stop this one.
				m_scanStep = MailScanIterationStep.Continue;

				DateTime retentionTime;
				// Subtracting TimeSpan.MaxValue from UtcNow would throw
				// ArgumentOutOfRangeException, so the fixed floor is used instead. For example, a
				// 30-day interval gives a floor 30 days before now.
				if (m_config.RetentionInterval == TimeSpan.MaxValue)
				{
					retentionTime = m_minScanTime;
				}
				else
				{
					retentionTime = DateTime.UtcNow - m_config.RetentionInterval;
				}

				TimeChunkIterator chunkIter = new TimeChunkIterator(m_config.StartTimeUtc, retentionTime, m_config.IterationInterval, m_config.MaxIterations);
				// Started at the stored CurrentIterationTime, so a resumed session continues at
				// its last chunk. The first MoveNext positions ScanRange, which the query range
				// and all event args read.
				m_timeRangeEnum = chunkIter.Start(m_sessionState.CurrentIterationTime).GetEnumerator();
				// When no range is produced, nothing is scanned and a pending loaded state keeps
				// its flag for the next run.
				if (!m_timeRangeEnum.MoveNext())
				{
					// No settings with which to iterate
					yield break;
				}

				//----------------
				// Scan from the pending table
				//----------------

				if (m_hasUnprocessedSessionState)
				{
					// Every event args object built during this pass carries ModifiedItems as its
					// scan type.
					m_scanType = MailScanType.ModifiedItems;

					foreach (TItem item in GetModifiedItemsFromProcessedFolders()) yield return item;

					// Cleared only after the pass has been fully enumerated. If the caller stops
					// early, the flag stays set and the next GetItems repeats the pass.
					m_hasUnprocessedSessionState = false;
				}

				//----------------
				// Scan per the mailbox
				//----------------
				
				m_scanType = MailScanType.AllItems;

				// The full scan also continues from the loaded user index, and it skips folders
				// that are still recorded as processed.
				foreach (TItem item in GetScanItems()) yield return item;
			}
			finally
			{
				//----
				// Exit iterator
				//----
				
				m_isIterating = false;
			}
		}

		private void
		CreateFolders(IMailboxSyncSession syncSession, List<string> folderList)
		{
			// A null or empty list creates nothing. A CreateFolder exception reaches the caller,
			// which reports it as a mailbox error.
			if (folderList != null && folderList.Count > 0)
			{
				foreach (string folderName in folderList)
				{
					syncSession.CreateFolder(folderName);
				}
			}
		}

		private IEnumerable<TItem>
		GetModifiedItemsFromProcessedFolders()
		{
			// There is nothing to reread when no folders were recorded, when the stored user index
			// is out of range, or when a MailboxChanging handler cancels.
			if (m_sessionState.ProcessedFolders.Count == 0 || CurrentUser == null || OnMailboxChanging(CurrentUser))
			{
				yield break;
			}

			//----------------
			// Connect and verify mailbox
			//----------------

			using (MailboxAccessGuard guard = new MailboxAccessGuard(this, CurrentUser))
			{
				// The guard raises MailboxChanging once more. Its disposal raises MailboxClosed
				// and also runs when the caller stops enumerating early, so Closed can occur
				// without OnMailboxFinished.
				if (!guard.AccessAllowed) yield break;

				IMailboxSyncSession syncSession = null;

				//----------------
				// Connect to the desired mailbox
				//----------------

				try
				{
					// The error response is kept in m_scanStep. An EndScan response therefore also
					// keeps GetScanItems' user loop from starting.
					syncSession = ConnectToCurrentUser();
				}
				catch (Exception ex)
				{
					s_logger.Error("Unable to connect to mailbox for " + CurrentUser, ex);
					m_scanStep = OnMailboxError(ex);
					yield break;
				}

				using (syncSession)
				{
					//----------------
					// Enumerated items
					//----------------

					OnMailboxChanged();

					// One stored value serves every folder here: the moment GetScanItems began
					// reading the last folder it reached.
					DateTime modifiedSince = m_sessionState.LastImportTime;

					//----------------
					// Compute Mapi query range
					//----------------

					Range<DateTime> mapiRange = ComputeMapiQueryRange();

					//----------------
					// Iterate items
					//----------------

					foreach (MapiMailScanFolder folder in m_sessionState.ProcessedFolders)
					{
						// Rebuilds the folder description from the record kept in the session
						// state.
						MapiFolderInfo folderInfo = folder.ToFolderInfo();

						IEnumerator<TItem> e = GetModifiedMessages(CurrentUser, syncSession, folderInfo, mapiRange, modifiedSince).GetEnumerator();

						// SafeAdvance returns Continue while items remain. Any other value ends the
						// loop: EndFolder moves to the following folder, and anything greater stops the
						// mailbox.
						while ((m_scanStep = SafeAdvance(e, MailScanIterationStep.EndFolder, folderInfo.Name)) == MailScanIterationStep.Continue)
						{
							yield return e.Current;
						}
						// Depends on the enum order, with steps after EndFolder standing for stopping
						// the mailbox or the whole scan.
						if (m_scanStep > MailScanIterationStep.EndFolder) break;
					}

					//----------------
					// Successfully completed mailbox iteration
					//----------------

					OnMailboxFinished();
				}
			}
		}

		private IEnumerable<TItem>
		GetScanItems()
		{
			do
			{
				// Records the chunk now being scanned, so a saved state restarts the chunk
				// iterator from this chunk's maximum.
				m_sessionState.CurrentIterationTime = ScanRange.Maximum;

				//----------------
				// Compute Mapi query range
				//----------------

				Range<DateTime> mapiRange = ComputeMapiQueryRange();

				//----------------
				// Iterate users
				//----------------
					
				while ((m_scanStep < MailScanIterationStep.EndScan) && (m_sessionState.CurrentUserIndex < m_config.Users.Count))
				{
					//----------------
					// Connect and verify mailbox
					//----------------

					m_scanStep = MailScanIterationStep.Continue;

					// Users are walked from the stored CurrentUserIndex. Each user starts with a
					// fresh Continue step, and the loop ends on EndScan or when the list is
					// exhausted. A cancelled MailboxChanging skips the user but still advances the
					// index.
					using (MailboxAccessGuard guard = new MailboxAccessGuard(this, CurrentUser))
					{
						if (guard.AccessAllowed)
						{
							//----------------
							// Connect to the desired mailbox
							//----------------

							IMailboxSyncSession syncSession = null;

							try
							{
								// A failed connection leaves syncSession null, so the folder work
								// is skipped. Any step below EndScan lets the loop move on to the
								// next user.
								syncSession = ConnectToCurrentUser();
							}
							catch (Exception ex)
							{
								s_logger.Error("Unable to connect to mailbox for " + CurrentUser, ex);
								m_scanStep = OnMailboxError(ex);
								syncSession = null;
							}

							if (syncSession != null)
							{
								//----------------
								// Enumerate folders
								//----------------

								using (syncSession)
								{
									List<MapiFolderInfo> folderList = null;
									bool success = false;
									try
									{
										// Folders already in ProcessedFolders are left out, so a
										// resumed user continues with the folders it had not
										// finished.
										folderList = GetUnprocessedMessageFolders(syncSession);
										m_scanStep = MailScanIterationStep.Continue;
										success = true;
									}
									catch (Exception ex)
									{
										s_logger.Error("Unable to query folders for " + CurrentUser, ex);
										m_scanStep = OnMailboxError(ex);
									}

									if (success)
									{
										//----------------
										// Enumerated items
										//----------------

										OnMailboxChanged();

										success = false;
										try
										{
											// The config's CreateFolders list is created in each
											// mailbox before any folder is read. A failure skips
											// the folder walk but still raises MailboxFinished.
											CreateFolders(syncSession, m_config.CreateFolders);
											success = true;
										}
										catch (Exception ex)
										{
											s_logger.Error("Unable to create folders for " + CurrentUser, ex);
											m_scanStep = OnMailboxError(ex);
										}

										if (success)
										{
											//----------------
											// Iterate folders
											//----------------
						
											foreach (MapiFolderInfo folder in folderList)
											{
												// AcceptFolder is an optional predicate on the
												// folder path. A rejected folder is neither read nor
												// recorded as processed.
												if ((m_config.AcceptFolder != null) && !m_config.AcceptFolder(folder.FolderPath))
												{
													continue;
												}

												// Uses UTC time, like the scan window. This
												// value is passed as modifiedSince when the retry
												// pass rereads changed messages.
												m_sessionState.LastImportTime = DateTime.UtcNow;

												IEnumerator<TItem> e = GetAllMessages(CurrentUser, syncSession, folder, mapiRange).GetEnumerator();
												while ((m_scanStep = SafeAdvance(e, MailScanIterationStep.EndFolder, folder.Name)) == MailScanIterationStep.Continue)
												{
													yield return e.Current;
												}

												// A break skips the remaining folders and leaves the
												// interrupted folder unrecorded. It still falls
												// through to clearing ProcessedFolders and to
												// OnMailboxFinished.
												if (m_scanStep > MailScanIterationStep.EndFolder) break;

												// Successfully completed a folder

												MapiMailScanFolder sessionFolder = new MapiMailScanFolder(folder);
												// A folder is recorded only after it has been read
												// to its end. A resumed session rereads a partly
												// read folder in full, but rereads only changes in
												// finished ones.
												m_sessionState.ProcessedFolders.Add(sessionFolder);
											}

											//----------------
											// Completed mailbox iteration
											//----------------

											m_sessionState.ProcessedFolders.Clear();
										}
									}

									// Raised whenever a sync session was opened, even when listing
									// or creating folders failed.
									OnMailboxFinished();
								}
							}
						}

						// Runs for every user reached, whatever the outcome. If the caller stops
						// enumerating while an item is pending, this line is skipped, so a saved
						// state resumes on the same user.
						m_sessionState.CurrentUserIndex++;			// advance iteration state
					}
				}

				//----------------
				// Advance to next time interval
				//----------------

				if (m_scanStep == MailScanIterationStep.EndScan) break;

				// Each further time chunk starts again from the first user. An EndScan step breaks
				// out earlier and leaves the index where it stopped.
				m_sessionState.CurrentUserIndex = 0;
			}
			while (m_timeRangeEnum.MoveNext());			// advance time-based session state
		}

		private Range<DateTime>
		ComputeMapiQueryRange()
		{
			DateTime upperBound;
			// For example, a range ending at 12:00:00 is queried up to 12:00:01. DateTime.MaxValue
			// is kept as is, because adding a second to it would throw
			// ArgumentOutOfRangeException.
			if (ScanRange.Maximum < DateTime.MaxValue)
			{
				upperBound = ScanRange.Maximum + TimeSpan.FromSeconds(1);
			}
			else
			{
				upperBound = DateTime.MaxValue;
			}

			s_logger.DebugFormat("ComputeMapiQueryRange from {0} to {1}", ScanRange.Minimum, upperBound);
			
			return new Range<DateTime>(ScanRange.Minimum, upperBound);
		}

		private IMailboxSyncSession
		ConnectToCurrentUser()
		{
			MailScanUser currentUser = CurrentUser;

			// The directory provider is cast to E2KDirectoryProvider, so any other type throws
			// here. Callers catch it and report it as a mailbox error.
			UserAccount currentUserAccount = ((E2KDirectoryProvider)m_directoryProvider).GetUserAccount(currentUser.SystemId);

			if (currentUserAccount == null)
			{
				// Thrown before the try below, so a missing account gets no disabled-account
				// warning.
				throw new ApplicationException("Unable to find mailbox " + currentUser.SystemId);
			}

			// Verify backup mailbox configuration
			try
			{
				string reason = string.Empty;
				// The check fills reason on refusal. The refusal is logged and thrown, so callers
				// treat it like any connection failure.
				if (!MailboxProvider.CheckUserAgainstConfiguredMAPIProfile(currentUserAccount, ref reason))
				{
					string msg = string.Format("Skipping {0}, the mailbox is not processed. Reason: " + reason, currentUserAccount.DisplayName);
					s_logger.Warn(msg);
					throw new ApplicationException(msg);
				}

				IMailboxSyncSession syncSession = MailboxProvider.ConnectToMailbox(currentUserAccount);

				if (syncSession == null)
				{
					throw new MailScanConnectionException("Unable to connect to mailbox " + CurrentUser.SystemId);
				}
				return syncSession;
			}
			catch (Exception)
			{
				// Every failure inside the try adds a warning when the account is flagged not to
				// sync its contents, then rethrows the exception unchanged.
				if (!currentUserAccount.ShouldSyncMailboxContents)
				{
					s_logger.Warn("Account " + CurrentUser.SystemId + " is disabled or hidden");
				}
				throw;
			}
		}
		
		/// <summary>
		/// Wraps one MoveNext. It returns finishStep at the end of the sequence and Continue when
		/// an item is ready. On an exception it logs and returns the MailboxError response, and a
		/// Continue response makes the caller call MoveNext again on the same enumerator.
		/// </summary>
		private MailScanIterationStep
		SafeAdvance(IEnumerator<TItem> e, MailScanIterationStep finishStep, string folderName)
		{
			try
			{
				if (!e.MoveNext()) return finishStep;
			}
			catch (Exception ex)
			{
				s_logger.Error("Unable to get messages from folder " + folderName + " for " + CurrentUser, ex);
				return OnMailboxError(ex);
			}
			return MailScanIterationStep.Continue;
		}
		
		//----------------------------------------
		// protected abstract MailScanBase processing methods
		//----------------------------------------
		
		protected abstract IEnumerable<TItem>
		GetModifiedMessages(MailScanUser user, IMailboxSyncSession syncSession, MapiFolderInfo folderInfo, Range<DateTime> messageRange, DateTime modifiedSince);
		
		/// <summary>
		/// Serves the full scan. GetModifiedMessages serves the reread pass and also receives the
		/// modifiedSince time.
		/// </summary>
		protected abstract IEnumerable<TItem>
		GetAllMessages(MailScanUser user, IMailboxSyncSession syncSession, MapiFolderInfo folderInfo, Range<DateTime> messageRange);

		#endregion
		
		//--------------------------------------------------
		// MailScanSessionBase<TItem> method overrides
		//--------------------------------------------------
		
		#region state methods
		
		public override MapiMailScanSessionState
		SaveSessionState()
		{
			return m_sessionState.Clone();			// (failure not allowed)
		}
		
		public override void
		LoadSessionState(MapiMailScanSessionState state)
		{
			if (state == null)
			{
				throw new ArgumentNullException("state");
			}
			// Refused mid-iteration because the running loops read m_sessionState directly.
			if (m_isIterating)
			{
				throw new InvalidOperationException("Session state cannot be loaded while a message iteration is in progress.");
			}

			m_sessionState = state.Clone();			// (failure not allowed)
			// Makes the next GetItems run the modified-items pass over the loaded folders before
			// the full scan.
			m_hasUnprocessedSessionState = true;
		}

		#endregion
		
		//--------------------------------------------------
		// MailScanSessionBase<TMessage> method overrides
		//--------------------------------------------------
		
		#region MailScanSessionBase<TItem> Members
		
		#region override MailScanSessionBase<TItem> thread affinity methods
		
		/// <summary>
		///	Override to set per-thread resources when the enumerator executes on the thread.
		/// </summary>
		
		protected override void
		ThreadInitialize()
		{
			// The base per-thread setup runs before the mailbox provider's. ThreadUninitialize
			// below also calls the base first.
			base.ThreadInitialize();
			
			MailboxProvider.ThreadInitialize();
		}

		/// <summary>
		///	Override to clear per-thread resources when the enumerator exits on the thread.
		/// </summary>
		
		protected override void
		ThreadUninitialize()
		{
			base.ThreadUninitialize();
			
			MailboxProvider.ThreadUninitialize();
		}

		#endregion
		
		#endregion
		
		#region Event Support
		
		/// <summary>
		/// The base class keeps the handlers under the static key objects. Outside code reaches
		/// these private events only through MapiMailScanMailboxService.
		/// </summary>
		private event EventHandler<MailboxChangingEventArgs> MailboxChanging
		{
			add { AddEventHandler(EventMailboxChanging, value); }
			remove { RemoveEventHandler(EventMailboxChanging, value); }
		}
		private bool
		OnMailboxChanging(MailScanUser user)
		{
			return OnMailboxChanging(new MailboxChangingEventArgs(user, ScanRange, ScanType));
		}
		private bool
		OnMailboxChanging(MailboxChangingEventArgs e)
		{
			RaiseEvent(EventMailboxChanging, e);
			
			// Returns Cancel as the handlers left it; true tells callers to skip the mailbox.
			return e.Cancel;
		}
		
		private event EventHandler<MailboxScanEventArgs> MailboxChanged
		{
			add { AddEventHandler(EventMailboxChanged, value); }
			remove { RemoveEventHandler(EventMailboxChanged, value); }
		}
		private void
		OnMailboxChanged()
		{
			OnMailboxChanged(new MailboxScanEventArgs(CurrentUser, ScanRange, ScanType));
		}
		private void
		OnMailboxChanged(MailboxScanEventArgs e)
		{
			RaiseEvent(EventMailboxChanged, e);
		}

		private event EventHandler<MailboxScanEventArgs> MailboxFinished
		{
			add { AddEventHandler(EventMailboxFinished, value); }
			remove { RemoveEventHandler(EventMailboxFinished, value); }
		}
		private void
		OnMailboxFinished()
		{
			OnMailboxFinished(new MailboxScanEventArgs(CurrentUser, ScanRange, ScanType));
		}
		private void
		OnMailboxFinished(MailboxScanEventArgs e)
		{
			RaiseEvent(EventMailboxFinished, e);
		}

		private event EventHandler<MailboxScanEventArgs> MailboxClosed
		{
			add { AddEventHandler(EventMailboxClosed, value); }
			remove { RemoveEventHandler(EventMailboxClosed, value); }
		}
		private void
		OnMailboxClosed(MailScanUser user)
		{
			OnMailboxClosed(new MailboxScanEventArgs(user, ScanRange, ScanType));
		}
		private void
		OnMailboxClosed(MailboxScanEventArgs e)
		{
			RaiseEvent(EventMailboxClosed, e);
		}

		private event EventHandler<MailboxErrorEventArgs> MailboxError
		{
			add { AddEventHandler(EventMailboxError, value); }
			remove { RemoveEventHandler(EventMailboxError, value); }
		}
		private MailScanIterationStep
		OnMailboxError(Exception ex)
		{
			MailboxErrorEventArgs e = new MailboxErrorEventArgs(CurrentUser, ScanRange, ScanType, ex);
			return OnMailboxError(e);
		}
		private MailScanIterationStep
		OnMailboxError(MailboxErrorEventArgs e)
		{
			RaiseEvent(EventMailboxError, e);
			// The handler's Response decides what happens next: Continue goes on, EndFolder moves on to the
			// next folder, and greater steps stop the mailbox or the scan.
			return e.Response;
		}
		#endregion
		
		//--------------------------------------------------
		// MailboxAccessGuard class
		//--------------------------------------------------
		
		private class
		MailboxAccessGuard
			: IDisposable
		{
			private MapiScanSession<TItem> m_session;
			private MailScanUser m_user;
			
			public
			MailboxAccessGuard(MapiScanSession<TItem> session, MailScanUser user)
			{
				m_session = session;
				// A null user or a cancelled MailboxChanging leaves m_user null. That denies
				// access and suppresses MailboxClosed in Dispose, so Closed follows only an
				// allowed mailbox.
				if (user != null && !m_session.OnMailboxChanging(user))
				{
					m_user = user;
				}
				else
				{
					m_user = null;
				}
			}

			public bool AccessAllowed
			{
				get { return m_user != null; }
			}

			public void
			Dispose()
			{
				if (m_user != null)
				{
					m_session.OnMailboxClosed(m_user);
				}
			}
		}
		
		protected MapiMailScanSessionConfig
		Config
		{
			get { return m_config; }
		}
		
		private MailScanUser
		CurrentUser
		{
			get
			{
				// Returns null for any index outside the user list, including once the last user
				// has been passed.
				if ( (0 <= m_sessionState.CurrentUserIndex)
					 && (m_sessionState.CurrentUserIndex < m_config.Users.Count) )
				{
					return m_config.Users[m_sessionState.CurrentUserIndex];
				}
				else
				{
					return null;
				}
			}
		}

		private Range<DateTime>
		ScanRange
		{
			// Valid only after GetItems has advanced the range enumerator; events and
			// ComputeMapiQueryRange read the current chunk through it.
			get { return m_timeRangeEnum.Current; }
		}

		private MailScanType
		ScanType
		{
			get { return m_scanType; }
		}

		protected IMailboxSyncProvider
		MailboxProvider
		{
			get
			{
				// Throws once disposed, since Dispose has nulled the provider field by then.
				if (m_isDisposed) throw new ObjectDisposedException(typeof(MapiMailScanSession).Name);
				return m_mailboxProvider;
			}
		}
		
		protected MapiMailScanSessionState
		SessionState
		{
			get
			{
				if (m_isDisposed) throw new ObjectDisposedException(typeof(MapiMailScanSession).Name);
				return m_sessionState;
			}
		} 

		private List<MapiFolderInfo>
		GetUnprocessedMessageFolders(IMailboxSyncSession syncSession)
		{
			List<MapiFolderInfo> folderList = new List<MapiFolderInfo>();
			// The folder service is obtained from the sync session, and IsProcessedFolder compares
			// entry ids through it.
			IMapiMailboxService mapiService = syncSession.GetService(typeof(IMapiMailboxService)) as IMapiMailboxService;

			IEnumerable<MapiFolderInfo> folderListEnum = mapiService.GetMessageFolders(m_excludedFolderTypes);

			foreach (MapiFolderInfo folder in folderListEnum)
			{
				if (!IsProcessedFolder(mapiService, folder))
				{
					folderList.Add(folder);
				}
			}

			return folderList;
		}

		private bool
		IsProcessedFolder(IMapiMailboxService service, MapiFolderInfo folder)
		{
			// Scans every recorded folder, returning true on the first folder whose entry id
			// matches according to the service's CompareEntryIds.
			foreach (MapiMailScanFolder processedFolder in m_sessionState.ProcessedFolders)
			{
				if (service.CompareEntryIds(folder.EntryId, processedFolder.EntryId))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Implementation of IMailServerAttributeProvider
		/// </summary>
		public TELLERA.Components.Mail.IMailServerAttribute MailServerAttribute
		{
			get
			{
				TELLERA.Components.Mail.IMailServerAttribute mailServerAttribute = null;
                try
                {
                    // Forwards to the mailbox provider when it implements the interface.
                    // Otherwise, and after Dispose has nulled the field, null is returned; any
                    // exception from the provider is logged and also yields null.
                    if (m_mailboxProvider is IMailServerAttributeProvider)
                    {
                        IMailServerAttributeProvider mssAttrProvider = (IMailServerAttributeProvider)m_mailboxProvider;
                        if (mssAttrProvider != null)
                            mailServerAttribute = mssAttrProvider.MailServerAttribute;
                    }
                }
                catch (Exception ex)
                {
                    s_logger.Error("Error getting MailServer Attribute", ex);
                }
				return mailServerAttribute;
			}
		}
		
	}
}
