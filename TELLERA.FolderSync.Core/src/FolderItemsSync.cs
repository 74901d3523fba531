/*
 * Runs incremental item synchronization of a user's Exchange folders, one folder at a time, and
 * turns each folder's changes into a payload that is written to the user's drop directory. For
 * each folder it calls SyncFolderItems in batches, resuming from the stored sync state, until
 * Exchange reports no more changes or the per-folder cap is reached. Deletes are recorded by id.
 * Creates are bound again with a fixed property set, retried when responses fail, and dropped when
 * older than the user's oldest retention date. Each FolderSyncState's SyncState and
 * LastSyncDateTime advance after every batch and are rolled back to their pre-folder values when
 * the payload can't be stored, the run is cancelled, or another exception occurs. The shared
 * cancellation token is checked between folders and between batches.
 */
using TELLERA.Components.Utils;
using TELLERA.Datacenter.Services.FolderSync;
using TELLERA.EWS;
using TELLERA.EWS.Common;
using log4net;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TELLERA.FolderSync.Core
{
    /// <summary>
    /// One instance serves one run: it holds the metadata, the cancellation token and the customer
    /// id. The bind property set is built once in the constructor and reused by every BindToItems
    /// call.
    /// </summary>
    public class FolderItemsSync
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(FolderItemsSync));

        // The FolderSyncMetadata object provides the location where the payloads are dropped.
        private FolderSyncMetadata _folderSyncMetadata;

        /// <summary>
        /// Checked before each folder, before each SyncFolderItems batch and right after the batch
        /// is started. It does not interrupt the blocking wait on the batch result.
        /// </summary>
        private CancellationToken _ct;

        /// <summary>
        /// Passed to every EWSWrapper.BindToItemsWithRetry call, both the first bind of a batch's
        /// creates and each reprocessing round.
        /// </summary>
        private const ushort MAX_NUM_BIND_TO_ITEMS_ATTEMPTS = 3;
        /// <summary>
        /// Number of extra reprocessing rounds for items whose bind response was unsuccessful. With
        /// 2, a failing item goes through BindToItemsWithRetry at most three times: once initially
        /// plus two rounds.
        /// </summary>
        private const ushort MAX_NUM_PROCESSING_FAILED_ITEMS_ATTEMPTS = 2;

        /// <summary>
        /// Formats with the invariant culture, and zzz appends the signed local offset with a
        /// colon. Used for LastSyncDateTime, for the sent time stored in each create entry, and in
        /// logs.
        /// </summary>
        private const string DATE_TIME_STRING_FORMAT = "MM/dd/yyyy HH:mm:ss 'GMT'zzz";

        // since we're calling the SyncFolderItems with PropertySet.IdOnly, we need add the properties that we need in the BindToItem after the sync (besides the id)
        private PropertySet _bindToItemsProps = new PropertySet(BasePropertySet.IdOnly);

        /// <summary>
        /// Raw MAPI properties read after binding: the internet message id as a string and the
        /// entry id as bytes. Both must be in _bindToItemsProps for TryGetProperty in
        /// ProcessGetItemResponse to find them.
        /// </summary>
        private ExtendedPropertyDefinition _prInternetMessageIdProp = new ExtendedPropertyDefinition(MapiPropertyTags.PR_INTERNET_MESSAGE_ID, MapiPropertyType.String);
        private ExtendedPropertyDefinition _prEntryIdProp = new ExtendedPropertyDefinition(MapiPropertyTags.PR_ENTRYID, MapiPropertyType.Binary);

        /// <summary>
        /// Passed as the maximum number of changes per SyncFolderItems call and read again on every
        /// batch, so a change made through the property affects the following calls.
        /// </summary>
        private int _maxItemsChangesReturnedFromExchange = 200;
        /// <summary>
        /// Compared with the stats' TotalChangesInPayload only after a whole batch has been
        /// processed. The batch that reaches the cap is therefore kept in full, and the remaining
        /// changes wait for the next sync.
        /// </summary>
        private int _maxSyncItemsPerFolder = 2000;

        /// <summary>
        /// Throws when the metadata is null, because every user's drop directory comes from it. The
        /// customer id is stamped onto every payload created later.
        /// </summary>
        public FolderItemsSync(FolderSyncMetadata folderSyncMetadata, CancellationToken ct, int customerId)
        {
            if (folderSyncMetadata == null)
            {
                throw new ArgumentNullException("FolderSyncMetadata is null");
            }

            _folderSyncMetadata = folderSyncMetadata;
            _ct = ct;

            this.AddBindToItemsProps();

            this.CustomerId = customerId;
        }

        public int MaxItemsChangesReturnedFromExchange
        {
            get
            {
                return _maxItemsChangesReturnedFromExchange;
            }
            set
            {
                _maxItemsChangesReturnedFromExchange = value;
            }
        }

        public int MaxSyncItemsPerFolder
        {
            get
            {
                return _maxSyncItemsPerFolder;
            }
            set
            {
                _maxSyncItemsPerFolder = value;
            }
        }

        /// <summary>
        /// Copied into each payload by CreateNewPayload.
        /// </summary>
        public int CustomerId { get; private set; }

        /// <summary>
        /// Syncs the user's folders sequentially into one drop directory. Failures other than
        /// cancellation are handled inside PerformFolderItemsSync, so one bad folder does not stop
        /// the others. A cancellation exception propagates out and ends the user's run.
        /// </summary>
        public void SyncUser(ExchangeService service, UserSyncState uss, UserFolderSyncStats ufss)
        {
            ConcurrentDictionary<string, FolderSyncState> folders = uss.Folders;
            if (uss.Folders.Count > 0)
            {
                _logger.Info(String.Format("For user: {0}, going to process {1} folder(s) for FolderItems sync. Num of items changes returned from Exchange on every SyncFolderItems call: {2}. Max num of items changes per folder on every sync: {3}, Oldest RetentionPolicy date time: {4}",
                                           uss.PrimarySmtpEmailAddress, folders.Count, MaxItemsChangesReturnedFromExchange, MaxSyncItemsPerFolder, uss.OldestRetention.ToString(DATE_TIME_STRING_FORMAT, CultureInfo.InvariantCulture)));

                // Computed once per user and shared by every folder's payload.
                var directoryPath = _folderSyncMetadata.GetUserPayloadDropDirectory(uss.UserId);
                // Enumerating a ConcurrentDictionary does not throw when
                // HandleFolderItemsSyncException removes the current folder from uss.Folders
                // during the loop.
                foreach (KeyValuePair<string, FolderSyncState> folderSyncInfo in uss.Folders)
                {
                    _ct.ThrowIfCancellationRequested();
                    PerformFolderItemsSync(service, folderSyncInfo, uss, directoryPath, ufss);
                }
            }
            else
            {
                _logger.Info("For user: " + uss.ToString() + ", there are no folders that are enabled for FolderItems sync");
            }
        }

        /// <summary>
        /// SyncFolderItems is called with IdOnly, so these five properties are what the later bind
        /// fetches for each created item: subject, both dates and the two MAPI properties.
        /// </summary>
        private void AddBindToItemsProps()
        {
            _bindToItemsProps.Add(ItemSchema.Subject);
            _bindToItemsProps.Add(ItemSchema.DateTimeReceived);
            _bindToItemsProps.Add(ItemSchema.DateTimeSent);
            _bindToItemsProps.Add(_prInternetMessageIdProp);
            _bindToItemsProps.Add(_prEntryIdProp);
        }

        /// <summary>
        /// Processes one folder. It pulls batches, collects their changes into one payload, stores
        /// the payload, and adds the folder's stats to ufss only when the run ends with nothing to
        /// store or with a successful store.
        /// </summary>
        private void PerformFolderItemsSync(ExchangeService service, KeyValuePair<string, FolderSyncState> folderSyncInfo,
                                            UserSyncState uss, string userPayloadDirectory, UserFolderSyncStats ufss)
        {

            string folderId = folderSyncInfo.Key;

            FolderSyncState fss = folderSyncInfo.Value;
            // These snapshots hold the state from before this folder's run. Every failure path
            // restores them, so the next sync replays all batches fetched in this run.
            string previousSyncState = fss.SyncState;
            string previousLastSyncDateTime = fss.LastSyncDateTime;

            // Prefix used in every log line for this folder, so batch, bind and error messages can
            // be tied to the folder.
            string folderInfo = String.Format("For user: {0} with folder display name: {1}, folder path: {2} and last Exchange folder items sync (in UTC): {3}",
                                              uss.PrimarySmtpEmailAddress, fss.DisplayName, fss.FolderPath, (String.IsNullOrEmpty(fss.LastSyncDateTime) ? "[not available]" : fss.LastSyncDateTime));

            // Create new stopwatch
            Stopwatch stopwatch = new Stopwatch();

            // Begin timing
            stopwatch.Start();

            try
            {
                _logger.Info(folderInfo + ", going to start folder items sync.");

                FolderItemsSyncChange folderItemsChange = null;
                FolderItemsSyncStats folderItemsSyncStats = new FolderItemsSyncStats() { FolderDisplayName = fss.DisplayName, FolderPath = fss.FolderPath };

                // A single payload collects the entries from all batches of this folder.
                FolderItemsSyncPayload folderItemsPayload = CreateNewPayload(uss, userPayloadDirectory);

                // continue syncing folder items in this folder until no more changes are available
                bool moreChangesAvailable = true;
                while (moreChangesAvailable)
                {
                    _ct.ThrowIfCancellationRequested();

                    // A fresh change object is built per batch from fss.SyncState. That state is
                    // updated at the end of the previous iteration, so each batch resumes where
                    // the last one ended. FullSync is true only when the state is null or empty.
                    folderItemsChange = this.CreateNewFolderItemsSyncChange(fss);

                    // Wraps the Begin/End pair in a Task. Arguments: no callback or state, IdOnly
                    // properties (details are fetched by the later bind), no ignored item ids, the
                    // batch size, normal items only, and the resume state.
                    var asyncResult = Task<ChangeCollection<ItemChange>>.Factory.FromAsync(
                                                service.BeginSyncFolderItems(null, null, folderId,
                                                                             PropertySet.IdOnly,
                                                                             null,
                                                                             MaxItemsChangesReturnedFromExchange,
                                                                             SyncFolderItemsScope.NormalItems,
                                                                             folderItemsChange.SyncState), service.EndSyncFolderItems);

                    _ct.ThrowIfCancellationRequested();

                    _logger.Debug(folderInfo + ", asynchronously waiting for SyncFolderItems to complete");
                    // Result blocks until the call finishes. An EWS error surfaces as an
                    // AggregateException, which is why HandleFolderItemsSyncException inspects
                    // InnerException.
                    var changes = asyncResult.Result;

                    this.ProcessFolderItemsChanges(service, changes, folderItemsChange, folderItemsSyncStats, uss.OldestRetention, folderInfo);

                    // Example with the defaults: ten full batches of 200 changes each bring the
                    // total to 2000. The loop then stops even if Exchange has more to return.
                    if (folderItemsSyncStats.TotalChangesInPayload >= MaxSyncItemsPerFolder)
                    {
                        _logger.Info(folderInfo + ", number of item changes has exceeded or equal the MaxSyncItemsPerFolder. The client will stop the folder items sync for now. The rest of the changes will be processed on the next sync.");
                        moreChangesAvailable = false;
                    }
                    else
                    {
                        moreChangesAvailable = changes.MoreChangesAvailable;
                    }

                    // Records Exchange's flag even when the cap ended the loop, so the stats show
                    // that changes remain.
                    folderItemsSyncStats.MoreChangesAvailable = changes.MoreChangesAvailable;
                    // Taken from local time, and the format's zzz adds the offset. The same string
                    // goes into the folder state and into the batch entry.
                    string dateTimeSyncSuccessful = System.DateTime.Now.ToString(DATE_TIME_STRING_FORMAT, CultureInfo.InvariantCulture);

                    // update the new sync state
                    fss.SyncState = changes.SyncState;
                    // Advanced per batch in memory only. The catch blocks and the failed-store
                    // branch undo it.
                    fss.LastSyncDateTime = dateTimeSyncSuccessful;

                    // The batch entry carries the state at its end, so the payload records where
                    // each batch stopped.
                    folderItemsChange.SyncState = changes.SyncState;
                    folderItemsChange.SyncDateTime = dateTimeSyncSuccessful;
                    folderItemsChange.MoreChangesAvailable = changes.MoreChangesAvailable;

                    // If there is at least one change (add, update or delete) then we'll drop the payload to the appropriate location.
                    if (folderItemsChange.ItemChangeList.Count > 0)
                    {
                        folderItemsPayload.AddFolderItemsChanges(folderItemsChange);
                    }

                }

                // When no batch produced entries, nothing is written. The advanced sync state is
                // still kept, so those changes are not fetched again.
                if (folderItemsPayload.FolderChangeList.Count <= 0)
                {
                    _logger.Info(folderInfo + ", completed the folder item syncs. There are no folder item changes since the last sync. Folder item change stats: " + folderItemsSyncStats.GetFullStats());
                    ufss.AddFolder(folderItemsSyncStats);
                }
                else
                {
                    // If StoreToDisk returns false, the state goes back to its pre-folder values
                    // and the stats are not added. The whole run of batches is requested again on
                    // the next sync.
                    if (folderItemsPayload.StoreToDisk(folderInfo))
                    {
                        _logger.Info(folderInfo + ", completed the folder item syncs. Folder item change stats: " + folderItemsSyncStats.GetFullStats());
                        ufss.AddFolder(folderItemsSyncStats);
                    }
                    else
                    {
                        _logger.Error(folderInfo + ", completed the folder item syncs. However, the folder payload is not stored on disk. Folder item change stats: " + folderItemsSyncStats.GetFullStats());
                        fss.SyncState = previousSyncState;
                        fss.LastSyncDateTime = previousLastSyncDateTime;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Restores the state before rethrowing, so a cancelled folder leaves no partially
                // advanced state and SyncUser stops.
                fss.SyncState = previousSyncState;
                fss.LastSyncDateTime = previousLastSyncDateTime;
                throw;
            }
            catch (Exception ex)
            {
                // The state is restored first, then the error is classified.
                // HandleFolderItemsSyncException may override it with a reset or remove the
                // folder. The exception is not rethrown, so the next folder still runs.
                fss.SyncState = previousSyncState;
                fss.LastSyncDateTime = previousLastSyncDateTime;
                this.HandleFolderItemsSyncException(ex, fss, uss, folderInfo, folderId);
            }
            finally
            {
                // Stop timing
                stopwatch.Stop();
                TimeSpan ts = stopwatch.Elapsed;
                // Example: an Elapsed of 1 min 5.237 s prints as 00:01:05.23, since milliseconds
                // are divided by 10. The days part is not printed.
                String elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
                stopwatch.Reset();
                _logger.Info(folderInfo + ", RunTime: " + elapsedTime);
            }
        }

        /// <summary>
        /// Only a ServiceResponseException found as the InnerException is examined, which matches
        /// the AggregateException raised by Task.Result. Any other exception is logged only.
        /// </summary>
        private void HandleFolderItemsSyncException(Exception ex, FolderSyncState fss, UserSyncState uss, string folderInfo, string folderId)
        {
            string exceptionMessage = folderInfo + ", failed to perform FolderItem sync.";
            if (ex.InnerException != null && (ex.InnerException is ServiceResponseException))
            {
                ServiceResponseException sre = (ServiceResponseException)ex.InnerException;
                if (sre.ErrorCode == ServiceError.ErrorInvalidSyncStateData)
                {
                    // the sync is invalid, so we need to reset the sync to null so that when we sync next time, for this folder, 
                    // a full sync will be performed and folder items that were sync from previous syncs WILL be re-sync'ed to the user's datacenter
                    fss.SyncState = null;
                    // A null or empty state makes the next CreateNewFolderItemsSyncChange mark the
                    // batch as FullSync and start from the beginning.
                    fss.LastSyncDateTime = String.Empty;
                    _logger.Warn(folderInfo + ", due to ErrorInvalidSyncStateData exception from Exchange when syncing this folder, the folder sync state was being reset.");
                }
                else if (sre.ErrorCode == ServiceError.ErrorSyncFolderNotFound)
                {
                    // the folder can no longer be found in Exchange.
                    // one possible issue is that the folder has been moved to another location, deleted or renamed.

                    // remove the folder from the list of folders to sync since this folder can no longer be found in Exchange.
                    // we'll have to pick up this folder next time when we perform folder discovery.
                    FolderSyncState tmpFss = null;
                    // TryRemove returns false when the key is already absent, so a missing entry
                    // is only logged as a warning.
                    if (uss.Folders.TryRemove(folderId, out tmpFss))
                    {
                        _logger.Info(folderInfo + ", we received ErrorSyncFolderNotFound from Exchange while performing folder items sync on this folder. " +
                                                  "This means that this folder can no longer be found in Exchange. It has now been removed from our list.");
                    }
                    else
                    {
                        _logger.Warn(folderInfo + ", we received ErrorSyncFolderNotFound from Exchange while performing folder items sync on this folder. " +
                                                  "This means that this folder can no longer be found in Exchange. However, this folder can't be removed from our list.");
                    }
                }
                else
                {
                    // Other EWS error codes are logged with their code. The state restored by the
                    // caller stays, so the same batch is retried next sync.
                    exceptionMessage += ". ServiceResponseException Error message: " + sre.Message + ", ErrorCode: " + sre.ErrorCode.ToString();
                    _logger.Error(exceptionMessage, ex);
                }
            }
            else
            {
                _logger.Error(exceptionMessage, ex);
            }
        }

        /// <summary>
        /// Builds an empty payload tagged with the working directory, customer, user id and SMTP
        /// address. Entries are added later, one folder batch at a time.
        /// </summary>
        private FolderItemsSyncPayload CreateNewPayload(UserSyncState uss, string userPayloadDirectory)
        {
            FolderItemsSyncPayload payload = new FolderItemsSyncPayload();
            payload.WorkingDirectory = userPayloadDirectory;
            payload.CustomerId = this.CustomerId;
            payload.UserId = uss.UserId;
            payload.PrimarySmtpEmailAddress = uss.PrimarySmtpEmailAddress;
            return payload;
        }

        /// <summary>
        /// Entry for one batch. It starts with the state the batch resumes from, and
        /// PerformFolderItemsSync overwrites it with the state returned by Exchange.
        /// </summary>
        private FolderItemsSyncChange CreateNewFolderItemsSyncChange(FolderSyncState syncState)
        {

            FolderItemsSyncChange change = new FolderItemsSyncChange()
            {
                FullSync = String.IsNullOrEmpty(syncState.SyncState) ? true : false,
                DisplayName = syncState.DisplayName,
                FolderId = syncState.FolderId,
                SyncState = syncState.SyncState
            };
            return change;
        }


        /// <summary>
        /// An empty batch returns at once. Otherwise, deletes are recorded immediately and creates
        /// are gathered first, so they can all be enriched in one bind call.
        /// </summary>
        private void ProcessFolderItemsChanges(ExchangeService service, ChangeCollection<ItemChange> changes, FolderItemsSyncChange telleraSyncItems, FolderItemsSyncStats stats, DateTime oldestRetentionPolicy, string folderInfo)
        {
            if (changes.Count <= 0)
            {
                return;
            }

            Dictionary<ItemId, ItemChange> createItems = ProcessItemsChanges(changes, telleraSyncItems, stats);
            ProcessCreateItems(service, createItems, telleraSyncItems, stats, oldestRetentionPolicy, folderInfo);
        }

        /// <summary>
        /// Splits a batch by change type. Deletes become entries carrying only the item id, updates
        /// are only counted, and creates are returned keyed by ItemId for binding. A duplicate
        /// ItemId in one batch makes Add throw, which fails the whole folder through the catch in
        /// PerformFolderItemsSync.
        /// </summary>
        private Dictionary<ItemId, ItemChange> ProcessItemsChanges(ChangeCollection<ItemChange> changes, FolderItemsSyncChange telleraSyncItems, FolderItemsSyncStats stats)
        {
            Dictionary<ItemId, ItemChange> createItems = new Dictionary<ItemId, ItemChange>();

            foreach (ItemChange change in changes)
            {
                switch (change.ChangeType)
                {
                    case ChangeType.Create:
                        createItems.Add(change.ItemId, change);
                        break;
                    case ChangeType.Delete:
                        stats.DeleteCount++;
                        telleraSyncItems.ItemChangeList.Add(new FolderItemSyncChange() { ChangeType = change.ChangeType.ToString(), ItemId = change.ItemId.UniqueId });
                        break;
                    case ChangeType.Update:
                        stats.UpdateCount++;
                        break;
                    case ChangeType.ReadFlagChange:
                        // This should never be returned since we're doing a NormalItems sync scope type in the SyncFolderItems call
                        break;
                    default:
                        // Unknown types are logged and skipped without stopping the batch.
                        _logger.Error("Unknown ChangeType: " + change.ChangeType.ToString());
                        break;
                }
            }
            return createItems;
        }

        /// <summary>
        /// Binds all created items of a batch, retries the ones whose responses failed, and records
        /// the items still failing in stats.FailedItems. Successful ones become create entries or
        /// are counted as older than the retention date.
        /// </summary>
        private void ProcessCreateItems(ExchangeService service, Dictionary<ItemId, ItemChange> createItems, FolderItemsSyncChange telleraSyncItems, FolderItemsSyncStats stats, DateTime oldestRetentionPolicy, string folderInfo)
        {
            if (createItems.Count <= 0)
            {
                return;
            }
            // Stats accumulate across batches of the folder, so these snapshots let the closing
            // log report the numbers for this batch alone.
            int createCountBefore = stats.CreateCount;
            int failedItemsCountBefore = stats.FailedItemsCount;
            int olderThanRetentionPolicyCountBefore = stats.OlderThanRetentionPolicyCount;

            // BindToItems is called to get the Subject, DateTimeSent, DateTimeReceived, message id and entry id of the created items
            _logger.Info(folderInfo + ", going to process Create items by calling initial EWS BindToItems for " + createItems.Keys.Count + " item(s)");
            // Every create of the batch is requested at once. Each response is handled by
            // ProcessBindToItemsResult.
            var bindToItemsResult = EWSWrapper.BindToItemsWithRetry(service, createItems.Keys, _bindToItemsProps, MAX_NUM_BIND_TO_ITEMS_ATTEMPTS, folderInfo);

            // the initial list of failed items to process are all the items with an initial empty string message error
            var failedItems = new Dictionary<ItemId, string>();
            // Built from the same key sequence passed to the bind call, so the Nth key lines up
            // with the Nth response. ProcessBindToItemsResult relies on this when a response has
            // no item.
            foreach (ItemId itemIdKey in createItems.Keys.ToList())
            {
                failedItems.Add(itemIdKey, String.Empty);
            }

            Dictionary<ItemId, string> remainingFailedItems = this.ProcessBindToItemsResult(bindToItemsResult, failedItems, createItems, telleraSyncItems, stats, oldestRetentionPolicy, folderInfo);

            // we need to reprocess the failed items. this is an attempt to reduce the number of failed items due to throttling or to transient errors/connection issues
            for (ushort currentAttempt = 1; remainingFailedItems.Count > 0 && currentAttempt <= MAX_NUM_PROCESSING_FAILED_ITEMS_ATTEMPTS; currentAttempt++)
            {
                _logger.Info(folderInfo + ", there are " + remainingFailedItems.Count + " failed item(s) after BindToItems call. This is attempt # " + currentAttempt + 
                             " to reprocess the failed items. Max attempt: " + MAX_NUM_PROCESSING_FAILED_ITEMS_ATTEMPTS);
                // The list from remainingFailedItems.Keys keeps the same order as the dictionary
                // passed next as requestedItems, preserving the position pairing.
                bindToItemsResult = EWSWrapper.BindToItemsWithRetry(service, remainingFailedItems.Keys.ToList(), _bindToItemsProps, MAX_NUM_BIND_TO_ITEMS_ATTEMPTS, folderInfo);
                remainingFailedItems = this.ProcessBindToItemsResult(bindToItemsResult, remainingFailedItems, createItems, telleraSyncItems, stats, oldestRetentionPolicy, folderInfo);
            }

            if (remainingFailedItems.Count > 0)
            {
                foreach (KeyValuePair<ItemId, string> failedItem in remainingFailedItems)
                {
                    // TryAdd ignores an id already recorded. The stored message is the one from
                    // the last unsuccessful response.
                    stats.FailedItems.TryAdd(failedItem.Key != null ? failedItem.Key.UniqueId : string.Empty, new FailedItemInfo { ItemId = failedItem.Key != null ? failedItem.Key.UniqueId : string.Empty, ErrorMessage = failedItem.Value });
                    _logger.Error(failedItem.Value);
                }
            }

            _logger.Info(folderInfo + ", completed getting more information about the Create items. Number of Create item(s): " + (stats.CreateCount - createCountBefore) +
                " . Number of item(s) older than retention policy (DateTime: " + oldestRetentionPolicy.ToString() + ") and will NOT be synced to the datacenter: " + 
                (stats.OlderThanRetentionPolicyCount - olderThanRetentionPolicyCountBefore) + " . Number of item(s) failed receiving successful response and will not be synced to the datacenter: " + 
                (stats.FailedItemsCount - failedItemsCountBefore));
        }

        /// <summary>
        /// Matches bind responses to requests. Success with a known create is processed. Success
        /// with no item, or with an id not in createItems, is recorded as failed at once, without
        /// retry. An unsuccessful response is returned for retry when its id can be found. The loop
        /// counter is the response's position, used to find the requested id when the response
        /// carries none.
        /// </summary>
        private Dictionary<ItemId, string> ProcessBindToItemsResult(
                                    ServiceResponseCollection<GetItemResponse> bindToItemsResult,
                                    Dictionary<ItemId, string> requestedItems,
                                    Dictionary<ItemId, ItemChange> createItems,
                                    FolderItemsSyncChange telleraSyncItems,
                                    FolderItemsSyncStats stats,
                                    DateTime oldestRetentionPolicy,
                                    string folderInfo)
        {
            int counter = 0;
            Dictionary<ItemId, string> remainingFailedItems = new Dictionary<ItemId, string>();
            foreach (GetItemResponse response in bindToItemsResult)
            {
                if (response.Result == ServiceResult.Success)
                {
                    // If the item in the response is null or the item's id is null, then we cannot continue syncing this item 
                    // since we won't be able to perform a metaData filter and pass the item to the people identity service
                    if (response.Item != null && response.Item.Id != null)
                    {
                        ItemChange change = null;
                        if (createItems.TryGetValue(response.Item.Id, out change))
                        {
                            this.ProcessGetItemResponse(response, change, telleraSyncItems, stats, oldestRetentionPolicy, folderInfo);
                        }
                        else
                        {
                            var errMessage = folderInfo + ", unable to get ItemChange for itemId: " + response.Item.Id.UniqueId + " thus unable to process it further";
                            _logger.Error(errMessage);
                            stats.FailedItems.TryAdd(response.Item.Id != null ? response.Item.Id.UniqueId : string.Empty, new FailedItemInfo { ItemId = response.Item.Id, ErrorMessage = errMessage });
                        }
                    }
                    else
                    {

                        // Falls back to the requested key at the same position, or null when there
                        // are more responses than requested ids.
                        ItemId itemId = counter < requestedItems.Count ? requestedItems.Keys.ToList()[counter] : null;
                        var errMessage = folderInfo + ", Item in the GetItemResponse is null, thus not allowing us to process the item. Requested ItemId: " + (itemId != null ? itemId.UniqueId : string.Empty);
                        _logger.Error(errMessage);
                        stats.FailedItems.TryAdd(itemId != null ? itemId.UniqueId : string.Empty, new FailedItemInfo { ItemId = itemId, ErrorMessage = errMessage });
                    }
                }
                else
                {
                    ItemId itemId = null;
                    if (response.Item != null && response.Item.Id != null)
                    {
                        // Unsuccessful responses usually carry no item. In that case the id comes
                        // from the request position.
                        itemId = response.Item.Id; 
                    }
                    else
                    {
                        itemId = (counter < requestedItems.Count ? requestedItems.Keys.ToList()[counter] : null);
                    }

                    string message = string.Format(folderInfo + ", received unsuccessful response in GetItemResponse for item with Exchange Item Id: " 
                                                 + (itemId != null ? itemId.UniqueId : "[null]") + 
                                                   ". This means there is an issue with getting more information about the message in the folder. " + 
                                                   "Error Message = {0}, Error Code = {1}", response.ErrorMessage, response.ErrorCode.ToString());

                    // Only items with a known id can be requested again, so the others are
                    // recorded as failed right away.
                    if (itemId != null)
                    {
                        remainingFailedItems.Add(itemId, message);
                    }
                    else
                    {
                        _logger.Error(message);
                        stats.FailedItems.TryAdd(itemId != null ? itemId.UniqueId : string.Empty, new FailedItemInfo { ItemId = itemId, ErrorMessage = message });
                    }
                }
                counter++;
            }

            return remainingFailedItems;
        }

        /// <summary>
        /// Turns one bound item into a create entry. Non-EmailMessage items return silently and are
        /// counted neither as created nor as failed. A message lacking the MAPI properties is still
        /// added, with an empty message id or entry id.
        /// </summary>
        private void ProcessGetItemResponse(GetItemResponse response, ItemChange change, FolderItemsSyncChange telleraSyncItems, FolderItemsSyncStats stats, DateTime oldestRetentionPolicy, string folderInfo)
        {
            if (!(response.Item is EmailMessage))
            {
                return;
            }

            // since there are no defaults to these and the messages can really not be synced and processed without them, I'm defaulting them to empty strings (instead of null)
            // so that I can somewhat track which item that we were not able to sync to the datacenter
            String messageId = String.Empty;
            String entryId = String.Empty;

            EmailMessage msg = null;
            try
            {
                msg = (EmailMessage)response.Item;
                object prInternetMessageIdObject = null;
                object prEntryIdObject = null;
                if (response.Item.TryGetProperty(_prInternetMessageIdProp, out prInternetMessageIdObject))
                {
                    // The stored message id has its angle brackets removed through StringUtils.
                    messageId = StringUtils.RemoveAngleBrackets(prInternetMessageIdObject.ToString());
                }
                if (response.Item.TryGetProperty(_prEntryIdProp, out prEntryIdObject))
                {
                    // BitConverter.ToString gives hyphenated hex pairs, and removing the hyphens
                    // leaves one string. For example, bytes 0x0A, 0x1B become 0A1B.
                    entryId = BitConverter.ToString((Byte[])prEntryIdObject).Replace("-", String.Empty);
                }

                string sentUtc = String.Empty;
                try
                {
                    DateTime? dtSent = msg.DateTimeSent;
                    // Reading DateTimeSent throws ServiceObjectPropertyException when the property
                    // was not returned. Such a message is recorded as failed and skipped, since
                    // the sent time is required in the entry.
                    sentUtc = msg.DateTimeSent.ToString(DATE_TIME_STRING_FORMAT, CultureInfo.InvariantCulture);
                }
                catch (ServiceObjectPropertyException)
                {
                    string errMessage = string.Format("Unable to retrieve DateTimeSent for the message with message id: {0} and entry id: {1}, this property is required for message matching. The message's metadata will not be synced to the datacenter.", messageId, entryId);
                    _logger.Error(errMessage);
                    stats.FailedItems.TryAdd(response.Item.Id != null ? response.Item.Id.UniqueId : string.Empty, new FailedItemInfo { ItemId = response.Item.Id != null ? response.Item.Id.UniqueId : string.Empty, ErrorMessage = errMessage });
                    return;
                }

                // items older than the oldest retention policy are skipped since they won't be synced to the datacenter.
                try
                {
                    DateTime? dtReceived = msg.DateTimeReceived;
                    // Messages received before the oldest retention date are counted and skipped.
                    // Items at or after the date continue.
                    if (msg.DateTimeReceived < oldestRetentionPolicy)
                    {
                        stats.OlderThanRetentionPolicyCount++;
                        return;
                    }
                }
                catch (ServiceObjectPropertyException)
                {
                    // When the received time is missing, the sent time, already known to be
                    // readable, decides the retention check instead.
                    if (msg.DateTimeSent < oldestRetentionPolicy)
                    {
                        stats.OlderThanRetentionPolicyCount++;
                        return;
                    }
                }

                // CreateCount is incremented only here, after the entry has been added to the
                // batch.
                telleraSyncItems.ItemChangeList.Add(new FolderItemSyncChange()
                {
                    ChangeType = change.ChangeType.ToString(),
                    ItemId = change.ItemId.UniqueId,
                    EntryId = entryId,
                    SentDateTime = sentUtc,
                    MessageId = messageId,
                });
                stats.CreateCount++;
            }
            catch (Exception ex)
            {
                // just in case the MessageId or EntryId is empty, we log a placeholder instead
                string messageInfo = string.Empty;
                // msg is non-null once the cast succeeded, so the ids gathered so far can be added
                // to the log. Either way, the item is only logged: it is neither added to the
                // batch nor recorded in FailedItems.
                if (msg != null)
                {
                    messageInfo = messageInfo + " Message Id: " + ((!string.IsNullOrEmpty(messageId)) ? messageId : ("[MessageId is not available]"));
                    messageInfo = messageInfo + ", Entry Id: " + ((!string.IsNullOrEmpty(entryId)) ? entryId : ("[EntryId is not available]"));
                }
                _logger.Error(folderInfo + ", there is an issue with getting information about an item(message)." + messageInfo, ex);
            }
        }
    }
}
