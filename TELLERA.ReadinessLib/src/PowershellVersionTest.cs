/*
 * Passes when SoftwareChecker reports PowerShell 3.0 or 4.0 as installed, and names the detected
 * version in the details. If neither is found, or the shared ForceFail flag is set, it reports a
 * Warning with download steps.
 */
namespace TELLERA.ReadinessLib
{
    public class PowershellVersionTest : ClientTest
    {
        #region Constants
        private const string TEST_NAME = "Powershell Test";
        private const string TEST_TITLE = "Powershell";
        private const string TEST_PROGRESS_MESSAGE = "Checking Powershell version...";
        private const string TEST_DESCRIPTION = "Verifies if Powershell is installed and meets the minimum version requirement";
        #endregion

        #region Constructors
        public PowershellVersionTest()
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

            string powershell30Path;
            // Both lookups always run, one after the other, before the pass condition is worked
            // out.
            bool powershell30Installed = SoftwareChecker.IsPowershellVersion30Installed(out powershell30Path);

            string powershell40Path;
            bool powershell40Installed = SoftwareChecker.IsPowershellVersion40Installed(out powershell40Path);

            result.TestPassed = powershell30Installed || powershell40Installed;

            if (result.TestPassed && !ClientTest.ForceFail)
            {
                // When both versions are present, the 3.0 message wins because it is tested first.
                if (powershell30Installed)
                {
                    result.ResultDetails = "Powershell 3.0 is installed";
                }
                else if (powershell40Installed)
                {
                    result.ResultDetails = "Powershell 4.0 is installed";
                }
            }
            else
            {
                // This is needed because ForceFail can reach this branch while TestPassed is still
                // true from the OR above.
                result.TestPassed = false;
                result.ResultLevel = TestResult.Level.Warning;

                result.ResultDetails = "Neither Powershell 3.0 or 4.0 is installed.";

                result.ResolutionSteps = "Powershell 3.0 or 4.0 are required. Download [Powershell 3.0][http://www.microsoft.com/en-us/download/details.aspx?id=34595] or [Powershell 4.0][http://www.microsoft.com/en-us/download/details.aspx?id=40855].";
            }

            return result;
        }
    }
}
