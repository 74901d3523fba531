/*
 * Shows the welcome pane with both navigation buttons hidden. It starts WelcomePageChecks in the
 * background and gives it the host window and the welcome view model. Unlike the other panes, this
 * one runs InitializeComponent before assigning the model. The Next action always returns true.
 */
using System.Threading.Tasks;
using System.Windows;
using TELLERA.SyncManager.Console.Wizard.Helpers;
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using log4net;

namespace TELLERA.SyncManager.Console.Wizard.Views.Panes
{
    /// <summary>
    /// Interaction logic for WelcomePane.xaml
    /// </summary>
    public partial class WelcomePane : WizardPane, IWizardPane
    {
        public WelcomePane(IMainWindow mainUiHanlders)
            : base(mainUiHanlders)
        {
            InitializeComponent();

            var vm = new WelcomeViewModel();
            Model = vm;
        }

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            this.MainWindow.HideNext();
            this.MainWindow.HideBack();
            WelcomePageChecks check = new WelcomePageChecks(this.MainWindow, Model as WelcomeViewModel);
            check.StartDoingChecksInBackground();
        }

        public async Task<bool> NextActionAsync()
        {
            var result = true;
            return true;
        }

    }
}
