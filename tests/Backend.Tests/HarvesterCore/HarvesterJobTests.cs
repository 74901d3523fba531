using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Backend.Tests.Exchange;
using ExchangeStandIn;
using Microsoft.Exchange.WebServices.Data;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Components.Synchronization.MailScan.Exchange;
using TELLERA.EWS;
using TELLERA.Harvester.HarvesterCore;
using TELLERA.Harvester.HarvesterCore.MessageMatch;
using Xunit;

namespace Backend.Tests.HarvesterCore
{
    /// <summary>
    /// The Harvester's tasks run end to end by their hosts over the Exchange providers (E2K.MailScan,
    /// E2K.Mailbox over EWS, E2K.Directory): Active Directory in slapd, ann's mailbox in the Exchange stand-in's store.
    /// </summary>
    public class HarvesterJobTests
    {
        private const string AnnId = "cn=ann,cn=recipients,ou=first administrative group,o=contoso";
        private const string BobId = "cn=bob,cn=recipients,ou=first administrative group,o=contoso";

        /// <summary>The providers configured as the Harvester console configures them (bob's account enabled too), ann's mailbox holding one message.</summary>
        private static ActiveDirectoryStandIn Exchange(HarvesterInstall install)
        {
            var ad = new ActiveDirectoryStandIn("dc=contoso,dc=local", E2KDirectoryProviderTests.Directory.Replace("userAccountControl: 514", "userAccountControl: 512"));
            Environment.SetEnvironmentVariable("EXCHANGE_STORE", ProgramRunner.NewFolder());
            ConfigManager.Instance.SetValue(ConfigManager.STORE_DRIVER_COMPONENT, "CompressionDirectory", Directory.CreateDirectory(Path.Combine(install.Folder, "Transfer")).FullName);
            ConfigManager.Instance.SetValue("HARVESTER_CONFIG_DEBUG_COMPONENT", "DisableStatisticsClearance", false);
            ExchangeProviders.Configure(ad.Port, true);
            SaveMessage("ann@contoso.local", "Contract");
            return ad;
        }

        private static void SaveMessage(string mailbox, string subject)
        {
            MailStore.OpenMailbox(mailbox);
            var ews = new EwsMailboxConnection().CreateExchangeServiceToImpersonateUser(mailbox, null);
            var message = new EmailMessage(ews) { Subject = subject };
            message.MimeContent = new MimeContent("UTF-8", Encoding.UTF8.GetBytes("From: carl@example.com\r\nTo: " + mailbox + "\r\nBcc: dan@example.com\r\nBcc: eve@example.com\r\nSubject: " + subject + "\r\n\r\nSigned.\r\n"));
            message.Save(WellKnownFolderName.Inbox);
        }

        private static void SaveTask(HarvesterInstall install, string executor, string category, HarvesterTaskParameters parameters)
        {
            var desc = new TaskDesc("task1", category, "Task 1", new Schedule(true, Enumerable.Repeat(16777215u, 7).ToArray()), "TELLERA.Harvester.HarvesterCore." + executor + ", TELLERA.Harvester.HarvesterCore",
                parameters.GetType().AssemblyQualifiedName) { Parameters = parameters };
            ApplicationData.GetInstance().SaveTaskEntry(desc, install.Folder);
        }

        private static MapiMailScanSessionConfig ScanOfAnn()
        {
            var config = new MapiMailScanSessionConfig { StartTimeUtc = DateTime.UtcNow.AddMinutes(5), MaxIterations = 1, IterationInterval = TimeSpan.FromDays(1) };
            config.SetUsers(new[] { new MailScanUser(AnnId, 7) });
            return config;
        }

        [Fact]
        public void ImportCopiesTheMailboxMessagesTheDatacenterDoesNotHoldToTheVaultBox()
        {
            using (var install = new HarvesterInstall("ImportTask", "Import", "<Customer id='1' name='Example' />"))
            using (Exchange(install))
            {
                var config = ScanOfAnn();
                SaveTask(install, "ImportTask", TaskCategory.Import, new ImportTaskParameters
                {
                    MailScanProviderID = "E2K.MailScan", MailScanSessionConfig = config, MailScanSessionConfigType = config.GetType().AssemblyQualifiedName,
                });
                Assert.Contains("Task finished: Success", install.Run("HarvesterTaskHost", "@task1.taskdesc.xml"));
                // Run again by the console host: the Datacenter now knows the message, so it is not copied again.
                Assert.Contains("Task completed with status Success", install.Run("HarvesterCommand", "task1.taskdesc.xml -r"));
                string copy = Assert.Single(Directory.GetFiles(Path.Combine(install.Folder, "Transfer"), "*.gz.done"));
                // The vault box's copy names no blind copy recipient, the second of two Bcc lines in a row included.
                using (var reader = new StreamReader(new GZipStream(File.OpenRead(copy), CompressionMode.Decompress)))
                    Assert.DoesNotContain("eve@example.com", reader.ReadToEnd());
            }
        }

