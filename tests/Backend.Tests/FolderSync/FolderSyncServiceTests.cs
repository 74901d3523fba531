using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using ExchangeStandIn;
using TELLERA.Components.Config;
using Xunit;

namespace Backend.Tests.FolderSync
{
    /// <summary>
    /// The folder sync service (026 hosting 025) as the service control manager runs it: OnStart
    /// starts a run at once, which syncs the mailboxes of the Datacenter's folder sync zone through
    /// EWS into a payload zip in the working directory; excluded hours and a full disk stop a run.
    /// </summary>
    public class FolderSyncServiceTests : IDisposable
    {
        private const string Accounts = "<Datacenter><Customer id=\"1\" name=\"Example\" versionStatus=\"2\"><User name=\"root@example\" password=\"secret\" />" +
            "<FolderSyncZone registration=\"VB-1\"><User id=\"7\" email=\"ann@contoso.local\" retentionDays=\"0\" /></FolderSyncZone></Customer></Datacenter>";

        private static string Configure(DatacenterStandIn datacenter, int excludedStartHour, int excludedEndHour, int freeDiskSpaceMarginInMB)
        {
            Environment.SetEnvironmentVariable("EXCHANGE_STORE", ProgramRunner.NewFolder());
            StoreItem mail = MailStore.OpenMailbox("ann@contoso.local").OpenPath("Top of Information Store/Inbox", false).NewItem();
            mail.Set(Tags.Subject, "Hello");
            mail.Set(0x1035, "<m1@contoso.local>");
            mail.Save();
            string work = ProgramRunner.NewFolder();
            ConfigManager.Instance.SetValue("FOLDER_SYNC_COMPONENT", "WorkingDirectory", work);
            ConfigManager.Instance.SetValue("FOLDER_SYNC_COMPONENT", "SyncInterval", 1);
            ConfigManager.Instance.SetValue("FOLDER_SYNC_COMPONENT", "ExcludedStartHour", excludedStartHour);
            ConfigManager.Instance.SetValue("FOLDER_SYNC_COMPONENT", "ExcludedEndHour", excludedEndHour);
            ConfigManager.Instance.SetValue("FOLDER_SYNC_COMPONENT", "FreeDiskSpaceMarginInMB", freeDiskSpaceMarginInMB);
            ConfigManager.Instance.SetValue("TELLERA_EWS_COMPONENT", "EWSTimeOut", 100000);
            ConfigManager.Instance.SetValue("TELLERA_COMPONENT", "CustomerID", 1);
            ConfigManager.Instance.SetValue("VB_COMPONENT", "VBRegistration", "VB-1");
            return work;
        }

        /// <summary>The shared Datacenter clients keep the first address they read: leave none of this test's.</summary>
        public void Dispose()
        {
            DatacenterStandIn.ResetDatacenterClients();
        }

        private static void Call(ServiceBase service, string method, params object[] args)
        {
            typeof(ServiceBase).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }

        [Fact]
        public void OnStartSyncsTheZoneMailboxesIntoAPayloadZip()
        {
            using (var datacenter = new DatacenterStandIn(Accounts))
            using (var service = new TELLERA.FolderSyncService.FolderSyncService())
            {
                string work = Configure(datacenter, 0, 0, 64);
                string zip = Path.Combine(work, "VB-1_7_1.zip");
                Call(service, "OnStart", (object)new string[0]);
                for (int i = 0; i < 300 && !File.Exists(zip); i++) Thread.Sleep(100);
                Call(service, "OnStop");

                using (ZipArchive archive = ZipFile.OpenRead(zip))
                {
                    Assert.Equal(new[] { "7_fhs_0.json", "7_fis_0.json" }, archive.Entries.Select(e => e.Name).OrderBy(n => n));
                    string items = new StreamReader(archive.GetEntry("7_fis_0.json").Open()).ReadToEnd();
                    Assert.Contains("\"DisplayName\":\"Inbox\"", items);
                    Assert.Contains("\"MessageId\":\"m1@contoso.local\"", items);
                }
            }
        }

        [Theory]
        [InlineData(0, 2, 64)]            // excluded from now for two hours
        [InlineData(2, 1, 64)]            // excluded over midnight: from two hours on to the next hour
        [InlineData(0, 0, int.MaxValue)]  // no excluded hours, too little free disk space
        public void ExcludedHoursAndAFullDiskKeepARunFromStarting(int startFromNow, int endFromNow, int freeDiskSpaceMarginInMB)
        {
            int hour = DateTime.Now.Hour;
            using (var datacenter = new DatacenterStandIn(Accounts))
            using (var service = new TELLERA.FolderSyncService.FolderSyncService())
            {
                string work = Configure(datacenter, (hour + startFromNow) % 24, (hour + endFromNow) % 24, freeDiskSpaceMarginInMB);
                string users = Path.Combine(work, "Metadata", "users.json");
                Call(service, "OnStart", (object)new string[0]);
                // The run OnStart sets going would ask the Datacenter for the users within a second.
                for (int i = 0; i < 30 && !File.Exists(users); i++) Thread.Sleep(100);
                Call(service, "OnStop");

                Assert.False(File.Exists(users), "the Datacenter was asked for the users to sync");
                Assert.Empty(Directory.GetFiles(work, "*.zip"));
            }
        }

        [Fact]
        public void AnExcludedHourOutsideTheDayFailsTheRunAndLeavesTheServiceRunning()
        {
            using (var datacenter = new DatacenterStandIn(Accounts))
            using (var service = new TELLERA.FolderSyncService.FolderSyncService())
            {
                string work = Configure(datacenter, 24, 0, 64);
                Call(service, "OnStart", (object)new string[0]);
                Thread.Sleep(3000);
                Call(service, "OnStop");

                Assert.False(File.Exists(Path.Combine(work, "Metadata", "users.json")), "the Datacenter was asked for the users to sync");
            }
        }
    }
}
