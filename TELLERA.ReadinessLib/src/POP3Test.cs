/*
 * Passes when the POP3 Windows service is absent, and reports an error with removal steps when it
 * is present.
 */
namespace TELLERA.ReadinessLib
{
    public class POP3Test : ClientTest
    {
        private const string POP3_SERVICE_NAME = "POP3SVC";
        private const string TEST_NAME = "POP3 Service Test";
        private const string TEST_DESCRIPTION = "Verifies if POP3 service is installed";

        /// <summary>
        /// Only the name and description are set here; the runner assigns TestNumber and
        /// TestCategory before RunTest.
        /// </summary>
        public POP3Test()
        {
            TestName = TEST_NAME;
            TestDescription = TEST_DESCRIPTION;
        }

        public override TestResult RunTest()
        {
            TestResult result = new TestResult();

            bool isPop3ServiceFound;

            // The checker is disposed before the result is built, and only whether the service
            // exists is kept.
            using (var wsc = new WindowsServiceChecker(POP3_SERVICE_NAME))
            {
                isPop3ServiceFound = wsc.IsServiceFound();
            }

            // ForceFail, which all tests share, turns even the absent-service case into a failure,
            // so the failure output also appears on a machine without the service.
            if (!isPop3ServiceFound && ! ForceFail)
            {
                result.TestPassed = true;
                result.ResultLevel = TestResult.Level.Info;
                result.ResultDetails = "POP3 service is not installed on this system, this is a good thing. The machine where the client is installed must not have POP3 service installed.";
                return result;
            }


            // Reached when the service is found or ForceFail is set; Level.Error makes the runner
            // log this as FAILED.
            result.TestPassed = false;
            result.ResultLevel = TestResult.Level.Error;
            result.ResultDetails = "POP3 service is found installed on this machine. The machine where the client is installed must not have POP3 service installed.";
            result.ResolutionSteps = @"To uninstall POP3 service follow the next steps:

Important: When you remove the POP3 service, users can no longer access the POP3 service to retrieve e-mail.

However, the mail store will remain on the server in the POP3 Mailroot folder.

The default location for the Mailroot folder is \Inetpub\Mailroot\Mailbox\Domain\UserMailbox.

1. Request that users download e-mail from the POP3 service to their client computers.

2. Click Start, point to Control Panel, and then click Add or Remove Programs.

3. Click Add/Remove Windows Components.

4. On the Windows Components page, under Components, clear the E-mail Services check box, click Next, and then follow the instructions.

For more information refer this link https://technet.microsoft.com/en-us/library/cc720016";
            return result;
        }

    }
}
