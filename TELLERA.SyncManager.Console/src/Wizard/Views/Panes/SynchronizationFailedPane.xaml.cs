/*
 * Presents a sync failure as a wizard pane whose view model is built from the configuration data.
 * On initialisation it relabels Next as Retry and Back as Skip, then shows and enables both
 * buttons. Its Next action always returns true.
 */
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using System.Threading.Tasks;

namespace TELLERA.SyncManager.Console.Wizard.Views.Panes
{
    /// <summary>
    /// Interaction logic for SynchronizationFailedPane.xaml
    /// </summary>
    public partial class SynchronizationFailedPane : WizardPane, IWizardPane
    {
        public SynchronizationFailedPane(IMainWindow mainUiHanlders, ConfigurationData configData)
            : base(mainUiHanlders)
        {
            var vm = new SynchronizationFailedViewModel(configData);
            Model = vm;

            InitializeComponent();
        }

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            var vm = Model as SynchronizationFailedViewModel;
            // The labels are set on the view model, while visibility and enabled state go through
            // the host window.
            vm.NextText = "Retry";
            vm.BackText = "Skip";
            this.MainWindow.ShowNext();
            this.MainWindow.ShowBack();
            this.MainWindow.EnableNext();
            this.MainWindow.EnableBack();
        }

        public async Task<bool> NextActionAsync()
        {
            var result = true;

            return true;
        }

    }
}
