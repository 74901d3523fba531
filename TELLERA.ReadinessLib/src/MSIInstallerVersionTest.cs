/*
 * Compares the Windows Installer version reported by SoftwareChecker against a minimum major.minor
 * pair given to the constructor. A failed lookup, or the shared ForceFail flag, gives an Error
 * whose message quotes the out values. A version below the minimum is also an Error, and a pass
 * keeps the TestResult defaults.
 */
using System;
using System.Linq;

namespace TELLERA.ReadinessLib
{
    public class MSIInstallerVersionTest : ClientTest
    {
        #region Constants
        private const string TEST_NAME = "MSI Version Test";
        private const string TEST_TITLE = "Windows Installer";
        private const string TEST_PROGRESS_MESSAGE = "Checking the Windows installer version...";
        private const string TEST_DESCRIPTION = "Verifies if the windows installer meets the minimum version requirement";
        #endregion

        #region Constructors
        public MSIInstallerVersionTest(short minMajorVersion, short minMinorVersion)
        {
            this.TestName = TEST_NAME;
            this.TestTitle = TEST_TITLE;
            this.TestProgressMessage = TEST_PROGRESS_MESSAGE;
            this.TestDescription = TEST_DESCRIPTION;
            this.MinMajorVersion = minMajorVersion;
            this.MinMinorVersion = minMinorVersion;
        }
        #endregion

        #region Properties
        public short MinMajorVersion { get;  set; }
        public short MinMinorVersion { get;  set; }
        #endregion

        public override TestResult RunTest()
        {
            TestResult result = new TestResult(this);
            int majorVersion;
            int minorVersion;

            // The lookup is evaluated before ForceFail, so it always runs and its out values are
            // assigned for the message in the else branch.
            if (SoftwareChecker.GetMSIInstallerVersion(out majorVersion, out minorVersion) && !ClientTest.ForceFail)
            {
                // Two-part Versions compare major first, then minor. With a minimum of 4.5, an
                // installed 5.0 passes and 4.0 fails.
                Version msiVersion = new Version(majorVersion, minorVersion);
                Version minReqMSIVersion = new Version(MinMajorVersion, MinMinorVersion);

                if (msiVersion >= minReqMSIVersion)
                {
                    // A pass sets neither TestPassed nor ResultLevel and relies on the constructor
                    // defaults of true and Info.
                    result.ResultDetails = "The MSI installer version requirement met. " +
                        "Current MSI installer version: " + majorVersion + ", minor version: " + minorVersion;
                        
                }
                else
                {
                    result.ResultLevel = TestResult.Level.Error;
                    result.TestPassed = false;
                    result.ResultDetails = "The MSI installer version is less than the required version (major version: " + majorVersion + ", " +
                          "minor version: " + minorVersion + ")";
                    // This text names a fixed version and does not depend on MinMajorVersion or
                    // MinMinorVersion.
                    result.ResolutionSteps = "Windows Installer 4.5 or higher is required. Download from: http://www.microsoft.com/en-us/download/details.aspx?id=8483";
                        
                }

            }
            else
            {
                result.ResultLevel = TestResult.Level.Error;
                result.TestPassed = false;
                result.ResultDetails = "Unable to get the MSI installer version, thus unable to check " +
                    "if it meets the minimum version requirement (major version: " + majorVersion + ", minor version: " + minorVersion + ")";
                result.ResolutionSteps = "Windows Installer 4.5 or higher is required. Download from: http://www.microsoft.com/en-us/download/details.aspx?id=8483";
            }   

            return result;
        }
    }
}
