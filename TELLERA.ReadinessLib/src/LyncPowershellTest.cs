/*
 * Checks for the Lync PowerShell module through SoftwareChecker. A missing module, a thrown
 * exception or the shared ForceFail flag gives a Warning, not an Error, and the resolution text
 * says the module can be installed later.
 */
using System;

namespace TELLERA.ReadinessLib
{
    public class LyncPowershellTest : ClientTest
    {
        #region Constants
        private const string TEST_NAME = "Lync Powershell Test";
        private const string TEST_DESCRIPTION = "Verifies if Lync powershell module is installed";
        #endregion

        public LyncPowershellTest()
        {
            this.TestName = TEST_NAME;
            this.TestDescription = TEST_DESCRIPTION;
        }

        public override TestResult RunTest()
        {
            TestResult result = new TestResult();
            // Stays empty when the check simply returns false, so the failure details then end
            // with "Message: " and nothing after it.
            string exceptionMessage = string.Empty;

            try
            {
                // An exception thrown here is caught below, and its message is carried into the
                // result details.
                result.TestPassed = SoftwareChecker.IsLyncPowerShellModuleInstalled();
                
            }
            catch(Exception ex)
            {
                result.TestPassed = false;
                exceptionMessage = ex.Message;
            }

            if (result.TestPassed && !ClientTest.ForceFail)
            {
                result.ResultDetails = "Lync powershell module is installed";
            }
            else
            {
                result.ResultLevel = TestResult.Level.Warning;
                result.ResultDetails = "Lync powershell module is not installed. Message: " + exceptionMessage;
                result.ResolutionSteps = "If you are planning to use Link Archiving then install Lync powershell module (you can do this later after the installation).";
            }

            return result;
        }
    }
}