        [Fact]
        public void ArchivingSendsTheArchiveUsersMessagesAndMarksThoseTheDatacenterHolds()
        {
            const string customer = "<Customer id='1' name='Example'><ReplicationConfig version='1'><User>ann@contoso.local</User></ReplicationConfig></Customer>";
            using (var install = new HarvesterInstall("ArchivingTask", "Archiving", customer))
            using (Exchange(install))
            {
                ConfigManager.Instance.SetValues("VALDERA_COMPONENT", new System.Collections.Generic.Dictionary<string, string> { { "name", "valdera1" }, { "port", "9100" }, { "registrationKey", "VAL-1" } });
                SaveTask(install, "ArchivingTask", "Archiving", new ArchivingTaskParameters { MailScanProviderID = "E2K.MailScan" });

                // Archiving goes on (Pending). The first pass sends the message the Datacenter lacks; the next one marks it archived, as the Datacenter holds it now.
                string output = install.Run("HarvesterTaskHost", "@task1.taskdesc.xml");
                Assert.Contains("Task finished: Pending", output);
                Assert.Contains("Processed 1 of 1 mailboxes: 1 succeeded, 0 failed", output);
                Assert.Contains("\"" + AnnId + "\",Completed,1,1,0,0", output);
                Assert.Single(Directory.GetFiles(Path.Combine(install.Folder, "Transfer"), "*.gz.done"));

                output = install.Run("HarvesterTaskHost", "@task1.taskdesc.xml");
                Assert.Contains("Mark mail 'Contract' as archived", output);
                Assert.Contains("\"" + AnnId + "\",Completed,1,0,1,0", output);
            }
        }

        /// <summary>A message with a 2 KB report attached, delivered to ann's inbox this many days ago.</summary>
        private static string SaveReport(string subject, int daysAgo)
        {
            var ews = new EwsMailboxConnection().CreateExchangeServiceToImpersonateUser("ann@contoso.local", null);
            var message = new EmailMessage(ews) { Subject = subject };
            message.MimeContent = new MimeContent("UTF-8", Encoding.UTF8.GetBytes("From: bob@contoso.local\r\nTo: ann@contoso.local\r\nSubject: " + subject + "\r\n\r\nSee attached.\r\n"));
            message.Attachments.AddFileAttachment("report.pdf", Encoding.ASCII.GetBytes(new string('r', 2048)));
            message.Save(WellKnownFolderName.Inbox);
            StoreItem stored = MailStore.OpenMailbox("ann@contoso.local").FindItem(message.Id.UniqueId);
            stored.Set(Tags.DeliveryTime, DateTime.UtcNow.AddDays(-daysAgo));
            stored.Save();
            return stored.File;
        }

        [Fact]
        public void StubbingStubsTheOldMessagesTheDatacenterHoldsAndSendsItTheOthers()
        {
            const string customer = "<Customer id='1' name='Example'><StubbingPolicy policyID='2' policyName='Older than 30 days' ageThreshold='30' inlineSizeThreshold='1024' attachmentSizeThreshold='1024'>" +
                "<User userID='7' systemID='" + AnnId + "' /></StubbingPolicy></Customer>";
            using (var install = new HarvesterInstall("StubbingTask", "Stubbing", customer))
            using (Exchange(install))
            {
                string old = SaveReport("Old report", 60), recent = SaveReport("New report", 10);
                SaveTask(install, "StubbingTask", TaskCategory.Stubbing, new StubbingTaskParameters { MailScanProviderID = "E2K.MailScan" });

                // The Datacenter does not hold the old message yet: it goes to the vault box (Processed, Stubbed, Attachments Stubbed, Imported, Errors).
                string output = install.Run("HarvesterTaskHost", "@task1.taskdesc.xml");
                Assert.Contains("Task finished: Pending", output);
                Assert.Contains("\"" + AnnId + "\",Completed,1,0,0,1,0", output);
                // The vault box's copy is the whole message: the attachment that a later pass stubs goes with it.
                using (Stream copy = new GZipStream(File.OpenRead(Directory.GetFiles(Path.Combine(install.Folder, "Transfer"), "*.gz.done").Single()), CompressionMode.Decompress))
                {
                    var attachment = (MimeKit.MimePart)MimeKit.MimeMessage.Load(copy).Attachments.Single();
                    var content = new MemoryStream();
                    attachment.Content.DecodeTo(content);
                    Assert.Equal("report.pdf", attachment.FileName);
                    Assert.Equal(new string('r', 2048), Encoding.ASCII.GetString(content.ToArray()));
                }
                // Now held: its attachment is replaced by a stub, the newer message keeps its own.
                Assert.Contains("\"" + AnnId + "\",Completed,1,1,1,0,0", install.Run("HarvesterTaskHost", "@task1.taskdesc.xml"));
                Assert.Contains("ArchivedMessages-report.pdf.html", File.ReadAllText(old));
                Assert.DoesNotContain("ArchivedMessages-", File.ReadAllText(recent));
                Assert.Contains("stubbed=\"7\"", File.ReadAllText(Path.Combine(install.DataFolder, "messages.xml")));

                // The Datacenter put the message on expiry, and is gone when the spin cycle that found its stub again asks to keep it:
                // the spin cycle fails, its saved state back at the start, so that the next run asks again.
                string messages = Path.Combine(install.DataFolder, "messages.xml");
                File.WriteAllText(messages, File.ReadAllText(messages).Replace("stubbed=\"7\"", "stubbed=\"7\" expiring=\"7\""));
                var status = new MemoryStatus();
                using (var finder = new MessageFinder(TELLERA.Components.ComponentContext.newInstance(), "VB-1"))
                using (var provider = (IMailScanProvider) new ProviderManager().GetProvider("E2K.MailScan"))
                {
                    var spin = new DeletedMessagesTask { Status = status, Provider = provider, MessageComponent = finder.MsgComponent };
                    Assert.Equal(TaskStatus.CompletionStatus.Success, spin.ApplyPolicy(finder.MsgComponent.GetUsersToStubForVaultBox().Single()));
                    Assert.True(status.HasState());
                    install.Dispose(); // the Datacenter stand-in stops
                    Assert.Throws<TELLERA.Components.WebServices.DatacenterAccessException>(() => spin.Dispose());
                    Assert.False(status.HasState());
                }
            }
        }

