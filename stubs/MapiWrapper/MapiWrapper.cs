// Stand-in for MapiWrapper, the product's MAPI COM wrapper (not in the sources): profiles,
// connections, mailboxes, folders, messages and tables over the Exchange stand-in's mailbox store
// (stubs/Microsoft.Exchange.WebServices/MailStore.cs), which the EWS stand-in uses too. Binary
// properties (entry ids) come as hex strings, as the COM wrapper hands them out; named properties
// are kept under the same keys as EWS keeps them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ExchangeStandIn;
using Newtonsoft.Json.Linq;

namespace MapiWrapper
{
    /// <summary>HRESULTs the wrapper fails with, as COMException error codes.</summary>
    public enum HR
    {
        MAPI_E_NOT_FOUND = unchecked((int)0x8004010F),
        MAPI_E_LOGON_FAILED = unchecked((int)0x80040111),
        MAPI_E_UNCONFIGURED = unchecked((int)0x8004011C),
    }

    internal static class Mapi
    {
        public static COMException Error(HR hr, string message) { return new COMException(message, (int)hr); }

        public static uint Tag(object propTag) { return Convert.ToUInt32(propTag); }

        /// <summary>The store key of a property: its id, or for a named property its set and id.</summary>
        public static string Key(StoreFolder mailbox, uint tag)
        {
            int id = (int)(tag >> 16);
            return id >= 0x8000 ? NamedProps.Load(mailbox).KeyOf(id) ?? Tags.Key(id) : Tags.Key(id);
        }

        public static object Read(JToken token, uint tag)
        {
            if (token == null || token.Type == JTokenType.Null) return null;
            switch (tag & 0xFFFF)
            {
                case 0x0102: return MailStore.Hex(Convert.FromBase64String((string)token));
                case 0x1102: return token.Select(t => MailStore.Hex(Convert.FromBase64String((string)t))).ToArray();
                case 0x0040: return token.ToObject<DateTime>();
                case 0x0003: return token.ToObject<int>();
                case 0x000B: return token.ToObject<bool>();
                case 0x0014: return token.ToObject<long>();
                case 0x001E: case 0x001F: return token.ToString();
                default: return token.ToObject<object>();
            }
        }

        public static object Write(object value, uint tag)
        {
            if ((tag & 0xFFFF) == 0x0102 && value is string)
                return Enumerable.Range(0, ((string)value).Length / 2).Select(i => Convert.ToByte(((string)value).Substring(i * 2, 2), 16)).ToArray();
            return value is Enum ? Convert.ToInt32(value) : value;
        }
    }

    public interface IPropertyContainer
    {
        object GetProperty(object propTag);
        void SetProperty(object propTag, object value);
        Array MapNamedProps(Guid propertySet, Array propertyIds, bool create);
    }

    public abstract class PropertyContainer : IPropertyContainer
    {
        internal abstract StoreObject Stored { get; }
        internal abstract StoreFolder StoreMailbox { get; }

        public virtual object GetProperty(object propTag)
        {
            uint tag = Mapi.Tag(propTag);
            var item = Stored as StoreItem;
            return Mapi.Read(item != null ? item.Value(Mapi.Key(StoreMailbox, tag)) : Stored.Get(Mapi.Key(StoreMailbox, tag)), tag);
        }

        public void SetProperty(object propTag, object value)
        {
            uint tag = Mapi.Tag(propTag);
            Stored.Set(Mapi.Key(StoreMailbox, tag), Mapi.Write(value, tag));
        }

        public Array MapNamedProps(Guid propertySet, Array propertyIds, bool create)
        {
            return NamedProps.Load(StoreMailbox).Map(propertySet, propertyIds.Cast<object>().Select(Convert.ToUInt32).ToArray(), create);
        }
    }

    /// <summary>MAPI profiles, kept in "profiles.json" at the store's root: name, server, mailbox.</summary>
    internal static class Profiles
    {
        private static string File { get { return Path.Combine(MailStore.Root, "profiles.json"); } }
        public static JObject All() { return System.IO.File.Exists(File) ? JObject.Parse(System.IO.File.ReadAllText(File)) : new JObject(); }
        public static void Save(JObject all) { Directory.CreateDirectory(MailStore.Root); System.IO.File.WriteAllText(File, all.ToString()); }
    }

