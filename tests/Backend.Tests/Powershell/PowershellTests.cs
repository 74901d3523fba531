using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using TELLERA.Powershell;
using TELLERA.Powershell.Exchange;
using TELLERA.Powershell.Exchange.Models.DistributionList;
using TELLERA.Powershell.Exchange.Models.MailContact;
using TELLERA.Powershell.Exchange.Models.Mailbox;
using TELLERA.Powershell.Lync;
using Xunit;

namespace Backend.Tests.Powershell
{
    public class PowershellTests
    {
        private const string LyncUser = "DisplayName: 'Ann Lee', DistinguishedName: 'CN=Ann Lee,CN=Users', Enabled: true, SamAccountName: 'ann', ArchivingPolicy: 'Global', HomeServer: 'pool01', ExchangeArchivingPolicy: 'ArchivingToExchange', OnLyncServer: true";
        private const string Service = "DependentServiceList: [], PoolFqdn: 'sql01.contoso.local', ServiceId: '1-ArchivingDatabase-1', SiteId: 'site:Main', Role: 'ArchivingDatabase'";

        /// <summary>Makes a fresh stand-in organisation from the given JSON and points the stand-in at it.</summary>
        private static void UseOrganisation(string json)
        {
            string folder = ProgramRunner.NewFolder();
            File.WriteAllText(Path.Combine(folder, "organisation.json"), json);
            Environment.SetEnvironmentVariable("POWERSHELL_ORGANISATION", folder);
        }

        private static RunspacePool OpenLyncPool()
        {
            RunspacePool pool = LocalRunspaceCreator.CreateRunspacePoolForLync();
            pool.Open();
            return pool;
        }

        [Fact]
        public void ExecuteCmdletOpensTheRunspaceAndRaisesNonTerminatingErrors()
        {
            UseOrganisation("{ Users: [ { Name: 'Ann Lee', SamAccountName: 'ann' }, { Name: 'Bob Day', SamAccountName: 'bob' } ] }");
            Runspace runspace = RunspaceFactory.CreateRunspace();
            var executor = new CmdletExecutor();

            PSDataCollection<PSObject> users = executor.ExecuteCmdlet(runspace, "Get-ADUser", new Dictionary<string, object> { { "Filter", "SamAccountName -eq 'bob'" } });

            Assert.Equal(RunspaceState.Opened, runspace.RunspaceStateInfo.State);
            Assert.Equal("Bob Day", (string) ((dynamic) users.Single()).Name);
            var missing = new Dictionary<string, object> { { "Identity", "nobody" } };
            Assert.Throws<CmdletInvocationException>(() => executor.ExecuteCmdlet(runspace, "Get-ADUser", missing));
            Assert.Empty(executor.ExecuteCmdlet(runspace, "Get-ADUser", missing, null, false));
        }

        [Fact]
        public void CreatesAMailboxAndAMailContactAndReadsThemBack()
        {
            UseOrganisation("{}");
            RunspacePool pool = ExchangeRunspacePoolCreator.CreateRunspacePoolUsingKerberos("localhost");
            pool.Open();
            var exchange = new ExchangePowershellWrapper();

            exchange.NewMailBox(pool, new NewMailboxArgs("Ann Lee", "ann@contoso.local", "s3cret!"));

            dynamic mailbox = exchange.ExecuteCmdlet(pool, new GetMailboxArgs("ann@contoso.local"), "Get-Mailbox").Single();
            Assert.Equal("Ann Lee", (string) mailbox.Name);
            Assert.Equal("ann@contoso.local", (string) mailbox.PrimarySmtpAddress);

            exchange.NewMailContact(pool, new NewMailContactArgs("Cy Fox", "cy@fabrikam.com"));

            dynamic contact = exchange.GetMailContact(pool, new GetMailContactArgs { Identity = "Cy Fox" }).Single();
            Assert.Equal("cy@fabrikam.com", (string) contact.ExternalEmailAddress);

            exchange.NewMailContact(pool, new NewMailContactArgs("Dan Roe", "dan@fabrikam.com"));
            dynamic found = exchange.GetMailContact(pool, new GetMailContactArgs { Anr = "dan" }).Single();
            Assert.Equal("Dan Roe", (string) found.Name);
        }

