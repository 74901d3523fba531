/*
 * View model behind a WPF login control. It takes an email address, asks a discovery service which
 * authentication type applies to it, and exposes flags, messages and a SAML sign-in URL for the
 * view to bind to. Discovery runs through a command or DiscoverAuthTypeAsync: busy state is set,
 * the authentication-type service is called through RestSharp, and errors are recorded. Then
 * AuthenticationType is set, which recomputes the Basic/SAML/known/unknown flags. A child
 * BasicAuthDetails view model shares busy state and messages: this class merges its own values
 * with the child's and relays the child's notifications. When a SAML token arrives, it is handed
 * to the child to complete authentication.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Net.Configuration;
using System.Threading.Tasks;
using System.Windows.Input;
using TELLERA.Datacenter;
using TELLERA.Datacenter.Services.Authentication;
using TELLERA.Datacenter.Services.Discovery;
using TELLERA.Datacenter.Services.Registration;
using RestSharp;

namespace TELLERA.UI.UserControls.WPF.ViewModels
{
    using System.Configuration;

    using log4net;

    public class LoginControlViewModel : INotifyPropertyChanged
    {
        private UserAuthenticationType _authenticationType;
        private bool _webBrowserBusy = false;
        private string _busyMessage;

        private CustomerCapabilities _capabilities;
        /// <summary>
        /// Placeholder shown in the email box before the user types; CanDiscoverAuthType treats it
        /// the same as an empty address.
        /// </summary>
        private const string DEFAULT_EMAIL_ADDRESS = "user@example.com";
        private string _emailAddress = DEFAULT_EMAIL_ADDRESS;
        private string _telleraAuthResponseToken;
        private IServicesManager _telleraServicesManager;
        private string _errorMessage;
        private string _errorStack;
        private string _informationalMessage;
        private bool _isAuthenticated = false;
        private bool _isAuthenticationTypeKnown = false;
        /// <summary>
        /// Starts true to match the initial Unknown authentication type, so the known/unknown flags
        /// agree before any assignment.
        /// </summary>
        private bool _isAuthenticationTypeUnknown = true;
        private bool _isBasicAuthentication = false;
        private bool _isBusy = false;
        private bool _isSamlAuthentication = false;
        private static readonly ILog _logger = LogManager.GetLogger(typeof(LoginControlViewModel));
        private string _originator = "Default Originator";
        private bool _requireAdminAccess = false;
        private string _samlAuthUrl;
        private RelayCommand _discoveryCommand;

        [ExcludeFromCodeCoverage]
        public ICommand PerformAuthenticationDiscovery
        {
            get
            {
                // The command is built on first read and cached. CanExecute follows
                // CanDiscoverAuthType, and execution starts discovery on a background task without
                // waiting for it.
                return _discoveryCommand ?? (_discoveryCommand = new RelayCommand(param =>
                {
                    try
                    {
                        DiscoverAuthTypeAsync();
                    }
                    catch (Exception)
                    {

                    }
                }, predicate => CanDiscoverAuthType));
            }
        }



        public UserAuthenticationType AuthenticationType
        {
            get { return _authenticationType; }
            set
            {
                // The four flags are recomputed before the equality check, so they are refreshed
                // even when the same value is assigned again. For example, Basic gives IsBasic
                // true, IsSaml false, Known true, Unknown false, while Unknown or any other type
                // gives only Unknown true.
                IsBasicAuthentication = value == UserAuthenticationType.Basic;
                IsSamlAuthentication = value == UserAuthenticationType.SSO_SAML;
                IsAuthenticationTypeKnown = IsBasicAuthentication || IsSamlAuthentication;
                IsAuthenticationTypeUnknown = !IsAuthenticationTypeKnown;

                if (_authenticationType == value)
                {
                    return;
                }
                _authenticationType = value;
                RaisePropertyChanged("AuthenticationType");
            }
        }

        public BasicAuthControlViewModel BasicAuthDetails { get; private set; }

        public string BusyMessage
        {
            get
            {
                // Own message wins when it has visible text. Otherwise the child's message is
                // shown, so either view model's busy text surfaces through one binding.
                if (!string.IsNullOrWhiteSpace(BusyMessagePrivate))
                {
                    return BusyMessagePrivate;
                }
                return BasicAuthDetails.BusyMessage;
            }
        }

        private string BusyMessagePrivate
        {
            get { return _busyMessage; }
            set
            {
                if (_busyMessage == value)
                {
                    return;
                }
                _busyMessage = value;
                // Raises the public name rather than BusyMessagePrivate, since views bind to
                // BusyMessage.
                RaisePropertyChanged("BusyMessage");
            }
        }

        private bool CanDiscoverAuthType
        {
            get
            {
                // False for null, empty or whitespace input and for the untouched placeholder. The
                // comparison uses the current culture, not an ordinal match.
                return !string.IsNullOrWhiteSpace(EmailAddress)
                    && string.Compare(EmailAddress, DEFAULT_EMAIL_ADDRESS, StringComparison.CurrentCulture) != 0;
            }
        }

        public CustomerCapabilities CustomerCapabilities
        {
            get { return _capabilities; }
            private set
            {
                if (_capabilities == value)
                {
                    return;
                }
                _capabilities = value;
                RaisePropertyChanged("CustomerCapabilities");
            }
        }

        public DiscoveryParameters DiscoveryParameters { get; set; }

        private IDiscoveryService DiscoveryService
        {
            // Resolved through TelleraServicesManager on each read, so it follows whichever
            // manager is current.
            get { return TelleraServicesManager.Discovery; }
        }

        public string DiscoveryUrl
        {
            get { return TelleraServicesManager.Configuration.DiscoveryServiceURL.ToString(); }
            // new Uri throws on null or on text that is not a valid absolute URI, and the
            // configuration is left unchanged in that case.
            set { TelleraServicesManager.Configuration.DiscoveryServiceURL = new Uri(value); }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                if (_emailAddress == value)
                {
                    return;
                }
                _emailAddress = value;
                RaisePropertyChanged("EmailAddress");
            }
        }

        public string TelleraAuthResponseToken
        {
            get { return _telleraAuthResponseToken; }
            set
            {
                if (_telleraAuthResponseToken == value)
                {
                    return;
                }
                _telleraAuthResponseToken = value;
                RaisePropertyChanged("TelleraAuthResponseToken");

                //once we receive a response from the SSO authentication process, we mark then attempt to authentication with the value from the SSO
                if (!string.IsNullOrWhiteSpace(_telleraAuthResponseToken) && IsSamlAuthentication)
                {
                    BasicAuthDetails.PerformAuthentication(_telleraAuthResponseToken);
                }
            }
        }

        public IServicesManager TelleraServicesManager
        {
            get
            {
                // Falls back to ServicesManager.GetInstance() on first read unless the injecting
                // constructor has already supplied a manager.
                if (_telleraServicesManager == null)
                {
                    _telleraServicesManager = ServicesManager.GetInstance();
                }
                return _telleraServicesManager;
            }
            private set { _telleraServicesManager = value; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage == value)
                {
                    return;
                }
                _errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        public string ErrorStack
        {
            get { return _errorStack; }
            set
            {
                if (_errorStack == value)
                {
                    return;
                }
                _errorStack = value;
                RaisePropertyChanged("ErrorStack");
            }
        }

        public string InformationalMessage
        {
            get { return _informationalMessage; }
            set
            {
                if (_informationalMessage == value)
                {
                    return;
                }
                _informationalMessage = value;
                RaisePropertyChanged("InformationalMessage");
            }
        }

        public bool IsAuthenticated
        {
            get { return _isAuthenticated; }
            set
            {
                if (_isAuthenticated == value)
                {
                    return;
                }
                _isAuthenticated = value;
                RaisePropertyChanged("IsAuthenticated");
            }
        }

        public bool IsAuthenticationTypeKnown
        {
            get { return _isAuthenticationTypeKnown; }
            set
            {
                if (_isAuthenticationTypeKnown == value)
                {
                    return;
                }
                _isAuthenticationTypeKnown = value;
                RaisePropertyChanged("IsAuthenticationTypeKnown");
            }
        }

        public bool IsAuthenticationTypeUnknown
        {
            get { return _isAuthenticationTypeUnknown; }
            set
            {
                if (_isAuthenticationTypeUnknown == value)
                {
                    return;
                }
                _isAuthenticationTypeUnknown = value;
                RaisePropertyChanged("IsAuthenticationTypeUnknown");
            }
        }

        public bool IsBasicAuthentication
        {
            get { return _isBasicAuthentication; }
            private set
            {
                if (_isBasicAuthentication == value)
                {
                    return;
                }
                _isBasicAuthentication = value;
                RaisePropertyChanged("IsBasicAuthentication");
            }
        }

        public bool IsBusy
        {
            // The control counts as busy while either this view model or the child is busy.
            get { return IsBusyPrivate || BasicAuthDetails.IsBusy; }
        }

        private bool IsBusyPrivate
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                {
                    return;
                }
                _isBusy = value;
                // IsNotBusy is derived from IsBusy, so both names are raised together.
                RaisePropertyChanged("IsBusy");
                RaisePropertyChanged("IsNotBusy");
            }
        }

        public bool IsNotBusy
        {
            get { return !IsBusy; }
        }

        public bool IsSamlAuthentication
        {
            get { return _isSamlAuthentication; }
            set
            {
                if (_isSamlAuthentication == value)
                {
                    return;
                }
                _isSamlAuthentication = value;
                RaisePropertyChanged("IsSamlAuthentication");
            }
        }

        private static ILog Logger
        {
            get { return _logger; }
        }

        public string Originator
        {
            get { return _originator; }
            set
            {
                if (_originator == value)
                {
                    return;
                }
                _originator = value;
                RaisePropertyChanged("Originator");
            }
        }

        public bool RequireAdminAccess
        {
            get { return _requireAdminAccess; }
            set
            {
                if (_requireAdminAccess == value)
                {
                    return;
                }
                _requireAdminAccess = value;
                RaisePropertyChanged("RequireAdminAccess");
            }
        }

        public string SamlAuthUrl
        {
            get { return _samlAuthUrl; }
            set
            {
                if (_samlAuthUrl == value)
                {
                    return;
                }
                _samlAuthUrl = value;
                RaisePropertyChanged("SamlAuthUrl");
            }
        }

        public bool IsWebBrowserBusy
        {
            get { return _webBrowserBusy; }
            set
            {
                if(_webBrowserBusy == value)
                {
                    return;
                }
                _webBrowserBusy = value;
                RaisePropertyChanged("IsWebBrowserBusy");
            }
        }

        /// <summary>
        /// Unknown is applied before the child exists and again after its handler is attached. The
        /// second assignment does not change the value, so it only recomputes the flags and raises
        /// no AuthenticationType notification.
        /// </summary>
        public LoginControlViewModel()
        {
            AuthenticationType = UserAuthenticationType.Unknown;
            BasicAuthDetails = new BasicAuthControlViewModel(this);
            BasicAuthDetails.PropertyChanged += BasicAuthDetails_PropertyChanged;
            AuthenticationType = UserAuthenticationType.Unknown;
        }

        void BasicAuthDetails_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Re-raises the child's changes under this object's names, because IsBusy,
                // IsNotBusy and BusyMessage here read from the child as well.
                case "IsBusy":
                    //simply trigger notifications of this from the BasicAuthDetails property as well
                    RaisePropertyChanged("IsBusy");
                    RaisePropertyChanged("IsNotBusy");
                    break;
                case "BusyMessage":
                    RaisePropertyChanged("BusyMessage");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the child view model and flags exist before
        /// the supplied manager replaces the lazy default.
        /// </summary>
        public LoginControlViewModel(IServicesManager servicesManager)
            : this()
        {
            TelleraServicesManager = servicesManager;
        }

        /// <summary>
        /// Resets only this view model's busy state. IsBusy can stay true while the child is still
        /// busy, and BusyMessage then falls back to the child's text.
        /// </summary>
        public void ClearBusy()
        {
            IsBusyPrivate = false;
            BusyMessagePrivate = null;
        }

        public void DiscoverAuthTypeAsync()
        {
            // Runs discovery on a thread-pool task, so the property notifications it raises come
            // from that thread rather than the UI thread.
            Task.Factory.StartNew(() =>
                                DiscoverAuthType()
                                );
        }

        public void DiscoverAuthType()
        {
            // Busy is set before the try block, and the finally block clears it whether the call
            // succeeds or throws.
            SetBusy("Validating email address");
            AuthTypeResult authResponse;

            try
            {
                Logger.DebugFormat("Attempting to discover the auth type for user {0}", EmailAddress);

                // Clears earlier error text so a retry does not leave a stale message on screen.
                ErrorMessage = null;
                ErrorStack = null;
                authResponse = GetAuthenticationTypeResponse();
            }
            catch (System.Net.WebException webException)
            {
                // Network failures get their own wording. The message and stack are stored for the
                // view, then wrapped in TelleraAuthenticationException and rethrown, so the code
                // after the try block never runs on failure.
                var message = string.Format("There was an error communicating to the authentication services: {0}", webException.Message);
                Logger.Error(message, webException);
                ErrorMessage = message;
                ErrorStack = webException.StackTrace;
                throw new TelleraAuthenticationException(message, webException);
            }
            catch (Exception exception)
            {

                // Any other failure follows the same path with a generic message.
                var message = string.Format("There was an unknown error: {0}", exception.Message);
                Logger.Error(message, exception);
                ErrorMessage = message;
                ErrorStack = exception.StackTrace;
                throw new TelleraAuthenticationException(message, exception);
            }
            finally
            {
                ClearBusy();
            }
            // authResponse is definitely assigned here, because both catch blocks rethrow.
            AuthenticationType = authResponse.UserAuthType;
            Logger.InfoFormat("Determined user {0} has auth type of {1}", EmailAddress, AuthenticationType);
            // SamlAuthUrl is updated only for SAML users. For other types it keeps its earlier
            // value until ResetDiscoveryAndAuthStatus clears it.
            if (AuthenticationType == UserAuthenticationType.SSO_SAML)
            {
                SamlAuthUrl = authResponse.Location;
                Logger.DebugFormat("Since user was SSO/SAML, using the auth url of {0}", SamlAuthUrl);
            }
        }

        public AuthTypeResult GetAuthenticationTypeResponse()
        {
            // Asks the discovery service which authentication-type service to use, then delegates
            // to the overload.
            var authTypeService = DiscoveryService.GetAuthenticationService();
            return GetAuthenticationTypeResponse(authTypeService);
        }

        /// <summary>
        /// Accepts the service as a parameter, so a caller can supply its own implementation. A new
        /// RestClient is created for each call, and the current EmailAddress is sent.
        /// </summary>
        public AuthTypeResult GetAuthenticationTypeResponse(IAuthenticationTypeService authTypeService)
        {
            return authTypeService.GetAuthenticationType(new RestClient(), EmailAddress);
        }

        [ExcludeFromCodeCoverage]
        private void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied to a local, so the null check and the invocation use the same
            // delegate even if a subscriber detaches in between.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void ResetDiscoveryAndAuthStatus()
        {
            // Setting the token to null never starts authentication, because the token setter
            // requires a non-empty value.
            AuthenticationType = UserAuthenticationType.Unknown;
            SamlAuthUrl = null;
            TelleraAuthResponseToken = null;
        }

        public void SetAuthenticationSuccessDetails(CustomerCapabilities capabilities, string telleraAuthResponseToken)
        {
            // The token is stored before IsAuthenticated changes, so in SAML mode a new non-empty
            // token reaches the child first. IsAuthenticated is true only when capabilities are
            // not null; passing null marks the user as not authenticated.
            CustomerCapabilities = capabilities;
            TelleraAuthResponseToken = telleraAuthResponseToken;
            IsAuthenticated = CustomerCapabilities != null;
        }

        public void SetBusy(string busyMessage)
        {
            // Sets only this view model's busy state and message. The child's busy state is not
            // affected.
            IsBusyPrivate = true;
            BusyMessagePrivate = busyMessage;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
