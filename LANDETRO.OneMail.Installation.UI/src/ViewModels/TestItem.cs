using System.Windows.Documents;
using TELLERA.ReadinessLib;

namespace LANDETRO.OneMail.Installation.UI.ViewModels
{
    /// <summary>
    /// One readiness test as the readiness pane lists it, with its progress and result.
    /// </summary>
    public class TestItem : WizardPaneViewModel
    {
        private int _progress;
        private bool _testPassed;
        private TestResult.Level _resultLevel;
        private string _resultDetails;
        private FlowDocument _resolutionStepsFlowDocument;

        public int TestNumber { get; set; }
        public string TestName { get; set; }
        public string TestTitle { get; set; }
        public string TestProgressMessage { get; set; }
        public string TestDescription { get; set; }
        public string TestCategory { get; set; }
        public string ResolutionSteps { get; set; }
        public TestResult TestResult { get; set; }
        public int Progress { get { return _progress; } set { Set(ref _progress, value); } }
        public bool TestPassed { get { return _testPassed; } set { Set(ref _testPassed, value); } }
        public TestResult.Level ResultLevel { get { return _resultLevel; } set { Set(ref _resultLevel, value); } }
        public string ResultDetails { get { return _resultDetails; } set { Set(ref _resultDetails, value); } }
        public FlowDocument ResolutionStepsFlowDocument { get { return _resolutionStepsFlowDocument; } set { Set(ref _resolutionStepsFlowDocument, value); } }
    }
}
