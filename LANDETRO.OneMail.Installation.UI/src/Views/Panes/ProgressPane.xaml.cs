using System;
using LANDETRO.OneMail.Installation.UI.ViewModels;
using LANDETRO.OneMail.Installation.UI.Wizard;

namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    /// <summary>
    /// Starts the installation when shown and follows its progress.
    /// </summary>
    public partial class ProgressPane : WizardPane, IWizardPane
    {
        public ProgressPane(StartInstallHandler startInstallMethod, WizardUIHandlers wizardUIHandlers)
            : base(wizardUIHandlers)
        {
            StartInstall += startInstallMethod;
            InitializeComponent();
        }

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            FireHideBack();
            FireHideNext();
            PersistData(Model ?? new WizardPaneViewModel());
            StartInstall(this, EventArgs.Empty);
        }

        public bool NextAction()
        {
            return true;
        }

        public event StartInstallHandler StartInstall;
    }
}
