namespace TELLERA.ReadinessLib
{
    /// <summary>
    /// Checks in the registry that the given .NET Framework version is installed.
    /// </summary>
    public class DotNetFrameworkVersionTest : ClientTest
    {
        #region Constants
        private const string TEST_NAME = ".NET Framework Version Test";
        private const string TEST_TITLE = ".NET Framework";
        private const string TEST_PROGRESS_MESSAGE = "Checking the .NET Framework version...";
        private const string TEST_DESCRIPTION = "Verifies if the required .NET Framework version is installed";
        #endregion

        #region Constructors
        public DotNetFrameworkVersionTest(NETFrameworkVersion version)
        {
            this.Version = version;

            this.TestName = TEST_NAME;
            this.TestTitle = TEST_TITLE;
            this.TestProgressMessage = TEST_PROGRESS_MESSAGE;
            this.TestDescription = TEST_DESCRIPTION;
        }
        #endregion Constructors

        #region Properties
        public NETFrameworkVersion Version { get; set; }
        #endregion Properties

        public override TestResult RunTest()
        {
            TestResult result = new TestResult(this);
            string versionName = CommonUtilities.GetEnumDescription(this.Version);
            string errorMessage;

            if (SoftwareChecker.IsMicrosoftNetFrameworkInstalled(this.Version, out errorMessage) && !ClientTest.ForceFail)
            {
                result.ResultDetails = versionName + " is installed";
            }
            else
            {
                result.TestPassed = false;
                result.ResultLevel = TestResult.Level.Error;
                result.ResultDetails = versionName + " is not installed. " + errorMessage;
                result.ResolutionSteps = "Install " + versionName + " or newer.";
            }

            return result;
        }
    }
}
