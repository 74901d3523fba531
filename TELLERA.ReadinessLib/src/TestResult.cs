/*
 * Holds one check's outcome: a pass flag, a severity level, details and resolution text, plus
 * descriptive fields copied from the test.
 */
using log4net;

namespace TELLERA.ReadinessLib
{
    #region TestResult
    public class TestResult
    {
        public enum Level { CannotRun, Info, Warning, Error }

        public bool TestPassed { get;  set; }

        public bool IsCorrectable { get;  set; }

        public string ResultDetails { get;  set; }

        public string ResolutionSteps { get;  set; }

        public Level ResultLevel { get;  set; }

        public string TestName { get;  set; }

        public string TestTitle { get;  set; }

        public string TestProgressMessage { get;  set; }

        public string TestDescription { get;  set; }

        /// <summary>
        /// New results start as passed at Info level, so a test only has to clear TestPassed and
        /// raise the level on failure.
        /// </summary>
        public TestResult()
        {
            this.TestPassed = true;
            this.IsCorrectable = false;
            this.ResultLevel = Level.Info;
        }

        /// <summary>
        /// Applies the defaults above first, then copies the test's name, title, progress message
        /// and description.
        /// </summary>
        public TestResult(ClientTest test)
            : this()
        {
            this.TestName = test.TestName;
            this.TestTitle = test.TestTitle;
            this.TestProgressMessage = test.TestProgressMessage;
            this.TestDescription = test.TestDescription;
        }
    }
    #endregion
}
