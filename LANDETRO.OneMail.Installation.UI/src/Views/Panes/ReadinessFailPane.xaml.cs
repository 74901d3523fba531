using System;
using LANDETRO.OneMail.Installation.UI.ViewModels;
using LANDETRO.OneMail.Installation.UI.Wizard;

namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    /// <summary>
    /// The readiness tests that failed, with their resolution steps.
    /// </summary>
    public partial class ReadinessFailPane : WizardPane, IWizardPane
    {
        public ReadinessFailPane(WizardUIHandlers wizardUIHandlers)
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
        }

        public bool NextAction()
        {
            return true;
        }
    }
}
