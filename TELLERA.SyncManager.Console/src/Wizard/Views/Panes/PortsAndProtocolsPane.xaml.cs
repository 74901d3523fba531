/*
 * Lets the user edit the directory provider's port, maximum results and domains, with Next
 * relabelled OK and Back relabelled Cancel. InitialiseWizardPane loads domains through the domain
 * service only when the model has none yet, then copies values from configData.DirectoryProvider
 * into the model. NextActionAsync checks the range of each number and focuses the first field that
 * is out of range. Clicking the icon reloads the domain list, and typing in either number box
 * clears the error text.
 */
using TELLERA.SyncManager.Console.Wizard.Helpers;
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using System;
using System.Threading.Tasks;
using TELLERA.SyncManager.Console.Wizard;
using System.Windows.Controls;

namespace TELLERA.SyncManager.Console.Wizard.Views.Panes
{
    /// <summary>
    /// Interaction logic for PortsAndProtocolsPane.xaml
    /// </summary>
	public partial class PortsAndProtocolsPane : WizardPane, IWizardPane
	{
        private IDomainService domainService;
        private ConfigurationData configData;

        public PortsAndProtocolsPane(IMainWindow mainUiHanlders, ConfigurationData configData, IDomainService service = null) : base(mainUiHanlders)
		{
            this.configData = configData;
			this.domainService = service;
			// A service passed in is used as given; otherwise a default DomainService is created.
			if(domainService == null)
			{
				domainService = new DomainService();
			}

			var model = new PortsAndProtocolsViewModel();
            this.Model = model;
            InitializeComponent();
		}

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            var model = this.Model as PortsAndProtocolsViewModel;
            // Loads domains only while TreeDomains is still empty, which is the case on the first
            // visit.
            if (string.IsNullOrEmpty(model.TreeDomains))
            {
                this.domainService.LoadDomains(model);
            }
            
            model.Port = configData.DirectoryProvider.Port;
            model.MaxResults = configData.DirectoryProvider.MaxResults;
            // Replaces TreeDomains with the configured domains each time the pane is shown,
            // including straight after the load above.
            model.TreeDomains = PortsAndProtocolsViewModel.SplitDomainsToMultiline(configData.DirectoryProvider.Domains);
            model.NextText = "OK";
            model.BackText = "Cancel";
            this.MainWindow.ShowNext();
            this.MainWindow.ShowBack();
            this.MainWindow.EnableNext();
            this.MainWindow.EnableBack();
        }

        public async Task<bool> NextActionAsync()
        {
			var shouldMove = true;

            var model = this.Model as PortsAndProtocolsViewModel;
            // Clears any earlier message before checking.
            model.ErrorText = "";

            // Port must be 1 to 65535. For example, 0 or 70000 stops here and focuses the port
            // box.
            if (model.Port <= 0 || model.Port > 65535)
            {
                model.ErrorText = "The Port number is invalid";
                tbxPort.Focus();
                return false;
            }

            // MaxResults must be 1 to 10000, so 0 is rejected. Port is checked first, so only one
            // error shows at a time.
            if (model.MaxResults <= 0 || model.MaxResults > 10000)
            {
                model.ErrorText = "The Max. results value must be between 0 and 10000";
                tbxMaxResults.Focus();
                return false;
            }

			return shouldMove;
		}

        private void ImageAwesome_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var model = this.Model as PortsAndProtocolsViewModel;
            this.domainService.LoadDomains(model);
        }

        private void tbxPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            var model = this.Model as PortsAndProtocolsViewModel;
            model.ErrorText = "";
        }

        private void tbxMaxResults_TextChanged(object sender, TextChangedEventArgs e)
        {
            var model = this.Model as PortsAndProtocolsViewModel;
            model.ErrorText = "";
        }
    }
}
