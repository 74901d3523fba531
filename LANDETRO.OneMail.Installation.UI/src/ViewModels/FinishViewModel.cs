namespace LANDETRO.OneMail.Installation.UI.ViewModels
{
    /// <summary>
    /// End of the installation: whether the Sync Manager can be launched.
    /// </summary>
    public class FinishViewModel : WizardPaneViewModel
    {
        private bool _isSyncManagerInstalled = true;
        public bool IsSyncManagerInstalled { get { return _isSyncManagerInstalled; } set { Set(ref _isSyncManagerInstalled, value); } }
    }
}