    public partial interface IMapiConnection
    {
        void InitializeMapi();
        void UninitializeMapi();
        void Logon(string profileName, uint flags);
        void Logoff();
        IMailbox OpenMailbox(string storeDN, string mailboxDN);
        bool ProfileExists(string profileName);
        void CreateProfile(string profileName, string exchangeServer, string mailbox);
        void EditProfile(string profileName, string exchangeServer, string mailbox);
        void DeleteProfile(string profileName);
        void CreateProfileForRPCOverHttp(string profileName, string exchangeServer, string mailbox, string proxyServer, uint authenticationScheme, bool sslEnabled);
        void EditProfileForRPCOverHttp(string profileName, string exchangeServer, string mailbox, string proxyServer, uint authenticationScheme, bool sslEnabled);
    }

    public partial class CMapiConnectionClass : IMapiConnection
    {
        private string _profile;

        public void InitializeMapi() { }
        public void UninitializeMapi() { }

        public void Logon(string profileName, uint flags)
        {
            if (string.IsNullOrEmpty(profileName) || Profiles.All()[profileName] == null)
                throw Mapi.Error(HR.MAPI_E_LOGON_FAILED, "MAPI logon failed: no profile '" + profileName + "'");
            _profile = profileName;
        }

        public void Logoff() { _profile = null; }

        /// <summary>Opens the mailbox of the store named by the last "cn=" of the mailbox DN (its address or the address's local part).</summary>
        public IMailbox OpenMailbox(string storeDN, string mailboxDN)
        {
            if (_profile == null)
                throw Mapi.Error(HR.MAPI_E_UNCONFIGURED, "Not logged on");
            string cn = (mailboxDN ?? "").Split('/').Last();
            cn = cn.StartsWith("cn=", StringComparison.OrdinalIgnoreCase) ? cn.Substring(3) : cn;
            string name = MailStore.Mailboxes().FirstOrDefault(m => string.Equals(m, cn, StringComparison.OrdinalIgnoreCase)
                || string.Equals(m.Split('@')[0], cn, StringComparison.OrdinalIgnoreCase));
            if (name == null)
                throw Mapi.Error(HR.MAPI_E_NOT_FOUND, "No mailbox " + mailboxDN);
            return new Mailbox(MailStore.OpenMailbox(name));
        }

        public bool ProfileExists(string profileName) { return Profiles.All()[profileName] != null; }

        public void CreateProfile(string profileName, string exchangeServer, string mailbox) { EditProfile(profileName, exchangeServer, mailbox); }

        public void EditProfile(string profileName, string exchangeServer, string mailbox)
        {
            var all = Profiles.All();
            all[profileName] = new JObject { ["Server"] = exchangeServer, ["Mailbox"] = mailbox };
            Profiles.Save(all);
        }

        public void DeleteProfile(string profileName)
        {
            var all = Profiles.All();
            all.Remove(profileName);
            Profiles.Save(all);
        }

        public void CreateProfileForRPCOverHttp(string profileName, string exchangeServer, string mailbox, string proxyServer, uint authenticationScheme, bool sslEnabled)
        {
            EditProfileForRPCOverHttp(profileName, exchangeServer, mailbox, proxyServer, authenticationScheme, sslEnabled);
        }

        public void EditProfileForRPCOverHttp(string profileName, string exchangeServer, string mailbox, string proxyServer, uint authenticationScheme, bool sslEnabled)
        {
            var all = Profiles.All();
            all[profileName] = new JObject { ["Server"] = exchangeServer, ["Mailbox"] = mailbox, ["Proxy"] = proxyServer, ["Authentication"] = authenticationScheme, ["Ssl"] = sslEnabled };
            Profiles.Save(all);
        }
    }

    public interface IMailbox : IPropertyContainer
    {
        IFolder OpenInbox();
        IFolder OpenFolderByEntryId(string entryId);
        IFolder OpenFolderByName(string folderName);
        IFolder OpenFolderByProperty(uint propTag);
        bool CompareEntryIds(string entryId1, string entryId2);
        void Close();
    }

    public class Mailbox : PropertyContainer, IMailbox
    {
        private static readonly Dictionary<int, string> SpecialFolders = new Dictionary<int, string>
        {
            { 0x35E0, "" }, { 0x35E2, "Outbox" }, { 0x35E3, "Deleted Items" }, { 0x35E4, "Sent Items" },
            { 0x36D0, "Calendar" }, { 0x36D1, "Contacts" }, { 0x36D7, "Drafts" },
        };

