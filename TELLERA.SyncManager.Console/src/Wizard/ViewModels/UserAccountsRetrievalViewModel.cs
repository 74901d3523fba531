/*
 * Holds the state of the account retrieval pane: the servers to choose from, the selected one, a
 * loading flag, error text, and a nested PortsAndProtocolsViewModel. MainWindow uses the nested
 * model's domain text when no domains are configured yet.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace TELLERA.SyncManager.Console.Wizard.ViewModels
{
    /// <summary>
    /// View model for retreiving synchronization users
    /// </summary>
    public class UserAccountsRetrievalViewModel : BaseViewModel
    {
        public UserAccountsRetrievalViewModel()
        {
            Submodel = new PortsAndProtocolsViewModel();
        }

        private string errorText = "";
        public string ErrorText
        {
            get { return errorText; }
            set
            {
                errorText = value;
                OnPropertyChanged("ErrorText");
            }
        }

        /// <summary>
        /// A read-only reference to one collection that is filled in place, so bindings see added
        /// servers through the collection's own change events.
        /// </summary>
        private readonly ObservableCollection<String> servers = new ObservableCollection<String>();
        public ObservableCollection<String> Servers
        {
            get { return servers; }
        }

        string selectedServer;
        public string SelectedServer
        {
            get
            {
                // An unset or empty selection falls back to the first listed server, or to null
                // when the list is empty; the fallback is stored without raising a notification.
                if (String.IsNullOrEmpty(selectedServer))
                {
                    selectedServer = servers.FirstOrDefault();
                }
                return selectedServer;
            }
            set 
            { 
                selectedServer = value;
                OnPropertyChanged("SelectedServer");
            }
        }

        private bool loadingDCs;
        public bool LoadingDCs
        {
            get { return loadingDCs; }
            set
            {
                loadingDCs = value;
                OnPropertyChanged("LoadingDCs");
            }
        }

        public PortsAndProtocolsViewModel Submodel { get; set; }
    }
}
