using System;
using LANDETRO.OneMail.Installation.UI.ViewModels;
using LANDETRO.OneMail.Installation.UI.Wizard;

namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    /// <summary>
    /// Summary before the installation; Next starts it, elevated.
    /// </summary>
    public partial class ReadyPane : WizardPane, IWizardPane
    {
        public ReadyPane(WizardUIHandlers wizardUIHandlers)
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
            FireSetNextElevated();
            var model = Model ?? new ReadyViewModel();
            model.NextText = "Install";
            PersistData(model);
        }

        public bool NextAction()
        {
            return true;
        }
    }
}
