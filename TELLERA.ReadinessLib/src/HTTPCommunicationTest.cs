using System;
using System.Net;

namespace TELLERA.ReadinessLib
{
    /// <summary>
    /// Checks that the data center host answers over HTTP(S) with its redirect to the web front
    /// end; failure is an Error.
    /// </summary>
    public class HTTPCommunicationTest : ClientTest
    {
        #region Constants
        private const string TEST_NAME = "HTTP Communication Test";
        private const string TEST_TITLE = "Data Center Communication";
        private const string TEST_PROGRESS_MESSAGE = "Contacting the data center...";
        private const string TEST_DESCRIPTION = "Verifies if we can communicate with the data center via HTTP and HTTPS";
        #endregion

        #region Constructors
        /// <param name="host">Host name of the data center, optionally with ":port".</param>
        public HTTPCommunicationTest(string host, bool ignoreSslErrors)
        {
            this.Host = host;
            this.IgnoreSslErrors = ignoreSslErrors;

            this.TestName = TEST_NAME;
            this.TestTitle = TEST_TITLE;
            this.TestProgressMessage = TEST_PROGRESS_MESSAGE;
            this.TestDescription = TEST_DESCRIPTION;
        }
        #endregion Constructors

        #region Properties
        public string Host { get; set; }
        public bool IgnoreSslErrors { get; set; }
        #endregion Properties

        public override TestResult RunTest()
        {
            TestResult result = new TestResult(this);

            if (this.IgnoreSslErrors)
            {
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            }

            // Starts over http: the data center redirects it to https, which the checker follows.
            if (CommunicationChecker.CanCommunicateWithTELLERAServer(new Uri("http://" + this.Host + "/")) && !ClientTest.ForceFail)
            {
                result.ResultDetails = "Successfully communicated with the data center at " + this.Host;
            }
            else
            {
                result.TestPassed = false;
                result.ResultLevel = TestResult.Level.Error;
                result.ResultDetails = "Cannot communicate with the data center at " + this.Host + ".";
                result.ResolutionSteps = "Please check to make sure your DNS name resolution works, your proxy settings are right and your firewall is not blocking outbound communication on the ports 80 and 443.";
            }

            return result;
        }
    }
}
