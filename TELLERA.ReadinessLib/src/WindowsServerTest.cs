/*
 * Decides from Environment.OSVersion and SoftwareChecker.IsWindowsServer whether the machine runs
 * a supported Windows Server release. The result starts as failed, and only the operating system
 * checks can set it to passed. The shared ForceFail flag turns any pass into an Error.
 */
using System;

namespace TELLERA.ReadinessLib
{
    public class WindowsServerTest : ClientTest
    {
        #region Constants
        private const string TEST_NAME = "Windows Version Test";
        private const string TEST_TITLE = "Operating System";
        private const string TEST_PROGRESS_MESSAGE = "Checking the operating system version...";
        private const string TEST_DESCRIPTION = "Verifies if the system is running a Windows Server OS supported";
        #endregion

        #region Constructors
        public WindowsServerTest()
        {
            this.TestName = TEST_NAME;
            this.TestTitle = TEST_TITLE;
            this.TestProgressMessage = TEST_PROGRESS_MESSAGE;
            this.TestDescription = TEST_DESCRIPTION;
        }
        #endregion

        public override TestResult RunTest()
        {
            TestResult result = new TestResult(this);
            System.OperatingSystem osInfo = System.Environment.OSVersion;
            
            result.TestPassed = false;
            // True on a 64-bit operating system, whatever the bitness of this process.
            bool IsWow64 = System.Environment.Is64BitOperatingSystem;
            
            //Running x86 Windows
            if (!IsWow64)
            {
                // For a ServicePack string such as "Service Pack 2", the text after the phrase is
                // " 2", which Convert.ToInt32 parses as 2 because surrounding white space is
                // allowed. An empty ServicePack gives "0". The conversion runs only for version 5
                // with a minor version of 2 or more, because of short-circuit evaluation.
                int lastIndexOfServicePack = osInfo.ServicePack.IndexOf("Service Pack");
                string servicePackVersion = lastIndexOfServicePack >= 0
                    ? osInfo.ServicePack.Substring(lastIndexOfServicePack + "Service Pack".Length)
                    : "0";
                // On 32-bit, version 5.2 needs at least service pack 1, while any major above 5
                // must be a server edition, as on 64-bit.
                if ((osInfo.Version.Major == 5 && osInfo.Version.Minor >= 2 && Convert.ToInt32(servicePackVersion) >= 1) ||
                    (osInfo.Version.Major > 5 && SoftwareChecker.IsWindowsServer()))
                {
                    result.TestPassed = true;
                }
            }
            //Running x64 Windows
            else if (osInfo.Version.Major >= 6)
            {
                result.TestPassed = SoftwareChecker.IsWindowsServer();
            }
            
            if (result.TestPassed && !ClientTest.ForceFail)
            {
                result.ResultDetails = "The Operating System you are running is Windows server";
            }
            else
            {
                // Cleared again because ForceFail can reach this branch after a pass.
                result.TestPassed = false;
                result.ResultLevel = TestResult.Level.Error;
                result.ResultDetails = "The Operating system you are running is not a Windows server";
                result.ResolutionSteps = "Install LANDETRO OneConnect on a machine with Windows Server 2008 x64 or newer.";
            }

            return result;
        }
    }
}
