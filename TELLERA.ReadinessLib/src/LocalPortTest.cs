using System.Linq;

namespace TELLERA.ReadinessLib
{
    /// <summary>
    /// Checks that the local ports the client software will listen on are free.
    /// </summary>
    public class LocalPortTest : ClientTest
    {
        #region Constants
        private const string TEST_NAME = "Local Port Test";
        private const string TEST_TITLE = "Local Ports";
        private const string TEST_PROGRESS_MESSAGE = "Checking local ports...";
        private const string TEST_DESCRIPTION = "Verifies if the ports needed by the client software are free on this system";
        #endregion

        #region Constructors
        public LocalPortTest(int[] ports)
        {
            this.Ports = ports;

            this.TestName = TEST_NAME;
            this.TestTitle = TEST_TITLE;
            this.TestProgressMessage = TEST_PROGRESS_MESSAGE;
            this.TestDescription = TEST_DESCRIPTION;
        }
        #endregion Constructors

        #region Properties
        public int[] Ports { get; set; }
        #endregion Properties

        public override TestResult RunTest()
        {
            TestResult result = new TestResult(this);

            int[] portsInUse = this.Ports.Where(port => !CommunicationChecker.TestPortBind(port)).ToArray();

            if (portsInUse.Length == 0 && !ClientTest.ForceFail)
            {
                result.ResultDetails = "The ports " + string.Join(", ", this.Ports) + " are free";
            }
            else
            {
                result.TestPassed = false;
                result.ResultLevel = TestResult.Level.Error;
                result.ResultDetails = "The ports " + string.Join(", ", portsInUse) + " are in use on this system";
                result.ResolutionSteps = "Stop the programs that use the ports " + string.Join(", ", portsInUse) + " or install LANDETRO OneConnect on another machine.";
            }

            return result;
        }
    }
}
