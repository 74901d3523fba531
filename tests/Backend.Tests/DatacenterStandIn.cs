using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Reflection;
using Microsoft.Win32;
using TELLERA.Datacenter;

namespace Backend.Tests
{
    /// <summary>
    /// Starts the Datacenter stand-in (bin/Datacenter.exe) on a free port of 127.0.0.1 with a data folder
    /// of its own, and points the registry values the programs read at it.
    /// </summary>
    public sealed class DatacenterStandIn : IDisposable
    {
        private readonly Process m_process;

        public string DataFolder { get; private set; }
        public string Url { get; private set; }

        public DatacenterStandIn(string accountsXml)
        {
            DataFolder = ProgramRunner.NewFolder();
            File.WriteAllText(Path.Combine(DataFolder, "accounts.xml"), accountsXml);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Datacenter.exe");
            m_process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"", exe, port, DataFolder))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            m_process.StandardOutput.ReadLine();
            string root = Environment.Is64BitProcess ? @"Software\Wow6432Node\TELLERA\TELLERA" : @"Software\TELLERA\TELLERA";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(root))
            {
                key.SetValue("WebservicesUrl", Url + "/tellera");
                key.SetValue("DiscoveryServiceUrl", Url + "/discovery");
            }
            // A program started in this process reads the addresses anew, as a new process would.
            ResetDatacenterClients();
        }

        /// <summary>The shared Datacenter clients keep the addresses they were first made with: they are made again from the registry.</summary>
        public static void ResetDatacenterClients()
        {
            typeof(ServicesManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(ServicesConfiguration).GetField("webservicesUrl", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ServicesConfiguration.Default, null);
            typeof(ServicesConfiguration).GetField("discoveryServiceUrl", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ServicesConfiguration.Default, null);
        }

        public void Dispose()
        {
            if (!m_process.HasExited)
            {
                m_process.Kill();
            }
            m_process.WaitForExit(5000);
        }
    }
}
