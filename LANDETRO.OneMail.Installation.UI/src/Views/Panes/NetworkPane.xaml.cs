using System;
using LANDETRO.OneMail.Installation.UI.ViewModels;
using LANDETRO.OneMail.Installation.UI.Wizard;

namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    /// <summary>
    /// How the other machines reach this controller: its name and TCP port.
    /// </summary>
    public partial class NetworkPane : WizardPane, IWizardPane
    {
        public NetworkPane(WizardUIHandlers wizardUIHandlers)
            : base(wizardUIHandlers)
        {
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
            PersistData(Model as NetworkViewModel ?? new NetworkViewModel());
        }

        public bool NextAction()
        {
            var model = (NetworkViewModel)Model;
            return !string.IsNullOrWhiteSpace(model.ControllerFqdn) && !string.IsNullOrWhiteSpace(model.ControllerFriendlyName) && model.ControllerTcpPort.HasValue;
        }
    }
}
