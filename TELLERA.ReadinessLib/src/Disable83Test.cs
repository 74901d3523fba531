using System;
using Microsoft.Win32;

namespace TELLERA.ReadinessLib
{
    /// <summary>
    /// Warns unless the creation of 8.3 short file names is disabled on all volumes
    /// (NtfsDisable8dot3NameCreation = 1).
    /// </summary>
    public class Disable83Test : ClientTest
    {
        #region Constants
        private const string FILE_SYSTEM_KEY = @"SYSTEM\CurrentControlSet\Control\FileSystem";
        private const string DISABLE_8DOT3_VALUE = "NtfsDisable8dot3NameCreation";
        private const string TEST_NAME = "8.3 File Names Test";
        private const string TEST_TITLE = "8.3 File Names";
        private const string TEST_PROGRESS_MESSAGE = "Checking 8.3 file name creation...";
        private const string TEST_DESCRIPTION = "Verifies if the creation of 8.3 file names is disabled on this system";
        #endregion

        #region Constructors
        public Disable83Test()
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
            int setting = 0;

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(FILE_SYSTEM_KEY))
            {
                if (key != null)
                    setting = Convert.ToInt32(key.GetValue(DISABLE_8DOT3_VALUE, 0));
            }

            if (setting == 1 && !ClientTest.ForceFail)
            {
                result.ResultDetails = "The creation of 8.3 file names is disabled";
            }
            else
            {
                result.TestPassed = false;
                result.ResultLevel = TestResult.Level.Warning;
                result.ResultDetails = "The creation of 8.3 file names is not disabled on all volumes. " + DISABLE_8DOT3_VALUE + ": " + setting;
                result.ResolutionSteps = "To disable 8.3 file names, execute \"fsutil behavior set disable8dot3 1\" in a console (cmd.exe) and restart the server.";
            }

            return result;
        }
    }
}
