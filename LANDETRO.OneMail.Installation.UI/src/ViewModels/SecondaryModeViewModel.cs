namespace LANDETRO.OneMail.Installation.UI.ViewModels
{
    /// <summary>
    /// Features of a secondary installation.
    /// </summary>
    public class SecondaryModeViewModel : WizardPaneViewModel
    {
        private bool _synchronizationFeature;
        public bool SynchronizationFeature { get { return _synchronizationFeature; } set { Set(ref _synchronizationFeature, value); } }
        private bool _emailRecoveryFeature;
        public bool EmailRecoveryFeature { get { return _emailRecoveryFeature; } set { Set(ref _emailRecoveryFeature, value); } }
        private bool _windowsAuthenticationFeature;
        public bool WindowsAuthenticationFeature { get { return _windowsAuthenticationFeature; } set { Set(ref _windowsAuthenticationFeature, value); } }
    }
}
