/*
 * Reports whether the current user has local administrator rights by asking
 * NativeMethods.IsUserAdmin. A false answer or a thrown exception is reported as an Error with a
 * hint about UAC elevation.
 */
using System;

namespace TELLERA.ReadinessLib
{
    public class LocalAdminTest : ClientTest
    {
        #region Constants
        private const string TEST_NAME = "CHECK_LOCAL_ADMIN_RIGHTS";
        private const string TEST_DESCRIPTION = "Verifies if the current user has local admin privileges on the system";
        #endregion

        #region Constructors
        public LocalAdminTest()
        {
            this.TestName = TEST_NAME;
            this.TestDescription = TEST_DESCRIPTION;
        }
        #endregion

        public override TestResult RunTest()
        {
            // The parameterless TestResult copies no name or description from this test, and a
            // pass keeps the default Info level.
            TestResult result = new TestResult();


            try
            {
                result.TestPassed = TELLERA.Components.Utils.NativeMethods.IsUserAdmin();
            }
            catch (Exception)
            {
                // Any exception from the check counts as not being an administrator, rather than
                // escaping RunTest.
                result.TestPassed = false;
            }


            if (result.TestPassed)
            {
                result.ResultDetails = "The user has a local admin privileges.";
            }
            else
            {
                result.ResultLevel = TestResult.Level.Error;
                result.ResultDetails = "The user does not have a local admin privileges. If UAC is enabled, you may need elevated permission to run this test.";
            }

            return result;
        }
    }
}
