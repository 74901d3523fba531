/*
 * Fails when MapiInfo reports the installed MAPI as Outlook MAPI, or when the shared ForceFail
 * flag is set; any other MAPIType value passes. The result starts as failed and is set to passed
 * only in the else branch.
 */
namespace TELLERA.ReadinessLib
{
    public class MapiInstallTypeTest : ClientTest
    {
        #region Constants
        private const string TEST_NAME = "MAPI Install Test";
        private const string TEST_TITLE = "Outlook MAPI";
        private const string TEST_PROGRESS_MESSAGE = "Looking for Outlook MAPI...";
        private const string TEST_DESCRIPTION = "Verifies if Exchange MAPI is installed and outlook MAPI is not installed on the system";
        #endregion

        #region Constructors
        public MapiInstallTypeTest()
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

            result.TestPassed = false;
            TELLERA.Components.Utils.MAPIType mapiType = TELLERA.Components.Utils.MapiInfo.GetMapiType();
            // Only the OutlookMAPI value is rejected, so any other MAPIType member, including one
            // added later, is accepted without changes here.
            if (mapiType == TELLERA.Components.Utils.MAPIType.OutlookMAPI || ClientTest.ForceFail)
            {
                result.ResultLevel = TestResult.Level.Error;
                result.ResultDetails = "OutlookMAPI is found, probably because Outlook is installed. LANDETRO OneConnect requires Exchange MAPI.";
                result.ResolutionSteps = "Outlook MAPI has been detected on this server. Uninstall Microsoft Outlook if installed on this server or install LANDETRO OneConnect on another machine without Outlook MAPI.";
            }
            else
            {
                result.TestPassed = true;
            }

            return result;
        }
    }
}
