// Stand-in for the Notes C API (nnotes.dll) that the Notes wrapper (034) calls, and the one Win32
// call beside it (CloseHandle). Only the calls the wrapper makes, doing their work on local data:
// the database "server!!file" is the folder <NOTES_DATA>/<server>/<file>/ (NOTES_DATA is an
// environment variable; the folder must exist, as a mail file must), each saved note is
// notes/<note id>.xml holding its items as text, a soft-deleted note moves to trash/, a folder's
// notes are listed in folders/<folder name>.txt and a user's read notes in read/<user>.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;

namespace LotusNotesWrapper
{
    public static unsafe class Module1
    {
        public const ushort NOERROR = 0;
        public const ushort ERR_NOT_INITIALIZED = 1;
        public const ushort ERR_NOEXIST = 2;
        public const ushort ERR_INVALID_HANDLE = 3;
        /// <summary>NSFNoteDelete flag: keep the note in the database's trash.</summary>
        public const ushort DELETE_SOFT = 0x1;

        private class Database { public string Folder; }
        private class Note { public Database Db; public uint Id; public List<KeyValuePair<string, string>> Items = new List<KeyValuePair<string, string>>(); }
        private class MimeStream { public Note Note; public StringBuilder Text = new StringBuilder(); }

        private static readonly Dictionary<long, object> s_handles = new Dictionary<long, object>();
        private static long s_nextHandle;
        private static bool s_initialized;

        private static void* Add(object value)
        {
            lock (s_handles)
            {
                s_handles[++s_nextHandle] = value;
                return (void*)s_nextHandle;
            }
        }

        private static T Get<T>(void* handle) where T : class
        {
            lock (s_handles)
            {
                object value;
                return s_handles.TryGetValue((long)handle, out value) ? value as T : null;
            }
        }

        private static ushort Free(void* handle)
        {
            lock (s_handles) return s_handles.Remove((long)handle) ? NOERROR : ERR_INVALID_HANDLE;
        }

        private static string Text(sbyte* value)
        {
            return Marshal.PtrToStringAnsi((IntPtr)value);
        }

        public static ushort NotesInitExtended(int argc, sbyte** argv)
        {
            s_initialized = true;
            return NOERROR;
        }

        public static void NotesTerm()
        {
            s_initialized = false;
        }

        public static ushort NSFDbOpen(sbyte* pathName, void** hDb)
        {
            if (!s_initialized) return ERR_NOT_INITIALIZED;
            string[] path = Text(pathName).Split(new[] { "!!" }, StringSplitOptions.None);
            string folder = Path.Combine(Environment.GetEnvironmentVariable("NOTES_DATA") ?? ".", path[0], path[path.Length - 1].Replace('\\', '/'));
            if (!Directory.Exists(folder)) return ERR_NOEXIST;
            *hDb = Add(new Database { Folder = folder });
            return NOERROR;
        }

        public static ushort NSFDbClose(void* hDb)
        {
            return Free(hDb);
        }

        public static ushort NSFNoteCreate(void* hDb, void** hNote)
        {
            Database db = Get<Database>(hDb);
            if (db == null) return ERR_INVALID_HANDLE;
            *hNote = Add(new Note { Db = db });
            return NOERROR;
        }

        public static ushort NSFItemSetText(void* hNote, sbyte* itemName, sbyte* text)
        {
            Note note = Get<Note>(hNote);
            if (note == null) return ERR_INVALID_HANDLE;
            string name = Text(itemName);
            note.Items.RemoveAll(item => item.Key == name);
            note.Items.Add(new KeyValuePair<string, string>(name, Text(text)));
            return NOERROR;
        }

        public static ushort MIMEStreamOpen(void* hNote, void** hMIMEStream)
        {
            Note note = Get<Note>(hNote);
            if (note == null) return ERR_INVALID_HANDLE;
            *hMIMEStream = Add(new MimeStream { Note = note });
            return NOERROR;
        }

        public static ushort MIMEStreamPutLine(sbyte* line, void* hMIMEStream)
        {
            MimeStream stream = Get<MimeStream>(hMIMEStream);
            if (stream == null) return ERR_INVALID_HANDLE;
            stream.Text.Append(Text(line)).Append("\r\n");
            return NOERROR;
        }

