using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TELLERA.Datacenter;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using TELLERA.Utils.Registry;
using Xunit;

namespace Backend.Tests.Cmdline
{
    /// <summary>005 Cmdline's capture-policy search over a stand-in organisation, behind the
    /// customer-capability check answered by the Datacenter stand-in.</summary>
    public class CmdlineTests : IClassFixture<CmdlineTests.Datacenter>
    {
        /// <summary>One stand-in for the class: the Datacenter client keeps the first URL it is given.
        /// Customer K1 has the capability, K2 has not.</summary>
        public sealed class Datacenter : IDisposable
        {
            private readonly DatacenterStandIn m_standIn = new DatacenterStandIn("<Datacenter>" +
                "<Customer id='1' name='A'><Key value='K1' /><Capability name='OnPremisesJournalingEnabled' value='True' /></Customer>" +
                "<Customer id='2' name='B'><Key value='K2' /><Capability name='OnPremisesJournalingEnabled' value='False' /></Customer></Datacenter>");

            public void Dispose() { m_standIn.Dispose(); DatacenterStandIn.ResetDatacenterClients(); }
        }

        private const string Organisation = @"{
  'ExchangeServers': [ { 'Name': 'ex1', 'AdminDisplayVersion': 'Version 15.1 (Build 2507.6)' } ],
  'JournalRules': [
    { 'Name': 'Sales', 'Recipient': 'Sales@Example.com', 'Scope': 'Global', 'Enabled': true, 'ExchangeVersion': '0.1 (14.0.100.0)' },
    { 'Name': 'Old', 'Recipient': 'old@example.com', 'Scope': 'Global', 'Enabled': false, 'ExchangeVersion': '0.1 (14.0.100.0)' } ] }";

        private static string Search(string key, string organisation, string output = null, Action run = null)
        {
            // A program reads the Datacenter's URL afresh; the client keeps it once per process.
            DatacenterStandIn.ResetDatacenterClients();
            output = output ?? ProgramRunner.NewFolder();
            string org = ProgramRunner.NewFolder();
            File.WriteAllText(Path.Combine(org, "organisation.json"), organisation);
            Environment.SetEnvironmentVariable("POWERSHELL_ORGANISATION", org);
            ConfigManager.Instance.SetValue("SYNC_REGISTRATION_COMPONENT", "Registration Key", key);
            CapturePolicySearchParameters.SaveCapturePolicySeacherConfigurationData(
                new CapturePolicySearchParameters { OutputDirectory = output, OnPremisesJournalingEnabled = false });
            (run ?? (() => ProgramRunner.RunMain("Cmdline")))();
            return output;
        }

        [Fact]
        public void WritesTheJournaledUsersForTheDirectorySyncToRead()
        {
            string output = Search("K1", Organisation);

            Assert.True(CapturePolicySearchParameters.LoadCapturePolicySeacherConfigurationData().OnPremisesJournalingEnabled);
            string file = Directory.GetFiles(output, "CapturePolicyEmailAddresses_*.txt").Single();
            Assert.Equal(new[] { "Environment=Exchange2013Only", "EnvelopeJournalingForAllUsers=false", "sales@example.com" }, File.ReadAllLines(file));
            var report = new CapturePolicyReport();
            Assert.True(report.ReadCapturePolicyData());
            Assert.True(report.IsUserEmailInCapturePolicy("SALES@example.com"));
            Assert.False(report.IsUserEmailInCapturePolicy("old@example.com"));

            // A newer report written elsewhere, with an address in mixed case and spaces around it.
            string written = Path.Combine(output, "CapturePolicyEmailAddresses_written.txt");
            File.WriteAllLines(written, new[] { "Environment=Exchange2013Only", "EnvelopeJournalingForAllUsers=false", " Ann@Example.com " });
            File.SetLastWriteTimeUtc(written, DateTime.UtcNow.AddMinutes(1));
            report = new CapturePolicyReport();
            Assert.True(report.ReadCapturePolicyData());
            Assert.True(report.IsUserEmailInCapturePolicy("ann@example.com"));
        }

        [Fact]
        public void ARuleWithoutRecipientJournalsAllUsers()
        {
            string output = Search("K1", Organisation.Replace("Sales@Example.com", ""));

            Assert.Contains("EnvelopeJournalingForAllUsers=true", File.ReadAllLines(Directory.GetFiles(output, "CapturePolicyEmailAddresses_*.txt").Single()));
        }

        [Fact]
        public void WithoutTheCapabilityNothingIsSearched()
        {
            string output = Search("K2", Organisation);

            Assert.Empty(Directory.GetFiles(output));
        }
    
        [Fact]
        public void AMixedEnvironmentNeedsAllUsersRulesOfBothVersionsAndKeepsTheNewestFiles()
        {
            string mixed = Organisation.Replace("'ExchangeServers': [", "'ExchangeServers': [ { 'Name': 'ex0', 'AdminDisplayVersion': 'Version 8.3 (Build 83.6)' },")
                .Replace("Sales@Example.com", "");
            string output = ProgramRunner.NewFolder();
            for (int i = 0; i < 3; i++)
            {
                string old = Path.Combine(output, "CapturePolicyEmailAddresses_old" + i + ".txt");
                File.WriteAllText(old, "");
                File.SetLastWriteTimeUtc(old, DateTime.UtcNow.AddDays(i - 10));
            }

            Search("K1", mixed, output);
            Assert.Contains("EnvelopeJournalingForAllUsers=false", File.ReadAllLines(Directory.GetFiles(output, "CapturePolicyEmailAddresses_2*.txt").Single()));
            Assert.Equal(new[] { "CapturePolicyEmailAddresses_old1.txt", "CapturePolicyEmailAddresses_old2.txt" },
                Directory.GetFiles(output, "*old*").Select(Path.GetFileName).OrderBy(n => n));

            Search("K1", mixed.Replace("'Name': 'Old', 'Recipient': 'old@example.com', 'Scope': 'Global', 'Enabled': false, 'ExchangeVersion': '0.1 (14.0.100.0)'",
                "'Name': 'Old', 'Recipient': '', 'Scope': 'Global', 'Enabled': true, 'ExchangeVersion': '0.1 (8.0.535.0)'"), output);
            string newest = Directory.GetFiles(output, "CapturePolicyEmailAddresses_2*.txt").OrderBy(f => f).Last();
            Assert.Equal(new[] { "Environment=MixedExchangeEnvironmentWithExchange2007AndAboveOnly", "EnvelopeJournalingForAllUsers=true" }, File.ReadAllLines(newest));
        }
    
        [Fact]
        public void TheServiceSearchesOnStart()
        {
            var service = new TELLERA.CapturePolicySearch.CapturePolicySearchService();
            string output = Search("K1", Organisation, null, () =>
            {
                typeof(System.ServiceProcess.ServiceBase).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { new string[0] });
                string folder = CapturePolicySearchParameters.LoadCapturePolicySeacherConfigurationData().OutputDirectory;
                for (int i = 0; i < 100 && Directory.GetFiles(folder, "*.txt").Length == 0; i++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                typeof(System.ServiceProcess.ServiceBase).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, null);
            });

            Assert.Equal("sales@example.com", File.ReadAllLines(Directory.GetFiles(output, "CapturePolicyEmailAddresses_*.txt").Single()).Last());
        }
    }
}
