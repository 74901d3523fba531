using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using TELLERA.ReadinessLib;
using Xunit;

namespace Backend.Tests.ReadinessLib
{
    /// <summary>
    /// The readiness checks as 027's readiness pane runs them: the whole tool, with archiving,
    /// PowerShell and MAPI tests off, on facts of this machine set in the registry.
    /// </summary>
    public class ReadinessTestToolTests
    {
        private const string Accounts = "<Datacenter><Customer id='1' name='Example'><User name='root@example' password='secret' /></Customer></Datacenter>";

        private static Dictionary<string, TestResult> Run(string datacenterHost, string localPorts, List<string> groups = null)
        {
            var settings = new ReadinessTestToolSettings
            {
                TelleraDatacenterHost = datacenterHost, LocalPortsToTest = localPorts,
                MinMsiInstallerMajorVersion = 4, MinMsiInstallerMinorVersion = 5,
            };
            var results = new Dictionary<string, TestResult>();
            var tool = new ReadinessTestTool(settings);
            tool.OnTestCompleted = result => results.Add(result.TestName, result);
            tool.OnTestGroupStarted = group => { if (groups != null) groups.Add(group.CategoryName); };
            tool.Run();
            Assert.False(tool.IsRuning);
            return results;
        }

        private static void SetValue(string key, string name, object value)
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key)) k.SetValue(name, value);
        }

        [Fact]
        public void DataCenterCommunicationFollowsTheRedirectToTheWebFrontEnd()
        {
            using (DatacenterStandIn datacenter = new DatacenterStandIn(Accounts))
            {
                var groups = new List<string>();
                var results = Run(new Uri(datacenter.Url).Authority, "10709", groups);
                Assert.Equal(new[] { "Hardware Prerequisites", "Software Prerequisites", "Communications", "Client Environment" }, groups);
                Assert.True(results["HTTP Communication Test"].TestPassed);
                // The stand-in wrote the product's registry root: the client counts as installed.
                Assert.False(results.ContainsKey("Local Port Test"));
            }
            TestResult refused = Run("127.0.0.1:1", "10709")["HTTP Communication Test"];
            Assert.False(refused.TestPassed);
            Assert.Equal(TestResult.Level.Error, refused.ResultLevel);
        }

        [Fact]
        public void LocalPortsInUseFailWhenTheClientIsNotInstalled()
        {
            Registry.LocalMachine.DeleteSubKeyTree(Environment.Is64BitProcess ? @"Software\Wow6432Node\TELLERA" : @"Software\TELLERA", false);
            var listener = new TcpListener(IPAddress.Any, 0);
            listener.Start();
            int busy = ((IPEndPoint)listener.LocalEndpoint).Port;
            try
            {
                TestResult result = Run("127.0.0.1:1", "10709," + busy)["Local Port Test"];
                Assert.False(result.TestPassed);
                Assert.Equal(TestResult.Level.Error, result.ResultLevel);
                Assert.Equal("The ports " + busy + " are in use on this system", result.ResultDetails);
            }
            finally
            {
                listener.Stop();
            }
            Assert.True(Run("127.0.0.1:1", "10709," + busy)["Local Port Test"].TestPassed);
        }

        [Fact]
        public void DotNetFrameworkNeeds45OrLater()
        {
            const string key = @"Software\Microsoft\NET Framework Setup\NDP\v4\Full";
            SetValue(key, "Version", "4.0.30319");
            Assert.False(Run("127.0.0.1:1", "10709")[".NET Framework Version Test"].TestPassed);
            SetValue(key, "Version", "4.8.03761");
            TestResult result = Run("127.0.0.1:1", "10709")[".NET Framework Version Test"];
            Assert.True(result.TestPassed);
            Assert.Equal(".NET Framework 4.5 is installed", result.ResultDetails);
        }

        [Fact]
        public void ClientEnvironmentWarnsOf83NamesAndAnExchangeServerHere()
        {
            const string fileSystem = @"SYSTEM\CurrentControlSet\Control\FileSystem";
            const string exchange = @"SYSTEM\CurrentControlSet\Services\MSExchangeIS";
            SetValue(fileSystem, "NtfsDisable8dot3NameCreation", 2);
            SetValue(exchange, "Start", 2);
            var results = Run("127.0.0.1:1", "10709");
            Assert.Equal(TestResult.Level.Warning, results["8.3 File Names Test"].ResultLevel);
            Assert.Equal(TestResult.Level.Warning, results["Exchange Server Detection Test"].ResultLevel);

            SetValue(fileSystem, "NtfsDisable8dot3NameCreation", 1);
            Registry.LocalMachine.DeleteSubKeyTree(exchange);
            results = Run("127.0.0.1:1", "10709");
            Assert.True(results["8.3 File Names Test"].TestPassed);
            Assert.True(results["Exchange Server Detection Test"].TestPassed);
        }
    }
}
