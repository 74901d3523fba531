// Stand-in for Exchange itself: a plain mailbox store on disk that both client stand-ins (the EWS
// Managed API here, and MapiWrapper) read and write. The root is the folder named by the
// environment variable EXCHANGE_STORE (else "exchange-store" in the temp folder); each mailbox is
// a folder named after its SMTP address, each mail folder a folder ("folder.json" holds its
// properties), each item a file "<id>.item.json" holding its MIME and its properties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ExchangeStandIn
{
    /// <summary>MAPI property ids the store itself fills in or maps schema properties to.</summary>
    public static class Tags
    {
        public const int MessageClass = 0x001A, Subject = 0x0037, DeliveryTime = 0x0E06, MessageSize = 0x0E08,
            ParentEntryId = 0x0E09, StoreEntryId = 0x0FFB, ClientSubmitTime = 0x0039, FolderPathName = 0x66B5, HasAttach = 0x0E1B, EntryId = 0x0FFF, DisplayName = 0x3001,
            CreationTime = 0x3007, LastModificationTime = 0x3008, ContainerClass = 0x3613, Body = 0x1000, RecordKey = 0x0FF9, SearchKey = 0x300B;
        public static string Key(int id) { return "0x" + id.ToString("X4"); }
    }

    public static class MailStore
    {
        public static string Root
        {
            get { return Environment.GetEnvironmentVariable("EXCHANGE_STORE") ?? Path.Combine(Path.GetTempPath(), "exchange-store"); }
        }

        /// <summary>The standard folders of a new mailbox: path under the mailbox, container class.</summary>
        public static readonly string[][] StandardFolders =
        {
            new[] { "Top of Information Store", null },
            new[] { "Top of Information Store/Inbox", "IPF.Note" },
            new[] { "Top of Information Store/Outbox", "IPF.Note" },
            new[] { "Top of Information Store/Sent Items", "IPF.Note" },
            new[] { "Top of Information Store/Deleted Items", "IPF.Note" },
            new[] { "Top of Information Store/Drafts", "IPF.Note" },
            new[] { "Top of Information Store/Calendar", "IPF.Appointment" },
            new[] { "Top of Information Store/Contacts", "IPF.Contact" },
        };

        /// <summary>Opens a mailbox, creating it with its standard folders the first time.</summary>
        public static StoreFolder OpenMailbox(string smtpAddress)
        {
            if (string.IsNullOrEmpty(smtpAddress))
                throw new ArgumentException("no mailbox given");
            string dir = Path.Combine(Root, smtpAddress.ToLowerInvariant());
            var root = new StoreFolder(dir, dir);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
                foreach (var f in StandardFolders)
                {
                    var folder = root.OpenPath(f[0], true);
                    folder.Set(Tags.ContainerClass, f[1]);
                    folder.Save();
                }
            }
            return root;
        }

        public static IEnumerable<string> Mailboxes()
        {
            return Directory.Exists(Root) ? Directory.GetDirectories(Root).Select(Path.GetFileName) : Enumerable.Empty<string>();
        }

        /// <summary>A long-term entry id: four zero flag bytes, then a hash of the path in the store.</summary>
        public static byte[] EntryIdOf(string relativePath)
        {
            using (var md5 = MD5.Create())
                return new byte[4].Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(relativePath.ToLowerInvariant()))).ToArray();
        }

        public static string Hex(byte[] bytes) { return bytes == null ? null : BitConverter.ToString(bytes).Replace("-", ""); }
    }

    /// <summary>Properties kept as JSON values under their MAPI id ("0x3001") or their named key.</summary>
    public abstract class StoreObject
    {
        protected JObject Props = new JObject();
        public abstract string File { get; }

        public JToken Get(string key) { return Props[key]; }
        public JToken Get(int tag) { return Get(Tags.Key(tag)); }
        public void Set(string key, object value)
        {
            if (value == null) Props.Remove(key);
            else Props[key] = value is byte[] ? new JValue(Convert.ToBase64String((byte[])value)) : JToken.FromObject(value);
        }
        public void Set(int tag, object value) { Set(Tags.Key(tag), value); }
        public IEnumerable<string> Keys { get { return Props.Properties().Select(p => p.Name); } }

        protected void Load()
        {
            if (System.IO.File.Exists(File))
                Props = (JObject)JObject.Parse(System.IO.File.ReadAllText(File))["Properties"] ?? new JObject();
        }
    }

    public class StoreFolder : StoreObject
    {
        public string Dir { get; private set; }
        public string MailboxDir { get; private set; }

        public StoreFolder(string dir, string mailboxDir)
        {
            Dir = dir; MailboxDir = mailboxDir;
            Load();
            if (Get(Tags.DisplayName) == null) Set(Tags.DisplayName, Path.GetFileName(dir));
        }

        public override string File { get { return Path.Combine(Dir, "folder.json"); } }
        public string RelativePath { get { return Dir.Length > MailboxDir.Length ? Dir.Substring(MailboxDir.Length + 1).Replace('\\', '/') : ""; } }
        public string Mailbox { get { return Path.GetFileName(MailboxDir); } }
        public byte[] EntryId { get { return MailStore.EntryIdOf(Mailbox + "/" + RelativePath); } }
        public string DisplayName { get { return (string)Get(Tags.DisplayName); } }
        public StoreFolder Parent { get { return Dir == MailboxDir ? null : new StoreFolder(Path.GetDirectoryName(Dir), MailboxDir); } }

        public void Save()
        {
            Directory.CreateDirectory(Dir);
            System.IO.File.WriteAllText(File, new JObject { ["Properties"] = Props }.ToString());
        }

        public IEnumerable<StoreFolder> Children()
        {
            return Directory.GetDirectories(Dir).OrderBy(d => d, StringComparer.Ordinal).Select(d => new StoreFolder(d, MailboxDir));
        }

        public IEnumerable<StoreFolder> Descendants()
        {
            foreach (var c in Children())
            {
                yield return c;
                foreach (var d in c.Descendants()) yield return d;
            }
        }

        public StoreFolder OpenPath(string relativePath, bool create)
        {
            string dir = Path.Combine(Dir, relativePath.Replace('\\', '/'));
            if (!Directory.Exists(dir))
            {
                if (!create) return null;
                Directory.CreateDirectory(dir);
            }
            return new StoreFolder(dir, MailboxDir);
        }

        public StoreFolder CreateChild(string displayName)
        {
            var child = OpenPath(displayName, true);
            child.Save();
            return child;
        }

        public IEnumerable<StoreItem> Items()
        {
            return Directory.GetFiles(Dir, "*.item.json").OrderBy(f => f, StringComparer.Ordinal).Select(f => new StoreItem(this, f));
        }

        public StoreItem NewItem()
        {
            return new StoreItem(this, Path.Combine(Dir, Guid.NewGuid().ToString("N") + ".item.json"));
        }

        /// <summary>Finds a folder of this mailbox by its entry id.</summary>
        public StoreFolder FindByEntryId(byte[] entryId)
        {
            string hex = MailStore.Hex(entryId);
            var root = new StoreFolder(MailboxDir, MailboxDir);
            return new[] { root }.Concat(root.Descendants()).FirstOrDefault(f => MailStore.Hex(f.EntryId) == hex);
        }

        public StoreItem FindItem(string id)
        {
            var root = new StoreFolder(MailboxDir, MailboxDir);
            foreach (var f in new[] { root }.Concat(root.Descendants()))
            {
                string file = Path.Combine(f.Dir, id + ".item.json");
                if (System.IO.File.Exists(file)) return new StoreItem(f, file);
            }
            return null;
        }
    }

    public class StoreItem : StoreObject
    {
        private readonly string _file;
        public StoreFolder Folder { get; private set; }
        public string Mime { get; set; }

        public StoreItem(StoreFolder folder, string file)
        {
            Folder = folder; _file = file;
            Load();
            if (System.IO.File.Exists(file)) Mime = (string)JObject.Parse(System.IO.File.ReadAllText(file))["Mime"];
        }

        public override string File { get { return _file; } }
        public string Id { get { return Path.GetFileName(_file).Replace(".item.json", ""); } }
        public byte[] EntryId { get { return MailStore.EntryIdOf(Folder.Mailbox + "/" + Id); } }

        public void Save()
        {
            if (Get(Tags.CreationTime) == null) Set(Tags.CreationTime, DateTime.UtcNow);
            Set(Tags.LastModificationTime, DateTime.UtcNow);
            if (Get(Tags.DeliveryTime) == null) Set(Tags.DeliveryTime, DateTime.UtcNow);
            if (Get(Tags.MessageClass) == null) Set(Tags.MessageClass, "IPM.Note");
            // Like Exchange, the store gives each new message its search key.
            if (Get(Tags.SearchKey) == null) Set(Tags.SearchKey, Guid.NewGuid().ToByteArray());
            Set(Tags.MessageSize, (Mime ?? "").Length);
            NamedProps.Load(Folder).Register(Keys.Where(k => k.StartsWith("{")));
            System.IO.File.WriteAllText(_file, new JObject { ["Mime"] = Mime, ["Properties"] = Props }.ToString());
        }

        /// <summary>Reads the store's own properties (entry ids), then the kept ones.</summary>
        public JToken Value(string key)
        {
            if (key == Tags.Key(Tags.EntryId) || key == Tags.Key(Tags.RecordKey)) return Convert.ToBase64String(EntryId);
            if (key == Tags.Key(Tags.ParentEntryId)) return Convert.ToBase64String(Folder.EntryId);
            if (key == "Mime") return Mime;
            return Get(key);
        }
    }

    /// <summary>
    /// The mailbox's named properties ("{set}:0xid") and the MAPI ids they are mapped to, kept in
    /// "namedprops.json" of the mailbox. A name is mapped once any item holds it, or when MAPI asks
    /// for it to be created.
    /// </summary>
    public class NamedProps
    {
        private readonly string _file;
        private readonly JObject _map;
        private NamedProps(string file) { _file = file; _map = System.IO.File.Exists(file) ? JObject.Parse(System.IO.File.ReadAllText(file)) : new JObject(); }
        public static NamedProps Load(StoreFolder inMailbox) { return new NamedProps(Path.Combine(inMailbox.MailboxDir, "namedprops.json")); }

        public string KeyOf(int id) { return _map.Properties().Where(p => (int)p.Value == id).Select(p => p.Name).FirstOrDefault(); }

        public void Register(IEnumerable<string> keys)
        {
            int count = _map.Count;
            foreach (var key in keys)
                if (_map[key] == null) _map[key] = 0x8000 + _map.Count;
            if (_map.Count != count) System.IO.File.WriteAllText(_file, _map.ToString());
        }

        /// <summary>Returns the tags (id in the upper half) of the names, 10 for a name that is not mapped.</summary>
        public uint[] Map(Guid propertySet, uint[] ids, bool create)
        {
            var keys = ids.Select(id => "{" + propertySet.ToString().ToUpperInvariant() + "}:0x" + id.ToString("X4")).ToArray();
            if (create) Register(keys);
            return keys.Select(k => _map[k] == null ? 10u : (uint)(int)_map[k] << 16).ToArray();
        }
    }
}
