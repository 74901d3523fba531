using System;
using log4net;
using msclr.interop;
using static LotusNotesWrapper.Module1;

namespace LotusNotesWrapper
{
    unsafe public class NotesDatabase : IDisposable
    {
		private bool _loaded = false;
		private bool _unloaded = false;
		private sbyte* _userName = null;
		private marshal_context _context = null;
		private void* _notesDB = null;
        private uint _passwordCallbackHandle = 0;

        private static ILog _log = LogManager.GetLogger(typeof(NotesDatabase));
        private static object _lockThis = new object();

        public NotesDatabase()
        {

        }

        /// <summary>
        /// Opens the user's mail file on its server ("server!!file"); throws when Notes refuses.
        /// </summary>
        public void LoadDatabase(string server, string password, string file, string userName)
        {
            lock (_lockThis)
            {
                _context = new marshal_context();
                _userName = _context.marshal_as(userName);
                void* db = null;
                UInt16 result = NSFDbOpen(_context.marshal_as(server + "!!" + file), &db);
                if (result != NOERROR)
                {
                    throw new ApplicationException("Unable to open the Notes database " + server + "!!" + file + ", status " + result);
                }
                _notesDB = db;
            }
        }

        public void UnloadDatabase()
        {
            // The handle is cleared after closing, so a repeated call, such as Dispose after an
            // explicit unload, takes the else branch and closes nothing twice.
            void* t = _notesDB;
            if (t != null)
            {
                NSFDbClose(t);
                _notesDB = null;
                // The marshal context is disposed only when a handle was open. With a null handle
                // it is left alone.
                _context?.Dispose();
            }
            else
            {
                _log.Debug("UnloadDatabase called and notes database handle is null.");
            }
        }

        public void* GetDBHandle()
        {
            if (_notesDB == null)
            {
                _log.Debug("GetDBHandle called and notes database handle is null.");
            }
            // This returns null before a database is held or after UnloadDatabase. The null case
            // is only logged, never thrown.
            return _notesDB;
        }

        public sbyte* GetUserNameW()
        {
            return _userName;
        }

        private void ClearPassword(void* fileMapping)
        {
            CloseHandle(fileMapping);
        }

        //
        // Implement the IDispose interface
        //
        /// <summary>
        /// Release all of the allocated memory.
        /// </summary>
        /// <param name="disposing">If true, dispose all controlled members of this class</param>
		protected virtual void Dispose(bool disposing)
        {
            // The database is closed only on the disposing path. Dispose(false) releases nothing.
            if (disposing)
            {
                // dispose managed resources
                UnloadDatabase();

            }
        }

        /// <summary>
        /// Dispose/unload the Lotus Notes database and clean up.
        /// </summary>
        public void Dispose()
        {
            //Dispose method here:
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
