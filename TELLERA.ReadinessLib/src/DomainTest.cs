namespace TELLERA.ReadinessLib
{
    /// <summary>
    /// Fails with an Error when the machine is not a member of a domain.
    /// </summary>
    public class DomainTest : ClientTest
    {
        #region Constants
        private const string TEST_NAME = "Domain Membership Test";
        private const string TEST_TITLE = "Domain";
        private const string TEST_PROGRESS_MESSAGE = "Checking the domain membership...";
        private const string TEST_DESCRIPTION = "Verifies if this system is a member of a domain";
        #endregion

        #region Constructors
        public DomainTest()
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

            string domainName = EnvironmentChecker.GetDomainName();

            if (!string.IsNullOrEmpty(domainName) && !ClientTest.ForceFail)
            {
                result.ResultDetails = "This system is a member of the domain " + domainName;
            }
            else
            {
                result.TestPassed = false;
                result.ResultLevel = TestResult.Level.Error;
                result.ResultDetails = "This system is not a member of a domain";
                result.ResolutionSteps = "Join this server to the domain of your Exchange organization, or install LANDETRO OneConnect on a domain member.";
            }

            return result;
        }
    }
}
