// Part of the EWS Managed API stand-in (see MailStore.cs): the service and its calls, answered
// from the mailbox store, for the impersonated user's mailbox.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using ExchangeStandIn;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ConnectingIdType { PrincipalName, SID, SmtpAddress }

    public class ImpersonatedUserId
    {
        public ImpersonatedUserId(ConnectingIdType idType, string id) { IdType = idType; Id = id; }
        public ConnectingIdType IdType { get; set; }
        public string Id { get; set; }
    }

    public class ServiceResponseException : Exception
    {
        public ServiceResponseException(ServiceError errorCode, string message) : base(message) { ErrorCode = errorCode; }
        public ServiceError ErrorCode { get; private set; }
    }

    public class AutodiscoverLocalException : Exception
    {
        public AutodiscoverLocalException(string message) : base(message) { }
    }

    public partial class ExchangeService
    {
        public ExchangeService() : this(ExchangeVersion.Exchange2010_SP2) { }
        public ExchangeService(ExchangeVersion version) { RequestedServerVersion = version; Timeout = 100000; }

        public ExchangeVersion RequestedServerVersion { get; private set; }
        public Uri Url { get; set; }
        public bool UseDefaultCredentials { get; set; }
        public ImpersonatedUserId ImpersonatedUserId { get; set; }
        public int Timeout { get; set; }
        public string UserAgent { get; set; }
        public bool TraceEnabled { get; set; }
        public TraceFlags TraceFlags { get; set; }

        /// <summary>The mailbox this service works on: the impersonated user's.</summary>
        internal StoreFolder Mailbox
        {
            get { return MailStore.OpenMailbox(ImpersonatedUserId == null ? null : ImpersonatedUserId.Id); }
        }

        internal StoreFolder Resolve(FolderId id)
        {
            StoreFolder mailbox = Mailbox;
            StoreFolder folder;
            if (id.FolderName.HasValue)
            {
                switch (id.FolderName.Value)
                {
                    case WellKnownFolderName.Root: return mailbox;
                    case WellKnownFolderName.MsgFolderRoot: folder = mailbox.OpenPath(MailStore.StandardFolders[0][0], false); break;
                    case WellKnownFolderName.SentItems: folder = mailbox.OpenPath(MailStore.StandardFolders[0][0] + "/Sent Items", false); break;
                    case WellKnownFolderName.DeletedItems: folder = mailbox.OpenPath(MailStore.StandardFolders[0][0] + "/Deleted Items", false); break;
                    default: folder = mailbox.OpenPath(MailStore.StandardFolders[0][0] + "/" + id.FolderName.Value, false); break;
                }
            }
            else
                folder = mailbox.FindByEntryId(Convert.FromBase64String(id.UniqueId));
            if (folder == null)
                throw new ServiceResponseException(ServiceError.ErrorFolderNotFound, "The specified folder could not be found in the store.");
            return folder;
        }

        /// <summary>
        /// Autodiscover: a mailbox of the store is served at the store's own EWS address; any
        /// other address is not found.
        /// </summary>
        public void AutodiscoverUrl(string emailAddress) { AutodiscoverUrl(emailAddress, null); }

        public void AutodiscoverUrl(string emailAddress, Func<string, bool> validateRedirectionUrlCallback)
        {
            if (!MailStore.Mailboxes().Contains((emailAddress ?? "").ToLowerInvariant()))
                throw new AutodiscoverLocalException("The Autodiscover service couldn't be located.");
            Url = new Uri(System.IO.Path.Combine(MailStore.Root, "EWS", "Exchange.asmx"));
        }

        public FindItemsResults<Item> FindItems(FolderId parentFolderId, ItemView view) { return FindItems(parentFolderId, null, view); }

        public FindItemsResults<Item> FindItems(FolderId parentFolderId, SearchFilter filter, ItemView view)
        {
            bool associated = view.Traversal == ItemTraversal.Associated;
            IEnumerable<StoreItem> found = Resolve(parentFolderId).Items()
                .Where(i => ((bool?)i.Get("IsAssociated") ?? false) == associated && (filter == null || filter.Matches(i.Value)));
            foreach (var order in view.OrderBy)
            {
                var o = order;
                found = o.Value == SortDirection.Ascending ? found.OrderBy(i => o.Key.Read(i.Value(o.Key.Key))) : found.OrderByDescending(i => o.Key.Read(i.Value(o.Key.Key)));
            }
            var all = found.ToList();
            var page = all.Skip(view.Offset).Take(view.PageSize).Select(i => Item.FromStore(this, i, view.PropertySet)).ToList();
            int next = view.Offset + page.Count;
            return new FindItemsResults<Item>(page, all.Count, next < all.Count ? next : (int?)null);
        }

        public FindFoldersResults FindFolders(FolderId parentFolderId, FolderView view) { return FindFolders(parentFolderId, null, view); }

        public FindFoldersResults FindFolders(FolderId parentFolderId, SearchFilter filter, FolderView view)
        {
            StoreFolder parent = Resolve(parentFolderId);
            var all = (view.Traversal == FolderTraversal.Deep ? parent.Descendants() : parent.Children())
                .Where(f => filter == null || filter.Matches(k => k == Tags.Key(Tags.EntryId) ? Convert.ToBase64String(f.EntryId) : f.Get(k))).ToList();
            var page = all.Skip(view.Offset).Take(view.PageSize).Select(f => Folder.FromStore(this, f, view.PropertySet)).ToList();
            int next = view.Offset + page.Count;
            return new FindFoldersResults(page, all.Count, next < all.Count ? next : (int?)null);
        }

        public ServiceResponseCollection<GetItemResponse> BindToItems(IEnumerable<ItemId> itemIds, PropertySet propertySet)
        {
            var responses = new ServiceResponseCollection<GetItemResponse>();
            foreach (var id in itemIds)
            {
                StoreItem stored = Mailbox.FindItem(id.UniqueId);
                responses.Add(stored == null
                    ? new GetItemResponse(null) { Result = ServiceResult.Error, ErrorCode = ServiceError.ErrorItemNotFound, ErrorMessage = "The specified object was not found in the store." }
                    : new GetItemResponse(Item.FromStore(this, stored, propertySet)));
            }
            return responses;
        }

        /// <summary>Entry ids and EWS ids are the same bytes here: only their spelling changes.</summary>
        public AlternateIdBase ConvertId(AlternateIdBase id, IdFormat destinationFormat)
        {
            var source = (AlternateId)id;
            byte[] bytes = source.Format == IdFormat.HexEntryId ? Enumerable.Range(0, source.UniqueId.Length / 2).Select(i => Convert.ToByte(source.UniqueId.Substring(i * 2, 2), 16)).ToArray()
                : Convert.FromBase64String(source.UniqueId);
            return new AlternateId { Mailbox = source.Mailbox, Format = destinationFormat, UniqueId = destinationFormat == IdFormat.HexEntryId ? MailStore.Hex(bytes) : Convert.ToBase64String(bytes) };
        }

        public ServiceResponseCollection<ConvertIdResponse> ConvertIds(IEnumerable<AlternateIdBase> ids, IdFormat destinationFormat)
        {
            var responses = new ServiceResponseCollection<ConvertIdResponse>();
            foreach (var id in ids) responses.Add(new ConvertIdResponse { ConvertedId = ConvertId(id, destinationFormat) });
            return responses;
        }
    }

    public abstract class ServiceId
    {
        public string UniqueId { get; set; }
        public override string ToString() { return UniqueId; }
        public override bool Equals(object obj) { var o = obj as ServiceId; return o != null && o.GetType() == GetType() && o.ToString() == ToString(); }
        public override int GetHashCode() { return ToString().GetHashCode(); }
    }

    public class FolderId : ServiceId
    {
        public FolderId(string uniqueId) { UniqueId = uniqueId; }
        public FolderId(WellKnownFolderName folderName) { FolderName = folderName; }
        public WellKnownFolderName? FolderName { get; private set; }
        public override string ToString() { return FolderName.HasValue ? FolderName.ToString() : UniqueId; }
        public static implicit operator FolderId(WellKnownFolderName folderName) { return new FolderId(folderName); }
        public static implicit operator FolderId(string uniqueId) { return new FolderId(uniqueId); }
    }

    public class ItemId : ServiceId
    {
        public ItemId(string uniqueId) { UniqueId = uniqueId; }
        public static implicit operator ItemId(string uniqueId) { return new ItemId(uniqueId); }
    }

    public abstract class AlternateIdBase { }

    public class AlternateId : AlternateIdBase
    {
        public string Mailbox { get; set; }
        public string UniqueId { get; set; }
        public IdFormat Format { get; set; }
    }

    public abstract class PagedView
    {
        protected PagedView(int pageSize) { PageSize = pageSize; }
        public int PageSize { get; set; }
        public int Offset { get; set; }
        public PropertySet PropertySet { get; set; }
    }

    public class OrderByCollection : IEnumerable<KeyValuePair<PropertyDefinitionBase, SortDirection>>
    {
        private readonly List<KeyValuePair<PropertyDefinitionBase, SortDirection>> _orders = new List<KeyValuePair<PropertyDefinitionBase, SortDirection>>();
        public void Add(PropertyDefinitionBase property, SortDirection direction) { _orders.Add(new KeyValuePair<PropertyDefinitionBase, SortDirection>(property, direction)); }
        public IEnumerator<KeyValuePair<PropertyDefinitionBase, SortDirection>> GetEnumerator() { return _orders.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ItemView : PagedView
    {
        public ItemView(int pageSize) : base(pageSize) { OrderBy = new OrderByCollection(); }
        public ItemView(int pageSize, int offset) : this(pageSize) { Offset = offset; }
        public OrderByCollection OrderBy { get; private set; }
        public ItemTraversal Traversal { get; set; }
    }

    public class FolderView : PagedView
    {
        public FolderView(int pageSize) : base(pageSize) { }
        public FolderTraversal Traversal { get; set; }
    }

    public class FindItemsResults<T> : IEnumerable<T> where T : Item
    {
        internal FindItemsResults(IList<T> items, int total, int? next) { Items = new Collection<T>(items); TotalCount = total; NextPageOffset = next; }
        public Collection<T> Items { get; private set; }
        public int TotalCount { get; private set; }
        public int? NextPageOffset { get; private set; }
        public bool MoreAvailable { get { return NextPageOffset.HasValue; } }
        public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class FindFoldersResults : IEnumerable<Folder>
    {
        internal FindFoldersResults(IList<Folder> folders, int total, int? next) { Folders = new Collection<Folder>(folders); TotalCount = total; NextPageOffset = next; }
        public Collection<Folder> Folders { get; private set; }
        public int TotalCount { get; private set; }
        public int? NextPageOffset { get; private set; }
        public bool MoreAvailable { get { return NextPageOffset.HasValue; } }
        public IEnumerator<Folder> GetEnumerator() { return Folders.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ServiceResponse
    {
        public ServiceResult Result { get; internal set; }
        public ServiceError ErrorCode { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public IDictionary<string, string> ErrorDetails { get { return new Dictionary<string, string>(); } }
    }

    public class GetItemResponse : ServiceResponse
    {
        internal GetItemResponse(Item item) { Item = item; ErrorCode = ServiceError.NoError; }
        public Item Item { get; private set; }
    }

    public class ConvertIdResponse : ServiceResponse
    {
        public AlternateIdBase ConvertedId { get; internal set; }
    }

    public class ServiceResponseCollection<T> : IEnumerable<T> where T : ServiceResponse
    {
        private readonly List<T> _responses = new List<T>();
        internal void Add(T response) { _responses.Add(response); }
        public int Count { get { return _responses.Count; } }
        public T this[int index] { get { return _responses[index]; } }
        public IEnumerator<T> GetEnumerator() { return _responses.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
