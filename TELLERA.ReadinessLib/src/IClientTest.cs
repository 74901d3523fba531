/*
 * Declares the contract of a readiness check: descriptive text, a category and number, and
 * RunTest, which performs the check and returns its TestResult.
 */
namespace TELLERA.ReadinessLib
{
    public interface IClientTest
    {
        #region Properties
        string TestCategory { get;  set; }
        int TestNumber { get;  set; }
        string TestName { get;  set; }
        string TestTitle { get;  set; }
        string TestProgressMessage { get;  set; }
        string TestDescription { get;  set; }
        #endregion

        #region Methods
        TestResult RunTest();
        #endregion
    }
}
