using System;
using LANDETRO.OneMail.Installation.UI.ViewModels;
using LANDETRO.OneMail.Installation.UI.Wizard;

namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    /// <summary>
    /// Features of a secondary installation.
    /// </summary>
    public partial class SecondaryModePane : WizardPane, IWizardPane
    {
        public SecondaryModePane(WizardUIHandlers wizardUIHandlers)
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
            PersistData(Model as SecondaryModeViewModel ?? new SecondaryModeViewModel());
        }

        public bool NextAction()
        {
            return true;
        }
    }
}
