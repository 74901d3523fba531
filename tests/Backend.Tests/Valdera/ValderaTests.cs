using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using SinkMessaging.WCF;
using TELLERA.Components.Config;
using TELLERA.Components.Registration;
using Xunit;
using SinkConfig = SinkMessaging.Client.ConfigManager;

namespace Backend.Tests.Valdera
{
    /// <summary>
    /// The Datacenter stand-in with one registered VALDERA and its customer's configuration, the VALDERA
    /// command line (008) started on a free port with that registration, and a BlackBerry push server.
    /// </summary>
    public sealed class ValderaServer : IDisposable
    {
        public const string SinkDn = "/o=example/ou=site/cn=configuration/cn=servers/cn=ex1";
        public readonly int Port = FreePort();
        public readonly HttpListener Bes = new HttpListener();
        private readonly DatacenterStandIn m_datacenter;
        private readonly Process m_valdera;

        public ValderaServer()
        {
            string besUrl = "http://127.0.0.1:" + FreePort() + "/push/";
            Bes.Prefixes.Add(besUrl);
            Bes.Start();
            m_datacenter = new DatacenterStandIn("<Datacenter><Customer id='1' name='Example'>" +
                "<User name='root@example' password='secret' /><ValderaConfig version='4' rewriteSuffix='-ex' />" +
                "<EventSinkConfig version='2'><Address>a@example.com</Address></EventSinkConfig>" +
                "<ExchangeServer dn='" + SinkDn + "' />" +
                "<RimPush message='1' pin='2100000a' besServer='" + besUrl + "' data='x-note:hello' /></Customer></Datacenter>");
            // The VALDERA runs where the product is installed and registered.
            new LocalRegistration { Key = "1.KEY", OrgName = "Example" }.Save();
            File.WriteAllText(Path.Combine(m_datacenter.DataFolder, "valderas.xml"),
                "<valderas><Valdera customer='1' name='valdera1' address='127.0.0.1' port='" + Port + "' key='1.KEY' /></valderas>");
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommandLine.exe");
            m_valdera = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} valdera1 1.0 1.KEY", exe, Port))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            m_valdera.BeginOutputReadLine();
            // The VALDERA accepts the sinks the Datacenter names once it has sent it its server data.
            for (int i = 0; i < 300 && !File.Exists(Path.Combine(m_datacenter.DataFolder, "servers.xml")); i++)
            {
                Thread.Sleep(100);
            }
            // ... and serves its query service once it has started it.
            for (int i = 0; i < 300 && !Listening(Dns.GetHostName(), 8000); i++)
            {
                Thread.Sleep(100);
            }
        }

        private static bool Listening(string host, int port)
        {
            try
            {
                using (new TcpClient(host, port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            m_valdera.StandardInput.WriteLine("q");
            if (!m_valdera.WaitForExit(10000))
            {
                m_valdera.Kill();
            }
            Bes.Stop();
            m_datacenter.Dispose();
        }
    }

    public class ValderaTests : IClassFixture<ValderaServer>
    {
        private readonly ValderaServer m_server;

        public ValderaTests(ValderaServer server)
        {
            m_server = server;
        }

        [Fact]
        public void SinkConnectsOverTcpAndReceivesTheDatacentersConfiguration()
        {
            ConfigManager registry = ConfigManager.Instance;
            registry.SetValue("AGENT_INFO_COMPONENT", "ExchSvrDn-1", ValderaServer.SinkDn);
            registry.SetValue("CONFIGURATION_COMPONENT", "valderaAddresses", "valdera1,127.0.0.1:" + m_server.Port + ";");
            registry.SetValue("CONFIGURATION_COMPONENT", "rewriteSuffix", "");
            registry.SetValue("CONFIGURATION_COMPONENT", "version", 1);
            // Connections closed at once, before the VALDERA greets them, leave it serving.
            for (int i = 0; i < 100; i++)
            {
                new TcpClient("127.0.0.1", m_server.Port).Close();
            }
            SinkConfig sink = new SinkConfig();
            Assert.True(sink.Initialize(1));
            try
            {
                for (int i = 0; i < 200 && !sink.getRewritableAddresses().Contains("a@example.com"); i++)
                {
                    Thread.Sleep(100);
                }
                Assert.Equal(4, registry.GetValue<int>("CONFIGURATION_COMPONENT", "version"));
                Assert.Equal("-ex", registry.GetValue<string>("CONFIGURATION_COMPONENT", "rewriteSuffix"));
                Assert.Contains("a@example.com", sink.getRewritableAddresses());
            }
            finally
            {
                sink.Shutdown();
            }
        }

        [Fact]
        public void QueryServiceAnswersKnownSinksOnly()
        {
            ChannelFactory<IQueryVALDERA> factory = new ChannelFactory<IQueryVALDERA>(new BasicHttpBinding(),
                "http://" + Dns.GetHostName() + ":8000/valdera");
            IQueryVALDERA query = factory.CreateChannel();

            string known = query.GetConfiguration(ValderaServer.SinkDn, "1.0", "1.0", "0", "0", "0");
            string unknown = query.GetConfiguration("/o=example/ou=site/cn=configuration/cn=servers/cn=other", "1.0", "1.0", "0", "0", "0");

            Assert.Contains("Authenticated=\"True\"", known);
            Assert.Contains("<GeneralConfiguration Version=\"4\" RewriteSuffix=\"-ex\"><KnownValdera Address=\"127.0.0.1\" Port=\"" + m_server.Port + "\" Name=\"valdera1\" />", known);
            Assert.Contains("<Address>a@example.com</Address>", known);
            Assert.Contains("Authenticated=\"False\"", unknown);
            Assert.DoesNotContain("GeneralConfiguration", unknown);
            factory.Close();

            // A VALDERA that has not yet had its configuration from the Datacenter answers unauthenticated.
            new SinkMessaging.MessageCenter(ValderaServer.FreePort(), "valdera2", "1.0", "1.KEY");
            string early = new QueryVALDERAServiceType().GetConfiguration(ValderaServer.SinkDn, "1.0", "1.0", "0", "0", "0");
            Assert.Contains("Authenticated=\"False\"", early);
        }

        [Fact]
        public void PushesTheDatacentersBlackBerryMessagesToTheirServer()
        {
            IAsyncResult pending = m_server.Bes.BeginGetContext(null, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(30000));
            HttpListenerContext push = m_server.Bes.EndGetContext(pending);
            push.Response.Close();

            Assert.Equal("POST", push.Request.HttpMethod);
            Assert.Equal("2100000a", push.Request.Headers["user-pin"]);
            Assert.Equal("1", push.Request.Headers["push-message"]);
            Assert.Equal("hello", push.Request.Headers["x-note"]);
        }
    }
}
