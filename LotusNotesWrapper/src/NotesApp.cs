/*
 * Reference-counts the process-wide start-up of the Notes library. Every LoadNotes call raises a
 * static counter, and only the first one calls NotesInitExtended. Each UnloadNotes call lowers the
 * counter, and NotesTerm runs only once the counter is back to zero. The constructor is private,
 * so callers use only the static pair.
 */
using System;
using log4net;

namespace LotusNotesWrapper
{
    public unsafe class NotesApp : IDisposable
    {
        /// <summary>
        /// Number of LoadNotes calls not yet matched by an UnloadNotes call, shared by every caller
        /// in the process.
        /// </summary>
        private static int _loadedCount = 0;
        private static bool _loaded = false;

        private static ILog _log = LogManager.GetLogger(typeof(NotesApp));

        /// <summary>
        /// Constructs a new NotesApp instance.
        /// </summary>
        private NotesApp()
        {
        }

        public static void LoadNotes()
        {
            // The count rises even when the library is already running, so each LoadNotes must be
            // paired with one UnloadNotes.
            _loadedCount++;

            if (_loaded)
            {
                _log.Debug("Notes Lib already initalized");
                return;
            }

            _log.Debug("Notes Lib initalizing");

            Module1.NotesInitExtended(0, null);
            _log.Debug("Notes Lib initalized");
            _loaded = true;
        }

        public static void UnloadNotes()
        {
            _loadedCount--;

            // Example: Load, Load, Unload leaves the count at 1 and logs "in use"; a second Unload
            // brings it to 0 and terminates.
            if (_loaded && _loadedCount == 0)
            {
                _log.Debug("Notes Lib terminating");
                Module1.NotesTerm();
                _log.Debug("Notes Lib terminated");
                _loaded = false;
            }
            else
            {
                _log.Debug("Notes Lib in use");
            }
        }

        //
        // Implement the IDispose interface
        //
        /// <param name="disposing">If true, dispose all controlled members of this class</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            //Dispose method here:
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
