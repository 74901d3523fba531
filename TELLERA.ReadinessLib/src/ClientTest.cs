/*
 * Base class for each readiness check: a subclass sets its name and description and implements
 * RunTest, and the runner assigns TestNumber and TestCategory before calling it.
 */
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Security.Principal;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using log4net;
using TELLERA.Powershell;

namespace TELLERA.ReadinessLib
{
    public abstract class ClientTest : IClientTest
    {
        public string TestCategory { get; set; }
        public int TestNumber { get; set; }
        public string TestName { get; set; }
        public string TestTitle { get; set; }
        public string TestProgressMessage { get; set; }
        public string TestDescription { get; set; }
        /// <summary>
        /// Static, so one value is shared by every test; ReadinessTestTool.Run copies its own
        /// ForceFail here at the start of each run.
        /// </summary>
        public static bool ForceFail { get; set; }
        public abstract TestResult RunTest();
    }
}
