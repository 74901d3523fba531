using System;
using System.Collections.Generic;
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
using TELLERA.EWS.Synchronization;
using Xunit;
using MailboxFolder = TELLERA.Components.Synchronization.Mailbox.Folder;

namespace Backend.Tests.Exchange
{
    /// <summary>
    /// The Exchange mailbox provider E2K.Mailbox over EWS (012) as the core's ProviderManager makes it from
    /// bin/Providers, on a mailbox of the Exchange stand-in's store: what the Harvester's tasks (029) and
    /// the Sync Manager's Outlook token push (045) do with it.
    /// </summary>
    public class EWSMailboxProviderTests
    {
        private const string Ann = "ann@contoso.local";
        private static readonly byte[] Report = Encoding.UTF8.GetBytes(new string('r', 4096));

        /// <summary>The provider saved with its default EWS settings, and the mailbox of ann opened by her address.</summary>
        private static IMailboxSyncSession ConnectToAnn()
        {
            Environment.SetEnvironmentVariable("EXCHANGE_STORE", ProgramRunner.NewFolder());
            ConfigManager.Instance.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers"));
            var manager = new ProviderManager();
            Assert.True(manager.SaveProviderConfig("E2K.Mailbox", manager.CreateProviderConfig("E2K.Mailbox")));
            MailStore.OpenMailbox(Ann);

            var provider = (IMailboxSyncProvider)manager.GetProvider("E2K.Mailbox");
            return provider.ConnectToMailbox(new UserAccount { DisplayName = "Ann", EmailAddresses = { Ann } });
        }

        private static void Deliver(string subject, byte[] attachment)
        {
            var ews = new EwsMailboxConnection().CreateExchangeServiceToImpersonateUser(Ann, null);
            var message = new EmailMessage(ews) { Subject = subject };
            message.MimeContent = new MimeContent("UTF-8", Encoding.UTF8.GetBytes("Subject: " + subject + "\r\n\r\nSee attached.\r\n"));
            if (attachment != null) message.Attachments.AddFileAttachment("report.pdf", attachment);
            message.Save(WellKnownFolderName.Inbox);
        }

        private static IMailMessage InboxMessage(IMailboxSyncSession session, bool withAttachments)
        {
            var filter = new MailMessageFilter(new Range<DateTime>(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddMinutes(1)), 0, 0, withAttachments, true);
            return session.GetMessages(MailboxFolder.Inbox, filter).Single();
        }

        [Fact]
        public void MessageFoldersAreListedAndTheFilteredMessagesRead()
        {
            using (var session = ConnectToAnn())
            {
                Deliver("Quarterly report", Report);
                Deliver("Lunch", null);
                session.CreateFolder("Inbox/Projects");

                var service = (IMapiMailboxService)session.GetService(typeof(IMapiMailboxService));
                var folders = service.GetMessageFolders(new[] { FolderType.Dumpster });
                Assert.Equal(new[] { @"\Deleted Items", @"\Drafts", @"\Inbox", @"\Inbox\Projects", @"\Outbox", @"\Sent Items" },
                    folders.Select(f => f.FolderPath).OrderBy(p => p, StringComparer.Ordinal));
                Assert.Equal(FolderType.Trash, folders.Single(f => f.FolderPath == @"\Deleted Items").FolderType);
                Assert.DoesNotContain(service.GetMessageFolders(new[] { FolderType.Trash }), f => f.FolderPath == @"\Deleted Items");

                var inbox = folders.Single(f => f.FolderType == FolderType.Inbox);
                var filter = new MailMessageFilter(new Range<DateTime>(DateTime.MinValue, DateTime.MaxValue), 0, 0, false, true);
                Assert.Equal(new[] { "Lunch", "Quarterly report" }, session.GetMessages(MailboxFolder.CreateUniqueIdFolder(inbox.EntryId), filter).Select(m => m.Subject).OrderBy(s => s));
                using (var message = InboxMessage(session, true))
                {
                    Assert.Equal("Quarterly report", message.Subject);
                    Assert.NotNull(message.UniqueID);
                    Assert.Equal("report.pdf", message.Attachments.Single().Name);
                    Assert.Single(message.CalculateHash().HashList.Hashes);
                }
            }
        }

