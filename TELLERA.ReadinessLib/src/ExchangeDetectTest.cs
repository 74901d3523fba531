namespace TELLERA.ReadinessLib
{
    /// <summary>
    /// Warns when an Exchange server (its Information Store service) is installed on this machine.
    /// </summary>
    public class ExchangeDetectTest : ClientTest
    {
        #region Constants
        private const string EXCHANGE_SERVICE_NAME = "MSExchangeIS";
        private const string TEST_NAME = "Exchange Server Detection Test";
        private const string TEST_TITLE = "Exchange Server";
        private const string TEST_PROGRESS_MESSAGE = "Looking for Exchange server...";
        private const string TEST_DESCRIPTION = "Verifies if Exchange server is installed on this system";
        #endregion

        #region Constructors
        public ExchangeDetectTest()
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
            bool found;

            using (var serviceChecker = new WindowsServiceChecker(EXCHANGE_SERVICE_NAME))
            {
                found = serviceChecker.IsServiceFound();
            }

            if (!found && !ClientTest.ForceFail)
            {
                result.ResultDetails = "Exchange server is not installed on this system";
            }
            else
            {
                result.TestPassed = false;
                result.ResultLevel = TestResult.Level.Warning;
                result.ResultDetails = "Exchange server is installed on this system. The client should be installed on a separate machine.";
                result.ResolutionSteps = "Install LANDETRO OneConnect on a domain member that is not an Exchange server.";
            }

            return result;
        }
    }
}