        [Fact]
        public void SetDistributionGroupChangesOnlyWhatIsSet()
        {
            UseOrganisation("{ DistributionGroups: [ { Identity: 'Staff', Name: 'Staff', BypassNestedModerationEnabled: true } ] }");
            RunspacePool pool = ExchangeRunspacePoolCreator.CreateRunspacePoolUsingKerberos("localhost");
            pool.Open();
            var exchange = new ExchangePowershellWrapper();

            exchange.SetDistributionGroup(pool, new SetDistributionGroupArgs("Staff") { ManagedBy = "ann", AcceptMessagesOnlyFromDLMembers = "Managers" });

            dynamic group = exchange.GetDistributionGroup(pool, new GetDistributionGroupArgs("Staff")).Single();
            Assert.Equal("ann", (string) group.ManagedBy);
            Assert.True((bool) group.BypassNestedModerationEnabled);
            Assert.Equal("Managers", (string) group.AcceptMessagesOnlyFromDLMembers);
        }

        [Fact]
        public void NewMailBoxesStopsAtTheFirstFailureAndKeepsTheMailboxesBeforeIt()
        {
            UseOrganisation("{ Mailboxes: [ { Identity: 'Bob Day', Name: 'Bob Day' } ] }");
            RunspacePool pool = ExchangeRunspacePoolCreator.CreateRunspacePoolUsingKerberos("localhost");
            pool.Open();
            var exchange = new ExchangePowershellWrapper();

            Assert.Throws<CmdletInvocationException>(() => exchange.NewMailBoxes(pool, new[]
            {
                new NewMailboxArgs("Ann Lee", "ann@contoso.local"),
                new NewMailboxArgs("Bob Day", "bob@contoso.local"),
                new NewMailboxArgs("Cy Fox", "cy@contoso.local"),
            }));

            var names = exchange.ExecuteCmdlet(pool, "Get-Mailbox").Select(m => (string) ((dynamic) m).Name);
            Assert.Equal(new[] { "Bob Day", "Ann Lee" }, names);
        }

        [Fact]
        public void ListsLyncUsersAndExportsTheArchiveOfADatabase()
        {
            UseOrganisation("{ Modules: ['Lync'], Users: ["
                + "{ SipAddress: 'sip:ann@contoso.local', RegistrarPool: 'pool01.contoso.local', Identity: 'CN=Ann Lee,CN=Users', " + LyncUser + " },"
                + "{ SipAddress: 'sip:off@contoso.local', RegistrarPool: null, Identity: 'CN=Off,CN=Users', " + LyncUser + " },"
                + "{ Name: 'No Lync', SipAddress: null } ],"
                + "Services: [ { Identity: 'ArchivingDatabase:sql01.contoso.local', SqlInstanceName: 'ARCH', " + Service + " } ],"
                + "ArchivedConversations: ["
                + "{ Id: 'c1', Database: 'ArchivingDatabase:sql01.contoso.local', Start: '2020-03-01T10:00:00', Users: ['sip:ann@contoso.local'], Content: 'Subject: one' },"
                + "{ Id: 'c2', Database: 'ArchivingDatabase:sql01.contoso.local', Start: '2020-03-02T10:00:00', Users: ['sip:ann@contoso.local'], Content: 'Subject: two' },"
                + "{ Id: 'c3', Database: 'ArchivingDatabase:sql01.contoso.local', Start: '2021-01-01T10:00:00', Users: ['sip:ann@contoso.local'], Content: 'Subject: later' } ] }");
            string output = ProgramRunner.NewFolder();
            var lync = new LyncPowershellWrapper();
            using (RunspacePool pool = OpenLyncPool())
            {
                List<LyncUserInfo> users = lync.GetLyncEnabledUsers(pool);
                string database = lync.GetLyncArchivingDatabaseInstances(pool).Single();
                var exported = lync.ExportCsArchivingDataByDBInstance(pool, database, new DateTime(2020, 3, 1), new DateTime(2020, 4, 1), true, output);
                var again = lync.ExportCsArchivingDataByDBInstance(pool, database, new DateTime(2020, 3, 1), new DateTime(2020, 4, 1), true, output);

                Assert.Equal("sip:ann@contoso.local", users.Single().SipAddress);
                Assert.Equal(ExchangeArchivingPolicyEnum.ArchivingToExchange, users.Single().ExchangeArchivingPolicyEnum);
                Assert.Equal("sql01.contoso.local\\ARCH", database);
                Assert.StartsWith("Successfully exported sessions: 2.", exported.Single().ToString());
                Assert.Equal(new[] { "c1.eml", "c2.eml" }, Directory.GetFiles(output).Select(Path.GetFileName).OrderBy(f => f));
                Assert.StartsWith("Successfully exported sessions: 0.", again.Single().ToString());
            }
        }