        private readonly StoreFolder _root;
        internal Mailbox(StoreFolder root) { _root = root; }
        internal override StoreObject Stored { get { return _root; } }
        internal override StoreFolder StoreMailbox { get { return _root; } }
        private StoreFolder Top { get { return _root.OpenPath(MailStore.StandardFolders[0][0], false); } }

        /// <summary>The special folders' entry ids are the store's, as on a real message store.</summary>
        public override object GetProperty(object propTag)
        {
            string path;
            if (SpecialFolders.TryGetValue((int)(Mapi.Tag(propTag) >> 16), out path))
                return MailStore.Hex((path == "" ? Top : Top.OpenPath(path, false)).EntryId);
            return base.GetProperty(propTag);
        }

        public IFolder OpenInbox() { return new Folder(Top.OpenPath("Inbox", false), this); }

        public IFolder OpenFolderByEntryId(string entryId)
        {
            var found = _root.FindByEntryId((byte[])Mapi.Write(entryId, 0x0102));
            if (found == null) throw Mapi.Error(HR.MAPI_E_NOT_FOUND, "No folder " + entryId);
            return new Folder(found, this);
        }

        public IFolder OpenFolderByName(string folderName)
        {
            var found = new[] { _root }.Concat(_root.Descendants()).FirstOrDefault(f => string.Equals(f.DisplayName, folderName, StringComparison.OrdinalIgnoreCase));
            if (found == null) throw Mapi.Error(HR.MAPI_E_NOT_FOUND, "No folder " + folderName);
            return new Folder(found, this);
        }

        public IFolder OpenFolderByProperty(uint propTag) { return OpenFolderByEntryId((string)GetProperty(propTag)); }

        public bool CompareEntryIds(string entryId1, string entryId2) { return string.Equals(entryId1, entryId2, StringComparison.OrdinalIgnoreCase); }

        public void Close() { }
    }

    public interface IFolders : IEnumerable { }

    internal class Folders : List<IFolder>, IFolders
    {
        public Folders(IEnumerable<IFolder> folders) : base(folders) { }
    }

    public partial interface IFolder : IPropertyContainer
    {
        object Name { get; }
        IFolders ChildFolders { get; }
        void RestrictIpmClass(string messageClass);
        void AddRestriction(object propTag, uint relop, object value);
        void ClearRestrictions();
        int GetContentsCount();
        IResultSet GetAllObjects(Array propTags);
        IResultSet GetModifiedObjects(DateTime modifiedSince, Array propTags);
        IResultSet GetAssociatedObjects(Array propTags);
        IMapiMessage OpenMessage(string entryId);
        IMapiMessage CreateAssociatedMessage();
        void Close();
    }

    public partial class Folder : PropertyContainer, IFolder
    {
        private readonly StoreFolder _folder;
        private readonly Mailbox _mailbox;
        private readonly List<Func<StoreItem, bool>> _restrictions = new List<Func<StoreItem, bool>>();

        internal Folder(StoreFolder folder, Mailbox mailbox) { _folder = folder; _mailbox = mailbox; }
        internal override StoreObject Stored { get { return _folder; } }
        internal override StoreFolder StoreMailbox { get { return _mailbox.StoreMailbox; } }

        public override object GetProperty(object propTag)
        {
            uint tag = Mapi.Tag(propTag);
            if (tag >> 16 == Tags.EntryId) return MailStore.Hex(_folder.EntryId);
            if (tag >> 16 == 0x36D7) return _mailbox.GetProperty(propTag);
            return base.GetProperty(propTag);
        }

        public object Name { get { return _folder.DisplayName; } }
        public IFolders ChildFolders { get { return new Folders(_folder.Children().Select(c => (IFolder)new Folder(c, _mailbox))); } }

