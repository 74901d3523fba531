using System;
using System.Collections.ObjectModel;
using TELLERA.ReadinessLib;

namespace LANDETRO.OneMail.Installation.UI.ViewModels
{
    /// <summary>
    /// A group of readiness tests with its counters; Update refreshes the bindings of the derived
    /// values (result level, summary).
    /// </summary>
    public class TestItemGroup : WizardPaneViewModel
    {
        public string CategoryName { get; set; }
        public ObservableCollection<TestItem> Tests { get; set; }
        public int TotalTestCount { get; set; }
        public int TestRanCount { get; set; }
        public int TestPassedCount { get; set; }
        public int TestWarningCount { get; set; }
        public int TestErrorCount { get; set; }
        public int Progress { get; private set; }
        public bool IsCompleted { get; private set; }
        public bool IsAborted { get; set; }

        /// <summary>
        /// Error when a test failed with an error, else Warning when one warned, else Info.
        /// </summary>
        public TestResult.Level ResultLevel
        {
            get { return TestErrorCount > 0 ? TestResult.Level.Error : TestWarningCount > 0 ? TestResult.Level.Warning : TestResult.Level.Info; }
        }

        public string Summary
        {
            get { return string.Format("{0} of {1} tests passed", TestPassedCount, TotalTestCount); }
        }

        public void IncProgress(int step)
        {
            Progress = Math.Min(100, Progress + step);
        }

        public void Completed()
        {
            IsCompleted = true;
            Progress = 100;
        }

        public void Update()
        {
            foreach (string name in new[] { "TestRanCount", "TestPassedCount", "TestWarningCount", "TestErrorCount", "Progress", "IsCompleted", "IsAborted", "ResultLevel", "Summary" })
                OnPropertyChanged(name);
        }
    }
}
