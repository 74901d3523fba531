using System;
using System.IO;
using System.Linq;
using System.Text;
using ExchangeStandIn;
using log4net;
using MapiWrapper;
using Microsoft.Exchange.WebServices.Data;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Synchronization.Mailbox.Exchange;
using TELLERA.Components.Utils;
using TELLERA.EWS;
using Xunit;
using MailboxFolder = TELLERA.Components.Synchronization.Mailbox.Folder;

namespace Backend.Tests.Exchange
{
    /// <summary>
    /// The MAPI mailbox provider (022) under its own id, E2K.MAPIMailbox, as the core's ProviderManager makes it from
    /// bin/Providers, on a mailbox of the Exchange stand-in's store that the EWS stand-in fills.
    /// </summary>
    public class MapiMailboxProviderTests
    {
        [Fact]
        public void MessageFoldersAreListedAndTheFilteredMessagesReadOverTheMapiProfile()
        {
            Environment.SetEnvironmentVariable("EXCHANGE_STORE", ProgramRunner.NewFolder());
            ConfigManager.Instance.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers"));
            var manager = new ProviderManager();
            Assert.Equal("E2K.MAPIMailbox", manager.GetCompatibleProviderDesc("E2K.MAPIMailScan", SyncType.Mailbox).ID);
            var config = (MapiProviderConfig)manager.CreateProviderConfig("E2K.MAPIMailbox");
            config.Profile = "TELLERA-ROT";
            Assert.True(manager.SaveProviderConfig("E2K.MAPIMailbox", config));
            ExchangeEnvironmentData.SaveExchangeEnvironmentData(new ExchangeEnvironmentData { PreExchange2013Found = true });
            var profile = new MAPIProfileROTConfigurationData { ProfileName = config.Profile, ExchangeServerName = "ex01", MailboxName = "svc" };
            Assert.True(RotProfile.CreateRotProfile(profile, LogManager.GetLogger(typeof(MapiMailboxProviderTests)), new CMapiConnectionClass()));
            MailStore.OpenMailbox("ann@contoso.local");
            var ews = new EwsMailboxConnection().CreateExchangeServiceToImpersonateUser("ann@contoso.local", null);
            foreach (string subject in new[] { "Quarterly report", "Lunch" })
            {
                var message = new EmailMessage(ews) { Subject = subject };
                message.MimeContent = new MimeContent("UTF-8", Encoding.UTF8.GetBytes("Subject: " + subject + "\r\n\r\nSee attached.\r\n"));
                if (subject == "Quarterly report") message.Attachments.AddFileAttachment("report.pdf", new byte[4096]);
                message.Save(WellKnownFolderName.Inbox);
            }

            var provider = (IMailboxSyncProvider)manager.GetProvider("E2K.MAPIMailbox");
            using (var session = provider.ConnectToMailbox(new UserAccount
            {
                DisplayName = "Ann", OnPreExchange2013Server = true,
                MailboxID = "/o=contoso/ou=Exchange/cn=Recipients/cn=ann", MailboxLocation = "/o=contoso/cn=Microsoft Private MDB",
            }))
            {
                session.CreateFolder("Inbox/Projects");
                var service = (IMapiMailboxService)session.GetService(typeof(IMapiMailboxService));
                var folders = service.GetMessageFolders(new[] { FolderType.Dumpster });
                Assert.Equal(new[] { @"\Deleted Items", @"\Drafts", @"\Inbox", @"\Inbox\Projects", @"\Outbox", @"\Sent Items" },
                    folders.Select(f => f.FolderPath).OrderBy(p => p, StringComparer.Ordinal));
                Assert.Equal(FolderType.Trash, folders.Single(f => f.FolderPath == @"\Deleted Items").FolderType);

                var inbox = folders.Single(f => f.FolderType == FolderType.Inbox);
                var all = new MailMessageFilter(new Range<DateTime>(DateTime.MinValue, DateTime.MaxValue), 0, 0, false, true);
                Assert.Equal(new[] { "Lunch", "Quarterly report" }, session.GetMessages(MailboxFolder.CreateUniqueIdFolder(inbox.EntryId), all).Select(m => m.Subject).OrderBy(s => s));
                var withAttachments = new MailMessageFilter(new Range<DateTime>(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddMinutes(1)), 0, 0, true, true);
                using (var message = session.GetMessages(MailboxFolder.Inbox, withAttachments).Single())
                {
                    Assert.Equal("report.pdf", message.Attachments.Single().Name);
                }
            }
        }
    }
}