        [Fact]
        public void ArchivingDatabaseLookupsSkipIdentitiesTheyCannotParse()
        {
            UseOrganisation("{ Services: ["
                + "{ Identity: 'ArchivingDatabase:sql01.contoso.local', SqlInstanceName: 'ARCH', " + Service + " },"
                + "{ Identity: 'ArchivingDatabase:', SqlInstanceName: 'ARCH', " + Service + " },"
                + "{ Identity: 'MonitoringDatabase:sql02.contoso.local', SqlInstanceName: 'MON', " + Service + " } ] }");
            using (RunspacePool pool = OpenLyncPool())
            {
                Assert.Equal(new[] { "sql01.contoso.local" }, new LyncPowershellWrapper().GetLyncArchivingDatabaseIdentities(pool));
            }
        }

        [Fact]
        public void LyncADUsersWithoutAnSmtpAddressAreLeftOut()
        {
            UseOrganisation("{ Users: ["
                + "{ DisplayName: 'Ann Lee', DistinguishedName: 'CN=Ann Lee', SipAddress: 'sip:ann@contoso.local', msExchUserHoldPolicies: ['hold'], ProxyAddresses: ['X500:/o=contoso', 'smtp:ann2@contoso.local', 'SMTP:ann@contoso.local'] },"
                + "{ DisplayName: 'No Mail', DistinguishedName: 'CN=No Mail', SipAddress: 'sip:nomail@contoso.local', msExchUserHoldPolicies: ['hold'], ProxyAddresses: ['X500:/o=contoso'] },"
                + "{ DisplayName: 'No Hold', DistinguishedName: 'CN=No Hold', SipAddress: 'sip:nohold@contoso.local', ProxyAddresses: ['SMTP:nohold@contoso.local'] } ] }");
            using (RunspacePool pool = OpenLyncPool())
            {
                List<LyncADUserInfo> users = new LyncPowershellWrapper().GetLyncADUsers(pool, "(&(msExchUserHoldPolicies=*))");

                Assert.Equal("ann2@contoso.local", users.Single().PrimarySmtpEmailAddress);
            }
        }

        [Fact]
        public void ArchivingConfigurationWithoutExchangeArchivingReadsAsOff()
        {
            UseOrganisation("{ ArchivingConfigurations: [ { Identity: 'Global', EnableArchiving: 'ImAndWebConf', CachePurgingInterval: 24, KeepArchivingDataForDays: 30, "
                + "EnablePurging: true, PurgeExportedArchivesOnly: false, ArchiveDuplicateMessages: true, BlockOnArchiveFailure: false, EnableExchangeArchiving: null } ] }");
            using (RunspacePool pool = OpenLyncPool())
            {
                LyncArchivingConfigurationInfo config = new LyncPowershellWrapper().GetCsArchivingConfiguration(pool).Single();

                Assert.False(config.EnableExchangeArchiving);
                Assert.Equal(30u, config.KeepArchivingDataForDays);
                Assert.Equal(EnableArchivingEnum.ImAndWebConf, LyncPowershellHelper.GetEnableArchivingEnum(config.EnableArchiving));
            }
        }
    }
}
