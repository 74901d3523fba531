/*
 * Checks that the installed Exchange MAPI meets a minimum major.minor.build version. RunTest asks
 * MapiInfo for the DLL's FileVersionInfo and builds a three-part Version from its product parts.
 * It then compares that Version with the thresholds given to the constructor. The result starts as
 * failed and is set to passed only on the success branch. A missing version record, or the shared
 * ClientTest.ForceFail flag, gives an Error without any comparison.
 */
using System;
using System.Linq;

namespace TELLERA.ReadinessLib
{
    public class ExchangeMapiVersionTest : ClientTest
    {
        #region Constants
        private const string TEST_NAME = "MAPI Version Test";
        private const string TEST_TITLE = "MAPI Client and Collaboration Data Objects";
        private const string TEST_PROGRESS_MESSAGE = "Verifying Exchange MAPI...";
        private const string TEST_DESCRIPTION = "Verifies the Exchange MAPI version installed";
        #endregion

        #region Constructors
        /// <summary>
        /// The three arguments form the minimum required version. They are read only when RunTest
        /// runs, so changing the properties afterwards changes the threshold.
        /// </summary>
        public ExchangeMapiVersionTest(int majorVersion, int minorVersion, int buildVersion)
        {
            this.TestName = TEST_NAME;
            this.TestTitle = TEST_TITLE;
            this.TestProgressMessage = TEST_PROGRESS_MESSAGE;
            this.TestDescription = TEST_DESCRIPTION;
            this.MinimumMajorVersion = majorVersion;
            this.MinimumMinorVersion = minorVersion;
            this.MinimumBuildVersion = buildVersion;
        }
        #endregion

        #region Properties
        public int MinimumMajorVersion { get;  set; }
        public int MinimumMinorVersion { get;  set; }
        public int MinimumBuildVersion { get;  set; }
        #endregion

        public override TestResult RunTest()
        {
            TestResult result = new TestResult(this);

            // TestResult starts with TestPassed true, so it is cleared here; only the version-met
            // branch sets it back.
            result.TestPassed = false;

            System.Diagnostics.FileVersionInfo mapiFileVersionInfo = TELLERA.Components.Utils.MapiInfo.GetVersionInfo();
            if (mapiFileVersionInfo == null || ClientTest.ForceFail)
            {
                result.ResultLevel = TestResult.Level.Error;
                result.ResultDetails = "Unable to get the FileVersionInfo for the Exchange Mapi. The FileVersionInfo is queried based on the " +
                                        "exmapi32.dll path that is specified in the registry.";
                result.ResolutionSteps = "The wizard was not able to get the Exchange MAPI version. Install MAPI Client and Collaboration Data Objects 1.2.1 March 2014 Update from: https://www.microsoft.com/en-us/download/details.aspx?id=42040";
            }
            else
            {
                // Only product major, minor and build take part, and neither Version has a
                // revision, so the revision cannot affect the comparison.
                Version mapiVersion = new Version(mapiFileVersionInfo.ProductMajorPart, mapiFileVersionInfo.ProductMinorPart, mapiFileVersionInfo.ProductBuildPart);
                Version minReqVersion = new Version(MinimumMajorVersion,MinimumMinorVersion,MinimumBuildVersion);

                // Version compares component by component. With a minimum of 6.5.8353, an
                // installed 6.5.8320 fails at the build part, while 6.6.0 passes at the minor
                // part.
                if (mapiVersion >= minReqVersion)
                {
                    result.TestPassed = true;
                    result.ResultLevel = TestResult.Level.Info;
                    // The reported current version is the FileVersion string, not the product
                    // parts that were actually compared.
                    result.ResultDetails = "The Exchange Mapi version installed is current and passed the minimum requirement. " +
                        "Current Exchange Mapi version is " + mapiFileVersionInfo.FileVersion +
                        string.Format(". Minimum Exchange Mapi version: {0}.{1}.{2}", MinimumMajorVersion, MinimumMinorVersion, MinimumBuildVersion);
                }
                else
                {
                    result.ResultLevel = TestResult.Level.Error;

                    result.ResultDetails = string.Format("Exchange Mapi version needs to be updated to {0}.{1}.{2} or higher to run the latest client software. " +
                        "Current Exchange Mapi version: {3}",
                        MinimumMajorVersion, MinimumMinorVersion, MinimumBuildVersion, mapiFileVersionInfo.FileVersion);
                    result.ResolutionSteps = "The wizard was not able to get the Exchange MAPI version. Install MAPI Client and Collaboration" +
                        " Data Objects 1.2.1 March 2014 Update from: https://www.microsoft.com/en-us/download/details.aspx?id=42040";
                }
            }

            return result;
        }
    }
}
