/*
 * Checks outbound reachability of a server by trying a socket connection through
 * CommunicationChecker to the given address and port. The port is 22 unless a custom one is
 * supplied. A failed connection, or the shared ForceFail flag, is reported as a Warning with DNS
 * and firewall advice.
 */
namespace TELLERA.ReadinessLib
{
    public class SFTPPortTest : ClientTest
    {
        #region Constants
        private const string TEST_NAME = "SFTP Communication Test";
        private const string TEST_DESCRIPTION = "Verifies if we can communicate with the data center via sFTP";
        #endregion
        private string ExpansionServerAddress { get; set; }
        private int SshPortNumber { get; set; }

        public SFTPPortTest(string expansionServerAddress)
        {
            this.ExpansionServerAddress = expansionServerAddress;
            // Default port used when only an address is given.
            this.SshPortNumber = 22;

            this.TestName = TEST_NAME;
            this.TestDescription = TEST_DESCRIPTION;
        }

        /// <summary>
        /// Chains to the single-argument constructor for the name and description, then replaces
        /// the port set there.
        /// </summary>
        public SFTPPortTest(string customAddress, int customPort) : this(customAddress)
        {
            this.ExpansionServerAddress = customAddress;
            this.SshPortNumber = customPort;
        }

        public override TestResult RunTest()
        {
            TestResult result = new TestResult();

            // The parameterless TestResult copies nothing from the test, so the name and
            // description are assigned by hand; the title and progress message stay unset.
            result.TestName = TestName;
            result.TestDescription = TestDescription;

            if (CommunicationChecker.CanSocketConnect(ExpansionServerAddress, SshPortNumber) && !ClientTest.ForceFail)
            {
                result.ResultDetails = string.Format("Successfully tests sFTP at {0}:{1}", this.ExpansionServerAddress, this.SshPortNumber);
            }
            else
            {
                result.TestPassed = false;
                result.ResultLevel = TestResult.Level.Warning;
                result.ResultDetails = string.Format("Cannot connect to the data center via sFTP at {0}:{1}.", this.ExpansionServerAddress, this.SshPortNumber);
                result.ResolutionSteps = "Please check to make sure your DNS name resolution works and your firewall is not blocking outbound communication on the port.";
            }

            return result;
        }
    }
}
