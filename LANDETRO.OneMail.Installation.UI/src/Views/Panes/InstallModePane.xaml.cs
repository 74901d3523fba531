using System;
using LANDETRO.OneMail.Installation.UI.ViewModels;
using LANDETRO.OneMail.Installation.UI.Wizard;

namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    /// <summary>
    /// Choice between a primary and a secondary installation.
    /// </summary>
    public partial class InstallModePane : WizardPane, IWizardPane
    {
        public InstallModePane(WizardUIHandlers wizardUIHandlers)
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
            PersistData(Model as InstallModeViewModel ?? new InstallModeViewModel());
        }

        public bool NextAction()
        {
            return true;
        }
    }
}
