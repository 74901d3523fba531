// Part of the EWS Managed API stand-in (see MailStore.cs): SyncFolderHierarchy and SyncFolderItems.
// A sync state is the list of what the client has been told of (folder entry id with its name and
// parent, or item id with its last change), base64-encoded; the next call answers the difference
// between it and the store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using ExchangeStandIn;

namespace Microsoft.Exchange.WebServices.Data
{
    public partial class ExchangeService
    {
        public IAsyncResult BeginSyncFolderHierarchy(AsyncCallback callback, object state, FolderId syncFolderId, PropertySet propertySet, string syncState)
        {
            return Complete(callback, state, () => SyncFolderHierarchy(syncFolderId, propertySet, syncState));
        }

        public ChangeCollection<FolderChange> EndSyncFolderHierarchy(IAsyncResult asyncResult) { return ((SyncCall<ChangeCollection<FolderChange>>)asyncResult).End(); }

        public ChangeCollection<FolderChange> SyncFolderHierarchy(FolderId syncFolderId, PropertySet propertySet, string syncState)
        {
            var known = ReadState(syncState);
            var now = Resolve(syncFolderId ?? new FolderId(WellKnownFolderName.MsgFolderRoot)).Descendants()
                .ToDictionary(f => Convert.ToBase64String(f.EntryId), f => f.DisplayName + "|" + MailStore.Hex(f.Parent.EntryId));
            var changes = new ChangeCollection<FolderChange>();
            foreach (var folder in Resolve(syncFolderId ?? new FolderId(WellKnownFolderName.MsgFolderRoot)).Descendants())
            {
                string id = Convert.ToBase64String(folder.EntryId);
                string was;
                if (!known.TryGetValue(id, out was) || was != now[id])
                    changes.Add(new FolderChange(was == null ? ChangeType.Create : ChangeType.Update, new FolderId(id), Folder.FromStore(this, folder, propertySet)));
            }
            foreach (var gone in known.Keys.Where(k => !now.ContainsKey(k)))
                changes.Add(new FolderChange(ChangeType.Delete, new FolderId(gone), null));
            changes.SyncState = WriteState(now);
            return changes;
        }

        public IAsyncResult BeginSyncFolderItems(AsyncCallback callback, object state, FolderId syncFolderId, PropertySet propertySet,
            IEnumerable<ItemId> ignoredItemIds, int maxChangesReturned, SyncFolderItemsScope syncScope, string syncState)
        {
            return Complete(callback, state, () => SyncFolderItems(syncFolderId, propertySet, ignoredItemIds, maxChangesReturned, syncScope, syncState));
        }

        public ChangeCollection<ItemChange> EndSyncFolderItems(IAsyncResult asyncResult) { return ((SyncCall<ChangeCollection<ItemChange>>)asyncResult).End(); }

        public ChangeCollection<ItemChange> SyncFolderItems(FolderId syncFolderId, PropertySet propertySet, IEnumerable<ItemId> ignoredItemIds,
            int maxChangesReturned, SyncFolderItemsScope syncScope, string syncState)
        {
            StoreFolder folder;
            try { folder = Resolve(syncFolderId); }
            catch (ServiceResponseException) { throw new ServiceResponseException(ServiceError.ErrorSyncFolderNotFound, "The specified folder could not be found in the store."); }
            var known = ReadState(syncState);
            var items = folder.Items().Where(i => syncScope == SyncFolderItemsScope.NormalAndAssociatedItems || !((bool?)i.Get("IsAssociated") ?? false)).ToList();
            var now = items.ToDictionary(i => i.Id, i => (string)i.Get(Tags.LastModificationTime) ?? "");
            var changes = new ChangeCollection<ItemChange>();
            foreach (var item in items)
            {
                string was;
                if (!known.TryGetValue(item.Id, out was) || was != now[item.Id])
                    changes.Add(new ItemChange(was == null ? ChangeType.Create : ChangeType.Update, new ItemId(item.Id), Item.FromStore(this, item, propertySet)));
            }
            foreach (var gone in known.Keys.Where(k => !now.ContainsKey(k)))
                changes.Add(new ItemChange(ChangeType.Delete, new ItemId(gone), null));
            // At most maxChangesReturned changes; the state moves on by those only.
            var told = changes.Take(maxChangesReturned).ToList();
            foreach (var change in told)
            {
                if (change.ChangeType == ChangeType.Delete) known.Remove(change.ItemId.UniqueId);
                else known[change.ItemId.UniqueId] = now[change.ItemId.UniqueId];
            }
            var page = new ChangeCollection<ItemChange> { MoreChangesAvailable = told.Count < changes.Count, SyncState = WriteState(known) };
            foreach (var change in told) page.Add(change);
            return page;
        }

        private static Dictionary<string, string> ReadState(string syncState)
        {
            var state = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(syncState)) return state;
            try
            {
                foreach (var line in Encoding.UTF8.GetString(Convert.FromBase64String(syncState)).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    state[line.Split('\t')[0]] = line.Split('\t')[1];
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                throw new ServiceResponseException(ServiceError.ErrorInvalidSyncStateData, "Synchronization state data is corrupt or otherwise invalid.");
            }
            return state;
        }

        private static string WriteState(Dictionary<string, string> state)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Concat(state.Select(p => p.Key + "\t" + p.Value + "\n"))));
        }

        private static IAsyncResult Complete<T>(AsyncCallback callback, object state, Func<T> call)
        {
            var result = new SyncCall<T>(state);
            try { result.Result = call(); }
            catch (Exception e) { result.Error = e; }
            if (callback != null) callback(result);
            return result;
        }

        /// <summary>A call answered at once: End returns its result or throws its error.</summary>
        private class SyncCall<T> : IAsyncResult
        {
            public SyncCall(object state) { AsyncState = state; }
            public T Result;
            public Exception Error;
            public T End() { if (Error != null) throw Error; return Result; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public class ChangeCollection<TChange> : IEnumerable<TChange>
    {
        private readonly List<TChange> _changes = new List<TChange>();
        internal void Add(TChange change) { _changes.Add(change); }
        public int Count { get { return _changes.Count; } }
        public TChange this[int index] { get { return _changes[index]; } }
        public bool MoreChangesAvailable { get; internal set; }
        public string SyncState { get; internal set; }
        public IEnumerator<TChange> GetEnumerator() { return _changes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class FolderChange
    {
        internal FolderChange(ChangeType changeType, FolderId folderId, Folder folder) { ChangeType = changeType; FolderId = folderId; Folder = folder; }
        public ChangeType ChangeType { get; private set; }
        public FolderId FolderId { get; private set; }
        public Folder Folder { get; private set; }
    }

    public class ItemChange
    {
        internal ItemChange(ChangeType changeType, ItemId itemId, Item item) { ChangeType = changeType; ItemId = itemId; Item = item; }
        public ChangeType ChangeType { get; private set; }
        public ItemId ItemId { get; private set; }
        public Item Item { get; private set; }
    }
}
