/*
 * Shows the outcome of the directory, contacts and calendar sync tasks on the sync failure pane,
 * taking each task's result and result text from ConfigData.
 */
using System;

namespace TELLERA.SyncManager.Console.Wizard.ViewModels
{
    /// <summary>
    /// View model for the synchronization failed pane
    /// </summary>
    public class SynchronizationFailedViewModel : BaseViewModel
    {
        /// <summary>
        /// Reads each value once; nothing in this class reads configData afterwards, so the pane
        /// shows the state at construction.
        /// </summary>
        public SynchronizationFailedViewModel(ConfigurationData configData)
        {
            DirectorySyncText = configData.DirectorySync.ResultText;
            ContactsSyncText = configData.ContactsSync.ResultText;
            CalendarSyncText = configData.CalendarSync.ResultText;

            DirectorySyncResult = configData.DirectorySync.Result;
            ContactsSyncResult = configData.ContactsSync.Result;
            CalendarSyncResult = configData.CalendarSync.Result;
        }

        /// <summary>
        /// The three result properties notify on change so bound status indicators update; the
        /// three text properties are plain and do not notify.
        /// </summary>
        private SyncTaskResult directorySyncResult;
        public SyncTaskResult DirectorySyncResult 
        {
            get
            {
                return directorySyncResult;
            }
            set
            {
                directorySyncResult = value;
                OnPropertyChanged("DirectorySyncResult");
            }
        }

        private SyncTaskResult contactsSyncResult;
        public SyncTaskResult ContactsSyncResult
        {
            get
            {
                return contactsSyncResult;
            }
            set
            {
                contactsSyncResult = value;
                OnPropertyChanged("ContactsSyncResult");
            }
        }

        private SyncTaskResult calendarSyncResult;
        public SyncTaskResult CalendarSyncResult
        {
            get
            {
                return calendarSyncResult;
            }
            set
            {
                calendarSyncResult = value;
                OnPropertyChanged("CalendarSyncResult");
            }
        }

        public string DirectorySyncText { get; set; }
        public string ContactsSyncText { get; set; }
        public string CalendarSyncText { get; set; }
    }
}
