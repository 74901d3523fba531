namespace LANDETRO.OneMail.Installation.UI.ViewModels
{
    /// <summary>
    /// How the other machines reach this controller.
    /// </summary>
    public class NetworkViewModel : WizardPaneViewModel
    {
        private string _controllerFqdn;
        public string ControllerFqdn { get { return _controllerFqdn; } set { Set(ref _controllerFqdn, value); } }
        private string _controllerFriendlyName;
        public string ControllerFriendlyName { get { return _controllerFriendlyName; } set { Set(ref _controllerFriendlyName, value); } }
        private ushort? _controllerTcpPort;
        public ushort? ControllerTcpPort { get { return _controllerTcpPort; } set { Set(ref _controllerTcpPort, value); } }
    }
}
