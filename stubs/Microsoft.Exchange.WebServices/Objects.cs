// Part of the EWS Managed API stand-in (see MailStore.cs): folders, items and attachments, each a
// view of an object of the mailbox store with the properties that were asked for loaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ExchangeStandIn;
using Newtonsoft.Json.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public class ExtendedProperty
    {
        internal ExtendedProperty(ExtendedPropertyDefinition definition, object value) { PropertyDefinition = definition; Value = value; }
        public ExtendedPropertyDefinition PropertyDefinition { get; private set; }
        public object Value { get; set; }
    }

    public class ExtendedPropertyCollection : IEnumerable<ExtendedProperty>
    {
        private readonly List<ExtendedProperty> _properties = new List<ExtendedProperty>();
        internal void Set(ExtendedPropertyDefinition definition, object value)
        {
            _properties.RemoveAll(p => p.PropertyDefinition.Key == definition.Key);
            if (value != null) _properties.Add(new ExtendedProperty(definition, value));
        }
        public int Count { get { return _properties.Count; } }
        public IEnumerator<ExtendedProperty> GetEnumerator() { return _properties.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class MimeContent
    {
        public MimeContent(string characterSet, byte[] content) { CharacterSet = characterSet; Content = content; }
        public string CharacterSet { get; set; }
        public byte[] Content { get; set; }
        public override string ToString() { return Encoding.UTF8.GetString(Content ?? new byte[0]); }
    }

    public class MessageBody
    {
        public MessageBody(string text) { Text = text; BodyType = BodyType.Text; }
        public MessageBody(BodyType bodyType, string text) { Text = text; BodyType = bodyType; }
        public BodyType BodyType { get; set; }
        public string Text { get; set; }
        public static implicit operator string(MessageBody body) { return body == null ? null : body.Text; }
        public static implicit operator MessageBody(string text) { return new MessageBody(text); }
    }

    /// <summary>Loaded and changed properties of a store object, by store key.</summary>
    public abstract class ServiceObject
    {
        internal readonly Dictionary<string, object> Loaded = new Dictionary<string, object>();
        internal readonly Dictionary<string, object> Changed = new Dictionary<string, object>();
        internal readonly ExtendedPropertyCollection Extended = new ExtendedPropertyCollection();

        protected ServiceObject(ExchangeService service) { Service = service; }
        public ExchangeService Service { get; private set; }
        public ExtendedPropertyCollection ExtendedProperties { get { return Extended; } }

        internal void LoadFrom(Func<string, JToken> read, IEnumerable<string> keptKeys, PropertySet propertySet)
        {
            var wanted = new List<PropertyDefinitionBase>();
            if (propertySet == null || propertySet.BasePropertySet == BasePropertySet.FirstClassProperties)
                wanted.AddRange(FirstClass);
            if (propertySet != null) wanted.AddRange(propertySet);
            foreach (var p in wanted)
            {
                object value = p.Read(read(p.Key));
                Loaded[p.Key] = value;
                if (p is ExtendedPropertyDefinition) Extended.Set((ExtendedPropertyDefinition)p, value);
            }
        }

        internal abstract IEnumerable<PropertyDefinitionBase> FirstClass { get; }

        public bool TryGetProperty(PropertyDefinitionBase property, out object value)
        {
            if (Changed.TryGetValue(property.Key, out value) || Loaded.TryGetValue(property.Key, out value))
                return value != null;
            return false;
        }

        public bool TryGetProperty<T>(PropertyDefinitionBase property, out T value)
        {
            object raw;
            bool found = TryGetProperty(property, out raw) && raw is T;
            value = found ? (T)raw : default(T);
            return found;
        }

        protected T Get<T>(PropertyDefinitionBase property)
        {
            object value;
            if (!TryGetProperty(property, out value) && !Loaded.ContainsKey(property.Key) && !Changed.ContainsKey(property.Key))
                throw new ServiceObjectPropertyException("You must load or assign this property before you can read its value.", property);
            return value == null ? default(T) : (T)value;
        }

        protected void Set(PropertyDefinitionBase property, object value) { Changed[property.Key] = value; }

        public void SetExtendedProperty(ExtendedPropertyDefinition property, object value)
        {
            Set(property, value);
            Extended.Set(property, value);
        }

        internal void WriteTo(StoreObject stored)
        {
            foreach (var change in Changed) stored.Set(change.Key, change.Value is EmailAddressCollection ? ((EmailAddressCollection)change.Value).ToArray() : change.Value);
            foreach (var change in Changed) Loaded[change.Key] = change.Value;
            Changed.Clear();
        }
    }

    public class ServiceObjectPropertyException : Exception
    {
        public ServiceObjectPropertyException(string message, PropertyDefinitionBase property) : base(message) { PropertyDefinition = property; }
        public PropertyDefinitionBase PropertyDefinition { get; private set; }
    }

    public class Folder : ServiceObject
    {
        private StoreFolder _stored;

        public Folder(ExchangeService service) : base(service) { }

        internal static Folder FromStore(ExchangeService service, StoreFolder stored, PropertySet propertySet)
        {
            var folder = string.Equals((string)stored.Get(Tags.ContainerClass), "IPF.Appointment") ? new CalendarFolder(service) : new Folder(service);
            folder._stored = stored;
            folder.LoadFrom(k => k == Tags.Key(Tags.EntryId) ? Convert.ToBase64String(stored.EntryId)
                : k == Tags.Key(Tags.ParentEntryId) ? (stored.Parent == null ? null : Convert.ToBase64String(stored.Parent.EntryId))
                : k == Tags.Key(Tags.StoreEntryId) ? Convert.ToBase64String(MailStore.EntryIdOf(stored.Mailbox + "/"))
                : k == Tags.Key(Tags.FolderPathName) ? string.Concat(stored.RelativePath.Split('/').Skip(1).Select(p => "\uFFFE" + p)) : stored.Get(k), stored.Keys, propertySet);
            return folder;
        }

        internal override IEnumerable<PropertyDefinitionBase> FirstClass { get { return new[] { FolderSchema.DisplayName, FolderSchema.FolderClass }; } }

        public FolderId Id { get { return _stored == null ? null : new FolderId(Convert.ToBase64String(_stored.EntryId)); } }
        public FolderId ParentFolderId { get { return _stored == null || _stored.Parent == null ? null : new FolderId(Convert.ToBase64String(_stored.Parent.EntryId)); } }
        public string DisplayName { get { return Get<string>(FolderSchema.DisplayName); } set { Set(FolderSchema.DisplayName, value); } }
        public string FolderClass { get { return Get<string>(FolderSchema.FolderClass); } set { Set(FolderSchema.FolderClass, value); } }

        public static Folder Bind(ExchangeService service, FolderId id) { return Bind(service, id, PropertySet.FirstClassProperties); }
        public static Folder Bind(ExchangeService service, WellKnownFolderName name) { return Bind(service, new FolderId(name)); }
        public static Folder Bind(ExchangeService service, WellKnownFolderName name, PropertySet propertySet) { return Bind(service, new FolderId(name), propertySet); }
        public static Folder Bind(ExchangeService service, FolderId id, PropertySet propertySet) { return FromStore(service, service.Resolve(id), propertySet); }

        /// <summary>Creates the folder under the parent, or writes its changes.</summary>
        public void Save(FolderId parentFolderId)
        {
            StoreFolder parent = Service.Resolve(parentFolderId);
            object name;
            Changed.TryGetValue(FolderSchema.DisplayName.Key, out name);
            _stored = parent.CreateChild((string)name);
            Update();
        }

        public void Save(WellKnownFolderName parentFolderName) { Save(new FolderId(parentFolderName)); }

        private void Update()
        {
            WriteTo(_stored);
            _stored.Save();
        }

        public void Load() { LoadFrom(_stored.Get, _stored.Keys, PropertySet.FirstClassProperties); }

        public FindFoldersResults FindFolders(FolderView view) { return Service.FindFolders(Id, view); }
        public FindFoldersResults FindFolders(SearchFilter filter, FolderView view) { return Service.FindFolders(Id, filter, view); }
        public FindItemsResults<Item> FindItems(ItemView view) { return Service.FindItems(Id, view); }
        public FindItemsResults<Item> FindItems(SearchFilter filter, ItemView view) { return Service.FindItems(Id, filter, view); }
    }

    public class CalendarFolder : Folder
    {
        public CalendarFolder(ExchangeService service) : base(service) { }
        public static new CalendarFolder Bind(ExchangeService service, WellKnownFolderName name) { return (CalendarFolder)Folder.Bind(service, name); }
        public static new CalendarFolder Bind(ExchangeService service, FolderId id) { return (CalendarFolder)Folder.Bind(service, id); }

        /// <summary>The appointments of the folder that overlap the view's span.</summary>
        public FindItemsResults<Appointment> FindAppointments(CalendarView view)
        {
            var found = Service.Resolve(Id).Items().Where(i => Appointment.Time(i, Appointment.StartKey) < view.EndDate && Appointment.Time(i, Appointment.EndKey) > view.StartDate)
                .Take(view.MaxItemsReturned).Select(i => (Appointment)Item.FromStore(Service, i, view.PropertySet)).ToList();
            return new FindItemsResults<Appointment>(found, found.Count, null);
        }
    }

    public class Item : ServiceObject
    {
        internal StoreItem Stored;

        public Item(ExchangeService service) : base(service) { Attachments = new AttachmentCollection(this); }

        internal static Item FromStore(ExchangeService service, StoreItem stored, PropertySet propertySet)
        {
            var item = string.Equals((string)stored.Get(Tags.MessageClass), "IPM.DistList", StringComparison.OrdinalIgnoreCase)
                ? (Item)new ContactGroup(service) : string.Equals((string)stored.Folder.Get(Tags.ContainerClass), "IPF.Appointment") ? new Appointment(service) : new EmailMessage(service);
            item.Stored = stored;
            item.LoadFrom(stored.Value, stored.Keys, propertySet);
            return item;
        }

        internal override IEnumerable<PropertyDefinitionBase> FirstClass
        {
            get { return new[] { ItemSchema.Subject, ItemSchema.ItemClass, ItemSchema.DateTimeReceived, ItemSchema.DateTimeCreated, ItemSchema.LastModifiedTime, ItemSchema.Body }; }
        }

        public ItemId Id { get { return Stored == null ? null : new ItemId(Stored.Id); } }
        public FolderId ParentFolderId { get { return Stored == null ? null : new FolderId(Convert.ToBase64String(Stored.Folder.EntryId)); } }
        public string Subject { get { return Get<string>(ItemSchema.Subject); } set { Set(ItemSchema.Subject, value); } }
        public string ItemClass { get { return Get<string>(ItemSchema.ItemClass); } set { Set(ItemSchema.ItemClass, value); } }
        public DateTime DateTimeReceived { get { return Get<DateTime>(ItemSchema.DateTimeReceived); } }
        public DateTime DateTimeSent { get { return Get<DateTime>(ItemSchema.DateTimeSent); } }
        public DateTime DateTimeCreated { get { return Get<DateTime>(ItemSchema.DateTimeCreated); } }
        public DateTime LastModifiedTime { get { return Get<DateTime>(ItemSchema.LastModifiedTime); } }
        public MessageBody Body { get { return Get<string>(ItemSchema.Body); } set { Set(ItemSchema.Body, value == null ? null : value.Text); } }
        public int Size { get { return Stored == null ? 0 : (int)(Stored.Get(Tags.MessageSize) ?? 0); } }
        public bool IsAssociated { get { return Get<bool>(ItemSchema.IsAssociated); } set { Set(ItemSchema.IsAssociated, value); } }
        public AttachmentCollection Attachments { get; private set; }

        public MimeContent MimeContent
        {
            get
            {
                object mime;
                if (!TryGetProperty(ItemSchema.MimeContent, out mime)) return null;
                // As loaded, the whole stored message with its attachments; as set, what was set.
                return new MimeContent("UTF-8", Changed.ContainsKey(ItemSchema.MimeContent.Key) || Stored == null ? Encoding.UTF8.GetBytes((string)mime) : Stored.WholeMime());
            }
            set { Set(ItemSchema.MimeContent, value == null ? null : Encoding.UTF8.GetString(value.Content)); }
        }

        public static Item Bind(ExchangeService service, ItemId id) { return Bind(service, id, PropertySet.FirstClassProperties); }
        public static Item Bind(ExchangeService service, ItemId id, PropertySet propertySet)
        {
            StoreItem stored = service.Mailbox.FindItem(id.UniqueId);
            if (stored == null) throw new ServiceResponseException(ServiceError.ErrorItemNotFound, "The specified object was not found in the store.");
            return FromStore(service, stored, propertySet);
        }

        /// <summary>A loaded property's value; one not loaded throws.</summary>
        public object this[PropertyDefinitionBase property] { get { return Get<object>(property); } }

        public void Load() { Load(PropertySet.FirstClassProperties); }
        public void Load(PropertySet propertySet) { LoadFrom(Stored.Value, Stored.Keys, propertySet); }

        public void Save(WellKnownFolderName parentFolderName) { Save(new FolderId(parentFolderName)); }
        public void Save(FolderId parentFolderId)
        {
            Stored = Service.Resolve(parentFolderId).NewItem();
            Update(ConflictResolutionMode.AlwaysOverwrite);
        }

        public void Update(ConflictResolutionMode conflictResolutionMode)
        {
            object mime;
            if (Changed.TryGetValue(ItemSchema.MimeContent.Key, out mime)) { Stored.Mime = (string)mime; Changed.Remove(ItemSchema.MimeContent.Key); }
            WriteTo(Stored);
            Stored.Set("Attachments", Attachments.Count == 0 ? null : JArray.FromObject(Attachments.OfType<FileAttachment>().Select(a => new { a.Id, a.Name, a.ContentType, a.ContentId, a.IsInline, a.Content })));
            Stored.Set(Tags.HasAttach, Attachments.Count > 0);
            Stored.Save();
        }

    }

    public class EmailAddress
    {
        public EmailAddress() { }
        public EmailAddress(string name, string address) { Name = name; Address = address; }
        public string Name { get; set; }
        public string Address { get; set; }
        public override string ToString() { return Name + " <" + Address + ">"; }
    }

    public class EmailAddressCollection : IEnumerable<EmailAddress>
    {
        private readonly List<EmailAddress> _addresses = new List<EmailAddress>();
        public EmailAddressCollection() { }
        internal EmailAddressCollection(IEnumerable<EmailAddress> addresses) { _addresses.AddRange(addresses); }
        public int Count { get { return _addresses.Count; } }
        public EmailAddress this[int index] { get { return _addresses[index]; } }
        public void Add(EmailAddress address) { _addresses.Add(address); }
        public EmailAddress Add(string name, string address) { var a = new EmailAddress(name, address); _addresses.Add(a); return a; }
        public IEnumerator<EmailAddress> GetEnumerator() { return _addresses.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public partial class EmailMessage : Item
    {
        public EmailMessage(ExchangeService service) : base(service) { }

        /// <summary>The recipients; a new message starts with none and keeps what is added.</summary>
        public EmailAddressCollection ToRecipients
        {
            get
            {
                object value;
                if (!TryGetProperty(EmailMessageSchema.ToRecipients, out value)) Set(EmailMessageSchema.ToRecipients, value = new EmailAddressCollection());
                return (EmailAddressCollection)value;
            }
        }
        public static new EmailMessage Bind(ExchangeService service, ItemId id) { return (EmailMessage)Item.Bind(service, id); }
        public static new EmailMessage Bind(ExchangeService service, ItemId id, PropertySet propertySet) { return (EmailMessage)Item.Bind(service, id, propertySet); }
    }

    /// <summary>An Outlook contact group (personal distribution list).</summary>
    public class ContactGroup : Item
    {
        public ContactGroup(ExchangeService service) : base(service) { }
        public string DisplayName { get { return Get<string>(ContactGroupSchema.DisplayName); } set { Set(ContactGroupSchema.DisplayName, value); } }
    }

    public abstract class Attachment
    {
        public string Id { get; internal set; }
        public string Name { get; set; }
        public string ContentType { get; set; }
        public string ContentId { get; set; }
        public string ContentLocation { get; set; }
        public bool IsInline { get; set; }
        public virtual int Size { get { return 0; } }
        public void Load() { }
    }

    public class FileAttachment : Attachment
    {
        public byte[] Content { get; internal set; }
        public override int Size { get { return Content == null ? 0 : Content.Length; } }
        public void Load(Stream stream) { stream.Write(Content, 0, Content.Length); }
        public void Load(string fileName) { File.WriteAllBytes(fileName, Content); }
    }

    public abstract class ItemAttachment : Attachment { }

    public class ItemAttachment<TItem> : ItemAttachment where TItem : Item
    {
        public TItem Item { get; internal set; }
    }

    public partial class AttachmentCollection : IEnumerable<Attachment>
    {
        private readonly List<Attachment> _attachments = new List<Attachment>();
        private readonly Item _owner;
        private bool _read;
        internal AttachmentCollection(Item owner) { _owner = owner; }

        /// <summary>The attachments kept with the stored item, read once.</summary>
        private List<Attachment> List
        {
            get
            {
                if (!_read && _owner.Stored != null && _owner.Stored.Get("Attachments") is JArray)
                    foreach (JObject a in (JArray)_owner.Stored.Get("Attachments"))
                        _attachments.Add(new FileAttachment { Id = (string)a["Id"], Name = (string)a["Name"], ContentType = (string)a["ContentType"], ContentId = (string)a["ContentId"], IsInline = (bool)a["IsInline"], Content = a["Content"].ToObject<byte[]>() });
                _read = true;
                return _attachments;
            }
        }

        public int Count { get { return List.Count; } }
        public FileAttachment AddFileAttachment(string fileName) { return AddFileAttachment(Path.GetFileName(fileName), File.ReadAllBytes(fileName)); }
        public FileAttachment AddFileAttachment(string name, byte[] content)
        {
            var attachment = new FileAttachment { Id = Guid.NewGuid().ToString("N"), Name = name, Content = content };
            List.Add(attachment);
            return attachment;
        }
        public bool Remove(Attachment attachment) { return List.Remove(attachment); }
        public IEnumerator<Attachment> GetEnumerator() { return List.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
