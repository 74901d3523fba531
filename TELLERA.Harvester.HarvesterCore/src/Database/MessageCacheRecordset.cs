/*
 * Reads, saves and deletes MessageCacheData rows through NHibernate sessions opened from the
 * MessageCacheDatabase, and trims the MessageCache table with raw SQL on the session's connection.
 * SaveItems first runs GetMessageCacheID, which gathers the message IDs of items lacking a
 * positive MessageCacheID, fetches matching rows through GetMessageCacheItems and copies the IDs
 * found onto the input items before each goes to SaveOrUpdate. Each write opens its own session,
 * and Database.Setting.TransactionProperties.UseTransaction decides whether it runs in a
 * transaction or ends with a Flush. Most public methods catch exceptions, log them and return
 * null, 0, -1 or false instead.
 */
using System;
using System.Data;
using System.Collections.Generic;
using log4net;
using TELLERA.Components;
using TELLERA.Components.Config;
using TELLERA.Harvester.HarvesterCore.MessageMatch;

using NHibernate;
using NHibernate.Cfg;
using NHibernate.Criterion;

namespace TELLERA.Harvester.HarvesterCore.Database
{
    /// <summary>
    /// This class is responsible for Insert, Update, Delete and Select of
    /// Message cache records.
    /// </summary>
    public class MessageCacheRecordset : IDisposable
    {
        /// <summary>
        /// CreateQuery builds the same HQL text for each of these three values.
        /// </summary>
        public enum QueryToUse
        {
            MessageCacheIDMessageID,
            MessageCacheIDMessageIDStatus,
            All
        }
        #region Properties
        private ILog Logger { get; set; }
        private bool Disposed { get; set; }
        /// <summary>
        /// Supplies sessions and settings; Dispose(bool) sets it to null, so no method that reaches
        /// it should be called after disposal.
        /// </summary>
        private MessageCacheDatabase Database { get; set; }
        #endregion

        #region Public Interface
        public MessageCacheRecordset(MessageCacheDatabase database)
        {
            Database = database;
            Logger = LogManager.GetLogger(typeof(MessageCacheRecordset));
        }
        
