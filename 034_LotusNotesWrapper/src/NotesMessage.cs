using System;
using log4net;
using msclr.interop;
using static LotusNotesWrapper.Module1;

namespace LotusNotesWrapper
{
    unsafe public class NotesMessage : IDisposable
    {
        private void* _memo = null;
        private UInt32 _memoID = 0;
        private NotesDatabase _notesDB = null;
        private marshal_context _context = null;

        private static string _dateFormat;
        private static sbyte* _inbox = null;

        private static ILog _log;

        public NotesMessage(NotesDatabase notesDB)
        {
            _notesDB = notesDB;
            // Each message owns a separate marshal context, released when the message is disposed.
            _context = new marshal_context();
        }

        public void PutInTrash()
        {
            // Call this before CloseNote, which resets _memoID to 0.
            UInt16 result = NSFNoteDelete(_notesDB.GetDBHandle(), _memoID, 0x1);
        }

        public void CloseNote()
        {
            void* t = _memo;
            // Clearing both fields after closing makes a second call, such as Dispose after an
            // explicit CloseNote, a no-op.
            if (t != null)
            {
                NSFNoteClose(t);
                _memo = null;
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

                // Unlike the note, the context is disposed on every Dispose(true) call, whether or
                // not a note was open.
                IDisposable disposable = _context;
                disposable?.Dispose();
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
