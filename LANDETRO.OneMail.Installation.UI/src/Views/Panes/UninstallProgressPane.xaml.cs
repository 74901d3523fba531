using System;
using LANDETRO.OneMail.Installation.UI.ViewModels;
using LANDETRO.OneMail.Installation.UI.Wizard;

namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    /// <summary>
    /// Starts the uninstallation when shown and follows its progress.
    /// </summary>
    public partial class UninstallProgressPane : WizardPane, IWizardPane
    {
        public UninstallProgressPane(StartUninstallHandler startUninstallMethod, WizardUIHandlers wizardUIHandlers)
            : base(wizardUIHandlers)
        {
            StartUninstall += startUninstallMethod;
            InitializeComponent();
        }

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            FireHideBack();
            FireHideNext();
            PersistData(Model ?? new WizardPaneViewModel());
            StartUninstall(this, EventArgs.Empty);
        }

        public bool NextAction()
        {
            return true;
        }

        public event StartUninstallHandler StartUninstall;
    }
}
