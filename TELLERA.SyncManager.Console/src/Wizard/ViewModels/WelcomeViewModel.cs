/*
 * Holds the progress value and progress text shown on the welcome pane. Each setter stores the
 * value and calls OnPropertyChanged with the property's name on every assignment, so bound
 * progress controls follow each update, including ones that repeat the same value.
 */
using System;

namespace TELLERA.SyncManager.Console.Wizard.ViewModels
{
    /// <summary>
    /// View model for Welcome Pane
    /// </summary>
    public class WelcomeViewModel : BaseViewModel
    {
        private int progress;
        /// <summary>
        /// Progress bar hint 
        /// </summary>
        public int Progress
        {
            get
            {
                return progress;
            }
            set
            {
                progress = value;
                OnPropertyChanged("Progress");
            }
        }

        private string progressText;
        /// <summary>
        /// Progress bar text
        /// </summary>
        public string ProgressText
        {
            get
            {
                return progressText;
            }
            set
            {
                progressText = value;
                OnPropertyChanged("ProgressText");
            }
        }
    }
}
