namespace TELLERA.ReadinessLib
{
    /// <summary>
    /// Compares the clock speed of the first processor in MHz against a minimum and warns when it
    /// is lower.
    /// </summary>
    public class CPUClockSpeedTest : ClientTest
    {
        #region Constants
        private const string TEST_NAME = "CPU Clock Speed Test";
        private const string TEST_TITLE = "Processor Speed";
        private const string TEST_PROGRESS_MESSAGE = "Checking processor speed...";
        private const string TEST_DESCRIPTION = "Verifies if the CPU clock speed is equal or larger than minimum clock speed";
        #endregion

        #region Constructors
        public CPUClockSpeedTest(double minClockSpeed)
        {
            this.MinClockSpeed = minClockSpeed;

            this.TestName = TEST_NAME;
            this.TestTitle = TEST_TITLE;
            this.TestProgressMessage = TEST_PROGRESS_MESSAGE;
            this.TestDescription = TEST_DESCRIPTION;
        }
        #endregion Constructors

        #region Properties
        public double MinClockSpeed { get; set; }
        #endregion Properties

        public override TestResult RunTest()
        {
            TestResult result = new TestResult(this);

            uint clockSpeed = HardwareChecker.GetCurrentCPUClockSpeed();

            if (clockSpeed < this.MinClockSpeed || ClientTest.ForceFail)
            {
                result.TestPassed = false;
                result.ResultLevel = TestResult.Level.Warning;
                result.ResultDetails = "Minimum CPU clock speed of " + this.MinClockSpeed + " MHz not met. CPU clock speed : " + clockSpeed + " MHz";
                result.ResolutionSteps = string.Format("The CPU clock speed on this server is {1}MHz. Install LANDETRO OneConnect on a server with at least {0}MHz CPU clock speed.", this.MinClockSpeed, clockSpeed);
            }
            else
            {
                result.ResultDetails = "Minimum CPU clock speed of " + this.MinClockSpeed + " MHz met. CPU clock speed : " + clockSpeed + " MHz";
            }

            return result;
        }
    }
}
