/*
 * Scans the mailboxes of a stubbing policy's users for stub references and reconciles them with
 * the messages the data center reports as orphaned for each user. ApplyPolicy runs a
 * marked-stubbed-ID scan session. As each mailbox starts, OnMailboxChanging downloads orphan lists
 * for a batch of users into a per-user cache, and each stub found in a mailbox removes its storage
 * ID from that cache, queuing a re-stub request if the message was already expiring. When a
 * mailbox finishes, the orphans still left are queued for unstubbing and the session state is
 * saved. Both queues are sent once they pass REQUEST_BATCH_SIZE, and the remainder is sent on
 * Dispose, so the task must be disposed for the last partial batches to go out.
 */
using System;
using System.Collections.Generic;
using TELLERA.Components.Synchronization;
using TELLERA.Datacenter.Legacy.MessageService;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Components.MessageService;
using TELLERA.Harvester.HarvesterCore.MessageMatch;
using log4net;
using TELLERA.Utils.Collections;

namespace TELLERA.Harvester.HarvesterCore
{
	public class DeletedMessagesTask : IDisposable
	{
		private readonly ILog _logger = LogManager.GetLogger(typeof(DeletedMessagesTask));
        /// <summary>
        /// Orphan lists per user ID, keyed by storage ID. An entry is filled by a batch download
        /// and removed when the user's mailbox finishes, fails or is skipped. Stubs found during
        /// the scan remove their storage IDs, so whatever remains at mailbox end is unreferenced.
        /// </summary>
        private readonly Dictionary<int, Dictionary<long, OrphanMessage>> _userOrphanCache = new Dictionary<int, Dictionary<long, OrphanMessage>>();
        /// <summary>
        /// Orphans awaiting an unstub request, per user ID; _unstubCount holds the total across all
        /// users so FlushUnstubRequests can size its array.
        /// </summary>
        private readonly Dictionary<int, ICollection<OrphanMessage>> _unstubRequests = new Dictionary<int, ICollection<OrphanMessage>>();
        private readonly List<StubbingMessageRequest> _restubRequests = new List<StubbingMessageRequest>();
        /// <summary>
        /// User whose mailbox is being processed. It is set only when OnMailboxChanging finds
        /// orphans and cleared on error, so OnMailboxFinished marks orphans only for mailboxes that
        /// were scanned.
        /// </summary>
        private MailScanUser _lastUser;
        private int _unstubCount;

		/// <summary>
		/// Number of consecutive users from the user list whose orphans are fetched in one
		/// FindOrphans call.
		/// </summary>
		private const int DOWNLOAD_BATCH_SIZE = 20;
		/// <summary>
		/// Queue size above which requests are sent; the check is strictly greater, so a flush
		/// happens at 1001 queued requests at the earliest.
		/// </summary>
		private const int REQUEST_BATCH_SIZE = 1000;
		private bool _isDisposed;

		/// <summary>
		/// Holds the resumable scan state and the stop signal checked for each item.
		/// </summary>
		public ITaskStatus Status { get; set; }
		public IMailScanProvider Provider { get; set; }
        /// <summary>
        /// Backend used for FindOrphans, ReStubMessages and UnstubMessages.
        /// </summary>
        public IMessageComponent MessageComponent { get; set; }
		
