/*
 * Drives password login against the datacenter for a parent LoginControlViewModel, exposing
 * progress and busy state through change-notifying properties. The Authenticate command reads the
 * password and passes it to PerformAuthentication, which marks a login in progress and calls the
 * registration service's login on a background task. ProcessLoginResults then reads the response.
 * Success stores capabilities on the parent, an invalid login sets the parent's error message, and
 * a pending response is polled again after a delay until a retry limit. The success,
 * invalid-login, exhausted-retry and task-exception paths clear AttemptingLogin and the busy
 * state, while unrecognised statuses leave them set.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

using TELLERA.Datacenter;
using TELLERA.Datacenter.Services.Registration;

using log4net;

namespace TELLERA.UI.UserControls.WPF.ViewModels
{
    public class BasicAuthControlViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Command to authenticate the user with TELLERA
        /// </summary>
        public RelayCommand<PasswordBox> Authenticate
        {
            // Created on first access and cached, so every binding shares one command whose
            // CanExecute is CanAttemptLogin.
            get
            {
                if (this._authenticateCommand == null)
                {
                    this._authenticateCommand = new RelayCommand<PasswordBox>(this.PerformAuthentication,
                                                                              this.CanAttemptLogin );
                }

                return this._authenticateCommand;
            }
        }

        /// <summary>
        /// Indicates whether or not the user has successfully authenticated with the TELLERA systems.
        /// </summary>
        public bool Authenticated
        {
            get
            {
                return this._authenticated;
            }
            set
            {
                // Like the other setters here, this raises PropertyChanged only on an actual
                // change, so assigning the same value twice notifies once.
                if (this._authenticated != value)
                {
                    this._authenticated = value;
                    this.RaisePropertyChanged("Authenticated");
                }
            }
        }

        /// <summary>
        /// Whether or not we're attempting authentication with TELLERA datacenter
        /// </summary>
        public bool AttemptingLogin
        {
            get
            {
                return this._attemptingLogin;
            }
            // Only the login flow toggles this, and CanAttemptLogin reads it to refuse a second
            // login while one is running.
            private set
            {
                if (this._attemptingLogin != value)
                {
                    this._attemptingLogin = value;
                    this.RaisePropertyChanged("AttemptingLogin");
                }
            }
        }

        /// <summary>
        /// Message to display while the process is busy.
        /// </summary>
        public string BusyMessage
        {
            get
            {
                return this._busyMessage;
            }
            private set
            {
                if (this._busyMessage != value)
                {
                    this._busyMessage = value;
                    this.RaisePropertyChanged("BusyMessage");
                }
            }
        }

        /// <summary>
        /// Email address for the user attempting authentication or who successfully
        /// authenticated.
        /// </summary>
        public string EmailAddress
        {
            get
            {
                return this._emailAddress;
            }

            set
            {
                if (this._emailAddress != value)
                {
                    this._emailAddress = value;
                    this.RaisePropertyChanged("EmailAddress");
                }
            }
        }

        /// <summary>
        /// Last error text, if any.
        /// </summary>
        public string ErrorText
        {
            get
            {
                return this._errorText;
            }

            set
            {
                if (this._errorText != value)
                {
                    this._errorText = value;
                    this.RaisePropertyChanged("ErrorText");
                }
            }
        }

        private IServicesManager TelleraServicesManager
        {
            // Read through Parent on each access, so it follows whatever the parent currently
            // holds; Parent must be set before any login.
            get { return this.Parent.TelleraServicesManager; }
        }

        /// <summary>
        /// Whether or not the process is busy; e.g., authenticating.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return this._isBusy;
            }
            private set
            {
                if (this._isBusy != value)
                {
                    this._isBusy = value;
                    this.RaisePropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// Logger
        /// </summary>
        private static ILog Logger
        {
            get { return _logger; }
        }

        /// <summary>
        /// Connection to parent control's LoginControlModel class.
        /// </summary>
        public LoginControlViewModel Parent { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Parent view model that houses this instance</param>
        public BasicAuthControlViewModel(LoginControlViewModel parent)
        {
            // The parent supplies the email address, admin flag and services manager, and receives
            // the error text and success details.
            this.Parent = parent;
        }

        /// <summary>
        /// Determines whether the login command can currently be executed.
        /// </summary>
        /// <param name="passwordBox">PasswordBox holding the entered password.</param>
        /// <returns>Indicates whether or not there is enough data to be able to authenticate</returns>
        public bool CanAttemptLogin( PasswordBox passwordBox )
        {
            // Returns false while a login is running or when the password is empty or only
            // whitespace, e.g. "   ".
            var pass = passwordBox.Password;
            return !this.AttemptingLogin && !String.IsNullOrWhiteSpace (pass);
        }

        /// <summary>
        /// Clears out all busy status
        /// </summary>
        public void ClearBusy()
        {
            this.IsBusy = false;
            this.BusyMessage = null;
        }

        /// <summary>
        /// Attempts authentication with TELLERA using user entered credentials
        /// </summary>
        public void PerformAuthentication(PasswordBox passwordBox)
        {
            // Read here, before any background task starts, since a WPF element may only be
            // accessed from the thread that owns it.
            string password = passwordBox.Password;

            PerformAuthentication(password);
        }
        public void PerformAuthentication(string password)
        {
            // Set before the task starts so CanAttemptLogin reports false at once.
            AttemptingLogin = true;

            // Registration is read on the calling thread before the task starts. Each Pending
            // check fetches it again from TelleraServicesManager.
            var registration = this.TelleraServicesManager.Registration;

            SetBusy("Performing authentication");
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The email and admin flag are taken from the parent when the task runs. The
                    // originator sent is a fixed string, not the parent's Originator.
                    var response = registration.login(this.Parent.EmailAddress,
                                                      password,
                                                      "Default Originator",
                                                      this.Parent.RequireAdminAccess);

                    // Polling starts at attempt 1 of 3, with 10 seconds between status checks.
                    this.ProcessLoginResults(response,
                                            this.Parent.EmailAddress,
                                            password,
                                            TimeSpan.FromSeconds(10),
                                            3,
                                            1);
                }
                catch (Exception ex)
                {
                    // A failed call only clears the state and logs; no error text is set on the
                    // parent.
                    AttemptingLogin = false;
                    ClearBusy();
                    Logger.Error("Error authenticating with TELLERA datacenter.", ex);
                }
            });
        }

        /// <summary>
        /// Every call from this class runs on a background task. Trace with maxRetries 3 and
        /// numRetries 1: a Pending login schedules a check after the interval with numRetries 2,
        /// and a second Pending schedules one with 3. A third Pending reaches the limit and reports
        /// failure, so at most two checkLoginStatus calls are made, after about 20 seconds of
        /// waiting. Statuses other than Success, InvalidLogin and Pending change nothing.
        /// </summary>
        protected void ProcessLoginResults(LoginResponse response, string emailAddress, string password, TimeSpan interval, int maxRetries, int numRetries)
        {
            switch (response.Status)
            {
                case LoginResponse.LoginStatus.Success:
                    try
                    {
                        // Clears both the parent's error message and error stack, so text from an
                        // earlier failed attempt disappears on success.
                        this.Parent.ErrorMessage = this.Parent.ErrorStack = null;

                        this.Parent.SetAuthenticationSuccessDetails(response.Capabilities, password);
                    }
                    catch (Exception ex)
                    {
                        // The login itself succeeded, so this only logs, and the finally block
                        // still ends the busy state.
                        Logger.Error("Successfully authenticated, but got exception storing capabilities.", ex);
                    }
                    finally
                    {
                        this.AttemptingLogin = false;
                        this.ClearBusy();
                    }
                    break;

                case LoginResponse.LoginStatus.InvalidLogin:
                    try
                    {
                        this.AttemptingLogin = false;
                        this.Parent.ErrorMessage = "Login or password is invalid.";
                    }
                    finally
                    {
                        this.AttemptingLogin = false;
                        this.ClearBusy();
                    }
                    break;

                case LoginResponse.LoginStatus.Pending:
                    // numRetries is one more than the number of status checks already made, so
                    // with the defaults the third Pending ends polling.
                    if (numRetries >= maxRetries)
                    {
                        this.AttemptingLogin = false;
                        this.ClearBusy();
                        this.Parent.ErrorMessage = "Failed to authenticate against your organization's mail system.";
                        return;
                    }

                    // Replaces the busy message so the user sees that the login is waiting on the
                    // mail system.
                    this.SetBusy("Your credentials are being checked against organization's mail system, please wait.");
                    try
                    {
                        // Each poll runs on a new task that sleeps first, which blocks a
                        // thread-pool thread for the whole interval.
                        Task.Factory.StartNew(() =>
                        {
                          try
                          {
                            // sleep briefly before checking
                            Thread.Sleep(interval);

                            var registration = this.TelleraServicesManager.Registration;
                            // Uses the email captured at the first call, so changing the parent's
                            // address during polling does not affect the check.
                            this.ProcessLoginResults(registration.checkLoginStatus(emailAddress), emailAddress, password, interval, maxRetries, numRetries + 1);
                          }
                          catch (Exception ex)
                          {
                            // Any failure in a delayed check ends polling, and only the log
                            // records it.
                            this.AttemptingLogin = false;
                            this.ClearBusy();
                            Logger.Error("Error checking login status with TELLERA datacenter.", ex);
                          }
                        });
                    }
                    catch (Exception)
                    {
                        // This guards only the scheduling of the task, since exceptions inside it
                        // go to the inner catch. The busy state set above is left as it is.
                        this.AttemptingLogin = false;
                    }
                    break;

                default:
                    break;
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                // During login this is raised from background tasks, not from the UI thread.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Attempts to set the busy status of the view, optionally with a 
        /// status message to display.
        /// </summary>
        /// <param name="busyMessage">Message to be displayed while busy</param>
        private void SetBusy(string busyMessage)
        {
            this.IsBusy = true;
            this.BusyMessage = busyMessage;
        }

        #region INotifyPropertyChanged fields / methods

        /// <summary>
        /// Event this class will raise on PropertyChanged event.  Declared as a member
        /// field to reduce code.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion  // INotifyPropertyChanged fields / methods

        #region Private fields

        private bool _authenticated = false;

        private bool _attemptingLogin = false;

        private string _emailAddress = null;

        private IServicesManager _telleraServicesManager = null;

        private string _errorText = null;

        private bool _isBusy = false;

        private string _busyMessage = null;

        private RelayCommand<PasswordBox> _authenticateCommand = null;

        private bool _canAttemptLogin = true;

        #endregion  // Private fields

        /// <summary>
        /// One logger per class, shared by every instance through the Logger property.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(typeof(BasicAuthControlViewModel));
    }
}
