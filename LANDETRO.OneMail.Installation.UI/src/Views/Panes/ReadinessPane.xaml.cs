/*
 * Runs the readiness test tool and streams its progress into a ReadinessViewModel for display.
 * InitialiseWizardPane resets the model and configures the tool with archiving, PowerShell and
 * MAPI tests off. It then wires four callbacks that share a current group and a per-test progress
 * step through closed-over locals. The constructor hooks Loaded to RunTests, which runs the tool
 * on a pool thread and forces the wizard forward when it ends. InitialiseWizardPane must therefore
 * have run before Loaded, or _testTool is still null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using LANDETRO.OneMail.Installation.UI.ViewModels;
using LANDETRO.OneMail.Installation.UI.Wizard;
using TELLERA.Datacenter.Services;
using TELLERA.ReadinessLib;
using System.Windows.Documents;
using Microsoft.Win32;
using System.Security.Principal;

namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    /// <summary>
    /// Interaction logic for ReadinessPane.xaml
    /// </summary>
    public partial class ReadinessPane : WizardPane, IWizardPane
    {
        /// <summary>
        /// The chained task from RunTests; it finishes only after the continuation has scheduled
        /// the forced Next.
        /// </summary>
        internal Task _testToolTask = null;
        /// <summary>
        /// Holds the latest asynchronous UI dispatch started by SafeUIThreadCall; synchronous calls
        /// leave it unchanged.
        /// </summary>
        internal DispatcherOperation _currentDispatcherOperation = null;
        private ReadinessTestTool _testTool = null;

        #region Constructors
        /// <summary>
        /// Skips InitializeComponent and the Loaded hook, so with this constructor the tests never
        /// start on their own.
        /// </summary>
        public ReadinessPane()
        {
        }

        [ExcludeFromCodeCoverage]
        public ReadinessPane(WizardUIHandlers wizardUIHandlers)
            : base(wizardUIHandlers)
        {
            // Tests start only when WPF raises Loaded, not at construction or initialisation.
            InitializeComponent();
            
            // Execute the onloaded method
            this.Loaded += (s, e) => RunTests();
        }

        #endregion
        
        [ExcludeFromCodeCoverage]
        public bool Locked { get; set; }

        /// <summary>
        /// Initialiser for the page
        /// </summary>
        public void InitialiseWizardPane()
        {
            FireHideBack();
            FireHideNext();
            FireEnableNext();
            FireSetOnlineHelp(new Uri("http://help.vendor.example/?pageid=oneconnect_help#cshid=sysreq"));
            
            // The collections are replaced rather than cleared, so a repeat initialisation starts
            // the lists empty.
            var readinessModel = this.Model as ReadinessViewModel ?? new ReadinessViewModel();
            readinessModel.TestGroups = new System.Collections.ObjectModel.ObservableCollection<TestItemGroup>();
            readinessModel.FailedTests = new System.Collections.ObjectModel.ObservableCollection<TestItem>();
            readinessModel.ClearChecks();
            // Starting estimate in seconds; group completions later pin it to 15, 10, 5 and 0, and
            // each finished test takes one off.
            readinessModel.EstimatedTimeLeftInSeconds = 20;
            readinessModel.ReadinesProgress = 0;

            // Configure the test tool
            ReadinessTestToolSettings testToolSettings = ReadinessTestToolSettings.Default;
            // Points the communication tests at the datacenter host held by the model.
            testToolSettings.TelleraDatacenterHost = readinessModel.DatacenterHost;
            // Disable archiving and PowerShell tests
            testToolSettings.ArchivingTestEnabled = false;
            testToolSettings.PowerShellTestEnabled = false;
            testToolSettings.MapiTestsEnabled = false;

            // Create the test tool provider
            _testTool = new ReadinessTestTool(testToolSettings);

            // The callbacks assume a group's start comes before its tests and its completion after
            // them. currentTestGroup is null outside a group.
            TestItemGroup currentTestGroup = null;
            int currentTestProgress = 1; // Test progress (per group and per default tests)

            _testTool.OnTestGroupStarted = testGroup =>
            {
                currentTestGroup = new TestItemGroup { CategoryName = testGroup.CategoryName, Tests = new System.Collections.ObjectModel.ObservableCollection<TestItem>(), TotalTestCount = testGroup.NumberOfTests };
                currentTestGroup.Update();
                // Only these four category names update a status slot; any other group still gets
                // listed but changes no status.
                if (currentTestGroup.CategoryName == "Hardware Prerequisites")
                { readinessModel.HardwareCheckStatus = new ReadinessCheckStatus { Running = true }; }
                else if (currentTestGroup.CategoryName == "Software Prerequisites")
                { readinessModel.SoftwareCheckStatus = new ReadinessCheckStatus { Running = true }; }
                else if (currentTestGroup.CategoryName == "Communications")
                { readinessModel.CommunicationsCheckStatus = new ReadinessCheckStatus { Running = true }; }
                else if (currentTestGroup.CategoryName == "Client Environment")
                { readinessModel.ClientEnvironmentCheckStatus = new ReadinessCheckStatus { Running = true }; }

                // Integer step per test: 4 tests give 25, 3 give 33, so three increments add 99
                // rather than 100.
                currentTestProgress = 100 / testGroup.NumberOfTests;

                readinessModel.TestGroups.Add(currentTestGroup);
            };

            _testTool.OnTestGroupCompleted = testGroup =>
            {
                // Marks the group finished and copies the tool's abort flag so an aborted run
                // shows as such.
                currentTestGroup.Completed();
                currentTestGroup.IsAborted = _testTool.IsAborted;
                currentTestGroup.Update();

                if (currentTestGroup.CategoryName == "Hardware Prerequisites")
                { readinessModel.HardwareCheckStatus = new ReadinessCheckStatus { Running = false, TestResultLevel = currentTestGroup.ResultLevel }; readinessModel.EstimatedTimeLeftInSeconds = 15; }
                else if (currentTestGroup.CategoryName == "Software Prerequisites")
                { readinessModel.SoftwareCheckStatus = new ReadinessCheckStatus { Running = false, TestResultLevel = currentTestGroup.ResultLevel }; readinessModel.EstimatedTimeLeftInSeconds = 10; }
                else if (currentTestGroup.CategoryName == "Communications")
                { readinessModel.CommunicationsCheckStatus = new ReadinessCheckStatus { Running = false, TestResultLevel = currentTestGroup.ResultLevel }; readinessModel.EstimatedTimeLeftInSeconds = 5; }
                else if (currentTestGroup.CategoryName == "Client Environment")
                { readinessModel.ClientEnvironmentCheckStatus = new ReadinessCheckStatus { Running = false, TestResultLevel = currentTestGroup.ResultLevel }; readinessModel.EstimatedTimeLeftInSeconds = 0; }
                // Cleared so that a stray test callback outside a group is not counted against a
                // finished one.
                currentTestGroup = null;
            };
            
            _testTool.OnTestStarted = test =>
            {
                // Group progress moves one step when a test starts, not when it ends.
                currentTestGroup.IncProgress(currentTestProgress);

                var testItem = new TestItem
                {
                    TestNumber = test.TestNumber,
                    TestName = test.TestName,
                    TestTitle = test.TestTitle,
                    TestProgressMessage = test.TestProgressMessage,
                    TestDescription = test.TestDescription,
                    TestCategory = test.TestCategory,
                };
                readinessModel.CurrentMessage = testItem.TestProgressMessage;
                currentTestGroup.Tests.Add(testItem);
                // Animates the item on a pool thread in steps of 10 every 50 ms until it reaches
                // at least 90. Each step is marshalled to the UI thread, and the completion
                // callback sets the value to 100.
                Task.Run(() =>
                {
                        while (testItem.Progress < 90)
                        {
                            Dispatcher.Invoke(() => testItem.Progress += 10);
                            System.Threading.Thread.Sleep(50);
                        }
                });


            };

            _testTool.OnTestCompleted = testRes =>
            {
                // Adds a quarter of the step: 25/4 gives 6, 33/4 gives 8. The test is then matched
                // by name with First, which throws when no started test has that name.
                readinessModel.ReadinesProgress += currentTestProgress / 4;

                // Find the matching test and update it's result
                var testItem = currentTestGroup.Tests.First(t => t.TestName == testRes.TestName);
                testItem.TestPassed = testRes.TestPassed;
                testItem.ResultLevel = testRes.ResultLevel;
                testItem.ResolutionSteps = testRes.ResolutionSteps;
                if (testRes.ResolutionSteps != null)
                {
                    Action act = () =>
                    {
                        testItem.ResolutionStepsFlowDocument = FlowDocumentHelper.CreateFlowDocumentText(testRes.ResolutionSteps, null, null);
                    };
                    // The flow document is built through the dispatcher, since WPF documents
                    // belong to the thread that creates them.
                    this.SafeUIThreadCall(act);
                }
                testItem.TestResult = testRes;
                testItem.ResultDetails = testRes.ResultDetails;
                testItem.Progress = 100;
                // Blocks the calling thread for 0.3 s after each result, so every test shows as
                // finished for a moment.
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(0.3));
                readinessModel.EstimatedTimeLeftInSeconds = readinessModel.EstimatedTimeLeftInSeconds - 1;

                // Adjust the test group counters
                ++currentTestGroup.TestRanCount;
                // A failure at a level other than Warning or Error is still listed in FailedTests
                // but raises neither counter.
                if (testRes.TestPassed)
                    ++currentTestGroup.TestPassedCount;
                else
                {
                    if (testRes.ResultLevel == TestResult.Level.Warning)
                        ++currentTestGroup.TestWarningCount;
                    else if (testRes.ResultLevel == TestResult.Level.Error)
                        ++currentTestGroup.TestErrorCount;

                    // Add the testItem to the failed tests list
                    readinessModel.FailedTests.Add(testItem);
                }

                currentTestGroup.Update();

                readinessModel.CurrentMessage = string.Empty;
            };

            PersistData(readinessModel);
        }



        internal void FireLoaded()
        {
            this.RaiseEvent(new RoutedEventArgs(WizardPane.LoadedEvent));
        }

        private void RunTests()
        {
            // The continuation runs whether Run finishes or throws, so the wizard is forced to the
            // next page either way.
            _testToolTask = Task.Run(() =>
            {
                _testTool.Run();
            }).ContinueWith(parentTask => { this.SafeUIThreadCall(() => this.FireForceNext()); });
        }

        [ExcludeFromCodeCoverage]
        private void SafeUIThreadCall(Action action)
        {
            // On the UI thread the action runs at once; otherwise it is queued without waiting for
            // the result.
            if (this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(action);
            }
            else
            {
                _currentDispatcherOperation = this.Dispatcher.BeginInvoke(action); // Initiate UI update Asynchronously back on the UI thread
            }
        }        

        [ExcludeFromCodeCoverage]
        private void ForceNextAction()
        {
            FireForceNext();
        }

        /// <summary>
        /// Always allows leaving the pane.
        /// </summary>
        public bool NextAction()
        {
            return true;
        }
        
    }
}