        public void RestrictIpmClass(string messageClass)
        {
            _restrictions.Add(i => ((string)i.Get(Tags.MessageClass) ?? "").StartsWith(messageClass, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Relations: 0 &lt;, 1 &lt;=, 2 &gt;, 3 &gt;=, 4 =, 5 &lt;&gt;; uint.MaxValue: the property exists.</summary>
        public void AddRestriction(object propTag, uint relop, object value)
        {
            uint tag = Mapi.Tag(propTag);
            string key = Mapi.Key(StoreMailbox, tag);
            _restrictions.Add(i =>
            {
                object kept = Mapi.Read(i.Value(key), tag);
                if (relop == uint.MaxValue) return kept != null;
                if (kept == null) return false;
                int c = kept is string ? string.Compare((string)kept, Convert.ToString(value), StringComparison.OrdinalIgnoreCase)
                    : Comparer.Default.Compare(kept, Convert.ChangeType(value, kept.GetType()));
                switch (relop) { case 0: return c < 0; case 1: return c <= 0; case 2: return c > 0; case 3: return c >= 0; case 4: return c == 0; default: return c != 0; }
            });
        }

        public void ClearRestrictions() { _restrictions.Clear(); }

        private IEnumerable<StoreItem> Contents(bool associated)
        {
            return _folder.Items().Where(i => ((bool?)i.Get("IsAssociated") ?? false) == associated && _restrictions.All(r => r(i)));
        }

        public int GetContentsCount() { return Contents(false).Count(); }
        public IResultSet GetAllObjects(Array propTags) { return new ResultSet(Contents(false), propTags, this); }
        public IResultSet GetAssociatedObjects(Array propTags) { return new ResultSet(Contents(true), propTags, this); }

        public IResultSet GetModifiedObjects(DateTime modifiedSince, Array propTags)
        {
            return new ResultSet(Contents(false).Where(i => i.Get(Tags.LastModificationTime).ToObject<DateTime>() > modifiedSince.ToUniversalTime()), propTags, this);
        }

        public IMapiMessage OpenMessage(string entryId)
        {
            var item = _folder.Items().FirstOrDefault(i => string.Equals(MailStore.Hex(i.EntryId), entryId, StringComparison.OrdinalIgnoreCase));
            if (item == null) throw Mapi.Error(HR.MAPI_E_NOT_FOUND, "No message " + entryId);
            return new MapiMessage(item, StoreMailbox);
        }

        public IMapiMessage CreateAssociatedMessage()
        {
            var item = _folder.NewItem();
            item.Set("IsAssociated", true);
            return new MapiMessage(item, StoreMailbox);
        }

        public void Close() { }
    }

    public partial interface IMapiMessage : IPropertyContainer
    {
        string Subject { get; set; }
        void Save();
        void Close();
    }

    public partial class MapiMessage : PropertyContainer, IMapiMessage
    {
        private readonly StoreItem _item;
        private readonly StoreFolder _mailbox;
        internal MapiMessage(StoreItem item, StoreFolder mailbox) { _item = item; _mailbox = mailbox; }
        internal override StoreObject Stored { get { return _item; } }
        internal override StoreFolder StoreMailbox { get { return _mailbox; } }
        public string Subject { get { return (string)_item.Get(Tags.Subject); } set { _item.Set(Tags.Subject, value); } }
        public void Save() { _item.Save(); }
        public void Close() { }
        /// <summary>The wrapper's own message call (dispatch id 26): the whole message's MIME, its attachments included, into the stream.</summary>
        public void WriteMimeMessage(object session, System.Runtime.InteropServices.ComTypes.IStream stream)
        {
            byte[] mime = _item.WholeMime();
            stream.Write(mime, mime.Length, IntPtr.Zero);
        }
    }

    public interface IRow
    {
        object Item(int index);
    }

    public interface IResultSet
    {
        bool MoveNext();
        IRow Current();
        void Close();
    }

    internal class Row : IRow
    {
        private readonly object[] _values;
        public Row(object[] values) { _values = values; }
        public object Item(int index) { return _values[index]; }
    }

    /// <summary>A table of the asked-for properties of each message, read when the table is made.</summary>
    internal class ResultSet : IResultSet
    {
        private readonly List<IRow> _rows;
        private int _index = -1;

        public ResultSet(IEnumerable<StoreItem> items, Array propTags, IPropertyContainer owner)
        {
            var tags = propTags.Cast<object>().Select(Convert.ToUInt32).ToArray();
            var mailbox = ((PropertyContainer)owner).StoreMailbox;
            _rows = items.Select(i => (IRow)new Row(tags.Select(t => Column(new MapiMessage(i, mailbox).GetProperty(t), t)).ToArray())).ToList();
        }

        /// <summary>A string or binary column the message has no value for reads as an empty string.</summary>
        private static object Column(object value, uint tag)
        {
            uint type = tag & 0xFFFF;
            return value ?? (type == 0x001E || type == 0x001F || type == 0x0102 ? "" : null);
        }

        public bool MoveNext() { return ++_index < _rows.Count; }
        public IRow Current() { return _rows[_index]; }
        public void Close() { }
    }
}
