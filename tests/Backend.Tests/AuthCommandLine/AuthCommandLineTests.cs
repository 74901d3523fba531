using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using TELLERA.Components.Config;
using TELLERA.Components.Registration;
using TELLERA.Utils;
using Xunit;

namespace Backend.Tests.AuthCommandLine
{
    /// <summary>
    /// The authentication manager's console host against the Datacenter stand-in: it polls the sign-in
    /// requests of pendingAuth.xml, checks each against the Windows accounts (LogonCredentials stand-in)
    /// and replies, until q.
    /// </summary>
    public class AuthCommandLineTests
    {
        private const string Requests =
            "<pendingAuth>" +
            "<Request id='1' key='AUTH-KEY' userName='ann' password='pw1' domain='corp' />" +
            "<Request id='2' key='AUTH-KEY' userName='bob' password='wrong' domain='CORP' />" +
            "<Request id='3' key='AUTH-KEY' userName='S-1-5-21-1-2-3-1104' password='pw1' domain='---SID---' />" +
            "<Request id='4' key='OTHER-KEY' userName='ann' password='pw1' domain='CORP' />" +
            "</pendingAuth>";

        [Fact]
        public void RepliesSignedInDeniedOrUndecidedAndReportsItselfUnavailable()
        {
            string accounts = Path.Combine(ProgramRunner.NewFolder(), "windows.txt");
            File.WriteAllText(accounts, "CORP\\ann pw1\nCORP\\bob pw2\n");

            XElement pending = RunHost(accounts, out string output);

            Assert.Equal(new[] { "0", "1", "-1", null }, pending.Elements("Request").Select(r => (string) r.Attribute("status")));
            Assert.Equal("2", (string) pending.Element("Manager").Attribute("status"));
            Assert.Equal("Example Org", (string) pending.Element("Manager").Attribute("orgName"));
            Assert.Contains("Shutting down AuthController...", output);
        }

        [Fact]
        public void DomainOutOfReachDecidesNoRequest()
        {
            XElement pending = RunHost(Path.Combine(ProgramRunner.NewFolder(), "missing.txt"), out _);

            Assert.Equal(new[] { "-1", "-1", "-1", null }, pending.Elements("Request").Select(r => (string) r.Attribute("status")));
        }

        /// <summary>Runs the host until the requests of AUTH-KEY are answered, then quits it with q.</summary>
        private static XElement RunHost(string windowsAccounts, out string output)
        {
            using (DatacenterStandIn datacenter = new DatacenterStandIn("<Datacenter />"))
            {
                string pendingFile = Path.Combine(datacenter.DataFolder, "pendingAuth.xml");
                File.WriteAllText(pendingFile, Requests);
                new LocalRegistration { Key = "SYNC-KEY", OrgName = "Example Org" }.Save();
                ConfigManager.Instance.SetValue("AUTH_COMPONENT", "registrationKey", DataProtector.Encrypt("AUTH-KEY"));

                string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TELLERA.AuthController.AuthCommandLine.exe");
                ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                };
                start.EnvironmentVariables["LOGON_ACCOUNTS"] = windowsAccounts;
                using (Process host = Process.Start(start))
                {
                    // Answered when the three requests of AUTH-KEY carry a status and the undecided one has the manager report itself unavailable.
                    for (int i = 0; i < 100 && !File.ReadAllText(pendingFile).Contains("status=\"2\""); i++)
                    {
                        Thread.Sleep(200);
                    }
                    host.StandardInput.WriteLine("q");
                    output = host.StandardOutput.ReadToEnd();
                    Assert.True(host.WaitForExit(10000));
                }
                return XDocument.Load(pendingFile).Root;
            }
        }
    }
}
