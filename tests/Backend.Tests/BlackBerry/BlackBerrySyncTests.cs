using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.BB;
using TELLERA.Components.Synchronization.MobileDevice;
using Xunit;

namespace Backend.Tests.BlackBerry
{
    /// <summary>
    /// The BlackBerry sync provider as the sync task gets it from the ProviderManager (bin/Providers/BES.xml),
    /// over the BES stand-in (bin/BES.exe): its SQL Server database and its MDS push listener.
    /// </summary>
    public sealed class BlackBerrySyncTests : IDisposable
    {
        private readonly Process m_bes;
        private readonly string m_folder = ProgramRunner.NewFolder();
        private readonly int m_sqlPort = FreePort(), m_mdsPort = FreePort();

        public BlackBerrySyncTests()
        {
            // The sync service's Windows account, for SqlClient's integrated sign-in under Mono (GSSAPI NTLM).
            File.WriteAllText(Path.Combine(m_folder, "ntlm-users"), "CORP:syncsvc:secret\n");
            Environment.SetEnvironmentVariable("NTLM_USER_FILE", Path.Combine(m_folder, "ntlm-users"));
            File.WriteAllBytes(Path.Combine(m_folder, "BESMgmt.db"), new byte[0]);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BES.exe");
            m_bes = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} {2} \"{3}\"", exe, m_sqlPort, m_mdsPort, m_folder))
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

        [Fact]
        public void MapsEachValidDeviceToItsMdsPushUrlAfterATestPush()
        {
            RunSql("CREATE TABLE ServerConfig (Id INT, MDSHost NVARCHAR(255), WebServerListenPort INT, IsPushServer BIT, Version NVARCHAR(32));" +
                "CREATE VIEW vMDSConfig AS SELECT MDSHost, Id AS BESId, WebServerListenPort, IsPushServer, Version FROM ServerConfig;" +
                "CREATE TABLE UserConfig (Id INT, DisplayName NVARCHAR(255), MailboxSMTPAddr NVARCHAR(255), ServerConfigId INT);" +
                "CREATE TABLE Handheld (PIN NVARCHAR(16), UserConfigId INT, ModelName NVARCHAR(64), HomeNetwork NVARCHAR(64), PlatformVer NVARCHAR(32), AppsVer NVARCHAR(32));" +
                "CREATE VIEW vHandheldSummaryInfo AS SELECT h.PIN, h.UserConfigId, u.ServerConfigId, u.DisplayName, h.ModelName, h.HomeNetwork, h.PlatformVer, h.AppsVer FROM Handheld h JOIN UserConfig u ON u.Id = h.UserConfigId;" +
                "INSERT INTO ServerConfig VALUES (1, '127.0.0.1/BES', " + m_mdsPort + ", 1, '4.1.6');" +
                "INSERT INTO UserConfig VALUES (10, 'Ann', 'ann@example.com', 1), (11, 'Bob', 'bob@example.com', 1);" +
                "INSERT INTO Handheld VALUES ('2A3B4C5D', 10, '8800', 'Vodafone', '4.2.1', '4.2.1.101'), ('2a3b4c5e', 11, '8700', 'O2', '4.1', '4.1.0');");

            string error;
            var mappings = Provider().GetUserPinMappings(out error);

            Assert.Null(error);
            var ann = Assert.Single(mappings);
            string url = "http://127.0.0.1:" + m_mdsPort + "/push?DESTINATION=2A3B4C5D&PORT=5122&REQUESTURI=localhost";
            Assert.Equal(new[] { "ann@example.com", "2A3B4C5D", url, "4.2.1 (MDS 4.1.6)", "8800" },
                new[] { ann.primaryEmail, ann.userPin, ann.besUrl, ann.platformVersion, ann.modelName });
            Assert.StartsWith("2A3B4C5D ", File.ReadAllText(Path.Combine(m_folder, "pushes.txt")));

            // An MDS that refuses the test push stops the mapping with the error the task reports.
            RunSql("UPDATE ServerConfig SET WebServerListenPort = " + FreePort());
            Assert.Null(Provider().GetUserPinMappings(out error));
            Assert.StartsWith("Test push failed.  Check BES MDS.  127.0.0.1:", error);
        }

        [Fact]
        public void Bes36UsersGoToTheMdsOfTheirBesName()
        {
            RunSql("CREATE TABLE MDSConfig (BESServerName NVARCHAR(64), WebServerListenPort INT, IsPushServer BIT, SRPInetAddress NVARCHAR(255));" +
                "CREATE TABLE MDSMap (BESName NVARCHAR(64), Email NVARCHAR(255), Pin INT);" +
                "INSERT INTO MDSConfig VALUES ('BES-A', 1, 0, 'localhost'), ('BES-B', " + m_mdsPort + ", 0, '127.0.0.1');" +
                "INSERT INTO MDSMap VALUES ('BES-B', 'Carl@Example.com', " + 0x2A3B4C5D + ");");

            string error;
            var carl = Assert.Single(Provider().GetUserPinMappings(out error));

            Assert.Equal("carl@example.com", carl.primaryEmail);
            Assert.Equal("http://127.0.0.1:" + m_mdsPort + "/push?DESTINATION=2A3B4C5D&PORT=5122&REQUESTURI=localhost", carl.besUrl);
        }

        private IMobileDeviceSyncProvider Provider()
        {
            ConfigManager.Instance.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers"));
            var manager = new ProviderManager();
            var config = (BESProviderConfig) manager.CreateProviderConfig("BES.Rim");
            Assert.True(manager.SaveProviderConfig("BES.Rim", config));
            config.RemoveConfiguredBesServers();
            config.BesServers.Add(new BesConfig("127.0.0.1:" + m_sqlPort, null, "BESMgmt"));
            // A server removed from the list and persisted is not loaded again.
            config.BesServers.Add(new BesConfig("127.0.0.1:" + FreePort(), null, "BESMgmt"));
            Assert.True(config.Persist());
            config.BesServers.RemoveAt(1);
            Assert.True(config.Persist());
            return (IMobileDeviceSyncProvider) manager.GetProvider("BES.Rim");
        }

        private void RunSql(string sql)
        {
            using (var connection = new SqlConnection("server=127.0.0.1," + m_sqlPort + ";database=BESMgmt;Trusted_Connection=true;Pooling=false"))
            {
                connection.Open();
                new SqlCommand(sql, connection).ExecuteNonQuery();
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
