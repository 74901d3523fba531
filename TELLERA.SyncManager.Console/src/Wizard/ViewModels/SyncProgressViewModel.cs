/*
 * Carries the sync progress pane's state: EWS validation and sync job status, a task-prefixed
 * status message, time left and a progress value. Every property raises a change notification when
 * set, except CurrenTask.
 */
using System;

namespace TELLERA.SyncManager.Console.Wizard.ViewModels
{
    /// <summary>
    /// View model for Sync progress
    /// </summary>
    public class SyncProgressViewModel : BaseViewModel
    {
        private BackgroundJobStatus ewsValidationState;
        /// <summary>
        /// EWS validation sync state
        /// </summary>
        public BackgroundJobStatus EWSValidationState
        {
            get { return ewsValidationState; }
            set
            {
                ewsValidationState = value;
                OnPropertyChanged("EWSValidationState");
            }
        }

        private BackgroundJobStatus syncState;
        /// <summary>
        /// Sync state
        /// </summary>
        public BackgroundJobStatus SyncState
        {
            get { return syncState; }
            set
            {
                syncState = value;
                OnPropertyChanged("SyncState");
            }
        }

        /// <summary>
        /// Plain property with no notification; set it before CurrentMessage, which uses it as a
        /// prefix.
        /// </summary>
        public string CurrenTask { get; set; }

        private string currentMessage;
        public string CurrentMessage
        {
            get { return currentMessage; }
            set
            {
                // A message is kept only when both the task name and the value are non-empty;
                // otherwise the previous message stays and no notification is raised. Example:
                // task "Contacts" and value "done" store "Contacts: done".
                if (!String.IsNullOrEmpty(CurrenTask) && !String.IsNullOrEmpty(value))
                {
                    currentMessage = String.Format("{0}: {1}", CurrenTask, value);
                    OnPropertyChanged("CurrentMessage");
                }
            }
        }

        private int timeLeft;
        public int TimeLeft
        {
            get { return timeLeft; }
            set
            {
                timeLeft = value;
                OnPropertyChanged("TimeLeft");
            }
        }

        private int progress;
        public int Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                OnPropertyChanged("Progress");
            }
        }
    }
}
