// Stand-in for the Lotus Notes COM classes (Domino) that the Notes providers (033) call. Only the
// members they call, doing their work on the Notes databases kept as folders, as the Notes C API
// stand-in (stubs/nnotes) keeps them: the database "file" on "server" is the folder
// <NOTES_DATA>/<server>/<file>/ (names matched without case, as Notes does), each document is
// notes/<note id>.xml (<Note id=".." [unid=".."] [created=".."] [modified=".."]> with one
// <Item name="..">value</Item> per value; an item of several values repeats its name). A view
// selects the documents of one form, sorted by its key columns; a database whose folder holds views.txt
// has only the views it names, one a line (else every view below). No Notes ID password is checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Domino
{
    public class NotesSessionClass
    {
        public void Initialize(string password)
        {
        }

        /// <summary>Null when the server holds no such database; throws when there is no such server.</summary>
        public NotesDatabase GetDatabase(string server, string fileName, bool createOnFail)
        {
            string data = Environment.GetEnvironmentVariable("NOTES_DATA") ?? ".";
            string serverFolder = Resolve(data, server ?? "");
            if (!Directory.Exists(serverFolder))
                throw new COMException("Notes error: Unable to find path to server " + server);
            string folder = Resolve(serverFolder, fileName);
            return Directory.Exists(folder) ? new NotesDatabase(folder) : null;
        }

        public NotesDateTime CreateDateTime(string text)
        {
            DateTime value;
            if (!DateTime.TryParse(text, out value))
                value = DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
            return new NotesDateTime(value);
        }

        /// <summary>The folder of a Notes path below root, each part matched without case.</summary>
        private static string Resolve(string root, string path)
        {
            foreach (string part in path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string next = Path.Combine(root, part);
                if (!Directory.Exists(next) && Directory.Exists(root))
                    next = Directory.GetDirectories(root).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) ?? next;
                root = next;
            }
            return root;
        }
    }

    public class NotesDatabase
    {
        private readonly string m_folder;

        internal NotesDatabase(string folder)
        {
            m_folder = folder;
        }

        /// <summary>The views of the Domino Directory and of a mail file that the callers name; null for any other or one views.txt leaves out.</summary>
        public NotesView GetView(string name)
        {
            string views = Path.Combine(m_folder, "views.txt");
            if (File.Exists(views) && !File.ReadAllLines(views).Contains(name, StringComparer.OrdinalIgnoreCase))
                return null;
            switch (name)
            {
                case "($People)": return new NotesView(Documents("Person"), LastInitial, d => d.First("FullName"));
                case "Groups": return new NotesView(Documents("Group"), d => d.First("ListName"));
                case "($Servers)": return new NotesView(Documents("Server"), d => d.First("ServerName"));
                case "iNotes_Contacts": return new NotesView(Documents("Person"), d => d.First("FullName"));
                default: return null;
            }
        }

        private IEnumerable<NotesDocument> Documents(string form)
        {
            string notes = Path.Combine(m_folder, "notes");
            if (!Directory.Exists(notes))
                return Enumerable.Empty<NotesDocument>();
            return Directory.GetFiles(notes, "*.xml").Select(f => new NotesDocument(m_folder, f))
                .Where(d => string.Equals(d.First("Form"), form, StringComparison.OrdinalIgnoreCase));
        }

        private static string LastInitial(NotesDocument doc)
        {
            string last = doc.First("LastName");
            if (last.Length == 0)
            {
                string cn = doc.First("FullName").Split('/')[0];
                last = cn.Substring(cn.IndexOf('=') + 1).Split(' ').Last();
            }
            return last.Length > 0 ? last.Substring(0, 1) : "";
        }
    }

    public class NotesView
    {
        private readonly Func<NotesDocument, string>[] m_columns;
        private readonly List<NotesDocument> m_all;
        private List<NotesDocument> m_shown;

        internal NotesView(IEnumerable<NotesDocument> documents, params Func<NotesDocument, string>[] columns)
        {
            m_columns = columns;
            IOrderedEnumerable<NotesDocument> sorted = documents.OrderBy(d => { uint id; uint.TryParse(d.NoteId, out id); return id; });
            for (int i = columns.Length - 1; i >= 0; i--)
                sorted = sorted.OrderBy(columns[i], StringComparer.OrdinalIgnoreCase);
            m_all = m_shown = sorted.ToList();
        }

        public NotesViewEntryCollection AllEntries
        {
            get { return new NotesViewEntryCollection(m_shown.Count); }
        }

        public NotesDocument GetFirstDocument()
        {
            return m_shown.FirstOrDefault();
        }

        public NotesDocument GetNextDocument(NotesDocument doc)
        {
            int index = m_shown.FindIndex(d => d.NoteId == doc.NoteId);
            return index >= 0 && index + 1 < m_shown.Count ? m_shown[index + 1] : null;
        }

        /// <summary>
        /// Narrows the view to the documents that match every clause of the query joined by '&amp;':
        /// 'field NAME contains "TEXT"' (a value of the item holds the text), or a bare text held by
        /// any item. Returns the number of matches; Clear shows the whole view again.
        /// </summary>
        public int FTSearch(string query, int maxDocs)
        {
            string[] clauses = query.Split('&').Select(c => c.Trim()).ToArray();
            IEnumerable<NotesDocument> found = m_all.Where(d => clauses.All(c => Matches(d, c)));
            m_shown = (maxDocs > 0 ? found.Take(maxDocs) : found).ToList();
            return m_shown.Count;
        }

        private static bool Matches(NotesDocument doc, string clause)
        {
            Match field = Regex.Match(clause, "^field\\s+(\\S+)\\s+contains\\s+\"(.*)\"$", RegexOptions.IgnoreCase);
            IEnumerable<string> values = field.Success ? doc.Values(field.Groups[1].Value) : doc.AllValues();
            string text = field.Success ? field.Groups[2].Value : clause.Trim('"');
            return values.Any(v => v.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>The first document whose leading sorted columns equal the keys (begin with them when not exact).</summary>
        public NotesDocument GetDocumentByKey(object key, bool exactMatch)
        {
            object[] keys = key as object[] ?? new[] { key };
            return m_shown.FirstOrDefault(d => keys.Select((k, i) => i < m_columns.Length && (exactMatch
                ? string.Equals(m_columns[i](d), Convert.ToString(k), StringComparison.OrdinalIgnoreCase)
                : m_columns[i](d).StartsWith(Convert.ToString(k), StringComparison.OrdinalIgnoreCase))).All(m => m));
        }

        public void Clear()
        {
            m_shown = m_all;
        }
    }

    public class NotesViewEntryCollection
    {
        internal NotesViewEntryCollection(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }

    public class NotesDocument
    {
        private readonly XElement m_note;
        private readonly string m_file;
        private readonly string m_database;

        internal NotesDocument(string database, string file)
        {
            m_database = database;
            m_file = file;
            m_note = XElement.Load(file);
            NoteId = (string)m_note.Attribute("id") ?? Path.GetFileNameWithoutExtension(file);
        }

        internal string NoteId { get; private set; }

        /// <summary>Its unid, or 32 hex digits made from its database and note id.</summary>
        public string UniversalID
        {
            get
            {
                string unid = (string)m_note.Attribute("unid");
                if (unid != null)
                    return unid;
                using (MD5 md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(m_database.ToLowerInvariant() + "!" + NoteId)).Select(b => b.ToString("X2")));
            }
        }

        public object Created
        {
            get { return Time("created"); }
        }

        public object LastModified
        {
            get { return Time("modified"); }
        }

        private DateTime Time(string attribute)
        {
            string value = (string)m_note.Attribute(attribute);
            return value != null ? DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture) : File.GetLastWriteTime(m_file);
        }

        /// <summary>An array of NotesItem, one per item name.</summary>
        public object Items
        {
            get
            {
                return m_note.Elements("Item").GroupBy(i => (string)i.Attribute("name"), StringComparer.OrdinalIgnoreCase)
                    .Select(g => (object)new NotesItem(g.Key, g.Select(i => i.Value).ToArray())).ToArray();
            }
        }

        /// <summary>An array of the item's values; empty when the document has no such item.</summary>
        public object GetItemValue(string itemName)
        {
            return Values(itemName).Cast<object>().ToArray();
        }

        internal IEnumerable<string> Values(string itemName)
        {
            return m_note.Elements("Item").Where(i => string.Equals((string)i.Attribute("name"), itemName, StringComparison.OrdinalIgnoreCase)).Select(i => i.Value);
        }

        internal IEnumerable<string> AllValues()
        {
            return m_note.Elements("Item").Select(i => i.Value);
        }

        internal string First(string itemName)
        {
            return Values(itemName).FirstOrDefault() ?? "";
        }
    }

    public class NotesItem
    {
        private readonly string[] m_values;

        internal NotesItem(string name, string[] values)
        {
            Name = name;
            m_values = values;
        }

        public string Name { get; private set; }

        /// <summary>The values joined by ';'.</summary>
        public string Text
        {
            get { return string.Join(";", m_values); }
        }
    }

    public class NotesDateTime
    {
        private readonly DateTime m_value;

        internal NotesDateTime(DateTime value)
        {
            m_value = value;
        }

        /// <summary>Seconds from other to this one: negative when this one is earlier.</summary>
        public int TimeDifference(NotesDateTime other)
        {
            return (int)(m_value - other.m_value).TotalSeconds;
        }
    }
}
