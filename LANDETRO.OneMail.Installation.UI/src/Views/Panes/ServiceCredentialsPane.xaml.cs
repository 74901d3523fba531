using System;
using LANDETRO.OneMail.Installation.UI.ViewModels;
using LANDETRO.OneMail.Installation.UI.Wizard;
using System.Threading.Tasks;
using LANDETRO.OneMail.Installation.UI.Services;

namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    /// <summary>
    /// The local account the services will run under, checked against the domain or this machine.
    /// </summary>
    public partial class ServiceCredentialsPane : WizardPane, IWizardPane
    {
        public ServiceCredentialsPane(WizardUIHandlers wizardUIHandlers, ICapabilityService capabilityService)
            : base(wizardUIHandlers)
        {
            _capabilityService = capabilityService;
            InitializeComponent();
        }

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            FireShowBack();
            FireEnableBack();
            FireShowNext();
            FireEnableNext();
            FireSetNextAsDefault();
            PersistData(Model as ServiceCredentialsViewModel ?? new ServiceCredentialsViewModel());
        }

        public bool NextAction()
        {
            var model = (ServiceCredentialsViewModel)Model;
            return !string.IsNullOrWhiteSpace(model.Domain) && !string.IsNullOrWhiteSpace(model.Username) && !string.IsNullOrEmpty(model.Password);
        }

        private readonly ICapabilityService _capabilityService;

        /// <summary>
        /// Checks the account off the UI thread; IsAuthenticationFailed tells the outcome.
        /// </summary>
        public async Task AuthenticateAsync()
        {
            var model = (ServiceCredentialsViewModel)Model;
            bool authenticated = await Task.Run(() => _capabilityService.AuthenticateLocalAccount(model.Domain, model.Username, model.Password));
            model.IsAuthenticationFailed = !authenticated;
        }

        private void PasswordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            ((ServiceCredentialsViewModel)Model).Password = PasswordBox.Password;
        }
    }
}
