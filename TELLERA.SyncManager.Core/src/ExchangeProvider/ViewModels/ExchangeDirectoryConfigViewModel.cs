/*
 * Backs a settings screen for Exchange directory synchronization. The constructor first fills the
 * global catalog server list from Active Directory, then connects a SyncManagerClient, loads the
 * Exchange directory provider config and the task named "Default Directory", and keeps both
 * objects. Bound properties read and write straight through to those two objects and raise
 * PropertyChanged only on a real change. Edits therefore stay in memory until the Save command
 * writes the provider config and then the task.
 */
namespace ExchangeProvider.ViewModels
{
    #region Using Directives

    using System;
    using System.Collections.ObjectModel;
    using System.DirectoryServices;
    using System.Windows;
    using System.Windows.Input;
    using System.ComponentModel;
    using TELLERA.SyncManager.Core;
    using TELLERA.Components.Synchronization.Directory.Exchange;
    using TELLERA.Components.Synchronization;
    using TELLERA.SyncManager.Core.Client;

    #endregion

    public class ExchangeDirectoryConfigViewModel : INotifyPropertyChanged
    {
        #region Private Members

        /// <summary>
        /// Key passed to both LoadProviderConfig and SaveProviderConfig, so the screen reads and
        /// writes the same provider entry.
        /// </summary>
        const string ExchangeDirectoryProviderID = @"E2K.Directory";

        SyncManagerClient _client;

        private TaskDesc _directoryTask;
        /// <summary>
        /// The setters below change this object and the config object in place, and SaveExecute
        /// persists these same instances.
        /// </summary>
        private DirectoryTaskParameters _directoryTaskParameters;

        private E2KDirectoryProviderConfig _directoryProviderConfig;

        private ObservableCollection<string> _globalCatalogList;

        string _manualGCDnsAddress;

        private ProviderManager _providerManager;

        private bool _useManualGC;

        #endregion

        #region Observable Properties

        /// <summary>
        /// There is no setter, so the collection instance stays fixed and GetGlobalCatalogList
        /// refills it in place; bindings then see its Clear and Add notifications.
        /// </summary>
        public ObservableCollection<string> GlobalCatalogServers
        {
            get { return _globalCatalogList; }
        }

        public string ManualGCDnsAddress
        {
            get { return _manualGCDnsAddress; }
            set
            {
                if (_manualGCDnsAddress != value)
                {
                    _manualGCDnsAddress = value;
                    RaisePropertyChanged("ManualGCDnsAddress");
                }
            }
        }

        public bool SynchronizeDisabledMailboxes
        {
            get
            {
                return _directoryProviderConfig.SyncDisabledMailbox;
            }
            set
            {
                if (_directoryProviderConfig.SyncDisabledMailbox != value)
                {
                    _directoryProviderConfig.SyncDisabledMailbox = value;
                    RaisePropertyChanged("SynchronizeDisabledMailboxes");
                }
            }
        }

        public bool SynchronizeDistributionLists
        {
            get
            {
                // Stored as an int flag, and only 1 reads as true, so a stored 2 shows unchecked.
                // The setter writes back only 1 or 0.
                return _directoryTaskParameters.DListEnabled == 1;
            }
            set
            {
                int newValue = value ? 1 : 0;

                if (_directoryTaskParameters.DListEnabled != newValue)
                {
                    _directoryTaskParameters.DListEnabled = newValue;

                    RaisePropertyChanged("SynchronizeDistributionLists");
                }
            }
        }

        public bool SynchronizeHiddenMailboxes
        {
            get
            {
                return _directoryProviderConfig.SyncHiddenMailbox;
            }
            set
            {
                if (_directoryProviderConfig.SyncHiddenMailbox != value)
                {
                    _directoryProviderConfig.SyncHiddenMailbox = value;
                    RaisePropertyChanged("SynchronizeHiddenMailboxes");
                }
            }
        }

        public bool UseManualGC
        {
            get { return _useManualGC; }
            set
            {
                if (_useManualGC != value)
                {
                    _useManualGC = value;
                    RaisePropertyChanged("UseManualGC");
                }
            }
        }

        #endregion

        #region Constructors

