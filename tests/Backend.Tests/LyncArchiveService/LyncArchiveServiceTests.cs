using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ExchangeStandIn;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Win32;
using Xunit;
using Service = global::LyncArchiveService.LyncArchiveService;

namespace Backend.Tests.LyncArchiveService
{
    /// <summary>
    /// The Lync archive service (036) as the service host runs it: OnStart, the first timer run
    /// with the retention days from the Datacenter stand-in, both archivers of 035 over the
    /// PowerShell and Exchange stand-ins, then OnStop.
    /// </summary>
    public class LyncArchiveServiceTests
    {
        private const string Accounts = "<Datacenter><Customer id='7' name='Example' imRetentionDays='30'><User name='root@example' password='secret' />"
            + "<Key value='7.VB-KEY' /><Api name='InstantMessageRESTApi' path='imapi' /></Customer></Datacenter>";

        private static void Call(Service service, string method, params object[] args)
        {
            typeof(Service).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }

        private static RegistryKey Key(string path)
        {
            return Registry.LocalMachine.CreateSubKey(path);
        }

        [Fact]
        public void ArchivesTheLyncDatabaseAndTheExchangeConversationsWithinTheDatacentersRetention()
        {
            string work = ProgramRunner.NewFolder(), organisation = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("POWERSHELL_ORGANISATION", organisation);
            Environment.SetEnvironmentVariable("EXCHANGE_STORE", ProgramRunner.NewFolder());
            Func<int, string> daysAgo = days => DateTime.Today.AddDays(-days).AddHours(10).ToString("s");
            File.WriteAllText(Path.Combine(organisation, "organisation.json"), "{ Modules: ['Lync'],"
                + "Services: [ { Identity: 'ArchivingDatabase:sql01.contoso.local', SqlInstanceName: 'ARCH', PoolFqdn: 'sql01.contoso.local', Role: 'ArchivingDatabase', DependentServiceList: [], ServiceId: '1-ArchivingDatabase-1', SiteId: 'site:Main' } ],"
                + "ArchivedConversations: ["
                + "{ Id: 'old', Database: 'ArchivingDatabase:sql01.contoso.local', Start: '" + daysAgo(40) + "', Users: ['sip:ann@contoso.local'], Content: 'Subject: old' },"
                + "{ Id: 'c1', Database: 'ArchivingDatabase:sql01.contoso.local', Start: '" + daysAgo(10) + "', Users: ['sip:ann@contoso.local'], Content: 'Subject: one' } ],"
                + "ArchivingConfigurations: [ { Identity: 'Global', EnableArchiving: 'ImAndWebConf', EnableExchangeArchiving: true, CachePurgingInterval: 24,"
                + " KeepArchivingDataForDays: 30, EnablePurging: true, PurgeExportedArchivesOnly: false, ArchiveDuplicateMessages: true, BlockOnArchiveFailure: false } ],"
                + "Users: [ { Identity: 'CN=Ann Lee,CN=Users', DistinguishedName: 'CN=Ann Lee,CN=Users', DisplayName: 'Ann Lee', SipAddress: 'sip:ann@contoso.local',"
                + " RegistrarPool: 'pool01.contoso.local', Enabled: true, OnLyncServer: true, SamAccountName: 'ann', HomeServer: 'pool01', ArchivingPolicy: 'Global',"
                + " ExchangeArchivingPolicy: 'ArchivingToExchange', Sid: 'S-1-5-21-1001', ProxyAddresses: ['SMTP:ann@contoso.local'] } ] }");
            StoreFolder mailbox = MailStore.OpenMailbox("ann@contoso.local");
            mailbox.OpenPath("Top of Information Store/Conversations", true).Save();
            var ews = new ExchangeService(ExchangeVersion.Exchange2010_SP1) { ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, "ann@contoso.local") };
            var chat = new EmailMessage(ews) { Subject = "Chat with Bob", ItemClass = "IPM.Note.Microsoft.Conversation.Archive" };
            chat.ToRecipients.Add(new EmailAddress("Bob", "bob@contoso.local"));
            chat.MimeContent = new MimeContent("UTF-8", System.Text.Encoding.UTF8.GetBytes("Subject: Chat with Bob\r\n\r\nhello\r\n"));
            chat.Save(WellKnownFolderName.Conversations);
            StoreItem stored = mailbox.FindItem(chat.Id.UniqueId);
            stored.Set(Tags.DeliveryTime, DateTime.Today.AddDays(-4).ToUniversalTime());
            stored.Save();

