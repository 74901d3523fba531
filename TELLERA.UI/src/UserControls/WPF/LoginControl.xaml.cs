/*
 * Hosts a WPF login panel whose state lives in a LoginControlViewModel built around an
 * IServicesManager, and most public properties read or write straight through to that view model.
 * Each constructor obtains the services manager in its own way (registry defaults, a blank
 * configuration, a discovery URL, or a caller-supplied instance). It then calls SetDataContext,
 * which creates the view model and makes it the DataContext. Two handlers watch the view model's
 * PropertyChanged: one forwards SAML toggles as SSOLoginChanged, and the other, attached in
 * OnInitialized, raises AuthenticationComplete once IsAuthenticated turns true. Cancel raises the
 * same event with a Failure result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using TELLERA.Datacenter.Services.Authentication;
using TELLERA.Datacenter.Services.Discovery;
using TELLERA.Datacenter.Services.Registration;
using TELLERA.UI.UserControls.WPF.ViewModels;
using TELLERA.Datacenter;

namespace TELLERA.UI.UserControls.WPF
{
    /// <summary>
    /// Interaction logic for LoginControl.xaml
    /// </summary>
    public partial class LoginControl : UserControl
    {
        #region Public events

        /// <summary>
        /// On authentication, subscribers receive a Success result with email, authentication type,
        /// token and capabilities. When Cancel is clicked, they receive a Failure result carrying
        /// only the email address.
        /// </summary>
        public delegate void TelleraAuthenticationEventHandler(object sender, TelleraAuthenticationEventArgs e);
        public event TelleraAuthenticationEventHandler AuthenticationComplete;

        #endregion  // Public events

        #region Public propeties

        public UserAuthenticationType AuthenticationType
        {
            get { return ViewModel.AuthenticationType; }
        }

        public IServicesConfiguration Configuration
        {
            get { return this.ServicesManager.Configuration; }
        }

        public CustomerCapabilities CustomerCapabilities
        {
            get { return this.ViewModel.CustomerCapabilities; }
        }

        public string DiscoveryUrl
        {
            get { return ViewModel.DiscoveryUrl; }
            set { ViewModel.DiscoveryUrl = value; }
        }

        public string EmailAddress
        {
            get { return ViewModel.EmailAddress; }
            set { ViewModel.EmailAddress = value; }
        }

        public string ErrorMessage
        {
            get { return ViewModel.ErrorMessage; }
            set { ViewModel.ErrorMessage = value; }
        }

        public string TelleraAuthResponseToken
        {
            get { return ViewModel.TelleraAuthResponseToken; }
        }

        public string InformationalMessage
        {
            get { return ViewModel.InformationalMessage; }
            set { ViewModel.InformationalMessage = value; }
        }

        /// <summary>
        /// Every constructor sets this before creating the view model, which receives this
        /// instance. Assigning another manager later changes what Configuration returns, but not
        /// the reference the view model already holds.
        /// </summary>
        public IServicesManager ServicesManager
        {
            get;
            set;
        }

        public string Originator
        {
            get { return ViewModel.Originator; }
            set { ViewModel.Originator = value; }
        }

        public bool RequireAdminAccess
        {
            get { return ViewModel.RequireAdminAccess; }
            set { ViewModel.RequireAdminAccess = value; }
        }

        /// <summary>
        /// Kept so the SAML window can be closed when authentication succeeds; within this class it
        /// is only closed or cleared.
        /// </summary>
        protected Window SamlAuthWindow { get; set; }
        /// <summary>
        /// Both PropertyChanged handlers and the DataContext are attached to the instance created
        /// in SetDataContext, so assigning another view model here does not move them.
        /// </summary>
        public LoginControlViewModel ViewModel { get; set; }

        #endregion  // Public properties

        #region Constructors

        public LoginControl()
        {
            // Uses the registry-backed default configuration when one can be loaded, otherwise
            // starts from a blank configuration.
            if (ServicesConfiguration.CanLoadFromRegistry)
            {
                this.ServicesManager = new ServicesManager(ServicesConfiguration.Default);
            }
            else
            {
                this.ServicesManager = new ServicesManager(ServicesConfiguration.Blank);
            }
            SetDataContext();
        }

        public LoginControl(DiscoveryParameters discoveryParameters)
        {
            // The configuration is derived only from the discovery service URL in the parameters.
            var config = ServicesConfiguration.FromDiscoveryUrl(discoveryParameters.DiscoveryServiceUrl);
            this.ServicesManager = new ServicesManager(config);
            SetDataContext();
        }

        public LoginControl(IServicesManager servicesManager)
        {
            this.ServicesManager = servicesManager;
            SetDataContext();
        }

        /// <summary>
        /// Every constructor ends here, so ViewModel is non-null before OnInitialized subscribes to
        /// it.
        /// </summary>
        private void SetDataContext()
        {
            var viewModel = new LoginControlViewModel(this.ServicesManager);
            viewModel.PropertyChanged += SsoLoginPropertyChanged;
            DataContext = ViewModel = viewModel;
        }

        /// <summary>
        /// Only IsSamlAuthentication is forwarded, matched case-insensitively. The sender is cast
        /// to LoginControlViewModel, so this handler relies on being attached to that view model
        /// only.
        /// </summary>
        private void SsoLoginPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (String.Compare(e.PropertyName, "IsSamlAuthentication", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (this.SSOLoginChanged != null)
                {
                    // The ToggleEventArgs carries the new SAML state, e.g. true after switching to
                    // single sign-on.
                    this.SSOLoginChanged(sender, new ToggleEventArgs(((LoginControlViewModel)sender).IsSamlAuthentication));
                }
            }
        }

        #endregion  // Constructors

        #region Methods

        /// <summary>
        /// InitializeComponent must run first so that txtEmailAddress exists for the SelectAll call
        /// at the end.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            // invoke auto generated initialization code
            this.InitializeComponent();
            base.OnInitialized(e);
            
            ViewModel.PropertyChanged += (sender, obj) =>
                {
                    switch (obj.PropertyName)
                    {
                        case "IsAuthenticated":
                            if (ViewModel.IsAuthenticated)
                            {
                                // With no subscribers nothing happens here, and that includes
                                // leaving any SAML window open.
                                if (this.AuthenticationComplete != null)
                                {
                                    // in the event that a SAML login window is open, let's close it now that
                                    // we're authenticated.
                                    if (SamlAuthWindow != null)
                                    {
                                        SamlAuthWindow.Close();
                                        // Dropping the reference means a later IsAuthenticated
                                        // notification does not try to close the same window
                                        // again.
                                        SamlAuthWindow = null;
                                    }

                                    // Token, type and capabilities are read from the view model at
                                    // the moment IsAuthenticated turns true.
                                    var args = new TelleraAuthenticationEventArgs()
                                    {
                                        EmailAddress = ViewModel.EmailAddress,
                                        AuthenticationType = ViewModel.AuthenticationType,
                                        AuthenticationResponseToken = ViewModel.TelleraAuthResponseToken,
                                        Capabilities = ViewModel.CustomerCapabilities,
                                        Result = TelleraAuthenticationEventArgs.AuthenticationResult.Success
                                    };
                                    AuthenticationComplete(this, args);
                                }
                            }

                            break;

                        case "IsSamlAuthentication":
                            // if it's basic authentication, don't worry about closing the SAML window.
                            if (!ViewModel.IsSamlAuthentication)
                            {
                                // Switching SAML off leaves SamlAuthWindow untouched.
                                return;
                            }

                            // remove any lingering SSO login window
                            SamlAuthWindow = null;
                            // This branch only drops the reference; the window itself is not
                            // closed here.
                            break;

                        default:
                            return;
                    }
                };

            // Selecting any prefilled address lets the user overwrite it by typing.
            txtEmailAddress.SelectAll();
        }

        public event ToggleStateEventHandler SSOLoginChanged;
        #endregion  // Methods

        #region Event handlers

        /// <summary>
        /// By default a TextBox.Text binding updates its source only on lost focus. The source is
        /// therefore pushed on every keystroke, so the view model holds the current address before
        /// its discovery and authentication status is reset.
        /// </summary>
        private void txtEmailAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Update model
            var bindingExpression = ((TextBox)sender).GetBindingExpression(TextBox.TextProperty);
            bindingExpression.UpdateSource();

            // Clear out previous discovery or auth attempts
            ViewModel.ResetDiscoveryAndAuthStatus();
        }

        /// <summary>
        /// Reports a Failure result carrying only the email address; unlike the success path, the
        /// sender passed on is the clicked button rather than this control.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            var args = new TelleraAuthenticationEventArgs()
            {
                EmailAddress = ViewModel.EmailAddress,
                Result = TelleraAuthenticationEventArgs.AuthenticationResult.Failure
            };
            if (AuthenticationComplete != null)
            {
                AuthenticationComplete(sender, args);
            }
        }

        #endregion  // Event handlers
    }
}
