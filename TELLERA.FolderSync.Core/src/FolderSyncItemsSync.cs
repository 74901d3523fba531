/*
 * Collects the counts from one user's folder sync and turns them into log text.
 * FolderHierarchySyncStats and FolderItemsSyncStats share create, update and delete counters
 * through FolderSyncStats, and the item stats also keep failed items in a concurrent dictionary
 * keyed by item id. UserFolderSyncStats holds one hierarchy stat and a list of per-folder item
 * stats. It raises its failure and change flags as each folder is added, then builds the summary
 * and failed-item text from them.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using log4net;
using TELLERA.EWS;
using System.Linq;
using System.Collections.Concurrent;
using TELLERA.Datacenter.Services.FolderSync;

namespace TELLERA.FolderSync.Core
{
    public class UserFolderSyncStats
    {
        private readonly List<FolderItemsSyncStats> _foldersStats = new List<FolderItemsSyncStats>();

        public UserFolderSyncStats()
        {
            FhsStats = new FolderHierarchySyncStats();
        }

        public FolderHierarchySyncStats FhsStats { get; set; }

        /// <summary>
        /// Both flags can only turn on, inside AddFolder, using the folder's values at that moment;
        /// changes made to a stat after it is added do not update them.
        /// </summary>
        public bool HasFailedItems { get; private set; }
        public bool HasItemChanges { get; private set; }

        public void AddFolder(FolderItemsSyncStats stat)
        {
            _foldersStats.Add(stat);

            if (stat.FailedItemsCount > 0)
            {
                HasFailedItems = true;
            }

            if (stat.HasChanges)
            {
                HasItemChanges = true;
            }
        }

        /// <summary>
        /// True if any added folder reports that more changes are available; false when no folders
        /// were added.
        /// </summary>
        public bool IsMoreSyncItemChangesAvailable()
        {
            return _foldersStats.Any(folderStat => folderStat.MoreChangesAvailable);
        }

        /// <summary>
        /// Sums the counts across all added folders. The detailed line is used when any create,
        /// update, delete, failed or retention count is non-zero, so a folder with only updates
        /// still shows here even though its HasChanges is false.
        /// </summary>
        public string GetAllFoldersStats()
        {
            // individual count
            int createCount = 0;
            int updateCount = 0;
            int deleteCount = 0;
            int olderThanRetentionPolicyCount = 0;
            int failedItemsCount = 0;
            int numberOfFoldersWithChanges = 0;

            foreach (FolderItemsSyncStats singleFolderStat in _foldersStats)
            {
                // summing up each counts
                createCount = createCount + singleFolderStat.CreateCount;
                updateCount = updateCount + singleFolderStat.UpdateCount;
                deleteCount = deleteCount + singleFolderStat.DeleteCount;
                olderThanRetentionPolicyCount = olderThanRetentionPolicyCount + singleFolderStat.OlderThanRetentionPolicyCount;
                failedItemsCount = failedItemsCount + singleFolderStat.FailedItemsCount;

                if (singleFolderStat.HasChanges)
                {
                    ++numberOfFoldersWithChanges;
                }
            }

            // make the message for output
            return (createCount > 0 || updateCount > 0 || deleteCount > 0 || failedItemsCount > 0 || olderThanRetentionPolicyCount > 0)
                    ?
                    String.Format(
                        "Number of folders processed: {0}, Number of folders with changes: {1}, Create item count: {2}, Update item count: {3}, Delete item count: {4}. Older than retention policy count (NOT synced to datacenter): {5}, Failed items sync count (NOT synced to datacenter): {6}\r\n\tMoreSyncItemChangesAvailable on any of the folders: {7}",
                        _foldersStats.Count, numberOfFoldersWithChanges, createCount, updateCount, deleteCount, olderThanRetentionPolicyCount, failedItemsCount,
                        IsMoreSyncItemChangesAvailable().ToString())
                    : 
                    "There are no changes on all folders that we monitor";
        }

        public string GetUserSyncSummary()
        {
            // Update-only changes do not set HasItemChanges: with 5 updates, no creates, deletes
            // or failures, and no hierarchy changes, the short no-changes text is returned.
            if (!FhsStats.HasChanges && !HasItemChanges)
            {
                return "There are no folder hierarchy nor items changes for the user";
            }

            return "\r\nFolder Sync summary:\r\n\tFolder Hierarchy sync stats: " + FhsStats.GetFullStats()
                + "\r\n\tFolder Items sync stats for all folders: " + GetAllFoldersStats() + "\r\n";
        }

        /// <summary>
        /// Returns an empty string when no folder had failures. Otherwise it starts with ". " and,
        /// for each folder with failures, adds the folder's name, path and count, then one line per
        /// failed item.
        /// </summary>
        public string GetFailedItemsInfo()
        {
            if (!HasFailedItems)
            {
                return string.Empty;
            }

            string failedItemsSummaryForAllFolders = ". Failed Items for all folders summary:";
            foreach (FolderItemsSyncStats singleFolderStat in _foldersStats)
            {
                if (singleFolderStat.FailedItemsCount > 0) // only if there is any items for each folder
                {
                    failedItemsSummaryForAllFolders = failedItemsSummaryForAllFolders +
                                                      "\r\n\tFolder display name: " + singleFolderStat.FolderDisplayName +
                                                      ", folder path: " + singleFolderStat.FolderPath +
                                                      ". Number of failed item(s): " + singleFolderStat.FailedItemsCount;

                    // An error while listing one folder's failed items is written into the text
                    // instead of thrown, and the loop moves on to the next folder.
                    try
                    {
                        failedItemsSummaryForAllFolders = singleFolderStat
                            .FailedItems.Aggregate(failedItemsSummaryForAllFolders,
                                (current, failedItem) => current +
                                                         ("\r\n\t\tExchange Item Id: " +
                                                          (String.IsNullOrEmpty(failedItem.Key)
                                                              ? "[Not available]"
                                                              : failedItem.Key) + ", Error message: " +
                                                          failedItem.Value.ErrorMessage));
                    }
                    catch (Exception e)
                    {
                        failedItemsSummaryForAllFolders = failedItemsSummaryForAllFolders +

                                                          "\r\nError: unable to get more information about the failed items for this folder. Error message: " +
                                                          e.Message + ", InnerException error message: " +
                                                          ((e.InnerException == null) ? "null" : e.InnerException.Message);
                    }
                }
            }

            return failedItemsSummaryForAllFolders;
        }
    }

    /// <summary>
    /// The counters are public fields; each subclass reports them through GetFullStats.
    /// </summary>
    public abstract class FolderSyncStats
    {
        public int CreateCount;
        public int UpdateCount;
        public int DeleteCount;

        public abstract String GetFullStats();
    }

    public class FolderHierarchySyncStats : FolderSyncStats
    {
        public int ExcludedCount;

        public int NotEnabledForFolderItemsSyncCount; // PST folders

        // FolderHierarchySync.SyncUser() must be completed before accessing this public method
        public bool HasChanges
        {
            // Updates count here, unlike in FolderItemsSyncStats.HasChanges.
            get { return CreateCount + UpdateCount + DeleteCount > 0; }
        }

        public override String GetFullStats()
        {
            return HasChanges ? String.Format("Create folder count: {0}, Update folder count: {1}, Delete folder count: {2}, Not enabled for Folder Items sync count: {3}, Excluded folder count: {4}", CreateCount, UpdateCount, DeleteCount, NotEnabledForFolderItemsSyncCount, ExcludedCount) : "There are no changes to the folder hierarchy";
        }
    }

    public class FolderItemsSyncStats : FolderSyncStats
    {
        public String FolderDisplayName;
        public String FolderPath;
        public int OlderThanRetentionPolicyCount;
        public bool MoreChangesAvailable = false;
        public FolderItemsSyncStats()
        {
            FailedItems = new ConcurrentDictionary<string, FailedItemInfo>();
        }

        public ConcurrentDictionary<string /*ExchangeItemId UniqueId*/, FailedItemInfo> FailedItems;

        public int FailedItemsCount
        {
            // Read from FailedItems each time, so it reflects the dictionary at the moment it is
            // read.
            get { return FailedItems.Count; }
        }

        // This will mostly be used in Unit testing
        public int TotalChangesInPayload
        {
            // Counts only creates and deletes; updates are not included.
            get { return CreateCount + DeleteCount; }
        }

        public bool HasChanges
        {
            get
            {
                // Updates are left out but failed items count: 3 updates alone give false, while
                // one failed item alone gives true.
                return CreateCount + DeleteCount + FailedItemsCount > 0;
            }
        }

        public override String GetFullStats()
        {
            return HasChanges ? String.Format("Create item count: {0}, Update item count: {1}, Delete item count: {2}, Older than retention policy count: {3}, Failed items sync count count: {4}, MoreItemChangesAvailable: {5}", CreateCount, UpdateCount, DeleteCount, OlderThanRetentionPolicyCount, FailedItemsCount, MoreChangesAvailable.ToString()) : "There are no changes to the folder items";
        }
    }

    public class FailedItemInfo
    {
        public ItemId ItemId;
        public string ErrorMessage;

        /// <summary>
        /// GetFailedItemsInfo does not call this; it prints the dictionary key and ErrorMessage
        /// instead.
        /// </summary>
        public override string ToString()
        {
            return String.Format("ItemId: {0}, ErrorMessage: {1}", ItemId, ErrorMessage);
        }
    }
}