        /// <summary>Turns the stream into the note's items: its headers, and the whole MIME as Body.</summary>
        public static ushort MIMEStreamItemize(void* hMIMEStream)
        {
            MimeStream stream = Get<MimeStream>(hMIMEStream);
            if (stream == null) return ERR_INVALID_HANDLE;
            string mime = stream.Text.ToString();
            foreach (string header in mime.Split(new[] { "\r\n\r\n" }, 2, StringSplitOptions.None)[0].Split(new[] { "\r\n" }, StringSplitOptions.None))
            {
                int colon = header.IndexOf(':');
                if (colon > 0 && !char.IsWhiteSpace(header[0]))
                    stream.Note.Items.Add(new KeyValuePair<string, string>(header.Substring(0, colon), header.Substring(colon + 1).Trim()));
            }
            stream.Note.Items.Add(new KeyValuePair<string, string>("Body", mime));
            return NOERROR;
        }

        public static ushort MIMEStreamClose(void* hMIMEStream)
        {
            return Free(hMIMEStream);
        }

        private static string NoteFile(Database db, string place, uint id)
        {
            return Path.Combine(db.Folder, place, id + ".xml");
        }

        /// <summary>Saves the note; a new note gets the next note id of its database.</summary>
        public static ushort NSFNoteUpdate(void* hNote, ushort updateFlags)
        {
            Note note = Get<Note>(hNote);
            if (note == null) return ERR_INVALID_HANDLE;
            Directory.CreateDirectory(Path.Combine(note.Db.Folder, "notes"));
            Directory.CreateDirectory(Path.Combine(note.Db.Folder, "trash"));
            if (note.Id == 0)
                note.Id = 1 + Directory.GetFiles(note.Db.Folder, "*.xml", SearchOption.AllDirectories)
                    .Select(f => { uint id; return uint.TryParse(Path.GetFileNameWithoutExtension(f), out id) ? id : 0; }).DefaultIfEmpty(0u).Max();
            string file = File.Exists(NoteFile(note.Db, "trash", note.Id)) ? NoteFile(note.Db, "trash", note.Id) : NoteFile(note.Db, "notes", note.Id);
            new XElement("Note", new XAttribute("id", note.Id),
                note.Items.Select(item => new XElement("Item", new XAttribute("name", item.Key), item.Value))).Save(file);
            return NOERROR;
        }

        public static uint NSFNoteGetID(void* hNote)
        {
            Note note = Get<Note>(hNote);
            return note == null ? 0 : note.Id;
        }

        public static ushort NSFNoteClose(void* hNote)
        {
            return Free(hNote);
        }

        public static ushort NSFNoteDelete(void* hDb, uint noteId, ushort flags)
        {
            Database db = Get<Database>(hDb);
            if (db == null) return ERR_INVALID_HANDLE;
            string file = NoteFile(db, "notes", noteId);
            if (!File.Exists(file)) return ERR_NOEXIST;
            if ((flags & DELETE_SOFT) != 0)
                File.Move(file, NoteFile(db, "trash", noteId));
            else
                File.Delete(file);
            return NOERROR;
        }

        private static ushort AddToList(void* hDb, string list, string name, uint noteId)
        {
            Database db = Get<Database>(hDb);
            if (db == null) return ERR_INVALID_HANDLE;
            Directory.CreateDirectory(Path.Combine(db.Folder, list));
            File.AppendAllText(Path.Combine(db.Folder, list, name + ".txt"), noteId + "\n");
            return NOERROR;
        }

        public static ushort FolderDocAdd(void* hDb, sbyte* folderName, uint noteId)
        {
            return AddToList(hDb, "folders", Text(folderName), noteId);
        }

        public static ushort NSFDbMarkRead(void* hDb, sbyte* userName, uint noteId)
        {
            return AddToList(hDb, "read", Text(userName), noteId);
        }

        public static int CloseHandle(void* handle)
        {
            return Free(handle) == NOERROR ? 1 : 0;
        }
    }
}
