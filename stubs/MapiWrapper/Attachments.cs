// Part of the MapiWrapper stand-in (see MapiWrapper.cs): new folders and messages, and a message's
// attachments. Attachments are kept in the stored item's "Attachments" list as the EWS stand-in
// keeps them (Name, ContentType, ContentId, IsInline, Content), with a stable attachment number
// ("Num") and their other properties under "Properties"; they are written with the message's Save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ExchangeStandIn;
using Newtonsoft.Json.Linq;

namespace MapiWrapper
{
    public partial interface IMapiConnection
    {
        object GetSession();
    }

    public partial class CMapiConnectionClass
    {
        /// <summary>The MAPI session: here the profile logged on to.</summary>
        public object GetSession() { return _profile; }
    }

    public partial interface IFolder
    {
        IFolder CreateFolder(string folderName);
        IMapiMessage CreateMessage();
    }

    public partial class Folder
    {
        public IFolder CreateFolder(string folderName) { return new Folder(_folder.CreateChild(folderName), _mailbox); }
        public IMapiMessage CreateMessage() { return new MapiMessage(_folder.NewItem(), StoreMailbox); }
    }

    public partial interface IMapiMessage
    {
        IResultSet QueryAttachments(Array propTags);
        IMessageAttachment OpenAttachment(uint attachmentNumber);
        IMessageAttachment CreateAttachment();
        void DeleteAttachment(uint attachmentNumber);
        void ImportMimeMessage(byte[] mime);
    }

    public partial class MapiMessage
    {
        internal JArray Attachments
        {
            get
            {
                if (!(_item.Get("Attachments") is JArray)) _item.Set("Attachments", new JArray());
                return (JArray)_item.Get("Attachments");
            }
        }

        private IEnumerable<MessageAttachment> All()
        {
            return Attachments.Select((a, i) => new MessageAttachment(this, (JObject)a, (uint?)a["Num"] ?? (uint)i)).ToList();
        }

        public IResultSet QueryAttachments(Array propTags)
        {
            return new Table(All().Select(a => (IRow)new Row(propTags.Cast<object>().Select(a.GetProperty).ToArray())).Concat(OccurrenceRows(propTags)));
        }

        public IMessageAttachment OpenAttachment(uint attachmentNumber)
        {
            var found = (IMessageAttachment)All().FirstOrDefault(a => a.Number == attachmentNumber) ?? OpenOccurrence(attachmentNumber);
            if (found == null) throw Mapi.Error(HR.MAPI_E_NOT_FOUND, "No attachment " + attachmentNumber);
            return found;
        }

        public IMessageAttachment CreateAttachment()
        {
            uint next = All().Select(a => a.Number + 1).DefaultIfEmpty(0u).Max();
            return new MessageAttachment(this, new JObject { ["Id"] = Guid.NewGuid().ToString("N"), ["Num"] = next, ["IsInline"] = false }, next);
        }

        public void DeleteAttachment(uint attachmentNumber)
        {
            ((MessageAttachment)OpenAttachment(attachmentNumber)).Entry.Remove();
            _item.Set(Tags.HasAttach, Attachments.Count > 0);
        }

        public void ImportMimeMessage(byte[] mime) { _item.Mime = Encoding.UTF8.GetString(mime); }

        internal void Add(JObject entry)
        {
            if (entry.Parent == null) Attachments.Add(entry);
            _item.Set(Tags.HasAttach, true);
        }
    }

    public interface IMessageAttachment : IPropertyContainer
    {
        string fileName { get; set; }
        string Name { get; set; }
        void LoadFromFile(string fileName);
        IMapiMessage OpenEmbeddedMessage();
        void Save();
        void Close();
    }

    /// <summary>An attachment: its listed fields answer the MAPI properties they stand for.</summary>
    public class MessageAttachment : IMessageAttachment
    {
        private static readonly Dictionary<int, string> Fields = new Dictionary<int, string>
        {
            { 0x3001, "Name" }, { 0x3704, "Name" }, { 0x3707, "Name" }, { 0x370E, "ContentType" }, { 0x3712, "ContentId" },
            { 0x7FFE, "IsInline" }, // PR_ATTACHMENT_HIDDEN
        };

        private readonly MapiMessage _message;
        internal JObject Entry { get; private set; }
        internal uint Number { get; private set; }

        internal MessageAttachment(MapiMessage message, JObject entry, uint number) { _message = message; Entry = entry; Number = number; }

        private JObject Properties
        {
            get
            {
                if (!(Entry["Properties"] is JObject)) Entry["Properties"] = new JObject();
                return (JObject)Entry["Properties"];
            }
        }

        private byte[] Content { get { return Entry["Content"] == null || Entry["Content"].Type == JTokenType.Null ? new byte[0] : Entry["Content"].ToObject<byte[]>(); } }

        public object GetProperty(object propTag)
        {
            uint tag = Mapi.Tag(propTag);
            int id = (int)(tag >> 16);
            string field;
            switch (id)
            {
                case 0x0E20: return Content.Length;
                case 0x0E21: return (int)Number;
                case 0x3701: return MailStore.Hex(Content);
                case 0x3703: return Path.GetExtension((string)Entry["Name"] ?? "");
                case 0x3705: return 1; // ATTACH_BY_VALUE: the store keeps file attachments only
            }
            return Mapi.Read(Fields.TryGetValue(id, out field) ? Entry[field] : Properties[Mapi.Key(_message.StoreMailbox, tag)], tag);
        }

        public void SetProperty(object propTag, object value)
        {
            uint tag = Mapi.Tag(propTag);
            string field;
            if (Fields.TryGetValue((int)(tag >> 16), out field)) Entry[field] = value == null ? null : JToken.FromObject(value);
            else
            {
                object kept = Mapi.Write(value, tag);
                Properties[Mapi.Key(_message.StoreMailbox, tag)] = kept == null ? null : JToken.FromObject(kept is byte[] ? Convert.ToBase64String((byte[])kept) : kept);
            }
        }

        public Array MapNamedProps(Guid propertySet, Array propertyIds, bool create) { return _message.MapNamedProps(propertySet, propertyIds, create); }

        public string fileName { get { return (string)Entry["Name"]; } set { Entry["Name"] = value; } }
        public string Name { get { return (string)Entry["Name"]; } set { Entry["Name"] = value; } }
        public void LoadFromFile(string fileName) { Entry["Content"] = File.ReadAllBytes(fileName); }

        public IMapiMessage OpenEmbeddedMessage() { throw Mapi.Error(HR.MAPI_E_NOT_FOUND, "Attachment " + Number + " is no embedded message"); }

        public void Save() { _message.Add(Entry); }
        public void Close() { }
    }

    internal class Table : IResultSet
    {
        private readonly List<IRow> _rows;
        private int _index = -1;
        public Table(IEnumerable<IRow> rows) { _rows = rows.ToList(); }
        public bool MoveNext() { return ++_index < _rows.Count; }
        public IRow Current() { return _rows[_index]; }
        public void Close() { }
    }
}