		public TaskStatus.CompletionStatus ApplyPolicy(StubbingPolicyUserInfoResponse policy)
		{
			// The provider's config must implement IStubbingScanSessionConfig, otherwise this cast
			// throws InvalidCastException.
			var sessionConfig = (IStubbingScanSessionConfig)Provider.CreateSessionConfig();
			sessionConfig.SetUsers(new StubbingPolicyUserInfoResponseComparable(policy).GetPolicyUsers());

            using (var session = Provider.StartMarkedStubbedIdScan(sessionConfig))
			{
				// Restores a state saved by an earlier run, so the scan resumes from it rather
				// than from the start.
				if(Status.HasState())
				{
					var sessionState = Status.GetState() as IMailScanSessionState;
					session.LoadSessionState(sessionState);
				}
				var mailboxService = session.GetService(typeof(IMailScanMailboxService)) as IMailScanMailboxService;
				// Handlers must be attached before GetItems is enumerated, because each user's
				// orphan cache is only filled by OnMailboxChanging.
				mailboxService.MailboxChanging += OnMailboxChanging;
				mailboxService.MailboxError += OnMailboxError;
				mailboxService.MailboxFinished += OnMailboxFinished;

                foreach(var item in session.GetItems())
                {
                	// Stopping returns Pending; the using block still disposes the session, and
                	// queued requests stay buffered until this task is disposed.
                	if(Status.StopSignalled())
                		return TaskStatus.CompletionStatus.Pending;

                    // Uses the indexer, so the entry must already have been loaded by
                    // OnMailboxChanging for this item's user.
                    var users = GetOrphansForUser(item);
                    OrphanMessage orphan;
                    if(users.TryGetValue(item.StorageId, out orphan))
                    {
                        if(orphan.expiring)    // The message had been previously expired. Save it.
                            AddReStubRequest(item.User, orphan);
                        
                        _logger.Debug("Found stub message reference in mailbox. Data center will continue to hold messageStorage ID:" +
                                              item.StorageId + ", User ID:" + item.User.SystemId);
                        // Removing the ID marks the message as referenced; only IDs never seen in
                        // the mailbox remain to be marked for unstubbing at mailbox end.
                        users.Remove(item.StorageId);
                    }
                }
            }

            // Reached only after every item was enumerated; re-stub and unstub requests may still
            // be queued here.
            return TaskStatus.CompletionStatus.Success;
		}

		private Dictionary<long, OrphanMessage> GetOrphansForUser(StubbedMessageItem item)
		{
			return _userOrphanCache[item.User.UserId];
		}

        /// <summary>
        /// Queues a request to keep a message whose orphan record was flagged expiring although a
        /// stub for it was found.
        /// </summary>
        private void AddReStubRequest(MailScanUser user, OrphanMessage msg)
        {
            _logger.Warn("Requesting message be saved. Message had been marked as unreferenced in the data center, but we have found a stub that references it. Storage ID:" +
                          msg.storageID + ", User:" + user.SystemId);
            var reStubRequest = new StubbingMessageRequest(user.UserId, msg);

            _restubRequests.Add(reStubRequest);

            if(_restubRequests.Count > REQUEST_BATCH_SIZE)
            {
                FlushReStubRequests();
            }
        }

        /// <summary>
        /// Sends all queued re-stub requests in one call.
        /// </summary>
        private void FlushReStubRequests()
        {
            if (_restubRequests.Count > 0)
            {
                _logger.Info(string.Format("Sending {0} re-stub requests to the backend", _restubRequests.Count));

                try
                {
                    MessageComponent.ReStubMessages(_restubRequests.ToArray());
                }
                catch (Exception ex)
                {

                    _logger.Error("Unable to send re-stub requests to the backend", ex);
                    // The saved state goes back to the start of the policy's scan and the failure
                    // is passed up, so the next run finds these stubs and sends the requests again.
                    SaveState(null);
                    throw;
                }

                // Reached only after a successful send; on failure the exception leaves the queue
                // as it was.
                _restubRequests.Clear();
            }
        }

		/// <summary>
		/// A mailbox that cannot be read is skipped: clearing _lastUser keeps a following
		/// OnMailboxFinished from reporting its orphans as unreferenced, and its cache entry is
		/// dropped.
		/// </summary>
		private void OnMailboxError(object sender, MailboxErrorEventArgs e)
		{
			_logger.Error("Unable to access mailbox " + e.User.SystemId, e.Exception);
			_lastUser = null;
			ClearUserFromCache(e.User);
			e.Response = MailScanIterationStep.Continue;
		}

