using System;
using LANDETRO.OneMail.Installation.UI.ViewModels;
using LANDETRO.OneMail.Installation.UI.Wizard;
using System.Threading.Tasks;
using LANDETRO.OneMail.Installation.UI.Services;
using TELLERA.Customer;

namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    /// <summary>
    /// Signs the account in with the Datacenter, then moves on by itself; the window reads the outcome from the shared credentials model.
    /// </summary>
    public partial class CredentialsValidationPane : WizardPane, IWizardPane
    {
        public CredentialsValidationPane(WizardUIHandlers wizardUIHandlers, ICapabilityService capabilityService)
            : base(wizardUIHandlers)
        {
            _capabilityService = capabilityService;
            InitializeComponent();
        }

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            FireHideBack();
            FireHideNext();
            var model = (CredentialsViewModel)Model;
            Task.Run(() =>
            {
                ServiceCapabilities capabilities = _capabilityService.Authenticate(model.EmailAddress, model.Password, model.WebServiceUrl);
                model.IsCustomerAuthenticated = capabilities != null;
                if (capabilities != null)
                {
                    model.DistributedSyncEnabled = capabilities.DistributedSyncEnabled;
                    // Without distributed sync the customer has one sync manager: this installation.
                    model.IsPrimaryInstall = !capabilities.DistributedSyncEnabled;
                    model.CurrentMachineFqdn = Capabilities.FQDN;
                    model.CurrentMachineName = Capabilities.FriendlyName;
                }
            }).ContinueWith(task => Dispatcher.BeginInvoke((Action)FireForceNext));
        }

        public bool NextAction()
        {
            return true;
        }

        private readonly ICapabilityService _capabilityService;
    }
}
