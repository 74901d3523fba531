/*
 * Presents a successful sync. Back is hidden, and Next is widened, shown, enabled and labelled
 * Launch Admin Console. A link's mouse-up handler sets ContinueWithSyncManager on the view model
 * and then forces the host to advance. The Next action always returns true.
 */
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TELLERA.SyncManager.Console.Wizard.Views.Panes
{
    /// <summary>
    /// Interaction logic for SynchronizationSucceededPane.xaml
    /// </summary>
    public partial class SynchronizationSucceededPane : WizardPane, IWizardPane
    {
        public SynchronizationSucceededPane(IMainWindow mainUiHanlders, ConfigurationData configData)
            : base(mainUiHanlders)
        {
            var vm = new SynchronizationSucceededViewModel(configData);
            Model = vm;

            InitializeComponent();
        }

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            this.MainWindow.HideBack();
            // The width is set before the button is shown and relabelled.
            this.MainWindow.SetNextButtonWidth(285);
            this.MainWindow.ShowNext();
            this.MainWindow.EnableNext();
            var vm = Model as SynchronizationSucceededViewModel;
            vm.NextText = "Launch Admin Console";
        }

        public async Task<bool> NextActionAsync()
        {
            var result = true;
            return true;
        }

        private void PanelLink_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SynchronizationSucceededViewModel modelToUse = this.Model as SynchronizationSucceededViewModel;
            // The flag is set before ForceNext so that it is already on the model when the host
            // advances.
            modelToUse.ContinueWithSyncManager = true;

            this.MainWindow.ForceNext();
        }
    }
}
