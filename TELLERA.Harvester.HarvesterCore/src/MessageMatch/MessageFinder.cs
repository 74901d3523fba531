using System;
using System.Collections.Generic;

using TELLERA.Components;
using TELLERA.Components.Valdera;
using TELLERA.Components.WebServices;
using TELLERA.Datacenter.Legacy.MessageService;
using TELLERA.Harvester.HarvesterCore.Database;
using TELLERA.Harvester.HarvesterCore.Settings;
using log4net;
using System.IO;


namespace TELLERA.Harvester.HarvesterCore.MessageMatch
{
    /// <summary>
    /// Purpose of this class is to match messages at the data center
    /// from our local image files so we know where to put them.
    /// </summary>
    /// <example>
    /// // database will create a new database if there is none there
    /// // so use it.
    /// using(MessageCacheRecordset mrset = new MessageCacheRecordset(database))
    /// {
    ///    // do things with the message cache
    /// }
    ///
    /// // release resources for local message cache database.
    /// database.Dispose();
    ///
    /// // this will still retrieve from local database and prime the 
    /// // local cache for future use.
    /// using(MessageCacheRecordset mrset = new MessageCacheRecordset())
    /// {
    ///    // do messages cache things
    /// }
    ///
    /// </example>
    public class MessageFinder : IDisposable
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(MessageFinder));

        /// <summary>
        /// normal constructor
        /// </summary>
        /// <param name="context"></param>
        /// <param name="vbKey"></param>
        public MessageFinder(ComponentContext context, string vbKey)
        {
            MsgComponent = new MessageComponent(context.registrationComponent, vbKey);
        }

        /// <summary>
        /// Every call to the data center goes through this component, which is created once per
        /// finder.
        /// </summary>
        public IMessageComponent MsgComponent { get; private set; }

        /// <summary>
        /// new interface based on how we are doing it everywhere new
        /// </summary>
        /// <param name="messageUniqueIDs"></param>
        /// <returns></returns>
        public IList<MessageImportStatus> FindStatusByUniqueIDs(IList<string> messageUniqueIDs)
        {
            // Null or empty input returns null. If an exception is thrown after the list is built,
            // the partly filled list is returned and the error is only logged.
            IList<MessageImportStatus> result = null;
            if (messageUniqueIDs != null && messageUniqueIDs.Count > 0)
            {
                try
                {
                    // serial request returns empty results when not found
                    result = new List<MessageImportStatus>(messageUniqueIDs.Count);
                    // set initial errors
                    for (int zi = 0; zi < messageUniqueIDs.Count; zi++)
                    {
                        result.Add(MessageImportStatus.NotFound);
                    }

                    // pool over these a request at a time which will spare us for
                    // smaller expected sets.
                    Dictionary<string, MessageImportStatus> reportMap = new Dictionary<string, MessageImportStatus>(messageUniqueIDs.Count);
                    using (MessageCacheRecordset mrset = new MessageCacheRecordset(MessageCacheDatabaseInstancer.Instance.Database))
                    {
                        // cast our expected results
                        ICollection<MessageCacheData> cached = mrset.GetMessageCacheItems(messageUniqueIDs);

                        if (cached != null)
                        {
                            foreach (MessageCacheData item in cached)
                            {
                                MessageImportStatus reportGet = MessageImportStatus.NotFound;
                                if (item != null)
                                {
                                    try
                                    {
                                        // If reading ImportStatus throws InvalidCastException, the
                                        // entry is still mapped, as NotFound.
                                        reportGet = item.ImportStatus;
                                    }
                                    catch (InvalidCastException ex)
                                    {
                                        logger.Error("FindStatusByUniqueIDs encountered Error casting data read from local MessageCache database", ex);
                                    }
                                    // The map is keyed by MessageID, so when the cache returns the
                                    // same id twice, the later entry wins.
                                    reportMap[item.MessageID] = reportGet;
                                }
                            }
                        }
                    }

                    // copy our results to the full list
                    MessageImportStatus report;
                    {
                        int zi = 0;
                        foreach (string uniqueId in messageUniqueIDs)
                        {
                            // A miss keeps the NotFound placed in this slot earlier. Results
                            // follow input order, so duplicate ids each get the same mapped value.
                            if (reportMap.TryGetValue(uniqueId, out report))
                            {
                                result[zi] = report;
                            }
                            zi++;
                        }
                    }
                }
                catch (Exception excp)
                {
                    logger.Error("FindStatusByUniqueIDs encountered Error reading from local MessageCache database", excp);
                }
            }

            return result;
        }

        /// <summary>
        /// gets all the full message match results.
        /// </summary>
        /// <param name="messageUniqueIDs"></param>
        /// <returns></returns>
        public IList<MessageMatchResult> FindMessagesByUniqueIds(IList<string> messageUniqueIDs)
        {
            // Unlike FindStatusByUniqueIDs, null or empty input returns an empty list, not null.
            IList<MessageMatchResult> result = new List<MessageMatchResult>();
            if (messageUniqueIDs != null && messageUniqueIDs.Count > 0)
            {
                int count = messageUniqueIDs.Count;
                // Every unmatched slot shares this one instance, so callers must not modify a
                // returned notFound entry.
                MessageMatchResult notFound = new MessageMatchResult(MessageImportStatus.NotFound, -1, -1);
                try
                {
                    // serial request returns empty results when not found
                    result = new List<MessageMatchResult>(count);
                    // set initial errors
                    for (int zi = 0; zi < count; zi++)
                    {
                        result.Add(notFound);
                    }

                    // pool over these a request at a time which will spare us for
                    // smaller expected sets.
                    Dictionary<string, MessageMatchResult> reportMap = new Dictionary<string, MessageMatchResult>(count);
                    using (MessageCacheRecordset mrset = new MessageCacheRecordset(MessageCacheDatabaseInstancer.Instance.Database))
                    {
                        // cast our expected results
                        ICollection<MessageCacheData> cached = mrset.GetMessageCacheItems(messageUniqueIDs);

                        if (cached != null)
                        {
                            foreach (MessageCacheData item in cached)
                            {
                                MessageMatchResult reportGet = null;
                                if (item != null)
                                {
                                    try
                                    {
                                        reportGet = new MessageMatchResult(item.ImportStatus, item.PartitionID, item.StorageID);
                                    }
                                    catch (InvalidCastException ex)
                                    {
                                        logger.Error("FindStatusByUniqueIDs encountered Error casting data read from local MessageCache database", ex);
                                    }
                                    // When the cast fails, the id is still mapped, but to null.
                                    // Because the key exists, the lookup below copies that null
                                    // into the result instead of notFound.
                                    reportMap[item.MessageID] = reportGet;
                                }
                            }
                        }
                    }

                    // copy our results to the full list
                    MessageMatchResult report;
                    {
                        int zi = 0;
                        foreach (string uniqueId in messageUniqueIDs)
                        {
                            if (reportMap.TryGetValue(uniqueId, out report))
                            {
                                result[zi++] = report;
                            }
                            else
                            {
                                result[zi++] = notFound;
                            }
                        }
                    }
                }
                catch (Exception excp)
                {
                    logger.Error("FindStatusByUniqueIDs encountered Error reading from local MessageCache database", excp);
                }
            }

            return result;
        }

        #region IDisposable
        /// <summary>
        /// There are no resources to release. The flag only makes repeated calls return early,
        /// whether they come from Dispose or the finalizer.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            // Check to see if Dispose has already been called, 
            // provides safty for Dispose to be called multiple 
            // times.
            if (_isDisposed) return;

            _isDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);

            //tell the GC not to run the destructor
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer runs only when Dispose was never called, because Dispose suppresses
        /// finalization.
        /// </summary>
        ~MessageFinder()
        {
            Dispose(false);
        }

        private bool _isDisposed;
        #endregion // IDisposable
        #region updated datacenter interfaces

        /// <summary>
        /// The idea here is to resolve messages using the new LTM
        /// from communication calls that register finished boxes.
        /// </summary>
        /// <param name="constraintsBatch"></param>
        /// <param name="cvbi"></param>
        /// <param name="source"></param>
        /// <param name="storeMatches"></param>
        /// <returns></returns>
        public MessageMatchResponse[] ResolveMessages(IList<MessageMatchConstraints> constraintsBatch, CustomerVaultBoxInformation cvbi, MessageSource source, MessageStoreMatches storeMatches)
        {
            // assemble a constraints array copied from the constraints list
            MessageMatchConstraints[] reqConstraints = new MessageMatchConstraints[constraintsBatch.Count];
            // A null constraintsBatch throws NullReferenceException at Count, before any server
            // call is made.
            constraintsBatch.CopyTo(reqConstraints, 0);

            // get the server to parse our results
            MessageMatchResponse[] response = this.MsgComponent.ResolveMessages(reqConstraints, (int)source, (int)storeMatches);

            // make sure we didn't get back a null response
            if (response == null)
            {
                string msgText = "Null response from server.";
                logger.Error(msgText);

                // signals any saving codes to leave 
                // all the messages in their initial state since we don't know 
                // why we failed.
                throw new DatacenterAccessException(msgText);
            }
            else if (reqConstraints.Length != response.Length)
            {
                string msgText = "Wrong length response from server.";
                logger.Error(msgText);

                // signals any saving codes to leave 
                // all the messages in their initial state since we don't know 
                // why we failed.
                throw new DatacenterAccessException(msgText);
            }

            // following call just re-arranges the responses for DB storage.
            CacheMatchResults(reqConstraints, response);

            // The same array is returned after CacheMatchResults has replaced any null entries
            // with Error responses, so callers see no null elements.
            return response;
        }

        /// <summary>
        /// give the constraints with legacy hash and the response
        /// which is expected to have found all the same messages
        /// this writes them all to a DB for use later.
        /// </summary>
        /// <param name="constraintsBatch">subject is mailserver key</param>
        /// <param name="results">we consider the response key to be hashes</param>
        /// <remarks>this is destructive to the results, it changes the response
        /// to reflect the standard response expected of the newest and greatest routine.
        /// which is StatusErrors since we don't believe the set is reliable. it's possible
        /// to fix i'm sure but that's the way this currently does things.
        /// </remarks>
        private static void CacheMatchResults(MessageMatchConstraints[] constraintsBatch, MessageMatchResponse[] results)
        {
            // write it all to cache
            if (results != null && results.Length > 0)
            {
                Dictionary<string, MessageCacheData> cacheMap = new Dictionary<string, MessageCacheData>(results.Length);
                for (int zi = 0; zi < results.Length; zi++)
                {
                    // A null entry is replaced in the caller's array itself. After this, the
                    // switch below can read every element without a null check.
                    if (results[zi] == null)
                    {
                        // combining 2 error cases into 1.
                        string msg = string.Format(
                            "Null message response from data center being interpreted as an error. Message index {0} Subject: {1}",
                            zi,
                            constraintsBatch[zi].subject
                            );
                        logger.Warn(msg);
                        results[zi] = new MessageMatchResponse();
                        results[zi].MatchStatusSet(MessageImportStatus.Error);
                    }

                    MessageImportStatus status = results[zi].MatchStatusGet();
                    int partitionId = results[zi].partitionID;
                    long storageID = results[zi].storageID;
                    // match on true unless we receive a false indicator.
                    switch (status)
                    {
                        // Only Found and Submitted results are written to the cache. Every other
                        // status is dropped, so those messages stay uncached and will be asked of
                        // the data center again.
                        case MessageImportStatus.Found:
                        case MessageImportStatus.Submitted:
                            // matched message, responsibility of the caller to
                            // verify via hash that it was correct.
                            string mailServerKey = constraintsBatch[zi].mailServerKey;
                            // The cache key is mailServerKey, not the response, and the first
                            // matching result in the batch wins. A null mailServerKey makes
                            // ContainsKey throw ArgumentNullException, which leaves this method
                            // before SaveItems runs.
                            if (!(cacheMap.ContainsKey(mailServerKey)))
                            {
                                logger.Debug("Storing or updating object with message id: " + mailServerKey);
                                MessageCacheData cacheItem = new MessageCacheData()
                                {
                                    MessageID = mailServerKey,
                                    ImportStatus = status,
                                    PartitionID = partitionId,
                                    StorageID = storageID
                                };
                                cacheMap.Add(mailServerKey, cacheItem);
                            }
                            break;
                        case MessageImportStatus.Error:
                        case MessageImportStatus.NotFound:
                        case MessageImportStatus.FoundWithHashMismatch:
                        default:
                            // nothing 2 do.
                            break;
                    }
                }
                // All matches are written in a single recordset call after the loop has finished.
                SaveItems(cacheMap.Values);
            }
        }

        private static void SaveItems(ICollection<MessageCacheData> listMessagesToCache)
        {
            try
            {
                // Null or empty input does nothing. Any exception from the recordset is logged and
                // swallowed, so callers cannot tell whether the save happened.
                if (listMessagesToCache != null && listMessagesToCache.Count > 0)
                {
                    int count = listMessagesToCache.Count;
                    using (MessageCacheRecordset mrset = new MessageCacheRecordset(MessageCacheDatabaseInstancer.Instance.Database))
                    {
                        int countAffected = mrset.SaveItems(listMessagesToCache);

                        // A negative count from the recordset is only not logged; it is not
                        // treated as an error.
                        if (countAffected >= 0)
                        {
                            logger.InfoFormat("tried SaveItems on {0} and succeeded {1}.", count, countAffected);
                        }
                    }
                }
            }
            catch (Exception e)
            {

                logger.Error("MessageFinder.SaveItems encountered errors.", e);
            }
        }

        public static void PurgeSubmitted()
        {
            try
            {
                // The purge runs only when debug configuration allows cache records to be cleared.
                // Failures are logged and not rethrown.
                if (HarvesterDebugConfigLoader.IsAllowedToClearCacheRecords())
                {
                    using (MessageCacheRecordset mrset = new MessageCacheRecordset(MessageCacheDatabaseInstancer.Instance.Database))
                    {
                        int countAffected = mrset.PurgeSubmitted();
                        if (countAffected >= 0)
                        {
                            if (logger.IsDebugEnabled)
                                logger.Debug("Succeeded purgin submitted status in MessageCache");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("PurgeSubmitted failed", e);
            }

        }

        public static void TrimLocalDB()
        {
            try
            {
                // Like PurgeSubmitted, trimming is gated by the same configuration flag, and its
                // exceptions are logged and swallowed.
                if (HarvesterDebugConfigLoader.IsAllowedToClearCacheRecords())
                {
                    using (MessageCacheRecordset mrset = new MessageCacheRecordset(MessageCacheDatabaseInstancer.Instance.Database))
                    {
                        if (mrset.LimitMessageCount())
                        {
                            if (logger.IsDebugEnabled)
                                logger.Debug("Succeeded Triming LocalDB in MessageCache");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("TrimLocalDB failed", e);
            }

        }

        public static void ReduceCacheDatabaseSize()
        {
            try
            {
                logger.Info("ReduceCacheDatabaseSize has been called");
                // PurgeSubmitted and TrimLocalDB check this flag again themselves. The check here
                // keeps the file size from being read when clearing is not allowed.
                if (HarvesterDebugConfigLoader.IsAllowedToClearCacheRecords())
                {
                    logger.Info("ReduceCacheDatabaseSize IsAllowedToClearCacheRecords returned true");

                    Int64 maxSize = HarvesterDatabaseConfigLoader.GetMaxSizeOfCacheDBBeforeCleanup();

                    logger.Info("ReduceCacheDatabaseSize IsAllowedToClearCacheRecords max size:" + maxSize.ToString());

                    // If the database file does not exist, nothing is purged or trimmed.
                    if (File.Exists(MessageCacheDatabaseSettingInstancer.Instance.Setting.DatabaseFullPath))
                    {
                        FileInfo fileInfo = new FileInfo(MessageCacheDatabaseSettingInstancer.Instance.Setting.DatabaseFullPath);
                        // The cleanup runs in two stages, cheapest first. Submitted rows are
                        // purged, then the size is measured again, and the cache is trimmed only
                        // if it is still at or over the limit. For example, with maxSize 100 MB, a
                        // 120 MB file is purged; if it is then 105 MB it is trimmed, and if it is
                        // 90 MB it is left alone. Because the test is >=, a maxSize of 0 sends any
                        // existing file through both stages.
                        if (fileInfo.Length >= maxSize)
                        {
                            logger.Info("ReduceCacheDatabaseSize purging submitted.");
                            PurgeSubmitted();

                            if (File.Exists(MessageCacheDatabaseSettingInstancer.Instance.Setting.DatabaseFullPath))
                            {
                                // A fresh FileInfo is created because a FileInfo object caches its
                                // Length after the first read. Reusing fileInfo would report the
                                // size from before the purge.
                                FileInfo fileInfo2 = new FileInfo(MessageCacheDatabaseSettingInstancer.Instance.Setting.DatabaseFullPath);
                                if (fileInfo2.Length >= maxSize)
                                {
                                    logger.Info("ReduceCacheDatabaseSize Triming.");
                                    TrimLocalDB();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("ReduceCacheDatabaseSize failed", e);
            }
        }
        #endregion // updated datacenter interfaces

    } // end class MessageFinder

} // end namespace TELLERA.Harvester.HarvesterCore.MessageMatch
