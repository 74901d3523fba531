namespace LANDETRO.OneMail.Installation.UI.ViewModels
{
    /// <summary>
    /// Choice between a primary and a secondary installation; the two are exclusive.
    /// </summary>
    public class InstallModeViewModel : WizardPaneViewModel
    {
        private bool _primary;
        private bool _primaryWarnAccepted;

        public bool Primary { get { return _primary; } set { Set(ref _primary, value); OnPropertyChanged("Secondary"); } }
        public bool Secondary { get { return !_primary; } set { Primary = !value; } }
        public bool PrimaryWarnAccepted { get { return _primaryWarnAccepted; } set { Set(ref _primaryWarnAccepted, value); } }
    }
}
