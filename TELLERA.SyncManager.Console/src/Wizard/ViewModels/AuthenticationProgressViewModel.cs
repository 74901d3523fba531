/*
 * Holds the progress value for the authentication progress pane; every assignment calls
 * OnPropertyChanged with "Progress" so bound controls update.
 */
using System;

namespace TELLERA.SyncManager.Console.Wizard.ViewModels
{
    /// <summary>
    /// View model for Authentication Progress Pane
    /// </summary>
    public class AuthenticationProgressViewModel : BaseViewModel
    {
        private int progress;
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
    }
}