        [Fact]
        public void ManualRetentionTagsTheMessagesOfThePolicyFoldersOfEachUser()
        {
            const string customer = "<Customer id='1' name='Example'>" +
                "<ManualClassification userID='9' systemID='" + BobId + "'><Policy tag='4' version='1' folder='Inbox' retainDays='365' createFolder='false' /></ManualClassification>" +
                "<ManualClassification userID='7' systemID='" + AnnId + "'><Policy tag='3' version='1' folder='Inbox' retainDays='365' createFolder='false' /></ManualClassification></Customer>";
            using (var install = new HarvesterInstall("ManualRetentionTask", "ManualRetention", customer))
            using (Exchange(install))
            {
                SaveMessage("bob@contoso.local", "Order");
                SaveTask(install, "ManualRetentionTask", "ManualRetention", new ManualRetentionTaskParameters { MailScanProviderID = "E2K.MailScan" });

                // First copied to the vault box, then matched with the Datacenter, then tagged (Messages Tagged, Messages Imported, Errors).
                string output = install.Run("HarvesterTaskHost", "@task1.taskdesc.xml");
                Assert.Contains("Task finished: Pending", output);
                Assert.Contains("\"" + AnnId + "\",Completed,0,1,0", output);
                Assert.Contains("\"" + BobId + "\",Completed,0,1,0", output);
                Assert.True(output.IndexOf(AnnId) < output.IndexOf(BobId), "users in the order of their ids");
                Assert.Contains("\"" + AnnId + "\",Completed,0,0,0", install.Run("HarvesterTaskHost", "@task1.taskdesc.xml"));
                output = install.Run("HarvesterTaskHost", "@task1.taskdesc.xml");
                Assert.Contains("\"" + AnnId + "\",Completed,1,0,0", output);
                Assert.Contains("\"" + BobId + "\",Completed,1,0,0", output);
                string classifications = File.ReadAllText(Path.Combine(install.DataFolder, "classifications.xml"));
                Assert.Contains("userID=\"7\" partitionID=\"1\" storageID=\"1\" smtpID=\"\" subject=\"Contract\" tag=\"3\"", classifications);
                Assert.Contains("subject=\"Order\" tag=\"4\"", classifications);

                // Run in this process, the first state saved as a scan begins names its user: a host that dies before the scan's
                // first batch goes on with ann, the first user, next time.
                var desc = new TaskDesc("task1", "ManualRetention", "Task 1", new Schedule(), typeof(ManualRetentionTask).AssemblyQualifiedName,
                    typeof(ManualRetentionTaskParameters).AssemblyQualifiedName) { Parameters = new ManualRetentionTaskParameters { MailScanProviderID = "E2K.MailScan" } };
                var status = new MemoryStatus();
                using (var task = new ManualRetentionTask(desc, new TaskContext(null, TELLERA.Components.ComponentContext.newInstance()), status))
                    Assert.Equal(TaskStatus.CompletionStatus.Pending, task.Run());
                Assert.Equal(7, ((ManualRetentionTaskState) status.Saved[0]).CurrentId);
            }
        }

        /// <summary>A task's status kept in memory, with each state saved in turn.</summary>
        private sealed class MemoryStatus : ITaskStatus
        {
            public readonly List<ICloneable> Saved = new List<ICloneable>();

            public bool StopSignalled() { return false; }
            public void SetState(ICloneable value) { Saved.Add(value); }
            public ICloneable GetState() { return Saved.LastOrDefault(); }
            public bool HasState() { return GetState() != null; }
        }
    }
}
