using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests.MAPICDORpcHttpConfig
{
    /// <summary>
    /// MAPICDORpcHttpConfig (038) through its Main: the address (Active Directory or -p), Autodiscover over https at
    /// the address's domain (here localhost:port), then the registry (-w) and the protocols file (-o).
    /// </summary>
    public class MAPICDORpcHttpConfigTests
    {
        private const string Subsystem = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem";
        private const string ProxyMap = "RPCHTTPProxyMap_TELLERADalroNex";
        private const string Exch = "<Protocol><Type>EXCH</Type><Server>mbx1.lab.example</Server><AuthPackage>Kerberos</AuthPackage></Protocol>";
        private const string Exhttp = "<Protocol><Type>EXHTTP</Type><Server>mail.lab.example</Server><SSL>On</SSL><AuthPackage>ntlm</AuthPackage></Protocol>";

        // The proxy map lives in the user's registry: each test starts without one, as the prompt about domains
        // dropped from it would wait for a key. Mono keeps HKCU under ~/.mono/registry: each test gets a folder of its own.
        public MAPICDORpcHttpConfigTests()
        {
            Type handler = typeof(RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler");
            handler.GetField("user_store", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, ProgramRunner.NewFolder());
            ((Hashtable)handler.GetField("key_to_handler", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Remove(Registry.CurrentUser);
        }

        private static string ProxyMapValue()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Subsystem))
            {
                return key == null ? null : (string)key.GetValue(ProxyMap);
            }
        }

        /// <summary>Runs the program and returns what it added to its log (bin/logs/MAPICDORpcHttpConfig.log).</summary>
        private static string Logged(out string output, params string[] args)
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", "MAPICDORpcHttpConfig.log");
            long start = File.Exists(log) ? new FileInfo(log).Length : 0;
            output = ProgramRunner.RunMain("MAPICDORpcHttpConfig", args);
            using (var stream = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(start, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }

        [Fact]
        public void HelpPrintsTheUsageWithoutConfiguring()
        {
            string output = ProgramRunner.RunMain("MAPICDORpcHttpConfig", "-p", "admin@lab.example", "-h");
            Assert.Contains(">MAPICDORpcHttpConfig -p [primarysmtpaddress] -d [additional domains separated by comma] -o [output directory]", output);
            Assert.DoesNotContain("Primary email address", output);
        }

        [Theory]
        [InlineData("-p", "admin", "ERROR: -p parameter is invalid, unable to find '@'.")]
        [InlineData("-p", null, "ERROR: -p requires a parameter")]
        [InlineData("-x", null, "ERROR: Unknown command line argument 'x'")]
        [InlineData("admin@lab.example", null, "Unexpected command line argument 'admin@lab.example'")]
        public void ABadArgumentIsNamedBeforeTheUsage(string option, string value, string error)
        {
            string output = ProgramRunner.RunMain("MAPICDORpcHttpConfig", value == null ? new[] { option } : new[] { option, value });
            Assert.Contains(error, output);
            Assert.True(output.IndexOf(error) < output.IndexOf("Usage:"));
        }

        [Fact]
        public void WithoutAnAddressFromActiveDirectoryItAsksForOne()
        {
            // Under Mono the current account has no SID (WindowsIdentity.User), so Active Directory is not asked.
            string output = ProgramRunner.RunMain("MAPICDORpcHttpConfig");
            Assert.Contains("Info: Unable to query current application user's primary email address from AD.", output);
            Assert.Contains("Please provide current application user's primary email address via -p switch", output);
        }

        [Fact]
        public void TheAddressGivesTheExchangeServerFromAutodiscover()
        {
            using (var autodiscover = new AutodiscoverListener(Exch + Exhttp))
            {
                string address = "admin@localhost:" + autodiscover.Port;
                string output;
                string log = Logged(out output, "-p", address);
                Assert.Equal(address, autodiscover.Requested);
                Assert.Contains("The domain is: localhost:" + autodiscover.Port, output);
                Assert.Contains("\tExchange Server Name: mbx1.lab.example", output);
                Assert.Contains("\tMailbox Name        : " + address, output);
                Assert.Null(ProxyMapValue());
                Assert.DoesNotContain(" DEBUG ", log);
            }
        }

        [Fact]
        public void WriteKeepsTheDomainsAndTheRpcHttpProxyInTheRegistry()
        {
            using (var autodiscover = new AutodiscoverListener(Exch + Exhttp))
            {
                string output;
                string log = Logged(out output, "-v", "-d", "x.com, *.y.com", "-p", "admin@localhost:" + autodiscover.Port, "-w");
                Assert.Contains("Completed writing MAPI CDO - RPC over HTTP configuring to the registry", output);
                Assert.Equal("x.com,*.y.com,localhost:" + autodiscover.Port + "=https://mail.lab.example,NTLM,Kerberos,False", ProxyMapValue());
                Assert.Contains("DEBUG TELLERA.EWS.AutodiscoverPOX - \tType: EXHTTP", log);
            }
        }

        [Fact]
        public void OutputDirGetsTheExchangeProtocols()
        {
            using (var autodiscover = new AutodiscoverListener(Exch + Exhttp))
            {
                string folder = Path.Combine(ProgramRunner.NewFolder(), "protocols");
                string output = ProgramRunner.RunMain("MAPICDORpcHttpConfig", "-p", "admin@localhost:" + autodiscover.Port, "-o", folder);
                Assert.Contains("Done writing Exchange protocols", output);
                string protocols = File.ReadAllText(Directory.GetFiles(folder, "ExchangeProtocols_*.txt")[0]);
                Assert.Contains("Type=EXCH\nASUrl= *NULL*\nAuthPackage=Kerberos", protocols.Replace("\r", ""));
                Assert.Contains("Server=mail.lab.example", protocols);
            }
        }

        [Fact]
        public void AnExchangeWithoutRpcOverHttpIsReportedAndNothingIsWritten()
        {
            using (var autodiscover = new AutodiscoverListener(Exch))
            {
                string folder = Path.Combine(ProgramRunner.NewFolder(), "protocols");
                string output = ProgramRunner.RunMain("MAPICDORpcHttpConfig", "-p", "admin@localhost:" + autodiscover.Port, "-w", "-o", folder);
                Assert.Contains("Error while getting the MAPI CDO configuration from the Autodiscover response: Internal EXHTTP protocol cannot be found.", output);
                Assert.Null(ProxyMapValue());
                Assert.Empty(Directory.GetFiles(folder));
            }
        }
    }
}