        [Fact]
        public void AttachmentIsStubbedListedAsStubbedAndRestoredByUnstub()
        {
            using (var session = ConnectToAnn())
            {
                Deliver("Quarterly report", Report);
                using (var message = (IMailMessageStubbable)InboxMessage(session, true).GetService(typeof(IMailMessageStubbable)))
                {
                    var hashes = message.CalculateStubbableHashes(1024, 1024, false);
                    Assert.True(hashes.HasStubbableAttachments);
                    Assert.Equal(new long[] { Report.Length }, message.StubAttachments(7, 4711, 1024, 1024, "https://archive.contoso.local", hashes));
                }

                var service = (IMapiMailboxService)session.GetService(typeof(IMapiMailboxService));
                var inbox = service.GetMessageFolders(new FolderType[0]).Single(f => f.FolderType == FolderType.Inbox);
                var id = service.GetStubbedStorageIds(inbox).Single();
                Assert.Equal(7, id.P);
                Assert.Equal(4711, id.ID);
                string archived = Path.Combine(ProgramRunner.NewFolder(), "report.pdf");
                File.WriteAllBytes(archived, Report);
                using (var item = service.GetStubbedMessages(null, inbox).Single())
                {
                    var stubbed = (IMailMessageStubbable)item.Message.GetService(typeof(IMailMessageStubbable));
                    Assert.Equal(StubStatus.STUBBED, stubbed.StubbingStatus);
                    var stub = stubbed.Attachments.Single();
                    Assert.Equal("ArchivedMessages-report.pdf.html", stub.Name);
                    Assert.Equal(UnstubResult.UNSTUB_COMPLETE, stubbed.UnstubAttachments(new Dictionary<string, string> { { stub.StubbingHash, archived } }));
                }

                using (var restored = (IMailMessageStubbable)InboxMessage(session, true).GetService(typeof(IMailMessageStubbable)))
                {
                    Assert.Equal(StubStatus.NOT_STUBBED, restored.StubbingStatus);
                    var attachment = restored.Attachments.Single();
                    Assert.Equal("report.pdf", attachment.Name);
                    using (var content = (MemoryStream)((EwsAttachmentEntry)attachment).EwsAttachment.GetStream())
                    {
                        Assert.Equal(Report, content.ToArray());
                    }
                }
                Assert.Empty(service.GetStubbedStorageIds(inbox));
            }
        }

        [Fact]
        public void MessageIsTaggedWithTheNewTagFirst()
        {
            using (var session = ConnectToAnn())
            {
                Deliver("Contract", null);
                using (var message = (IMailMessageTaggable)InboxMessage(session, false).GetService(typeof(IMailMessageTaggable)))
                {
                    Assert.Equal(TagStatus.NOT_TAGGED, message.TagStatus);
                    Assert.Equal(TagStatus.TAGGED, message.TagMessage(new TagInfo(3, 1)));
                }
                using (var message = (IMailMessageTaggable)InboxMessage(session, false).GetService(typeof(IMailMessageTaggable)))
                {
                    Assert.Equal(TagStatus.TAGGED, message.TagStatus);
                    message.TagMessage(new TagInfo(5, 2));
                    Assert.Equal(new[] { new TagInfo(5, 2), new TagInfo(3, 1) }, message.TagList);
                    // A tag with no version yet (-1) keeps its tag, and the tags before it stay.
                    message.TagMessage(new TagInfo(7, -1));
                    message.TagMessage(new TagInfo(8, 0));
                    Assert.Equal(new[] { new TagInfo(8, 0), new TagInfo(7, -1), new TagInfo(5, 2), new TagInfo(3, 1) }, message.TagList);
                }
            }
        }

        [Fact]
        public void OutlookTokenIsKeptInOneHiddenInboxMessage()
        {
            using (var session = ConnectToAnn())
            {
                var store = (IAuthTokenStore)session.GetService(typeof(IAuthTokenStore));
                Assert.False(store.HasToken());
                store.StoreToken("token-1");
                store.StoreToken("token-2");
                Assert.True(store.HasToken());
                var ews = new EwsMailboxConnection().CreateExchangeServiceToImpersonateUser(Ann, null);
                Assert.Equal(1, ews.FindItems(WellKnownFolderName.Inbox, new ItemView(10) { Traversal = ItemTraversal.Associated }).TotalCount);
                Assert.Equal(0, ews.FindItems(WellKnownFolderName.Inbox, new ItemView(10)).TotalCount);
            }
        }
    }
}
