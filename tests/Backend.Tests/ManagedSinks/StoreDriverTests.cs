using System;
using System.IO;
using System.Linq;
using Microsoft.Exchange.Transport.EventInterop;
using Microsoft.Exchange.Transport.EventWrappers;
using TELLERA.Components.Config;
using TELLERA.Components.Registration;
using TELLERA.Components.Replication;
using TELLERA.ManagedSinks;
using Xunit;

namespace Backend.Tests.ManagedSinks
{
    public class StoreDriverTests
    {
        [Fact]
        public void DeliveredMessagesAreCompressedAndIndexedForTheTransferServiceJournalReportsApart()
        {
            using (new DatacenterStandIn("<Datacenter><Customer id='1' name='Example' /></Datacenter>"))
            {
                string outbox = ProgramRunner.NewFolder();
                // The SMTP service runs apart from the other programs: its Datacenter clients are its own.
                AppDomain service = AppDomain.CreateDomain("SMTP service", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    service.SetData("outbox", outbox);
                    service.DoCallBack(SmtpService);
                    Assert.Equal("started, delivered, delivered", service.GetData("result"));
                }
                finally
                {
                    AppDomain.Unload(service);
                }

                string done = StoreDriverParameters.FILE_DONE_SUFFIX;
                Assert.Equal(2, Directory.GetFiles(outbox, "*" + StoreDriverParameters.JOURNAL_ZIP_FILE_NAME_SUFFIX + done).Length);
                Assert.Equal(3, Directory.GetFiles(outbox, "*" + StoreDriverParameters.ZIP_FILE_NAME_SUFFIX + done).Length);
                string index = File.ReadAllText(Directory.GetFiles(outbox, "*" + StoreDriverParameters.INDEX_FILE_NAME_SUFFIX + done)
                    .Single(f => !f.EndsWith(StoreDriverParameters.JOURNAL_INDEX_FILE_NAME_SUFFIX + done)));
                Assert.Contains("bob@example.com", index);
                Assert.Contains("Quarterly", index);
            }
        }

        /// <summary>
        /// The SMTP service's part, done as it does it: load the driver, start it, hand it the messages
        /// that sinks addressed to the vault box, shut it down.
        /// </summary>
        private static void SmtpService()
        {
            // What the installer sets up on the SMTP server.
            new LocalRegistration { Key = "1.KEY", OrgName = "Example" }.Save();
            ConfigManager.Instance.SaveObject(ConfigManager.STORE_DRIVER_COMPONENT,
                new StoreDriverParameters { CompressionDirectory = (string) AppDomain.CurrentDomain.GetData("outbox") }, typeof(StoreDriverParameters));
            VaultBoxParameters.SaveVaultBoxConfigurationData(new VaultBoxParameters { VBRegistration = "1.KEY", Address = "vb.example" });

            TELLERAStoreDriver driver = new TELLERAStoreDriver();
            object started;
            driver.Init(1, null, null, TELLERAStoreDriver.SMTP_INIT_VSERVER_STARTUP, out started);
            MailMsg regular = Deliver(driver, "<1@example.com>", "", "bob__m1at__example.com@vb.example");
            // A journal report goes to the customer's journaling address, a 64 character id.
            MailMsg journal = Deliver(driver, "<2@example.com>", "X-MS-Journal-Report: \r\n", new string('7', 64) + "@vb.example");
            // An Exchange 2003 journal report, its header in the misspelling that is accepted too.
            Deliver(driver, "<3@example.com>", "Content-Identifer: ExJournalReport\r\n", new string('7', 64) + "@vb.example");
            driver.PrepareForShutdown(TELLERAStoreDriver.SMTP_TERM_VSERVER_SHUTDOWN);

            AppDomain.CurrentDomain.SetData("result", string.Join(", ", started == driver ? "started" : "not started",
                regular.RecipientFlags[0] == Recip.RP_DELIVERED ? "delivered" : "not delivered",
                journal.RecipientFlags[0] == Recip.RP_DELIVERED ? "delivered" : "not delivered"));
        }

        private static MailMsg Deliver(TELLERAStoreDriver driver, string id, string header, string recipient)
        {
            string mime = Path.Combine(ProgramRunner.NewFolder(), "message.eml");
            File.WriteAllText(mime, "From: Ann <ann@example.com>\r\nTo: bob@example.com\r\nSubject: Quarterly\r\nMessage-ID: " + id + "\r\n" +
                header + "Date: Mon, 2 Mar 2020 10:00:00 +0000\r\n\r\nHello Bob\r\n");
            MailMsg msg = new MailMsg(mime, "ann@example.com", recipient);
            try
            {
                driver.LocalDelivery(msg, 1, new uint[] { 0 }, null);
            }
            catch (ArgumentException)
            {
                // Marshal.ReleaseComObject(pMsg) refuses the EventInterop stand-in's MailMsg, a plain managed object.
            }
            return msg;
        }
    }
}
