using System;

namespace LANDETRO.OneMail.Installation.UI.ViewModels
{
    /// <summary>
    /// The customer's Datacenter account and what its validation found out.
    /// </summary>
    public class CredentialsViewModel : WizardPaneViewModel
    {
        private string _emailAddress;
        public string EmailAddress { get { return _emailAddress; } set { Set(ref _emailAddress, value); } }
        private string _password;
        public string Password { get { return _password; } set { Set(ref _password, value); } }
        private Uri _webServiceUrl;
        public Uri WebServiceUrl { get { return _webServiceUrl; } set { Set(ref _webServiceUrl, value); } }
        private bool _isCustomerAuthenticated;
        public bool IsCustomerAuthenticated { get { return _isCustomerAuthenticated; } set { Set(ref _isCustomerAuthenticated, value); } }
        private bool _isCustomerAuthenticationFailed;
        public bool IsCustomerAuthenticationFailed { get { return _isCustomerAuthenticationFailed; } set { Set(ref _isCustomerAuthenticationFailed, value); } }
        private string _validationMessage;
        public string ValidationMessage { get { return _validationMessage; } set { Set(ref _validationMessage, value); } }
        private string _currentMachineFqdn;
        public string CurrentMachineFqdn { get { return _currentMachineFqdn; } set { Set(ref _currentMachineFqdn, value); } }
        private string _currentMachineName;
        public string CurrentMachineName { get { return _currentMachineName; } set { Set(ref _currentMachineName, value); } }
        private bool _distributedSyncEnabled;
        public bool DistributedSyncEnabled { get { return _distributedSyncEnabled; } set { Set(ref _distributedSyncEnabled, value); } }
        private bool _isPrimaryInstall;
        public bool IsPrimaryInstall { get { return _isPrimaryInstall; } set { Set(ref _isPrimaryInstall, value); } }
    }
}