		/// <summary>
		/// Runs before a mailbox is scanned. It makes sure the user's orphans are cached and
		/// cancels the mailbox when there are none, since there is then nothing in it to reconcile.
		/// </summary>
		private void OnMailboxChanging(object sender, MailboxChangingEventArgs e)
		{
			var user = e.User;
			var session = (IMailScanSession<StubbedMessageItem>)sender;
			if(DownloadMessageList(session, user))
			{
				_logger.Debug("Processing messages for user: " + user.SystemId);
				_lastUser = user;
				return;
			}

			_logger.Debug("There are no messages for user " + user.SystemId + " being held exclusively for stubbing references.");
			e.Cancel = true;
            ClearUserFromCache(user);
		}
		
		/// <summary>
		/// Marks the scanned user's remaining orphans for unstubbing, then saves the session state
		/// after the mailbox.
		/// </summary>
		private void OnMailboxFinished(object sender, MailboxScanEventArgs e)
		{
			if(_lastUser != null)
			{
				_logger.Debug("Finished processing messages for user: " + _lastUser.SystemId);
                MarkForUnstubbing(_lastUser);
                ClearUserFromCache(_lastUser);
				_lastUser = null;
            }

            var session = (IMailScanSession<StubbedMessageItem>)sender;
			SaveState(session.SaveSessionState());
		}

        /// <summary>
        /// Queues the orphans left in the user's cache, which no stub in the mailbox referenced. It
        /// stores the dictionary's live Values collection, which stays usable after
        /// ClearUserFromCache removes the dictionary from the cache.
        /// </summary>
        private void MarkForUnstubbing(MailScanUser user)
        {
            var orphans = _userOrphanCache[user.UserId];
            if (orphans.Count == 0)
            {
                _logger.Debug(string.Format("User {0} had no unreferenced messages held at the data center.", _lastUser.SystemId));
                return;
            }

            _logger.Info(string.Format("Marking {0} message(s) for expiration for user {1}", orphans.Count, _lastUser.SystemId));
            ICollection<OrphanMessage> orphanValues = orphans.Values;
            _unstubRequests[user.UserId] = orphanValues;
            _unstubCount += orphanValues.Count;

            if (_unstubCount > REQUEST_BATCH_SIZE)
            {
                FlushUnstubRequests();
            }
        }

        private void ClearUserFromCache(MailScanUser user)
        {
            _userOrphanCache.Remove(user.UserId);
        }

        /// <summary>
        /// Flattens the per-user queue into one array of _unstubCount requests and sends it. The
        /// queue is cleared whether or not the send succeeded; a failure is only logged.
        /// </summary>
        private void FlushUnstubRequests()
        {
            if (_unstubCount > 0)
            {
                _logger.Info(string.Format("Sending {0} unstub requests to the backend", _unstubCount));

                try
                {
                    var requests = new StubbingMessageRequest[_unstubCount];
                    var requestIndex = 0;
                    foreach (var userOrphan in _unstubRequests)
                    {
                        var userId = userOrphan.Key;
                        foreach (var orphan in userOrphan.Value)
                        {
                            _logger.Debug("Reporting message to the data center as unreferenced by user. Storage ID:" +
                                          orphan.storageID + ", User ID:" + userId);

                            var request = new StubbingMessageRequest(userId, orphan);

                            requests[requestIndex++] = request;
                        }
                    }
                    MessageComponent.UnstubMessages(requests);
                }
                catch (Exception ex)
                {
                    _logger.Error("Unable to send unstub requests to the datacenter", ex);
                }

                _unstubRequests.Clear();
                _unstubCount = 0;
            }
        }
        