            using (var datacenter = new DatacenterStandIn(Accounts))
            {
                string root = Environment.Is64BitProcess ? @"Software\Wow6432Node\TELLERA\TELLERA" : @"Software\TELLERA\TELLERA";
                using (RegistryKey key = Key(root)) key.SetValue("CustomerID", 7);
                using (RegistryKey key = Key(root + @"\VaultBox")) key.SetValue("VBRegistration", "7.VB-KEY");
                using (RegistryKey key = Key(@"Software\TELLERA\TELLERA\VaultBox\TransferService")) key.SetValue("DiskMarginMB", 1);
                using (RegistryKey key = Key(@"Software\TELLERA\TELLERA\EWS")) key.SetValue("EWSTimeOut", 100000);
                using (RegistryKey key = Key(@"Software\TELLERA\TELLERA\Lync\ArchiveService"))
                {
                    key.SetValue("EnableLyncArchive", 1);
                    key.SetValue("WorkingDirectory", work);
                    key.SetValue("ArchiveIntervalInHours", 6);
                }
                var service = new Service();
                Call(service, "OnStart", new object[] { new string[0] });
                string sqlArchive = Path.Combine(work, "SQLLyncArchive"), exchangeArchive = Path.Combine(work, "ExchangeLyncArchive", "ann@contoso.local");
                for (int i = 0; i < 600 && !(File.Exists(Path.Combine(sqlArchive, "c1.eml")) && Directory.Exists(exchangeArchive) && Directory.GetFiles(exchangeArchive, "*.eml").Any()); i++)
                {
                    Thread.Sleep(100);
                }
                Call(service, "OnStop");

                Assert.Equal(new[] { "c1.eml" }, Directory.GetFiles(sqlArchive).Select(Path.GetFileName));
                Assert.EndsWith("_p2p.eml", Directory.GetFiles(exchangeArchive).Single());
                Assert.Contains("sql01.contoso.local\\arch", File.ReadAllText(Path.Combine(work, "Metadata", "LyncSQLMetadata.xml")));
            }
        }

        /// <summary>The excluded window [start, end) of the registry, same-day or across midnight; equal hours exclude nothing.</summary>
        [Fact]
        public void ExcludedHoursCoverTheWindowAcrossMidnightAndRejectHoursOutOfRange()
        {
            var service = new Service();
            Func<int, int, bool> excluded = (start, end) =>
            {
                typeof(Service).GetProperty("ExcludedStartHour", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(service, start);
                typeof(Service).GetProperty("ExcludedEndHour", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(service, end);
                return (bool) typeof(Service).GetMethod("IsExcludedHours", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, null);
            };
            int hour = DateTime.Now.Hour;

            Assert.False(excluded(hour, hour));
            Assert.True(excluded(hour, (hour + 1) % 24));
            Assert.False(excluded((hour + 1) % 24, (hour + 2) % 24));
            Assert.True(hour == 0 ? excluded(23, 1) : excluded(hour, 0));
            Assert.IsType<ArgumentException>(Assert.Throws<TargetInvocationException>(() => excluded(24, 2)).InnerException);
            // The checker timer's callback skips its check on them and the service keeps running.
            Call(service, "CheckLyncArchivingRun", 6);
        }
    }
}
