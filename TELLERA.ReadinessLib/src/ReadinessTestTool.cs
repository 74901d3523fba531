/*
 * Runs the readiness checks in up to four groups, in the fixed order hardware, software,
 * communications and client environment, and builds each group's tests fresh from the settings.
 * Run first logs environment details, a step that also records whether the client software is
 * installed. Each test is numbered within its group and run with its exceptions turned into failed
 * results, then logged and reported through the optional callbacks. Abort only raises a flag,
 * which is checked before each test and after each group, so a running test still finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using log4net;

namespace TELLERA.ReadinessLib
{
    public class ReadinessTestTool
    {
        /// <summary>
        /// Reset to false at the start of each Run, so an abort from an earlier run does not carry
        /// over.
        /// </summary>
        public bool IsAborted { get; protected set; }

        /// <summary>
        /// Repeated calls log only once; the flag is read between tests and groups, never inside a
        /// test.
        /// </summary>
        public void Abort()
        {
            if (IsAborted) return;
            _logger.Warn("Abort requested");
            IsAborted = true;
        }

        readonly ReadinessTestToolSettings _settings;
        public static ILog _logger = LogManager.GetLogger(typeof(ReadinessTestTool));
        bool _isRunning;

        /// <summary>
        /// Every assignment raises StateChanged, even one that sets the same value; Run sets it to
        /// true before the tests and to false in finally.
        /// </summary>
        public bool IsRuning
        {
            get { return _isRunning; }
            protected set
            {
                _isRunning = value;
                if (StateChanged != null)
                {
                    StateChanged();
                }
            }
        }

        /// <summary>
        /// Callbacks are optional and run on the thread that calls Run. Exceptions from
        /// OnTestStarted or OnTestCompleted are caught in TestExecute, but those from the group
        /// callbacks reach Run's catch and end the run.
        /// </summary>
        public Action StateChanged { get; set; }
        public Action<IClientTest> OnTestStarted { get; set; }
        public Action<TestResult> OnTestCompleted { get; set; }
        public Action<TestGroup> OnTestGroupStarted { get; set; }
        public Action<TestGroup> OnTestGroupCompleted { get; set; }

        /// <summary>
        /// A null argument falls back to the shared Default instance, so changes made to that
        /// instance elsewhere also apply here.
        /// </summary>
        public ReadinessTestTool(ReadinessTestToolSettings settings = null)
        {
            _settings = settings ?? ReadinessTestToolSettings.Default;
        }


	    // For debugging
	    public bool ForceFail { get; set; }

        TestCategory _testCategoryToRun;
        bool _telleraInstalled;
        bool _exchangeMapiInstalled;
        bool _silentMode;
        bool _generateBinaryReportMode;

        public void Run()
        {
            _logger.Info("Readiness Tests Tool begin working");
            IsRuning = true;
            IsAborted = false;

            // The static flag is shared by every ClientTest, so this runner's setting applies to
            // tests created anywhere.
            ClientTest.ForceFail = ForceFail;
            try
            {
                LogOutEnvironmentAndRunOptionsInformation();
                RunTests();
            }
            catch (Exception ex)
            {
                // Any exception that escapes the groups, such as a bad port list, ends the run;
                // the remaining groups are skipped, but finally still clears IsRuning.
                string err = "An error occured while running the tests. Error message: " + ex.Message;
                _logger.Error(err, ex);
            }
            finally
            {
                if(IsAborted)
                    _logger.Info("Readiness Tests Tool was aborted");
                else
                    _logger.Info("Readiness Tests Tool was completed");
                IsRuning = false;
            }
        }

        void LogOutEnvironmentAndRunOptionsInformation()
        {
            _logger.Info("Date and time (UTC)\t\t: " + DateTime.UtcNow);

            // The domain controller and machine name lookups are each wrapped so a failure only
            // logs an error; the user name and install checks are not wrapped, so their exceptions
            // end the run through Run's catch.
            try
            {
                string serverName = EnvironmentChecker.GetDCName();
                _logger.Info("Domain controller\t\t: " + serverName);
            }
            catch (Exception e)
            {
                _logger.Error("Error occured while retrieving domain controller.", e);
            }

            try
            {
                string machineName = EnvironmentChecker.GetMachineName();
                _logger.Info("Machine Name\t\t: " + machineName);
            }
            catch (Exception ex)
            {
                _logger.Error("Error occured while retrieving machine name", ex);
            }

            _logger.Info("Logon as\t\t: " + EnvironmentChecker.GetCurrentUsername());
            // Must run before RunTests because CheckCommunications reads _telleraInstalled to decide
            // on the local port test.
            _telleraInstalled = EnvironmentChecker.IsTELLERAInstalled();
            _logger.Info("Client software\t\t: " + (_telleraInstalled ? "The client software is installed on this machine" : "The client software is not installed on this machine"));
            _logger.Info("Test category option\t: " + _testCategoryToRun);
            _logger.Info("Silent option\t\t: " + _silentMode);
        }

        void RunTests()
        {
            // RunTestGroup resets the counter to 1, so numbering restarts in each group instead of
            // running across groups.
            int testNum = 1;

            // A group runs when the category is All or that group's own option, and the abort
            // check after each group stops the later ones.
            if (_testCategoryToRun == TestCategory.All || _testCategoryToRun == TestCategory.HardwarePrerequisitesOnly)
            {
                CheckHardwarePrerequisites(ref testNum, "Hardware Prerequisites");
                if (IsAborted) return;
            }

            if (_testCategoryToRun == TestCategory.All || _testCategoryToRun == TestCategory.SoftwarePrerequisitesOnly)
            {
                CheckSoftwarePrerequisites(ref testNum, "Software Prerequisites");
                if (IsAborted) return;
            }

            if (_testCategoryToRun == TestCategory.All || _testCategoryToRun == TestCategory.CommunicationOnly)
            {
                CheckCommunications(ref testNum, "Communications");
                if (IsAborted) return;
            }

            if (_testCategoryToRun == TestCategory.All || _testCategoryToRun == TestCategory.ClientEnvironmentOnly)
            {
                CheckClientEnvironment(ref testNum, "Client Environment");
                if (IsAborted) return;
            }
        }


        void RunTestGroup(TestGroup testGroup, ref int testNum)
        {
            testNum = 1;

            if (OnTestGroupStarted != null)
                OnTestGroupStarted(testGroup);

            try
            {
                _logger.Info("Begin test group " + testGroup.CategoryName);

                // The abort flag is checked before each test, so a test already running completes,
                // and OnTestGroupCompleted still fires from finally after an early return.
                foreach (IClientTest test in testGroup.Tests)
                {
                    if (IsAborted)
                    {
                        _logger.Warn("Abort requested so skip testing");
                        return;
                    }
                    TestExecute(test, ref testNum, testGroup.CategoryName);
                }

                _logger.Info("End test group " + testGroup.CategoryName);

            }
            finally
            {

                if (OnTestGroupCompleted != null)
                {
                    OnTestGroupCompleted(testGroup);
                }
            }
        }

        void TestExecute(IClientTest testObj, ref int testNum, string testCategory)
        {
            try
            {
                // Number and category are assigned before OnTestStarted, so the callback sees
                // them.
                testObj.TestNumber = testNum;
                testObj.TestCategory = testCategory;

				if (OnTestStarted != null) {
					OnTestStarted(testObj);
				}

                // A fresh result is kept in case RunTest throws; the catch fills it in as an
                // error, so an exception never counts as a pass.
                TestResult result = new TestResult();

                try
                {
                    result = testObj.RunTest();
                }
                catch (Exception ex)
                {
                    result.TestPassed = false;
                    result.ResultLevel = TestResult.Level.Error;
                    result.ResultDetails = ex.Message;
                    _logger.Error("Error occurred while test execution", ex);
                }

                // A null return from RunTest throws here and goes to the outer catch, which skips
                // the log entry, OnTestCompleted and the number increment.
                result.TestName = testObj.TestName;
                result.TestDescription = testObj.TestDescription;

                string testName = testObj.TestName;
                string testDescription = testObj.TestDescription;

                // A pass wins whatever its level; otherwise Error gives FAILED, Warning gives
                // WARNING, and any other level gives NOT RUN, for example a failed result left at
                // Level.Info.
                if (result.TestPassed)
                {
                    WriteLogFile(testNum, testName, testDescription, "PASSED", result.ResultDetails);
                }
                else if (result.ResultLevel == TestResult.Level.Error)
                {
                    WriteLogFile(testNum, testName, testDescription, "FAILED", result.ResultDetails);
                }
                else if (result.ResultLevel == TestResult.Level.Warning)
                {
                    WriteLogFile(testNum, testName, testDescription, "WARNING", result.ResultDetails);
                }
                else
                {
                    WriteLogFile(testNum, testName, testDescription, "NOT RUN", result.ResultDetails);
                }

                if (OnTestCompleted != null)
                {
                    OnTestCompleted(result);
                }

                // Only reached when everything above succeeded, so a test that hit the outer catch
                // hands its number to the next test.
                testNum++;
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        void CheckHardwarePrerequisites(ref int testNum, string categoryName)
        {
            TestGroup testGroup = new TestGroup { CategoryName = categoryName };

            // Thresholds come from the settings; with Default they are 2000 MB of memory, 2000 MHz
            // and 512 MB of free disk.
            ClientTest memorySizeTest = new MemorySizeTest(_settings.MinMemorySizeInMB);
            testGroup.Tests.Add(memorySizeTest);

            ClientTest cpuClockSpeedTest = new CPUClockSpeedTest(_settings.MinCpuClockSpeedInMHz);
            testGroup.Tests.Add(cpuClockSpeedTest);

            ClientTest freeDiskSizeTest = new FreeDiskSizeTest(_settings.MinFreeDiskSpaceInMB);
            testGroup.Tests.Add(freeDiskSizeTest);

            RunTestGroup(testGroup, ref testNum);
        }


        void CheckSoftwarePrerequisites(ref int testNum, string testCategoryName)
        {
            TestGroup testGroup = new TestGroup { CategoryName = testCategoryName };

            ClientTest operatingSystemTest = new WindowsServerTest();
            testGroup.Tests.Add(operatingSystemTest);

            // The required framework version is fixed at 4.5 here rather than read from the
            // settings.
            ClientTest dotNetFrameworkTest = new DotNetFrameworkVersionTest(NETFrameworkVersion.DOTNET45);
            testGroup.Tests.Add(dotNetFrameworkTest);

            ClientTest msiInstallerTest = new MSIInstallerVersionTest(_settings.MinMsiInstallerMajorVersion,_settings.MinMsiInstallerMinorVersion);
            testGroup.Tests.Add(msiInstallerTest);

            // The settings flags decide which optional tests join the group, and with Default all
            // of them are on.
            if (_settings.MapiTestsEnabled)
            {
                ClientTest mapiTypeTest = new MapiInstallTypeTest();
                testGroup.Tests.Add(mapiTypeTest);

                ClientTest exchangeMapiVersionTest = new ExchangeMapiVersionTest(_settings.MinExchangeMapiMajorVersion, _settings.MinExchangeMapiMinorVersion, _settings.MinExchangeMapiBuildVersion);
                testGroup.Tests.Add(exchangeMapiVersionTest);
            }

            if (_settings.PowerShellTestEnabled)
            {
                ClientTest powerShellTest = new PowershellVersionTest();
                testGroup.Tests.Add(powerShellTest);
            }

            RunTestGroup(testGroup, ref testNum);
        }

        void CheckCommunications(ref int testNum, string testCategoryName)
        {
            TestGroup testGroup = new TestGroup { CategoryName = testCategoryName };

            if (!_telleraInstalled)
            {
                // The list is split on commas and each entry is parsed, so "10709,8000" gives
                // 10709 and 8000. int.Parse accepts surrounding spaces, but an empty or
                // non-numeric entry throws FormatException, which ends the whole run through Run's
                // catch.
                string[] localPortsToTest = _settings.LocalPortsToTest.Split(',');
                int[] ciPorts = localPortsToTest.Select(s => int.Parse(s)).ToArray();
                ClientTest portTest = new LocalPortTest(ciPorts);
                testGroup.Tests.Add(portTest);
            }

            // Always added, with the datacenter host and the IgnoreSslErrors setting, which is
            // false unless set.
            ClientTest httpCommunicationTest = new HTTPCommunicationTest(_settings.TelleraDatacenterHost, _settings.IgnoreSslErrors);
            testGroup.Tests.Add(httpCommunicationTest);

			if(_settings.ArchivingTestEnabled)
			{
				ClientTest sftpPortTest = new SFTPPortTest(_settings.TelleraSftpServer);
				testGroup.Tests.Add(sftpPortTest);
			}

            RunTestGroup(testGroup, ref testNum);
        }

        void CheckClientEnvironment(ref int testNum, string testCategoryName)
        {
            TestGroup testGroup = new TestGroup { CategoryName = testCategoryName };

            ClientTest domainTest = new DomainTest();
            testGroup.Tests.Add(domainTest);

            ClientTest disable83Test = new Disable83Test();
            testGroup.Tests.Add(disable83Test);

			// The SMTP and POP3 checks share the ArchivingTestEnabled switch and are added in that
			// order, before the detection test.
			if(_settings.ArchivingTestEnabled)
			{
				ClientTest smtpTest = new SMTPTest();
				testGroup.Tests.Add(smtpTest);
			}

			if (_settings.ArchivingTestEnabled)
			{
				ClientTest pop3Test = new POP3Test();
				testGroup.Tests.Add(pop3Test);
			}

			ClientTest exchangeTest = new ExchangeDetectTest();
			testGroup.Tests.Add(exchangeTest);

            RunTestGroup(testGroup, ref testNum);
        }

	    /// <summary>
	    /// Two empty lines separate each test's block in the log; result is the label chosen in
	    /// TestExecute.
	    /// </summary>
	    void WriteLogFile(int testNum, string testName, string testDescription, string result, string resultDetails)
	    {
            _logger.Info("");
            _logger.Info("");
            _logger.Info("TEST " + testNum + "\t\t\t: " + testName);
            _logger.Info("Description \t\t: " + testDescription);
            _logger.Info("Result \t\t\t: " + result);
            _logger.Info("Result Description \t: " + resultDetails);
	    }

    }

    /// <summary>
    /// A named list of tests that runs as one block; NumberOfTests reflects the list's current
    /// count.
    /// </summary>
    public class TestGroup
    {
        public string CategoryName { get; set; }

        public int NumberOfTests
        {
            get { return Tests.Count; }
        }

        /// <summary>
        /// The setter allows the list to be replaced, but a null list would make NumberOfTests and
        /// RunTestGroup throw.
        /// </summary>
        public List<IClientTest> Tests { get;  set; }

        public TestGroup()
        {
            Tests = new List<IClientTest>();
        }
    }
}
