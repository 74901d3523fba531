using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ExchangeStandIn;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Win32;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Utils;
using TELLERA.EWS;
using Backend.Tests.Exchange;
using Xunit;

namespace Backend.Tests.Unstub
{
    /// <summary>
    /// A VaultBox whose Exchange providers are set up (Active Directory over slapd, EWS over the
    /// mailbox store, and if asked the MAPI family that stubmigrate scans with) and ann's mailbox (of E2KDirectoryProviderTests' directory) holding a message whose attachment was stubbed into the
    /// vault (message 4711 of partition 7, its content in the Datacenter stand-in's vault/4711_7): by the EWS provider, or by
    /// the MAPI provider as the older releases stubbed.
    /// </summary>
    public sealed class StubbedMailbox : IDisposable
    {
        public const string Ann = "ann@contoso.local";
        public const string AnnDn = "/o=Contoso/ou=First Administrative Group/cn=Recipients/cn=ann";
        public static readonly byte[] Report = Encoding.UTF8.GetBytes(new string('r', 4096));

        private ActiveDirectoryStandIn m_ad;
        private DatacenterStandIn m_datacenter;
        private IMailboxSyncProvider m_mailbox;

        public StubbedMailbox(int policyId, bool mapi = false)
        {
            try
            {
                Install(policyId, mapi);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private void Install(int policyId, bool mapi)
        {
            m_ad = new ActiveDirectoryStandIn("dc=contoso,dc=local", E2KDirectoryProviderTests.Directory);
            m_datacenter = new DatacenterStandIn("<Datacenter><Customer id='1' name='Contoso'>" +
                "<StubbingPolicy policyID='" + policyId + "'><User userID='7' systemID='cn=ann,cn=recipients,ou=first administrative group,o=contoso' /></StubbingPolicy>" +
                "</Customer></Datacenter>");
            File.WriteAllText(Path.Combine(m_datacenter.DataFolder, "vaultboxes.xml"), "<vaultboxes><VaultBox customer='1' key='VB-1' /></vaultboxes>");
            string root = Environment.Is64BitProcess ? @"Software\Wow6432Node\TELLERA\TELLERA" : @"Software\TELLERA\TELLERA";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(root + @"\VaultBox"))
            {
                key.SetValue("VBRegistration", "VB-1");
            }
            new TELLERA.Components.Registration.LocalRegistration { Key = "1.KEY", OrgName = "Contoso" }.Save();

            // The providers as the Harvester's configuration leaves them.
            StoreFolder = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("EXCHANGE_STORE", StoreFolder);
            ProviderManager manager = ExchangeProviders.Configure(m_ad.Port, true, mapi);

            // A message with a report attached, delivered and stubbed.
            MailStore.OpenMailbox(Ann);
            var ews = new EwsMailboxConnection().CreateExchangeServiceToImpersonateUser(Ann, null);
            var message = new EmailMessage(ews) { Subject = "Quarterly report" };
            message.MimeContent = new MimeContent("UTF-8", Encoding.UTF8.GetBytes("Subject: Quarterly report\r\n\r\nSee attached.\r\n"));
            message.Attachments.AddFileAttachment("report.pdf", Report);
            message.Save(WellKnownFolderName.Inbox);
            m_mailbox = (IMailboxSyncProvider)manager.GetProvider(mapi ? "E2K.MAPIMailbox" : "E2K.Mailbox");
            using (var stubbable = (IMailMessageStubbable)InboxMessage().GetService(typeof(IMailMessageStubbable)))
            {
                Assert.Equal(new long[] { Report.Length }, stubbable.StubAttachments(7, 4711, 1024, 1024, m_datacenter.Url, stubbable.CalculateStubbableHashes(1024, 1024, false)));
            }
            string vault = Path.Combine(m_datacenter.DataFolder, "vault", "4711_7");
            Directory.CreateDirectory(vault);
            File.WriteAllBytes(Path.Combine(vault, "report.pdf"), Report);
        }

        /// <summary>The mailbox store of the Exchange stand-in.</summary>
        public string StoreFolder { get; private set; }

        /// <summary>The inbox message with its attachments as the mailbox provider reads it now.</summary>
        public IMailMessageStubbable InboxMessage()
        {
            var session = m_mailbox.ConnectToMailbox(new UserAccount
            {
                DisplayName = "Ann Lee", EmailAddresses = { Ann }, OnPreExchange2013Server = true, MailboxID = AnnDn,
                MailboxLocation = "/o=Contoso/ou=First Administrative Group/cn=Configuration/cn=Servers/cn=EX1/cn=Microsoft Private MDB",
            });
            var filter = new MailMessageFilter(new Range<DateTime>(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddMinutes(1)), 0, 0, true, false);
            return (IMailMessageStubbable)session.GetMessages(TELLERA.Components.Synchronization.Mailbox.Folder.Inbox, filter).Single().GetService(typeof(IMailMessageStubbable));
        }

        /// <summary>What the Datacenter kept of the messages the vault box reported restored.</summary>
        public string Unstubbed
        {
            get
            {
                string file = Path.Combine(m_datacenter.DataFolder, "unstubbed.xml");
                return File.Exists(file) ? File.ReadAllText(file) : "";
            }
        }

        public void Dispose()
        {
            m_mailbox?.Dispose();
            m_datacenter?.Dispose();
            m_ad?.Dispose();
            DatacenterStandIn.ResetDatacenterClients();
        }
    }
}
