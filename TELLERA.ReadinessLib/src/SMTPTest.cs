/*
 * Inspects the IIS SMTP Windows service through WindowsServiceChecker and passes only when it is
 * installed, running and set to start automatically. All four facts are read inside one using
 * block, so the checker is disposed of before any decision is made. A missing service, or the
 * shared ForceFail flag, gives a Warning with install steps. An installed service that is stopped
 * or not automatic gives a Warning whose details and steps list each problem found.
 */
namespace TELLERA.ReadinessLib
{
    public class SMTPTest : ClientTest
    {
        #region Constants
        /// <summary>
        /// Service name used for every query in RunTest.
        /// </summary>
        private const string SMTP_SERVICE_NAME = "SMTPSVC";
        private const string TEST_NAME = "SMTP Service Test";
        private const string TEST_DESCRIPTION = "Verifies if IIS SMTP service is installed, its start mode and running on this system";
        #endregion

        #region Constructors
        public SMTPTest()
        {
            this.TestName = TEST_NAME;
            this.TestDescription = TEST_DESCRIPTION;
        }
        #endregion

        public override TestResult RunTest()
        {
            TestResult result = new TestResult();

            bool found = false;

            bool running = false;

            bool automatic = false;

            string smtpStartMode = string.Empty;

            using (WindowsServiceChecker serviceChecker = new WindowsServiceChecker(SMTP_SERVICE_NAME))
            {
                found = serviceChecker.IsServiceFound();

                running = serviceChecker.IsServiceRunning();

                smtpStartMode = serviceChecker.ServiceStartMode;

                automatic = serviceChecker.IsServiceStartModeAutomatic();
            }

            if (!found || ClientTest.ForceFail)
            {
                result.TestPassed = false;
                result.ResultLevel = TestResult.Level.Warning;
                result.ResultDetails = "IIS SMTP service is not installed on this system";
                result.ResolutionSteps = "To install SMTP service follow the steps:\n\n1. Start ServerManager.exe\n\n2. Go to add roles and features\n\n3. In the features section check SMTP Server\n\n4. Press Next and follow the instructions.\n\n";
            }
            else
            {
                // automatic != false is simply automatic being true.
                if (running && automatic != false)
                {
                    result.ResultLevel = TestResult.Level.Info;
                    result.ResultDetails = "IIS SMTP service is running on this system and the service start mode is set to Automatic";
                }
                else
                {
                    result.TestPassed = false;
                    result.ResultLevel = TestResult.Level.Warning;
                    // Reset to an empty string so the appends below start fresh. ResultDetails is
                    // not reset, and appending to its null default yields just the appended text,
                    // with its leading space.
                    result.ResolutionSteps = "";

                    // The two checks are independent: a stopped service set to Manual gets both
                    // sentences and both sets of steps, in this order.
                    if (!running)
                    {
                        result.ResultDetails += " IIS SMTP service is installed but not running.";
                        result.ResolutionSteps += "To start Simple Message Transfer Protocol follow the steps:\n\n1. Open console (cmd.exe)\n\n2. Execute command \"sc start SMTPSVC\"\n\n\n";
                    }
                    if (!automatic)
                    {
                        result.ResultDetails += " IIS SMTP service start mode is NOT set to Automatic. Service start mode: " + smtpStartMode;
                        result.ResolutionSteps += "To set start mode of Simple Message Transfer Protocol service to Automatic follow the steps:\n\n1. Open console (cmd.exe)\n\n2. Execute command \"sc config SMTPSVC start=auto\"\n\n";
                    }
                }
            }

            return result;
        }
    }
}
