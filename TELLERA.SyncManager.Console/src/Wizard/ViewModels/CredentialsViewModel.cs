/*
 * Holds the login form state for the credentials pane: user name, password, whether authentication
 * failed, and whether the in-progress indicator is visible. Each setter raises a change
 * notification on every assignment.
 */
using System;
using System.Windows;

namespace TELLERA.SyncManager.Console.Wizard.ViewModels
{
    /// <summary>
    /// View model for Credentials Pane
    /// </summary>
    public class CredentialsViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as an empty string rather than null, as username does, so bound fields and checks
        /// see an empty string before any input.
        /// </summary>
        private string password = "";
        /// <summary>
        /// Password for connection to One connect
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                OnPropertyChanged("Password");
            }
        }

        private string username = "";
        /// <summary>
        /// User name for connection to One connect
        /// </summary>
        public string Username
        {
            get { return username; }
            set
            {
                username = value;
                OnPropertyChanged("Username");
            }
        }

        private bool authenticationFailed = false;
        public bool AuthenticationFailed
        {
            get
            {
                return authenticationFailed;
            }
            set
            {
                authenticationFailed = value;
                OnPropertyChanged("AuthenticationFailed");
            }
        }

        /// <summary>
        /// Hidden by default; unlike Collapsed, Hidden keeps the indicator's layout space, so
        /// showing it does not shift the form.
        /// </summary>
        private Visibility loginInProgressVisibility = Visibility.Hidden;
        public Visibility LoginInProgressVisibility
        {
            get
            {
                return loginInProgressVisibility;
            }
            set
            {
                loginInProgressVisibility = value;
                OnPropertyChanged("LoginInProgressVisibility");
            }
        }
    }
}
