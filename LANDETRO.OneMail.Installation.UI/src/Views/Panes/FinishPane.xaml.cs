using System;
using LANDETRO.OneMail.Installation.UI.ViewModels;
using LANDETRO.OneMail.Installation.UI.Wizard;

namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    /// <summary>
    /// End of the installation: Next launches the Sync Manager when it was installed, Back closes.
    /// </summary>
    public partial class FinishPane : WizardPane, IWizardPane
    {
        public FinishPane(WizardUIHandlers wizardUIHandlers)
            : base(wizardUIHandlers)
        {
            InitializeComponent();
        }

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            var model = Model as FinishViewModel ?? new FinishViewModel();
            model.BackText = "Close";
            model.NextText = "Launch Sync Manager";
            FireShowBack();
            FireEnableBack();
            FireSetBackAsDefault();
            if (model.IsSyncManagerInstalled) FireShowNext(); else FireHideNext();
            PersistData(model);
        }

        public bool NextAction()
        {
            return true;
        }
    }
}
