using System.Collections.ObjectModel;

namespace LANDETRO.OneMail.Installation.UI.ViewModels
{
    /// <summary>
    /// The readiness pane: the data center host to test, the groups as they run, the failed tests
    /// and the four groups' status icons.
    /// </summary>
    public class ReadinessViewModel : WizardPaneViewModel
    {
        private ObservableCollection<TestItemGroup> _testGroups;
        private ObservableCollection<TestItem> _failedTests;
        private ReadinessCheckStatus _hardwareCheckStatus, _softwareCheckStatus, _communicationsCheckStatus, _clientEnvironmentCheckStatus;
        private int _estimatedTimeLeftInSeconds, _readinesProgress;
        private string _currentMessage;

        public string DatacenterHost { get; set; }
        public ObservableCollection<TestItemGroup> TestGroups { get { return _testGroups; } set { Set(ref _testGroups, value); } }
        public ObservableCollection<TestItem> FailedTests { get { return _failedTests; } set { Set(ref _failedTests, value); } }
        public ReadinessCheckStatus HardwareCheckStatus { get { return _hardwareCheckStatus; } set { Set(ref _hardwareCheckStatus, value); } }
        public ReadinessCheckStatus SoftwareCheckStatus { get { return _softwareCheckStatus; } set { Set(ref _softwareCheckStatus, value); } }
        public ReadinessCheckStatus CommunicationsCheckStatus { get { return _communicationsCheckStatus; } set { Set(ref _communicationsCheckStatus, value); } }
        public ReadinessCheckStatus ClientEnvironmentCheckStatus { get { return _clientEnvironmentCheckStatus; } set { Set(ref _clientEnvironmentCheckStatus, value); } }
        public int EstimatedTimeLeftInSeconds { get { return _estimatedTimeLeftInSeconds; } set { Set(ref _estimatedTimeLeftInSeconds, value); } }
        public int ReadinesProgress { get { return _readinesProgress; } set { Set(ref _readinesProgress, value); } }
        public string CurrentMessage { get { return _currentMessage; } set { Set(ref _currentMessage, value); } }

        /// <summary>
        /// Clears the four status icons (no group has run yet).
        /// </summary>
        public void ClearChecks()
        {
            HardwareCheckStatus = SoftwareCheckStatus = CommunicationsCheckStatus = ClientEnvironmentCheckStatus = null;
        }
    }
}
