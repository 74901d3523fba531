using System;
using LANDETRO.OneMail.Installation.UI.ViewModels;
using LANDETRO.OneMail.Installation.UI.Wizard;

namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    /// <summary>
    /// The product is already installed: Next uninstalls it, Back closes.
    /// </summary>
    public partial class InstalledPane : WizardPane, IWizardPane
    {
        public InstalledPane(WizardUIHandlers wizardUIHandlers)
            : base(wizardUIHandlers)
        {
            InitializeComponent();
        }

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            var model = Model ?? new WizardPaneViewModel();
            model.BackText = "Close";
            model.NextText = "Uninstall";
            FireShowBack();
            FireEnableBack();
            FireShowNext();
            FireEnableNext();
            FireSetBackAsDefault();
            PersistData(model);
        }

        public bool NextAction()
        {
            return true;
        }
    }
}
