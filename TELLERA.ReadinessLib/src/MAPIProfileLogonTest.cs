/*
 * Tries an Exchange MAPI logon with each given profile name and turns the count of failures into
 * one TestResult. For each profile a new COM connection object is created, logged on, and then
 * released in a finally block, so one bad profile does not stop the rest. Each attempt appends a
 * line to a shared details string, and every result message includes that string. The final level
 * depends on how many profiles were given and how many of them failed.
 */
using System;
using System.Runtime.InteropServices;
using log4net;

namespace TELLERA.ReadinessLib
{
    public class MAPIProfileLogonTest : ClientTest
    {
        #region Private Fields
        /// <summary>
        /// Flag value passed to Logon for every profile.
        /// </summary>
        private const uint MAPI_NT_SERVICE = 0x00010000;
        public ILog _logger = LogManager.GetLogger(typeof(MAPIProfileLogonTest));
        #endregion

        #region Constants
        private const string TEST_NAME = "CHECK_MAPI_PROFILE_LOGON";
        private const string TEST_DESCRIPTION = "Verifies if the user can logon to Exchange using MAPI.";
        #endregion

        #region Constructors
        public MAPIProfileLogonTest(string[] mapiProfiles)
        {
            // A null array is rejected here, so RunTest can read Length without a check. An empty
            // array is still accepted and is handled in RunTest.
            if (mapiProfiles == null)
            {
                throw new ArgumentNullException("mapiProfiles");
            }

            this.MAPIProfiles = mapiProfiles;

            this.TestName = TEST_NAME;
            this.TestDescription = TEST_DESCRIPTION;
        }
        #endregion

        #region Properties
        public string[] MAPIProfiles { get; private set; }
        #endregion Properties

        public override TestResult RunTest()
        {
            #region Test run

            TestResult result = new TestResult();

            string testDetailsMessage = string.Empty;

            #region Test logon

            MapiWrapper.IMapiConnection mapiConnection;

            string mapiProfileName;

            int mapiProfileError = 0;

            int mapiProfilesCount = MAPIProfiles.Length;

            foreach(string profile in MAPIProfiles)
            {
                mapiConnection = null;
                mapiProfileName = profile;
                
                try
                {
                    // If the COM object cannot be created, the outer catch handles it and records
                    // the profile as unusable rather than as a failed logon; both cases count as
                    // one error.
                    mapiConnection = new MapiWrapper.CMapiConnectionClass();
                    
                    try
                    {
                        mapiConnection.Logon(mapiProfileName, MAPI_NT_SERVICE);

                        testDetailsMessage += "Exchange MAPI logon using MAPI profile name: " + mapiProfileName + " is successful\n";
                    }
                    catch (Exception ex)
                    {
                        mapiProfileError++;
                        testDetailsMessage += "Cannot logon using MAPI profile name: " + mapiProfileName +
                            ". Error message: " + ex.Message + "\n";
                    }

                 }
                catch
                {
                    mapiProfileError++;
                    testDetailsMessage += "The MailboxOperationTest could not be run with MAPI profile name: " + mapiProfileName + "\n";
                }
                finally
                {
                    try
                    {
                        // If construction threw, mapiConnection is still null here. Whatever
                        // ReleaseComObject throws is only logged, so the loop goes on to the next
                        // profile.
                        Marshal.ReleaseComObject(mapiConnection);
                        mapiConnection = null;
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex.Message);
                    }
                }
            }
            
            // No failures with at least one profile passes at the default Info level. An empty
            // list fails without changing the level. Several profiles with exactly one failure
            // give a Warning, for example 3 profiles with 1 failed. Two or more failures, or the
            // only profile failing, give an Error.
            if (mapiProfileError <= 0 && mapiProfilesCount > 0)
            {
                result.ResultDetails = "Exchange MAPI logon tests were successful\n" + testDetailsMessage;
            }
            else if (mapiProfilesCount <= 0)
            {
                result.TestPassed = false;
                result.ResultDetails = "There is no Mapi profiles specified.\n";
            }
            else
            {
                result.TestPassed = false;

                if (mapiProfilesCount > 1)
                {
                    if (mapiProfileError == 1)
                    {
                        result.ResultLevel = TestResult.Level.Warning;
                        result.ResultDetails = "Failed MAPI logon test.\n" + testDetailsMessage;
                    }
                    else
                    {
                        result.ResultLevel = TestResult.Level.Error;
                        result.ResultDetails = "Failed MAPI logon tests.\n" + testDetailsMessage;
                    }
               }
                else
                {
                    result.ResultLevel = TestResult.Level.Error;
                    result.ResultDetails = "Failed MAPI logon test.\n" + testDetailsMessage;
                }
            }

            #endregion Test logon

            #endregion Test run
            
            return result;
        }
    }
}