        /// <summary>
        /// Returns the input collection itself when it is null or empty, when no item lacks an ID,
        /// when the fetch returns null (no rows or an error) or on an exception; otherwise returns
        /// a new list of the same items, with positive IDs from the database copied in. Example:
        /// inputs A and B both with MessageCacheID 0, and only A's row found with ID 7: A gets 7, B
        /// stays 0, and both are returned.
        /// </summary>
        public ICollection<MessageCacheData> GetMessageCacheID(ICollection<MessageCacheData> cacheItems)
        {
            ICollection<MessageCacheData> results = cacheItems;
            try
            {
                if (null != cacheItems && cacheItems.Count > 0)
                {
                    ICollection<string> messageIDs = BuildMessageIDCollection(cacheItems);
                    if (null != messageIDs && messageIDs.Count > 0)
                    {
                        IList<MessageCacheData> fetchedItems = GetMessageCacheItems(messageIDs, QueryToUse.MessageCacheIDMessageID);
                        if (null != fetchedItems)
                        {
                            // Sorting with MessageCacheDataComparer is required because
                            // BinarySearch below only gives correct indexes on a list ordered by
                            // that same comparer.
                            List<MessageCacheData> sortedFetchedResults = new List<MessageCacheData>(fetchedItems);
                            // Sort the array with a custom comparer
                            sortedFetchedResults.Sort(new MessageCacheDataComparer());

                            List<MessageCacheData> verifiedResults = new List<MessageCacheData>(cacheItems.Count);
                            foreach (MessageCacheData cacheItem in cacheItems)
                            {
                                // A negative index means no fetched row compares equal to this
                                // item, so the item falls to the else branch and is kept
                                // unchanged.
                                int index = sortedFetchedResults.BinarySearch(cacheItem, new MessageCacheDataComparer());
                                if (index >= 0 && sortedFetchedResults.Count > index)
                                {
                                    if (null != sortedFetchedResults[index])
                                    {
                                        // A non-positive fetched ID is not copied, but the item is
                                        // still kept.
                                        if (sortedFetchedResults[index].MessageCacheID > 0)
                                        {
                                            cacheItem.MessageCacheID = sortedFetchedResults[index].MessageCacheID;
                                        }
                                        // Add all found cache items
                                        verifiedResults.Add(cacheItem);
                                    }
                                }
                                else
                                {
                                    verifiedResults.Add(cacheItem);
                                }
                            }
                            results = verifiedResults;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("GetMessageCacheID encountered an error", e);
            }
            return results;
        }
        /// <summary>
        /// Collects MessageID of each non-null item whose MessageCacheID is 0 or less, skipping
        /// null items and keeping duplicates; returns null rather than an empty list when nothing
        /// qualifies or the input is null or empty.
        /// </summary>
        public ICollection<string> BuildMessageIDCollection(ICollection<MessageCacheData> cacheItems)
        {
            ICollection<string> results = null;
            if (null != cacheItems && cacheItems.Count > 0)
            {
                List<string> messageIDs = new List<string>(cacheItems.Count);
                foreach (MessageCacheData cacheItem in cacheItems)
                {
                    if (null != cacheItem && 0 >= cacheItem.MessageCacheID)
                    {
                        messageIDs.Add(cacheItem.MessageID);
                    }
                }
                if (messageIDs.Count > 0)
                {
                    results = messageIDs;
                }
            }
            return results;
        }
        /// <summary>
        /// Returns how many items SaveOrUpdate accepted, or 0 when the input is null or empty or
        /// the commit fails, as nothing is saved then. An item that throws is logged and skipped
        /// while the rest still go through.
        /// </summary>
        public int SaveItems(ICollection<MessageCacheData> cacheItems)
        {
            int results = 0;
            try
            {
                // If ID lookup fails, GetMessageCacheID returns the input unchanged, so the items
                // are still saved without copied IDs.
                ICollection<MessageCacheData> itemsToSave = GetMessageCacheID(cacheItems);
                // Null here only comes from a null input; an empty input passes and saves nothing,
                // returning 0.
                if (null != itemsToSave)
                {
                    using (ISession session = Database.OpenSession())
                    {
                        if (Database.Setting.TransactionProperties.UseTransaction)
                        {
                            // The count grows before Commit; if Commit throws, the catch below
                            // resets it to 0.
                            using (ITransaction transaction = session.BeginTransaction())
                            {
                                foreach (MessageCacheData item in itemsToSave)
                                {
                                    if (SaveOrUpdate(session, item))
                                    {
                                        ++results;
                                    }
                                }
                                transaction.Commit();
                            }
                        }
                        else
                        {
                            foreach (MessageCacheData item in itemsToSave)
                            {
                                if (SaveOrUpdate(session, item))
                                {
                                    ++results;
                                }
                            }
                            // Without a transaction, Flush is what writes the pending saves; if it
                            // throws, the result also becomes 0.
                            session.Flush();
                        }
                    }
                }
                else
                {
                    Logger.Warn("SaveItems will not go forward because the we were unable to fetch cache items from database");
                }
            }
            catch (Exception e)
            {
                Logger.Error("SaveItems encountered an error", e);
                results = 0;
            }
            return results;
        }
        /// <summary>
        /// Catches per item so one failing entity does not stop the loop in SaveItems; a false
        /// return just leaves it out of the count.
        /// </summary>
        private bool SaveOrUpdate(ISession session, MessageCacheData cacheItem)
        {
            bool results = false;
            try
            {
                session.SaveOrUpdate(cacheItem);
                results = true;
            }
            catch (Exception e)
            {
                Logger.Error("SaveItems encountered an error", e);
            }
            return results;
        }
        public IList<MessageCacheData> GetMessageCacheItems(ICollection<string> messageIDs)
        {
            return GetMessageCacheItems(messageIDs, QueryToUse.All);
        }
        /// <summary>
        /// Returns null both when no rows match and on an error, so callers cannot tell the two
        /// apart; the session is disposed before the list is returned.
        /// </summary>
        public IList<MessageCacheData> GetMessageCacheItems(ICollection<string> messageIDs, QueryToUse querytype)
        {
            IList<MessageCacheData> results = null;
            try
            {
                using (ISession session = Database.OpenSession())
                {
                    results = ListQueryResults(session, messageIDs, querytype);
                }
            }
            catch (Exception e)
            {
                Logger.Error("GetMessageCacheItems encountered an error", e);
            }
            return results;
        }
        /// <summary>
        /// Binds the message IDs to the named parameter list, which expands into the IN clause; the
        /// entity name comes from the MessageCacheData type name.
        /// </summary>
        private IQuery CreateQuery(ISession session, ICollection<string> messageIDs, QueryToUse querytype)
        {
            string simpleQuery = null;
            IQuery query;
            switch (querytype)
            {
                case QueryToUse.MessageCacheIDMessageID:
                case QueryToUse.MessageCacheIDMessageIDStatus:
                case QueryToUse.All:
                    // A querytype outside the three enum values would leave simpleQuery null when
                    // passed to CreateQuery.
                    simpleQuery = string.Format("from {0} CacheItems where CacheItems.MessageID in (:MessageIDList)", typeof(MessageCacheData).Name);
                    break;
            }
            query = session.CreateQuery(simpleQuery)
                           .SetParameterList("MessageIDList", messageIDs);
            return query;
        }
        private IList<MessageCacheData> ListQueryResults(ISession session, ICollection<string> messageIDs, QueryToUse querytype)
        {
            IList<MessageCacheData> results = null;
            IList<MessageCacheData> queryResults = CreateQuery(session, messageIDs, querytype).List<MessageCacheData>();
            // An empty result is turned into null so that callers only need one check.
            if (null != queryResults && queryResults.Count > 0)
            {
                results = queryResults;
            }
            return results;
        }
        /// <summary>
        /// Deletes cache rows whose ImportStatus equals the status cast to int, bound as a
        /// positional Int32 parameter, and returns the count session.Delete reports, or -1 on any
        /// failure.
        /// </summary>
        public int DeleteItemsByStatus(MessageImportStatus status)
        {
            int results = -1;
            try
            {
                using (ISession session = Database.OpenSession())
                {
                    if (Database.Setting.TransactionProperties.UseTransaction)
                    {
                        using (ITransaction transaction = session.BeginTransaction())
                        {
                            string deleteStatement = string.Format("from {0} CacheItems where CacheItems.ImportStatus = ?",
                                typeof(MessageCacheData).Name);
                            // The count is set before Commit; a failing Commit sends control to
                            // the catch, which sets -1.
                            results = session.Delete(deleteStatement, (int)status, NHibernateUtil.Int32);
                            transaction.Commit();
                        }
                    }
                    else
                    {
                        string deleteStatement = string.Format("from {0} CacheItems where CacheItems.ImportStatus = ?",
                                typeof(MessageCacheData).Name);
                        int deleted = session.Delete(deleteStatement, (int)status, NHibernateUtil.Int32);
                        session.Flush();
                        results = deleted;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("DeleteItemsByStatus", e);
                results = -1;
            }
            return results;
        }
        public int PurgeSubmitted()
        {
            return DeleteItemsByStatus(MessageImportStatus.Submitted);
        }
        /// <summary>
        /// Database.Setting is read here, outside the overload's try block, so a failure reading it
        /// reaches the caller.
        /// </summary>
        public bool LimitMessageCount()
        {
            return LimitMessageCount(Database.Setting.LimitMessageCount);
        }
        /// <summary>
        /// Returns true only when ExecuteLimitCount returns 0 or more, which happens when trimming
        /// was attempted; when the table is already within the limit ExecuteLimitCount returns -1,
        /// so this also returns false. Example: 120 rows with limit 100 deletes 20 and returns
        /// true; 80 rows returns false.
        /// </summary>
        public bool LimitMessageCount(int finalMessageCount)
        {
            bool results = false;
            Logger.Info("MessageCacheRecordset.LimitMessageCount FinalMessageCount:" + finalMessageCount.ToString());
            try
            {
                using (ISession session = Database.OpenSession())
                {
                    if (Database.Setting.TransactionProperties.UseTransaction)
                    {
                        using (ITransaction transaction = session.BeginTransaction())
                        {
                            if (0 <= ExecuteLimitCount(session, finalMessageCount))
                            {
                                results = true;
                            }
                            transaction.Commit();
                        }
                    }
                    else
                    {
                        // No Flush is needed here because the trimming runs as raw commands
                        // directly on the connection.
                        if (0 <= ExecuteLimitCount(session, finalMessageCount))
                        {
                            results = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("LimitMessageCount Failed", e);
                results = false;
            }
            return results;
        }
        /// <summary>
        /// Returns the number of rows deleted, or -1 when no trimming was needed; one command
        /// object is reused for the count and then the delete, each time replacing CommandText.
        /// </summary>
        private int ExecuteLimitCount(ISession session, int limitCount)
        {
            int results = -1;
            // Now get a count of rows
            using (var command = session.Connection.CreateCommand())
            {
                // Enlisting ties the raw command to the session's transaction so the count and
                // delete take part in it when UseTransaction is on.
                session.Transaction.Enlist(command);
                int currentRowCount = GetRowCount(command);
                // A count of 0, which GetRowCount also returns on error, always skips deletion.
                if (0 < currentRowCount && currentRowCount > limitCount)
                {
                    // Example: 150 rows with limit 100 gives 50 rows to delete.
                    int nRowsToDelete = currentRowCount - limitCount;
                    Logger.DebugFormat("MessageCacheData ExecuteLimitCount ExistingMessageCount:{0} limitingMessageCount:{1}", currentRowCount, limitCount);
                    results = DeleteOldestRows(command, nRowsToDelete);
                    Logger.InfoFormat("MessageCacheData ExecuteLimitCount deleted {0} rows", results);
                }
                else
                {
                    Logger.DebugFormat("MessageCacheData ExecuteLimitCount will skip because message count is {0} and limit count is {1}", currentRowCount, limitCount);
                }
            }
            return results;
        }
        
        private int GetRowCount(IDbCommand command)
        {
            int results = 0;
            try
            {
                command.CommandText = "SELECT COUNT(*) FROM MessageCache";
                // The direct cast requires ExecuteScalar to return an Int32, as SQL Server does
                // for COUNT(*).
                results = (int)command.ExecuteScalar();
            }
            catch (Exception x)
            {
                Logger.Error("GetRowCount encountered errors assuming table 'MessageCache' row count is '0'", x);
            }
            return results;
        }
        
        /// <summary>
        /// Deletes the nRowsToDelete rows with the smallest rowstamp values using T-SQL TOP;
        /// returns the affected row count, or 0 on error, which LimitMessageCount still treats as
        /// success.
        /// </summary>
        private int DeleteOldestRows(IDbCommand command, int nRowsToDelete)
        {
            int results = 0;
            try
            {
                command.CommandText = string.Format(@"DELETE FROM MessageCache WHERE MessageCacheID
                                                          IN(SELECT TOP ({0}) MessageCacheID FROM MessageCache ORDER BY rowstamp ASC)", nRowsToDelete);
                results = command.ExecuteNonQuery();
            }
            catch (Exception x)
            {
                Logger.Error("GetRowCount encountered errors assuming table 'MessageCache' row count is '0'", x);
            }
            return results;
        }

        #endregion // Public Interface

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            //Typically, this method is invoked with the disposing parameter set to true.
            //There are two distinct scenarios.

            //1.  The consumer explicitly called Dispose().
            //In this case, the cleanup code in the disposing portion of the body has 
            //access to all managed objects referenced by the current object.

            //2.  The method has been called by the runtime from inside the finalizer, 
            //and you should not reference other objects. Only unmanaged resources can be disposed.
            
            // Take yourself off of Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only drops the Database reference and does not dispose it; the Disposed flag makes
        /// repeat calls, including the one from the finalizer, do nothing.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (Disposed)
                return;

            Database = null; 
            Disposed = true;
        }
        ~MessageCacheRecordset()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal for readability and maintainability.
            Dispose(false);
        }
        #endregion
    }
}
