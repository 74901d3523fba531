/*
 * Compares the memory size from HardwareChecker, which the messages treat as megabytes, with a
 * minimum given to the constructor. A shortfall is reported as a Warning rather than an Error. The
 * shared ForceFail flag follows the same path as a real shortfall.
 */
using System;

namespace TELLERA.ReadinessLib
{
    public class MemorySizeTest : ClientTest
    {
        #region Constants
        private const string TEST_NAME = "Memory Size Test";
        private const string TEST_TITLE = "Server Memory";
        private const string TEST_PROGRESS_MESSAGE = "Checking memory...";
        private const string TEST_DESCRIPTION = "Verifies if the memory size is equal or larger than minimum memory size";
        #endregion

        #region Constructors
        public MemorySizeTest(int minMemorySize)
        {
            this.MinMemorySize = minMemorySize;

            this.TestName = TEST_NAME;
            this.TestTitle = TEST_TITLE;
            this.TestProgressMessage = TEST_PROGRESS_MESSAGE;
            this.TestDescription = TEST_DESCRIPTION;
        }
        #endregion Constructors

        #region Properties
        public int MinMemorySize { get;  set; }
        #endregion Properties

        public override TestResult RunTest()
        {
            TestResult result = new TestResult(this);

            int memorySize = HardwareChecker.GetMemorySize();

            // The limit is inclusive: with a minimum of 4096, exactly 4096 MB passes and 4095 MB
            // fails. TestPassed starts true from the TestResult constructor and is cleared only
            // here.
            if (memorySize < this.MinMemorySize || ClientTest.ForceFail)
            {
                result.TestPassed = false;
            }

            if (result.TestPassed)
            {
                result.ResultDetails = "Minimum memory requirement of " + this.MinMemorySize + " MB met." +
                                        " Memory size : " + memorySize + " MB";
            }
            else
            {
                result.ResultLevel = TestResult.Level.Warning;
                result.ResultDetails = "Minimum Memory requirement of " + this.MinMemorySize + " MB not met. Memory size : " + memorySize + " MB";
                // Placeholder {1} takes the measured size and {0} the minimum, so the text names
                // the measured size first.
                result.ResolutionSteps = string.Format("The memory size on this server is {1}MB. Increase memory or install LANDETRO OneConnect on a server with at least {0}MB memory.", this.MinMemorySize, memorySize);
            }

            return result;
        }
    }
}
