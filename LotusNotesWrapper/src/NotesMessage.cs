/*
 * Builds one Notes memo inside the database held by a NotesDatabase. CreateMIMEMsg creates the
 * note, sets its Form item and fills it from MIME lines, and the setters then write further text
 * items. SaveMessage commits the note and records its note id. MarkAsRead, PutInInbox and
 * PutInTrash all work from that id, so they belong after SaveMessage. CloseNote releases the
 * handle, and Dispose closes the note and disposes the marshal context. The date format and the
 * inbox folder name are static and shared by all instances.
 */
using System;
using log4net;
using msclr.interop;
using static LotusNotesWrapper.Module1;

namespace LotusNotesWrapper
{
    unsafe public class NotesMessage : IDisposable
    {
        /// <summary>
        /// Native note handle; it is null until CreateMIMEMsg and is set back to null by CloseNote.
        /// </summary>
        private void* _memo = null;
        /// <summary>
        /// Note id; it stays zero until SaveMessage and is reset to zero by CloseNote.
        /// </summary>
        private UInt32 _memoID = 0;
        private NotesDatabase _notesDB = null;
        /// <summary>
        /// Native strings converted through this context stay allocated until the context is
        /// disposed in Dispose.
        /// </summary>
        private marshal_context _context = null;

        private static string _dateFormat;
        /// <summary>
        /// ANSI folder name, allocated once on the first PutInInbox call and then reused by every
        /// instance.
        /// </summary>
        private static sbyte* _inbox = null;

        private static ILog _log;

        public NotesMessage(NotesDatabase notesDB)
        {
            _notesDB = notesDB;
            _context = new marshal_context();
        }

        /// <summary>
        /// Turns any status other than NOERROR into an ApplicationException that names the failed
        /// action and the status number.
        /// </summary>
        private void Check(UInt16 result, string action)
        {
            if (result != NOERROR)
            {
                throw new ApplicationException("Unable to " + action + " in the Notes database, status " + result);
            }
        }

        private void SetText(string item, string text)
        {
            Check(NSFItemSetText(_memo, _context.marshal_as(item), _context.marshal_as(text)), "set " + item);
        }

        /// <summary>
        /// Creates a new memo whose headers and body come from the MIME lines.
        /// </summary>
        public void CreateMIMEMsg(string[] content)
        {
            void* memo = null;
            // Needs a database opened through LoadDatabase, since GetDBHandle returns null
            // otherwise.
            Check(NSFNoteCreate(_notesDB.GetDBHandle(), &memo), "create a memo");
            // The handle is stored before the later checks, so a note created before a failure can
            // still be closed by CloseNote.
            _memo = memo;
            SetText("Form", "Memo");
            void* stream = null;
            Check(MIMEStreamOpen(_memo, &stream), "open a MIME stream");
            try
            {
                foreach (string line in content)
                {
                    Check(MIMEStreamPutLine(_context.marshal_as(line), stream), "write MIME");
                }
                // Itemizing turns the streamed lines into note items; the finally block closes the
                // stream even when a line fails.
                Check(MIMEStreamItemize(stream), "itemize MIME");
            }
            finally
            {
                MIMEStreamClose(stream);
            }
        }

        public void SetDeliveredDate(DateTime delivered)
        {
            if (_dateFormat == null)
            {
                // Set lazily on first use; with the invariant culture, the text does not depend on
                // the current culture.
                _dateFormat = "yyyy-MM-dd HH:mm:ss";
            }
            SetText("DeliveredDate", delivered.ToString(_dateFormat, System.Globalization.CultureInfo.InvariantCulture));
        }

        public void SetProperties(string fromUserName)
        {
            SetText("From", fromUserName);
        }

        /// <summary>
        /// Saves the memo; the first save gives it its note id.
        /// </summary>
        public void SaveMessage()
        {
            Check(NSFNoteUpdate(_memo, 0), "save the memo");
            // The id is read after the update because the note only gets it once it has been
            // saved.
            _memoID = NSFNoteGetID(_memo);
        }

        public void MarkAsRead()
        {
            // Uses the id from SaveMessage together with the user name the database was loaded
            // with.
            Check(NSFDbMarkRead(_notesDB.GetDBHandle(), _notesDB.GetUserNameW(), _memoID), "mark the memo read");
        }

        public void PutInInbox()
        {
            if (_inbox == null)
            {
                _inbox = (sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi("($Inbox)");
            }
            Check(FolderDocAdd(_notesDB.GetDBHandle(), _inbox, _memoID), "put the memo in the inbox");
        }

        public void MarkAsCalendarEntry()
        {
            SetText("Form", "Appointment");
        }

        public void PutInTrash()
        {
            // Soft-deletes by note id, so it too depends on SaveMessage having run.
            UInt16 result = NSFNoteDelete(_notesDB.GetDBHandle(), _memoID, DELETE_SOFT);
        }

        public void CloseNote()
        {
            void* t = _memo;
            if (t != null)
            {
                NSFNoteClose(t);
                _memo = null;
                // Clearing both fields makes a second CloseNote call, for example through Dispose,
                // do nothing.
                _memoID = 0;
            }
        }

        //
        // Implement the IDispose interface
        //
        /// <summary>
        /// Release all of the notes memo allocated memory.
        /// </summary>
        /// <param name="disposing">If true, dispose all controlled members of this class</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // dispose managed resources
                CloseNote();

                _context?.Dispose();
            }
        }

        /// <summary>
        /// Dispose/unload the Lotus Notes memo and clean up.
        /// </summary>
        public void Dispose()
        {
            //Dispose method here:
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
