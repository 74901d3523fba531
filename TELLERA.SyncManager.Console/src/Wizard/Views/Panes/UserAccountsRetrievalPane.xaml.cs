/*
 * Lets the user choose a server for retrieving user accounts. The domain service loads domain
 * controllers into the view model and domains into its Submodel. It does so during initialisation
 * only while no server is selected, and it reloads controllers when the image is clicked. Next is
 * enabled or disabled as the combo box text changes, and the Next action returns false while the
 * selected server is empty. A hyperlink raises ShowPortsAndProtocols, which is wired to the
 * handler passed to the constructor.
 */
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using TELLERA.SyncManager.Console.Wizard.Helpers;
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using log4net;
using System;

namespace TELLERA.SyncManager.Console.Wizard.Views.Panes
{
    /// <summary>
    /// Interaction logic for UserAccountsRetrievalPane.xaml
    /// </summary>
    public partial class UserAccountsRetrievalPane : WizardPane, IWizardPane
    {
        private readonly IDomainService domainService;
        public event ShowPortsAndProtocolsHandler ShowPortsAndProtocols;

        public UserAccountsRetrievalPane(ShowPortsAndProtocolsHandler showPortsAndProtocolsMethod, IMainWindow mainUiHanlders, IDomainService service = null)
            : base(mainUiHanlders)
        {
            // The parameter defaults to null, and null falls back to a new DomainService, so a
            // caller can supply a substitute service.
            domainService = service;
            if (domainService == null)
            {
                domainService = new DomainService();
            }

            var vm = new UserAccountsRetrievalViewModel();
            Model = vm;

            this.ShowPortsAndProtocols += showPortsAndProtocolsMethod;

            InitializeComponent();
        }

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            var vm = Model as UserAccountsRetrievalViewModel;
            vm.NextText = "Synchronize";
            // Loading happens only when no server is selected, so returning to this pane keeps an
            // existing choice. The task from LoadDomainControllers is not awaited, so
            // initialisation carries on while the controllers load.
            if (String.IsNullOrEmpty(vm.SelectedServer))
            {
                this.MainWindow.DisableNext();
                domainService.LoadDomainControllers(vm);
                domainService.LoadDomains(vm.Submodel);
            }
            
            this.MainWindow.ShowNext();
            this.MainWindow.ShowBack();
            this.MainWindow.EnableNext();
            this.MainWindow.DisableBack();
            this.MainWindow.SetNextButtonWidth(160);
        }

        public async Task<bool> NextActionAsync()
        {
            var result = true;
            var vm = Model as UserAccountsRetrievalViewModel;

            // A null or empty server returns false, and any other text returns true.
            return String.IsNullOrEmpty(vm.SelectedServer) ? false : true;
        }

        private void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The event stays null if a null handler was passed to the constructor, because adding
            // null leaves an event unchanged.
            if (this.ShowPortsAndProtocols != null)
            {
                this.ShowPortsAndProtocols(this, null);
            }
        }

        private void ImageAwesome_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var vm = Model as UserAccountsRetrievalViewModel;
            domainService.LoadDomainControllers(vm);
        }

        private void ComboBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var vm = Model as UserAccountsRetrievalViewModel;
            // Next is enabled for any non-empty selection, which matches the check in
            // NextActionAsync.
            if (!String.IsNullOrEmpty(vm.SelectedServer))
            {
                this.MainWindow.EnableNext();
            }
            else
            {
                this.MainWindow.DisableNext();
            }
        }
    }
}
