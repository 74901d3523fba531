using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.BB;
using TELLERA.SyncManager.Core;
using Xunit;

namespace Backend.Tests.SyncManager
{
    /// <summary>
    /// The BlackBerry sync task as the SyncManager runs it out of process: SyncTaskExecHost "&lt;task id&gt;" MANUAL
    /// reads the task from the registry, sends the BES user mappings (BES provider over the BES stand-in) to
    /// the Datacenter's directory service and writes the task's status back to the registry.
    /// </summary>
    public sealed class RimSyncTests : IDisposable
    {
        private readonly Process m_bes;
        private readonly string m_folder = ProgramRunner.NewFolder();
        private readonly int m_sqlPort = FreePort(), m_mdsPort = FreePort();

        public RimSyncTests()
        {
            File.WriteAllText(Path.Combine(m_folder, "ntlm-users"), "CORP:syncsvc:secret\n");
            Environment.SetEnvironmentVariable("NTLM_USER_FILE", Path.Combine(m_folder, "ntlm-users"));
            File.WriteAllBytes(Path.Combine(m_folder, "BESMgmt.db"), new byte[0]);
            m_bes = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} {2} \"{3}\"",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BES.exe"), m_sqlPort, m_mdsPort, m_folder))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            m_bes.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            m_bes.Kill();
            m_bes.WaitForExit(5000);
        }

        // Mono keeps registry key names in lower case, so the task ID (its key under SYNC_TASKS_COMPONENT) is given in lower case.
        [Fact]
        public void SendsTheBlackBerryMappingsAndSavesTheTaskStatus()
        {
            using (var sql = new SqlConnection("server=127.0.0.1," + m_sqlPort + ";database=BESMgmt;Trusted_Connection=true;Pooling=false"))
            {
                sql.Open();
                new SqlCommand("CREATE TABLE ServerConfig (Id INT, MDSHost NVARCHAR(255), WebServerListenPort INT, IsPushServer BIT, Version NVARCHAR(32));" +
                    "CREATE VIEW vMDSConfig AS SELECT MDSHost, Id AS BESId, WebServerListenPort, IsPushServer, Version FROM ServerConfig;" +
                    "CREATE TABLE UserConfig (Id INT, DisplayName NVARCHAR(255), MailboxSMTPAddr NVARCHAR(255), ServerConfigId INT);" +
                    "CREATE TABLE Handheld (PIN NVARCHAR(16), UserConfigId INT, ModelName NVARCHAR(64), HomeNetwork NVARCHAR(64), PlatformVer NVARCHAR(32), AppsVer NVARCHAR(32));" +
                    "CREATE VIEW vHandheldSummaryInfo AS SELECT h.PIN, h.UserConfigId, u.ServerConfigId, u.DisplayName, h.ModelName, h.HomeNetwork, h.PlatformVer, h.AppsVer FROM Handheld h JOIN UserConfig u ON u.Id = h.UserConfigId;" +
                    "INSERT INTO ServerConfig VALUES (1, '127.0.0.1/BES', " + m_mdsPort + ", 1, '4.1.6');" +
                    "INSERT INTO UserConfig VALUES (10, 'Ann', 'ann@example.com', 1);" +
                    "INSERT INTO Handheld VALUES ('2A3B4C5D', 10, '8800', 'Vodafone', '4.2.1', '4.2.1.101');", sql).ExecuteNonQuery();
            }
            using (var datacenter = new DatacenterStandIn("<Datacenter><Customer id='1' name='Example'><Key value='SYNC-KEY' /></Customer></Datacenter>"))
            {
                File.WriteAllText(Path.Combine(datacenter.DataFolder, "rim.xml"),
                    "<rim><Rim customer='1' email='gone@example.com' pin='11111111' serial='7' /></rim>");
                ConfigManager config = ConfigManager.Instance;
                config.SetValue("SYNC_REGISTRATION_COMPONENT", "Registration Key", "SYNC-KEY");
                config.SetValue("SYNC_REGISTRATION_COMPONENT", "Org Name", "Example");
                config.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers"));
                var providers = new ProviderManager();
                var bes = (BESProviderConfig) providers.CreateProviderConfig("BES.Rim");
                Assert.True(providers.SaveProviderConfig("BES.Rim", bes));
                bes.RemoveConfiguredBesServers();
                bes.BesServers.Add(new BesConfig("127.0.0.1:" + m_sqlPort, null, "BESMgmt"));
                Assert.True(bes.Persist());
                var desc = new TaskDesc { Name = "BlackBerry", ProviderID = "BES.Rim", ImplTypeName = typeof(RimSyncTask).FullName,
                    ParamsTypeName = typeof(RimTaskParameters).FullName, Schedule = new ScheduleData() };
                config.SaveObject("SYNC_TASKS_COMPONENT", "blackberry", desc, typeof(TaskDesc));
                config.SaveObject("SYNC_TASKS_COMPONENT", @"blackberry\Parameters", new RimTaskParameters(), typeof(RimTaskParameters));

                ProgramRunner.RunMain("SyncTaskExecHost", "blackberry", "MANUAL");

                var status = config.LoadObject<TaskStatus>("SYNC_TASKS_COMPONENT", @"blackberry\Status", typeof(TaskStatus));
                Assert.Equal(TaskState.Completed, status.State);
                Assert.Contains("1 additions, 0 changes, 1 deletions", status.Text);
                var ann = XElement.Load(Path.Combine(datacenter.DataFolder, "rim.xml")).Elements("Rim").Single();
                Assert.Equal(new[] { "ann@example.com", "2A3B4C5D", "8800" }, new[] { "email", "pin", "model" }.Select(a => (string) ann.Attribute(a)));
                var sync = XElement.Load(Path.Combine(datacenter.DataFolder, "syncs.xml")).Elements("Sync").Single();
                Assert.Equal(new[] { "3", "ended" }, new[] { "dataType", "state" }.Select(a => (string) sync.Attribute(a)));
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
