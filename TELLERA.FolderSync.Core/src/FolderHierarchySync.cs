/*
 * Synchronizes one mailbox's folder hierarchy from Exchange into a payload file and into the
 * user's local folder state. SyncUser first reads the mailbox root id and store entry id. It then
 * pages through SyncFolderHierarchy from the saved sync state until Exchange reports no more
 * changes, and passes each page to ProcessFolderHierarchyChanges. That method drops excluded
 * folders, adds the rest to the payload, decides for each folder whether its items are synced, and
 * updates the user's folder dictionary. The new sync state is kept on the user only when there
 * were no changes or the payload was written to disk.
 */
using TELLERA.Datacenter.Services.FolderSync;
using TELLERA.EWS;
using TELLERA.EWS.Common;
using TELLERA.EWS.FolderSync;
using log4net;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TELLERA.FolderSync.Core
{
    public class FolderHierarchySync
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof (FolderHierarchySync));

        /// <summary>
        /// Only folders of these three classes pass IsExcludedFolder, and of those only IPF.Note
        /// folders are enabled for item sync.
        /// </summary>
        private const string IPF_NOTE = "IPF.Note";

        private const string IPF_APPOINTMENT = "IPF.Appointment";

        private const string IPF_CONTACT = "IPF.Contact";

        /// <summary>
        /// Month-first local time with the UTC offset appended after a literal GMT, so a value ends
        /// in something like "GMT+02:00". It is formatted with the invariant culture, so the layout
        /// does not depend on the machine's locale.
        /// </summary>
        private const string DATE_TIME_STRING_FORMAT = "MM/dd/yyyy HH:mm:ss 'GMT'zzz";

        private readonly FolderSyncMetadata _folderSyncMetadata;

        public int CustomerId { get; private set; }

        /// <summary>
        /// Checked before and after starting each SyncFolderHierarchy round, but not while waiting
        /// for its result.
        /// </summary>
        private CancellationToken _ct;

        /// <summary>
        /// Throws ArgumentNullException for null metadata. The token and customer id are only
        /// stored, and the customer id is passed into every payload this instance creates.
        /// </summary>
        public FolderHierarchySync(FolderSyncMetadata folderSyncMetadata, CancellationToken ct, int customerId)
        {
            if (folderSyncMetadata == null)
            {
                throw new ArgumentNullException("folderSyncMetadata");
            }

            _folderSyncMetadata = folderSyncMetadata;

            _ct = ct;

            CustomerId = customerId;
        }

        /// <summary>
        /// Runs one complete hierarchy sync for a user and updates uss in place. Errors are logged
        /// and rethrown, and the elapsed time is logged in finally whether or not the sync
        /// succeeds.
        /// </summary>
        public void SyncUser(ExchangeService service, UserSyncState uss, UserFolderSyncStats ufss)
        {
            var functionName = "For user: " + uss;
            logger.Info(functionName + ", start synchronizing Folder Hierarchy. " +
                        (string.IsNullOrEmpty(uss.FolderHierarchySyncState)
                            ? "This is full hierarchy folder sync."
                            : "The last Exchange folder hierarchy sync was (in UTC): " + uss.FolderHierarchyLastSyncDateTime));

            var sw = new Stopwatch();
            sw.Start();

            // An empty stored state makes Exchange return the whole hierarchy. This local copy
            // advances page by page, while uss keeps the old value until the end.
            string fhSyncState = uss.FolderHierarchySyncState;
            try
            {
                string userDropDirectory = _folderSyncMetadata.GetUserPayloadDropDirectory(uss.UserId);
                // Must run before the payload is created, because it fills
                // uss.MsgFolderRootFolderId and uss.StoreEntryId, which CreateNew reads.
                SetMsgFolderRootFolderId(service, uss);

                FolderHierarchySyncPayload telleraPayload = FolderHierarchySyncPayload.CreateNew(CustomerId, userDropDirectory,
                    uss.FolderHierarchySyncState, uss.UserId, uss.PrimarySmtpEmailAddress, uss.MsgFolderRootFolderId, uss.StoreEntryId);
                var fhStats = new FolderHierarchySyncStats();
                var folderPropertySet = GetFolderPropertySet();

                bool moreChangesAvailable = true;

                // Get all folders of the mailbox until MoreChangesAvailable is false
                while (moreChangesAvailable)
                {
                    _ct.ThrowIfCancellationRequested();

                    // The Begin call is issued synchronously and FromAsync only wraps the pending
                    // operation. Result below then blocks this thread until Exchange answers.
                    var currChanges =
                        Task.Factory.FromAsync<ChangeCollection<FolderChange>>(
                            service.BeginSyncFolderHierarchy(null, null, new FolderId(WellKnownFolderName.MsgFolderRoot), folderPropertySet, fhSyncState),
                            service.EndSyncFolderHierarchy);
                    _ct.ThrowIfCancellationRequested();
                    logger.Debug(functionName + ", asynchronously waiting for SyncFolderHierarchy task to complete");
                    // Result wraps any failure in an AggregateException, which is why the catch
                    // block looks for the Exchange error in InnerException.
                    var changesCollection = currChanges.Result;

                    // Read before processing, so a page with MoreChangesAvailable false ends the
                    // loop after its own changes are handled.
                    moreChangesAvailable = changesCollection.MoreChangesAvailable;

                    ProcessFolderHierarchyChanges(service, telleraPayload, uss, changesCollection, fhStats);

                    // State and timestamp are copied into the payload after every page, so it ends
                    // up holding the values from the last page. DateTime.Now makes the stamp local
                    // time.
                    fhSyncState = changesCollection.SyncState;
                    telleraPayload.SyncState = fhSyncState;
                    telleraPayload.SyncDateTime = DateTime.Now.ToString(DATE_TIME_STRING_FORMAT, CultureInfo.InvariantCulture);
                }

                string prefix = functionName + ", completed folder hierarchy sync. ";
                // With nothing to ship, the new state is accepted without writing a payload file.
                if (telleraPayload.NumOfFolderChanges <= 0)
                {
                    uss.FolderHierarchySyncState = telleraPayload.SyncState;
                    uss.FolderHierarchyLastSyncDateTime = telleraPayload.SyncDateTime;
                    logger.Info(prefix + "There are no changes to the folder hierarchy since the last sync: " + uss.FolderHierarchyLastSyncDateTime);
                    ufss.FhsStats = fhStats;
                }
                else
                {
                    logger.Debug(prefix + "Going to store folder hierarchy sync payload to disk.");
                    // If the write fails, uss keeps its previous state, so the next call asks
                    // Exchange for the same changes again. ufss.FhsStats is also left unset.
                    if (telleraPayload.StoreToDisk(functionName))
                    {
                        uss.FolderHierarchySyncState = telleraPayload.SyncState;
                        uss.FolderHierarchyLastSyncDateTime = telleraPayload.SyncDateTime;
                        logger.Info(prefix + "Folder hierarchy sync stats: " + fhStats.GetFullStats() + ". Number of folder changes stored in the payload: " + telleraPayload.NumOfFolderChanges);
                        ufss.FhsStats = fhStats;
                    }
                    else
                    {
                        logger.Warn(prefix + "The FolderHierarchy sync state was not saved since it failed to store the folder hierarchy payload to disk.");
                    }
                }
            }
            catch (Exception genEx)
            {
                // Only a ServiceResponseException nested one level deep is inspected. Any other
                // exception goes straight to the rethrow.
                var se = genEx.InnerException as ServiceResponseException;

                if (se != null)
                {
                    logger.Error(functionName + ", received ServiceResponseException exception from Exchange. Error message: " + se.Message + ", ErrorCode: " + se.ErrorCode);

                    if (se.ErrorCode == ServiceError.ErrorInvalidSyncStateData)
                    {
                        // Reset the user sync state and save out....
                        uss.ResetFolderSyncData(uss.SequenceId);
                        // ResetFolderSyncData is given the current SequenceId, and the reset state
                        // is written through the metadata before the exception is rethrown.
                        _folderSyncMetadata.SaveUserSyncState(uss);

                        logger.Warn(functionName +
                                    ", we received ErrorInvalidSyncStateData when performing folder hierarchy sync. This is likely because folder hierarchy sync state is invalid. Folder hierarchy sync state: " +
                                    fhSyncState +
                                    ". User sync state was being reset and saved and a full folder sync will be performed on the next sync run.");
                    }
                }

                // throw; rethrows the original exception with its stack trace, after any reset
                // above.
                throw;
            }
            finally
            {
                sw.Stop();
                var ts = sw.Elapsed;
                // Uses the Hours component rather than total hours, plus hundredths of a second.
                // For example, 1 minute 5.456 seconds becomes "00:01:05.45".
                var elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
                sw.Reset();
                logger.Info(functionName + ". Folder hierarchy sync RunTime: " + elapsedTime);
            }
        }

        /// <summary>
        /// Process the folder change collection which is used to build FolderHierarchySyncPayload which will be able to be shipped to datacenter.
        /// It also updates the local user sync state which will be used to compare against future folder hierarchy changes and build payload.
        /// </summary>
        /// <param name="service">The Exchange web service, used to resolve folder path etc.</param>
        /// <param name="telleraPayload">The Folder hierarchy sync payload</param>
        /// <param name="uss">The user sync state</param>
        /// <param name="changes">The folder change collection which contains the folder hierarchy changes returned from SyncFolderHierarchy operation.</param>
        /// <param name="stats">The folder hierarchy stats</param>
        private void ProcessFolderHierarchyChanges(ExchangeService service, FolderHierarchySyncPayload telleraPayload, UserSyncState uss, ChangeCollection<FolderChange> changes, FolderHierarchySyncStats stats)
        {
            var changeCount = changes.Count;
            // An empty page leaves the payload and uss untouched and skips the exclusion lookups
            // below.
            if (changeCount <= 0)
            {
                logger.Debug("For user: " + uss + ", there are no folder hierarchy changes returned from Exchange");
                return;
            }

            // Both lookups run again for every non-empty page. The first is a set of folder ids to
            // drop entirely. The second maps folder ids to the name stored as WellKnownFolderName
            // for folders kept without item sync.
            ExcludedFolders ef = new ExcludedFolders();
            var excludedWellKnownFolders = ef.GetFoldersToBeExcludedFromFolderSync(service, uss.PrimarySmtpEmailAddress);
            var itemsSyncDisabledWellKnownFolders = ef.GetFoldersToBeExcludedFromFolderItemsSync(service, uss.PrimarySmtpEmailAddress);

            foreach (var change in changes)
            {
                if (IsExcludedFolder(uss, change.Folder, stats, excludedWellKnownFolders))
                {
                    // Found folder we want to exclude from being synced.
                    // To be safe, we will remove the item from our local user sync state just in case it is there.
                    var fId = change.Folder;
                    FolderSyncState tempFolderSyncState;
                    // IsExcludedFolder returned true only for a non-null folder, but Id and
                    // UniqueId are still checked before the lookup. TryGetValue guards the
                    // removal, so untracked folders are left alone.
                    if (fId != null && fId.Id != null && fId.Id.UniqueId != null && uss.Folders.TryGetValue(fId.Id.UniqueId, out tempFolderSyncState))
                    {
                        uss.Folders.TryRemove(fId.Id.UniqueId, out tempFolderSyncState);
                    }
                }
                else
                {
                    var fcs = CreateFolderHierarchySyncChange(uss, change, stats, itemsSyncDisabledWellKnownFolders);
                    telleraPayload.FolderChangeList.Add(fcs);
                    // Only folders enabled for item sync are tracked in the local state, and a
                    // Delete removes the folder from it; the payload still carries every
                    // non-excluded change.
                    if (fcs.EnableFolderItemsSync || change.ChangeType == ChangeType.Delete)
                    {
                        // Deletes get an empty path because the folder no longer exists to
                        // resolve. Every other tracked change resolves its path through
                        // EWSUtils.GetFolderPath with the same service.
                        var folderPath = change.ChangeType == ChangeType.Delete ? string.Empty : EWSUtils.GetFolderPath(service, change.FolderId);
                        SaveFolderChangeToUserSyncState(uss, change, fcs, stats, folderPath);
                    }
                }
            }
        }

        /// <summary>
        /// Create FolderHierarchySyncChange object from a FolderChange object with necessary properties.
        /// </summary>
        private FolderHierarchySyncChange CreateFolderHierarchySyncChange(UserSyncState uss, FolderChange change, FolderHierarchySyncStats stats, Dictionary<string, string> itemsSyncDisabledWellKnownFolders)
        {
            // ChangeType is stored as the enum name, for example "Create" or "Delete".
            var fhc = new FolderHierarchySyncChange()
            {
                ChangeType = change.ChangeType.ToString()
            };

            // Without a loaded Folder, only the id on the change is known, so display name, parent
            // and entry ids stay unset.
            if (change.Folder != null)
            {
                fhc.DisplayName = change.Folder.DisplayName;
                fhc.ParentFolderId = change.Folder.ParentFolderId.UniqueId;
                fhc.FolderId = change.Folder.Id.UniqueId;

                foreach (var prop in change.Folder.ExtendedProperties)
                {
                    if (MapiPropertyTags.PR_ENTRYID == prop.PropertyDefinition.Tag)
                    {
                        // Entry ids become uppercase hex with no separators, so the bytes 0x0A
                        // 0xFF give "0AFF".
                        fhc.EntryId = BitConverter.ToString((byte[])prop.Value).Replace("-", string.Empty);
                    }
                    else if (MapiPropertyTags.PR_PARENT_ENTRYID == prop.PropertyDefinition.Tag)
                    {
                        fhc.ParentEntryId = BitConverter.ToString((byte[])prop.Value).Replace("-", string.Empty);
                    }
                }
            }
            else
            {
                fhc.FolderId = change.FolderId.UniqueId;
            }

            SetEnabledForFolderItemsSync(uss, change, fhc, stats, itemsSyncDisabledWellKnownFolders);
            return fhc;
        }

        /// <summary>
        /// Returns true for folders in the excluded set or with a class other than mail, contacts
        /// or calendar. Only the first case is counted in ExcludedCount.
        /// </summary>
        private bool IsExcludedFolder(UserSyncState uss, Folder folder, FolderHierarchySyncStats stats, HashSet<string> excludedWellKnownFolders)
        {
            if (folder == null)
            {
                // A change without a loaded folder is never excluded, so it still reaches the
                // payload.
                return false;
            }

            // The set is matched on the full FolderId string, not on UniqueId.
            if (excludedWellKnownFolders.Contains(folder.Id.ToString()))
            {
                stats.ExcludedCount++;
                logger.Debug("For user: " + uss + ", folder display name: " + folder.DisplayName + " with folder id: " + folder.Id.UniqueId + " is excluded from being synced since it is excluded folder or a folder under excluded folder");
                return true;
            }

            // The class comparison is whole-string and case-insensitive. "ipf.note" passes, while
            // "IPF.Note.Custom" is excluded, and a folder with no class passes.
            if (folder.FolderClass != null &&
                !folder.FolderClass.Equals(IPF_NOTE, StringComparison.InvariantCultureIgnoreCase) &&
                !folder.FolderClass.Equals(IPF_CONTACT, StringComparison.InvariantCultureIgnoreCase) &&
                !folder.FolderClass.Equals(IPF_APPOINTMENT, StringComparison.InvariantCultureIgnoreCase))
            {
                logger.Debug("For user: " + uss + ", folder display name: " + folder.DisplayName + " with folder id: " +
                             folder.Id.UniqueId + " is excluded from being synced. Folder class: " + folder.FolderClass);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks run in a fixed order. A delete or missing folder gives false, a null class gives
        /// true, then the disabled-folder map is consulted, and finally the folder class.
        /// </summary>
        private void SetEnabledForFolderItemsSync(UserSyncState uss, FolderChange change, FolderHierarchySyncChange fhc, FolderHierarchySyncStats stats, Dictionary<string, string> itemsSyncDisabledFolders)
        {
            if (change.ChangeType == ChangeType.Delete || change.Folder == null)
            {
                fhc.EnableFolderItemsSync = false;
                return;
            }

            if (change.Folder.FolderClass == null)
            {
                // No class counts as enabled, consistent with IsExcludedFolder letting such
                // folders through.
                fhc.EnableFolderItemsSync = true;
                return;
            }

            // Even notes folder which we want to sync items can be one of the excluded well known folders which we don't want to sync folder items.
            if (itemsSyncDisabledFolders.ContainsKey(change.Folder.Id.ToString()))
            {
                stats.NotEnabledForFolderItemsSyncCount++;
                fhc.EnableFolderItemsSync = false;
                fhc.WellKnownFolderName = itemsSyncDisabledFolders[change.Folder.Id.ToString()];
                logger.Debug("For user: " + uss + ", folder display name: " + change.Folder.DisplayName + " with folder id: " + change.Folder.Id.UniqueId + ", Folder items sync will NOT be performed against this well-known folder");
            }
            else if (!change.Folder.FolderClass.Equals(IPF_NOTE, StringComparison.InvariantCultureIgnoreCase))
            {
                logger.Debug("For user: " + uss + ", folder display name: " + change.Folder.DisplayName + " with folder id: " + change.Folder.Id.UniqueId + ", Folder items sync will NOT be performed against this folder. Folder class: " + change.Folder.FolderClass);
                stats.NotEnabledForFolderItemsSyncCount++;

                fhc.EnableFolderItemsSync = false;
                // Only changes that passed IsExcludedFolder arrive here, so a class other than
                // IPF.Note is either contacts or calendar. That class picks the well-known name.
                if (change.Folder.FolderClass.Equals(IPF_CONTACT, StringComparison.InvariantCultureIgnoreCase))
                {
                    fhc.WellKnownFolderName = WellKnownFolderName.Contacts.ToString();
                }
                else if (change.Folder.FolderClass.Equals(IPF_APPOINTMENT, StringComparison.InvariantCultureIgnoreCase))
                {
                    fhc.WellKnownFolderName = WellKnownFolderName.Calendar.ToString();
                }
            }
            else
            {
                fhc.EnableFolderItemsSync = true;
            }
        }

        /// <summary>
        /// Applies one change to uss.Folders, keyed by the change's UniqueId, and counts it in
        /// stats. Change types other than Create, Delete and Update are ignored.
        /// </summary>
        private void SaveFolderChangeToUserSyncState(UserSyncState uss, FolderChange change, FolderHierarchySyncChange fhc, FolderHierarchySyncStats stats, string folderPath)
        {
            var folderId = change.FolderId.UniqueId;
            FolderSyncState fss;

            switch (change.ChangeType)
            {
                case ChangeType.Create:
                    var fc = FolderSyncState.CreateNew(fhc, folderPath);
                    FolderSyncState folderSyncStateInCreate;
                    // A Create for an already tracked id replaces the entry instead of failing.
                    // TryUpdate compares against the value just read, so it does nothing if the
                    // entry changed in between.
                    if (uss.Folders.TryGetValue(folderId, out folderSyncStateInCreate))
                    {
                        uss.Folders.TryUpdate(folderId, fc, folderSyncStateInCreate);
                    }
                    else
                    {
                        uss.Folders.TryAdd(folderId, fc);
                    }
                    stats.CreateCount++;
                    break;
                case ChangeType.Delete:
                    // Removing an untracked id has no effect but is still counted.
                    uss.Folders.TryRemove(folderId, out fss);
                    stats.DeleteCount++;
                    logger.Debug("For user: " + uss + ", received Delete change type for folder id: " + folderId + " and folder path: " + folderPath + ". This folder is removed from our list.");
                    break;
                case ChangeType.Update:
                    FolderSyncState folderSyncStateInUpdate;
                    // An Update for a folder that is not tracked is dropped and not counted, so a
                    // folder enters the state only through a Create.
                    if (uss.Folders.TryGetValue(folderId, out folderSyncStateInUpdate))
                    {
                        var fsu = folderSyncStateInUpdate;
                        fsu.DisplayName = fhc.DisplayName;
                        fsu.FolderId = fhc.FolderId;
                        fsu.FolderPath = folderPath;
                        fsu.ParentFolderId = fhc.ParentFolderId;
                        fsu.EntryId = fhc.EntryId;
                        fsu.ParentEntryId = fhc.ParentEntryId;
                        uss.Folders.TryUpdate(folderId, fsu, folderSyncStateInUpdate);
                        stats.UpdateCount++;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Requests only the fields read later: the class for filtering, ids and display name for
        /// the payload, and both MAPI entry ids. The entry ids come back in ExtendedProperties and
        /// are matched by tag.
        /// </summary>
        private PropertySet GetFolderPropertySet()
        {
            var folderProperty = new PropertySet(BasePropertySet.IdOnly);
            folderProperty.Add(FolderSchema.FolderClass);
            folderProperty.Add(FolderSchema.Id);
            folderProperty.Add(FolderSchema.ParentFolderId);
            folderProperty.Add(FolderSchema.DisplayName);
            folderProperty.Add(new ExtendedPropertyDefinition(MapiPropertyTags.PR_ENTRYID, MapiPropertyType.Binary));
            folderProperty.Add(new ExtendedPropertyDefinition(MapiPropertyTags.PR_PARENT_ENTRYID, MapiPropertyType.Binary));
            return folderProperty;
        }

        /// <summary>
        /// Binds to the mailbox root, asking only for its store entry id, and records the root id
        /// and the hex store entry id on uss. It throws ApplicationException when the bind returns
        /// null or the property is absent, which ends SyncUser before any sync call.
        /// </summary>
        private void SetMsgFolderRootFolderId(ExchangeService service, UserSyncState uss)
        {
            var properties = new PropertySet(BasePropertySet.IdOnly);
            var msgRootStore = new ExtendedPropertyDefinition(MapiPropertyTags.PR_STORE_ENTRYID, MapiPropertyType.Binary);
            properties.Add(msgRootStore);
            var msgFolderRoot = Folder.Bind(service, WellKnownFolderName.MsgFolderRoot, properties);
            if (msgFolderRoot != null)
            {
                uss.MsgFolderRootFolderId = msgFolderRoot.Id.ToString();
                object propertyValue;
                if (msgFolderRoot.TryGetProperty(msgRootStore, out propertyValue))
                {
                    uss.StoreEntryId = BitConverter.ToString((byte[])propertyValue).Replace("-", string.Empty);
                    logger.Debug("For user: " + uss + ", completed querying the PR_STORE_ENTRYID: " + uss.StoreEntryId);
                }
                else
                {
                    throw new ApplicationException("Unable to retrieve the value of PR_STORE_ENTRYID property");
                }
            }
            else
            {
                throw new ApplicationException("Unable to bind to MsgFolderRoot folder to get its FolderId");
            }
        }

    }
}
