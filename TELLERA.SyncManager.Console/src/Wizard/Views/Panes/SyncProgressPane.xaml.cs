/*
 * Shows synchronization progress as a wizard pane with both navigation buttons hidden. The
 * constructor attaches a new progress view model, and initialisation clears that model's current
 * message. The Loaded handler passes the model and the host window to SyncJobs and starts its
 * background work. The Next action always returns true.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using TELLERA.SyncManager.Console.Wizard.Helpers;
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using log4net;

namespace TELLERA.SyncManager.Console.Wizard.Views.Panes
{
    /// <summary>
    /// Interaction logic for SyncProgressPane.xaml
    /// </summary>
    public partial class SyncProgressPane : WizardPane, IWizardPane
    {
        public SyncProgressPane(IMainWindow mainUiHanlders)
            : base(mainUiHanlders)
        {
            var vm = new SyncProgressViewModel();
            Model = vm;

            InitializeComponent();
        }

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            this.MainWindow.HideBack();
            this.MainWindow.HideNext();
            // Model is the base-class property assigned in the constructor, so this cast yields
            // the view model created there.
            var vm = Model as SyncProgressViewModel;
            vm.CurrentMessage = "";
        }

        public async Task<bool> NextActionAsync()
        {
            var result = true;
            return true;
        }

        private void WizardPane_Loaded(object sender, RoutedEventArgs e)
        {
            // SyncJobs receives the same view model the pane displays, along with the host window.
            SyncJobs syncJob = new SyncJobs(Model as SyncProgressViewModel, MainWindow);
            syncJob.LaunchBackgroundWork();
        }

    }
}
