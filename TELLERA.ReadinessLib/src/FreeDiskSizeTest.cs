using System.Collections.Generic;
using System.Linq;

namespace TELLERA.ReadinessLib
{
    /// <summary>
    /// Warns when no local fixed disk has the minimum free space in MB.
    /// </summary>
    public class FreeDiskSizeTest : ClientTest
    {
        #region Constants
        private const string TEST_NAME = "Free Disk Space Test";
        private const string TEST_TITLE = "Free Disk Space";
        private const string TEST_PROGRESS_MESSAGE = "Checking free disk space...";
        private const string TEST_DESCRIPTION = "Verifies if a local disk has at least the minimum free disk space";
        #endregion

        #region Constructors
        public FreeDiskSizeTest(int minFreeDiskSpace)
        {
            this.MinFreeDiskSpace = minFreeDiskSpace;

            this.TestName = TEST_NAME;
            this.TestTitle = TEST_TITLE;
            this.TestProgressMessage = TEST_PROGRESS_MESSAGE;
            this.TestDescription = TEST_DESCRIPTION;
        }
        #endregion Constructors

        #region Properties
        public int MinFreeDiskSpace { get; set; }
        #endregion Properties

        public override TestResult RunTest()
        {
            TestResult result = new TestResult(this);

            Dictionary<string, float> freeSpaces = HardwareChecker.GetHarddriveFreespaces();

            if (freeSpaces == null)
            {
                result.TestPassed = false;
                result.ResultLevel = TestResult.Level.CannotRun;
                result.ResultDetails = "Unable to read the free space of the local disks.";
                return result;
            }

            string disks = string.Join(", ", freeSpaces.Select(d => d.Key + " " + d.Value + " MB"));

            if (!freeSpaces.Values.Any(freeSpace => freeSpace >= this.MinFreeDiskSpace) || ClientTest.ForceFail)
            {
                result.TestPassed = false;
                result.ResultLevel = TestResult.Level.Warning;
                result.ResultDetails = "Minimum free disk space of " + this.MinFreeDiskSpace + " MB not met. Free disk space : " + disks;
                result.ResolutionSteps = string.Format("Free at least {0}MB on a local disk of this server.", this.MinFreeDiskSpace);
            }
            else
            {
                result.ResultDetails = "Minimum free disk space of " + this.MinFreeDiskSpace + " MB met. Free disk space : " + disks;
            }

            return result;
        }
    }
}