        public ExchangeDirectoryConfigViewModel()
        {
            // Create empty global catalog list

            _globalCatalogList = new ObservableCollection<string>();

            _manualGCDnsAddress = string.Empty;

            _providerManager = new ProviderManager();

            // Runs before the client is initialized because it needs only Active Directory access.
            // A failure leaves the list empty or partial instead of stopping construction.
            GetGlobalCatalogList();

            _client = new SyncManagerClient();

            // Get client object

            _client.Initialize();

            // Replaces the manager created above with the client's own, which all later load and
            // save calls use. The cast throws if the client exposes another type.
            _providerManager = (ProviderManager)_client.ProviderManager;

            // Get register directory desc
            _providerManager.GetProviderDesc(ExchangeDirectoryProviderID);

            ITaskManager taskManager = _client.TaskManager;

            // Load provider config object

            _directoryProviderConfig = (E2KDirectoryProviderConfig)_providerManager.LoadProviderConfig(ExchangeDirectoryProviderID);

            // Get directory task

            _directoryTask = taskManager.Tasks["Default Directory"];

            // The cast assumes the task carries DirectoryTaskParameters, which
            // SynchronizeDistributionLists reads and writes.
            _directoryTaskParameters = (DirectoryTaskParameters)_directoryTask.Parameters;
        }

        #endregion

        #region Private Methods

        private void GetGlobalCatalogList()
        {
            // Cleared first so that a repeat call does not add the same servers twice.
            _globalCatalogList.Clear();

            // Any exception, such as no reachable domain, is swallowed, which keeps whatever
            // entries were added before it.
            try
            {
                // Get root dse

                string ldapPath = "GC://rootDSE";

                DirectoryEntry rootDSE = new DirectoryEntry(ldapPath);

                // Get all global catalog entries

                ldapPath = @"LDAP://" + rootDSE.Properties["dnsHostName"][0] +
                        @":0/" + rootDSE.Properties["configurationNamingContext"][0];

                // The path joins the bound server's dnsHostName with its
                // configurationNamingContext, so the search below runs over the forest's
                // configuration partition.
                rootDSE = new DirectoryEntry(ldapPath);

                rootDSE.AuthenticationType = AuthenticationTypes.Secure |
                        AuthenticationTypes.Delegation |
                        AuthenticationTypes.ServerBind;

                // Get installed gc

                string filter = @"(&(objectCategory=nTDSDSA)(options:1.2.840.113556.1.4.803:=1))";

                // Matches nTDSDSA objects whose options attribute has bit 1 set, using the
                // bitwise-AND matching rule; only the distinguishedName property is requested.
                DirectorySearcher handle = new DirectorySearcher(rootDSE, filter, new string[] { "distinguishedName" });

                SearchResultCollection results = handle.FindAll();

                foreach (SearchResult result in results)
                {
                    DirectoryEntry computer = result.GetDirectoryEntry();

                    // Each agent object sits under its server object, so the host name is read
                    // from the parent, and every value found is added.
                    foreach (string property in computer.Parent.Properties["dnsHostName"])
                    {
                        _globalCatalogList.Add(property);
                    }
                }

            }
            catch (Exception)
            {

            }
        }

         #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            // Copied to a local so that an unsubscribe between the null check and the call cannot
            // cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this,
                    new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region SaveCommand

        /// <summary>
        /// A new RelayCommand wrapping SaveExecute is built on each read of this property.
        /// </summary>
        public ICommand Save { get { return new RelayCommand(SaveExecute); } }

        /// <summary>
        /// Saves the provider config first and then lets ProviderConfigUtils apply it to the
        /// directory task. If that step reports false, the method returns quietly without saving
        /// the task. A null result from SaveTask becomes an ApplicationException.
        /// </summary>
        private void SaveExecute()
        {
            // Update sync directory configuration

            _providerManager.SaveProviderConfig(ExchangeDirectoryProviderID, _directoryProviderConfig);

            // Update directory task configuration
        
            ProviderConfigUtils utils = new ProviderConfigUtils(_providerManager, _client.TaskManager);

            if (utils.SaveNewProviderConfig(_directoryProviderConfig, _directoryTask) == false)
            {
                return;
            }

            if (_client.TaskManager.SaveTask(_directoryTask) == null)
            {
                throw new ApplicationException("Can't update directory sync task");
            }
        }

        #endregion
    }
}