        /// <summary>
        /// Returns true at once if the user already has cached orphans, for example from an earlier
        /// batch. Otherwise it fetches orphans for up to DOWNLOAD_BATCH_SIZE users starting at this
        /// user, so the following mailboxes usually find their entries cached.
        /// </summary>
        private bool DownloadMessageList(IMailScanSession<StubbedMessageItem> session, MailScanUser user)
		{
		    // A cached but empty list also fails this check, so that user's mailbox triggers a new
		    // batch download starting at that user.
		    if (HasOrphans(user))
				return true;

			var mailboxService = session.GetService(typeof(IMailScanMailboxService)) as IMailScanMailboxService;
            if (mailboxService == null)
            {
                _logger.Fatal(session.GetType() + " doesn't have IMailScanMailboxService service");
                return false;
			}
            var userList = mailboxService.UserList;
            // BinarySearch requires UserList to be sorted by the same comparison MailScanUser
            // uses; a negative result means the user is absent.
            var ix = userList.BinarySearch(user);
            List<MailScanUser> batchUsers;
            if (ix >= 0)
            {
                // Example: with 50 users and this user at index 40, count is 10 (indices 40 to
                // 49); at index 5 it is capped at 20 (indices 5 to 24).
                var count = userList.Count - ix;
                if (count> DOWNLOAD_BATCH_SIZE)
                    count = DOWNLOAD_BATCH_SIZE;
                batchUsers = userList.GetRange(ix, count);
            }
            else // not found.
            {
                batchUsers = new List<MailScanUser>{user};
            }
            DownloadMessageList(batchUsers);
		    // Checked again after the download; a user with an empty list or no response entry
		    // counts as having no orphans.
		    return HasOrphans(user);
		}

        private bool HasOrphans(MailScanUser user)
        {
            Dictionary<long, OrphanMessage> dict;
            return _userOrphanCache.TryGetValue(user.UserId, out dict) && dict.Count > 0;
        }

        /// <summary>
        /// Calls FindOrphans for all given user IDs and replaces each returned user's cache entry
        /// with a dictionary keyed by storage ID; a duplicate storage ID keeps the last orphan.
        /// </summary>
        private void DownloadMessageList(List<MailScanUser> users)
	    {
            if (users.Count > 0)
            {
                _logger.Debug(string.Format("Downloading information for {0} users, starting at user {1}", users.Count, users[0].SystemId));

                try
                {
                    var userIds = Algorithms.BuildArray<MailScanUser, Int32>(users,
                                                                             user => user.UserId);
                    var response = MessageComponent.FindOrphans(userIds);
                    foreach (var userResponse in response)
                    {
                        var orphans = new Dictionary<long, OrphanMessage>(userResponse.orphanedMessages.Length);
                        foreach (var orphan in userResponse.orphanedMessages)
                        {
                            orphans[orphan.storageID] = orphan;
                        }
                        _userOrphanCache[userResponse.userID] = orphans;
                    }

                }
                catch (Exception ex)
                {
                    _logger.Error("Unable to download list of messages from the datacenter", ex);
                    // Empties the whole cache, including entries from earlier batches, so the
                    // current user is cancelled and later users trigger new downloads.
                    _userOrphanCache.Clear();
                }
            }
        }

		/// <summary>
		/// The ICloneable cast throws if a non-null state does not implement it; a null state
		/// passes through.
		/// </summary>
		private void SaveState(IMailScanSessionState sessionState)
		{
			Status.SetState((ICloneable)sessionState);
		}

		#region IDisposable implementation taken from http://msdn.microsoft.com/en-us/library/b1yfkh5e.aspx
		public void Dispose()
		{
		    Dispose(true);
		    // Use SupressFinalize in case a subclass
		    // of this type implements a finalizer.
		    GC.SuppressFinalize(this);
		}

	    /// <summary>
	    /// Queued requests are flushed only on explicit Dispose, not from the finalizer. Re-stub
	    /// requests go first; if that flush throws, the unstub flush is skipped and _isDisposed
	    /// stays false.
	    /// </summary>
	    protected virtual void Dispose(bool isDisposing)
	    {
	        // If you need thread safety, use a lock around these  
	        // operations, as well as in your methods that use the resource. 
	        if (_isDisposed)
	            return;
	        if (isDisposing)
	        {
                FlushReStubRequests();
                FlushUnstubRequests();
	        }
            _isDisposed = true;
	    }

	    /// <summary>
	    /// Runs only if Dispose was not called, and sends nothing, so queued requests are not
	    /// delivered in that case.
	    /// </summary>
	    ~DeletedMessagesTask()
	    {
	        Dispose(false);
	    }
		#endregion

	}
}
