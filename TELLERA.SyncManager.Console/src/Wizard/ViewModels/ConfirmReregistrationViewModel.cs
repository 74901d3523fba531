/*
 * Holds the state the re-registration confirmation pane binds to: the other server's name, whether
 * registration is running, its progress text and whether an error occurred. Each setter stores the
 * value and calls OnPropertyChanged with its property name on every assignment, without comparing
 * against the old value.
 */
using System;

namespace TELLERA.SyncManager.Console.Wizard.ViewModels
{
    /// <summary>
    /// View model for confirm reregistration pane
    /// </summary>
    public class ConfirmReregistrationViewModel : BaseViewModel
    {
        private string otherServer;
        public string OtherServer
        {
            get { return otherServer; }
            set
            {
                otherServer = value;
                OnPropertyChanged("OtherServer");
            }
        }

        private bool registrationInProgress;
        public bool RegistrationInProgress
        {
            get { return registrationInProgress; }
            set
            {
                registrationInProgress = value;
                OnPropertyChanged("RegistrationInProgress");
            }
        }

        private string progressText;
        public string ProgressText
        {
            get { return progressText; }
            set
            {
                progressText = value;
                OnPropertyChanged("ProgressText");
            }
        }

        private bool errorEncountered;
        public bool ErrorEncountered
        {
            get { return errorEncountered; }
            set
            {
                errorEncountered = value;
                OnPropertyChanged("ErrorEncountered");
            }
        }
    }
}
