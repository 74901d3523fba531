using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ExchangeStandIn;
using Microsoft.Exchange.WebServices.Data;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.EWS;
using TELLERA.SyncManager.Core;
using Backend.Tests.Exchange;
using Xunit;

namespace Backend.Tests.SyncManager
{
    /// <summary>
    /// The mailbox tasks run by SyncTaskExecHost over E2K.Directory (slapd) and E2K.Mailbox (EWS over the mailbox store):
    /// the contacts, calendar and Outlook auth tasks of Ann's and Bob's mailboxes, and what the Datacenter keeps of them.
    /// </summary>
    public class MailboxSyncTests
    {
        private const string Accounts = "<Datacenter><Customer id='1' name='Example'><Key value='SYNC-KEY' /></Customer></Datacenter>";

        /// <summary>Configures both providers as the console's setup does, and saves the task; Ann's and Bob's mailboxes are made.</summary>
        private static ExchangeService Configure(int ldapPort, string task, Type implementation, MailboxSyncTaskParameters parameters)
        {
            DirectorySyncTests.Configure(ldapPort);
            Environment.SetEnvironmentVariable("EXCHANGE_STORE", ProgramRunner.NewFolder());
            ExchangeProviders.Configure(ldapPort, false);
            MailStore.OpenMailbox("bob@contoso.local");
            MailStore.OpenMailbox("ann@contoso.local");

            parameters.DirectoryProviderID = "E2K.Directory";
            parameters.FileLocation = ProgramRunner.NewFolder();
            ConfigManager.Instance.SaveObject("SYNC_TASKS_COMPONENT", task, new TaskDesc { Name = task, ProviderID = "E2K.Mailbox",
                ImplTypeName = implementation.FullName, ParamsTypeName = parameters.GetType().FullName, Schedule = new ScheduleData() }, typeof(TaskDesc));
            ConfigManager.Instance.SaveObject("SYNC_TASKS_COMPONENT", task + @"\Parameters", parameters, parameters.GetType());
            return new EwsMailboxConnection().CreateExchangeServiceToImpersonateUser("ann@contoso.local", null);
        }

        private static TaskStatus Run(string task)
        {
            ProgramRunner.RunMain("SyncTaskExecHost", task, "MANUAL");
            return ConfigManager.Instance.LoadObject<TaskStatus>("SYNC_TASKS_COMPONENT", task + @"\Status", typeof(TaskStatus));
        }

        [Fact]
        public void ContactsOfEachMailboxAreUploadedAndPersonalDistributionListsSent()
        {
            using (var datacenter = new DatacenterStandIn(Accounts))
            using (var ad = new ActiveDirectoryStandIn("dc=contoso,dc=local", DirectorySyncTests.Directory))
            {
                ExchangeService ann = Configure(ad.Port, "contacts", typeof(ContactSyncTask), new ContactTaskParameters { SyncPDLS = 1 });
                // Personal distribution lists: the customer's capability, a primary SyncManager and a directory task.
                File.WriteAllText(Path.Combine(datacenter.DataFolder, "accounts.xml"), Accounts.Replace("</Customer>", "<Capability name='pdlenabled' value='true' /></Customer>"));
                ConfigManager.Instance.SaveObject("SYNC_MANAGER_COMPONENT", new DistributedMailboxSyncData { isPrimary = 1 }, typeof(DistributedMailboxSyncData));
                ConfigManager.Instance.SaveObject("SYNC_TASKS_COMPONENT", "Default Directory", new TaskDesc { Name = "Default Directory", ProviderID = "E2K.Directory",
                    ImplTypeName = typeof(DirectorySyncTask).FullName, ParamsTypeName = typeof(DirectoryTaskParameters).FullName, Schedule = new ScheduleData() }, typeof(TaskDesc));
                ConfigManager.Instance.SaveObject("SYNC_TASKS_COMPONENT", @"Default Directory\Parameters", new DirectoryTaskParameters { FileLocation = ProgramRunner.NewFolder() }, typeof(DirectoryTaskParameters));
                // The lists are expanded over the directory task's databases: it runs first.
                Assert.Equal(TaskState.Completed, Run("Default Directory").State);
                // A personal distribution list as Outlook keeps it: its name (display name and list name), and each member as a one-off entry (MUID, name, address type, address).
                var list = new EmailMessage(ann) { ItemClass = "IPM.DistList" };
                list.SetExtendedProperty(new ExtendedPropertyDefinition(0x3001, MapiPropertyType.String), "Friends");
                var contacts = new Guid("{00062004-0000-0000-C000-000000000046}");
                byte[] oneOffMuid = Enumerable.Range(0, 16).Select(i => Convert.ToByte("812B1FA4BEA310199D6E00DD010F5402".Substring(i * 2, 2), 16)).ToArray();
                list.SetExtendedProperty(new ExtendedPropertyDefinition(contacts, 0x8053, MapiPropertyType.String), "Friends");
                list.SetExtendedProperty(new ExtendedPropertyDefinition(contacts, 0x8055, MapiPropertyType.BinaryArray),
                    new[] { new byte[4].Concat(oneOffMuid).Concat(new byte[4]).Concat(System.Text.Encoding.ASCII.GetBytes("Dora Fox\0SMTP\0dora@fabrikam.com\0")).ToArray() });
                list.Save(WellKnownFolderName.Contacts);
                // A contact, as Outlook keeps it: display name, and the first e-mail address as a named property.
                var contact = new EmailMessage(ann) { ItemClass = "IPM.Contact" };
                contact.SetExtendedProperty(new ExtendedPropertyDefinition(0x3001, MapiPropertyType.String), "Dora Fox");
                contact.SetExtendedProperty(new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8083, MapiPropertyType.String), "dora@fabrikam.com");
                contact.Save(WellKnownFolderName.Contacts);

                Assert.Equal(TaskState.Completed, Run("contacts").State);
                string zip = Directory.GetFiles(Path.Combine(datacenter.DataFolder, "uploads", "SYNC-KEY"), "contacts.zip", SearchOption.AllDirectories).Single();
                using (var archive = System.IO.Compression.ZipFile.OpenRead(zip))
                {
                    string spool = string.Concat(archive.Entries.Select(e => new StreamReader(e.Open()).ReadToEnd()));
                    Assert.Contains("dora@fabrikam.com", spool);
                }
                XElement friends = XDocument.Load(Path.Combine(datacenter.DataFolder, "pdls.xml")).Root.Elements("Pdls").Single(p => (string) p.Attribute("email") == "ann@contoso.local").Element("Entry");
                Assert.Equal(new[] { "Friends", "dora@fabrikam.com" }, new[] { friends.Element("displayName").Value, friends.Element("fullMembers").Elements().Single().Element("emailAddress").Value });
            }
        }

        [Fact]
        public void CalendarEntriesAreSentAndSentAgainAfterAFailedSend()
        {
            using (var datacenter = new DatacenterStandIn(Accounts))
            using (var ad = new ActiveDirectoryStandIn("dc=contoso,dc=local", DirectorySyncTests.Directory))
            {
                ExchangeService ann = Configure(ad.Port, "calendar", typeof(CalendarSyncTask), new CalendarTaskParameters());
                var appointment = new EmailMessage(ann) { ItemClass = "IPM.Appointment", Subject = "Review" };
                appointment.SetExtendedProperty(new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x820D, MapiPropertyType.SystemTime), DateTime.UtcNow.AddDays(1));
                appointment.SetExtendedProperty(new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x820E, MapiPropertyType.SystemTime), DateTime.UtcNow.AddDays(1).AddHours(1));
                appointment.SetExtendedProperty(new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8223, MapiPropertyType.Boolean), false);
                appointment.Save(WellKnownFolderName.Calendar);

                // The Datacenter cannot keep what it is sent (its calendar file is a folder): the send fails.
                string kept = Path.Combine(datacenter.DataFolder, "calendar.xml");
                Directory.CreateDirectory(kept);
                Run("calendar");
                Directory.Delete(kept);

                Assert.Equal(TaskState.Completed, Run("calendar").State);
                XElement calendar = XDocument.Load(kept).Root.Elements("Calendar").Single(c => (string) c.Attribute("email") == "ann@contoso.local");
                Assert.Equal("Review", calendar.Element("Entry").Element("eventTitle").Value);
            }
        }

        [Fact]
        public void OutlookAuthTokensOfTheDatacenterAreWrittenToTheMailboxes()
        {
            using (var datacenter = new DatacenterStandIn(Accounts))
            using (var ad = new ActiveDirectoryStandIn("dc=contoso,dc=local", DirectorySyncTests.Directory))
            {
                Configure(ad.Port, "outlookauth", typeof(OutlookAuthSyncTask), new OutlookAuthTaskParameters());

                TaskStatus status = Run("outlookauth");
                Assert.Equal(TaskState.Completed, status.State);
                XElement[] users = XDocument.Load(Path.Combine(datacenter.DataFolder, "outlookUsers.xml")).Root.Elements("OutlookUser").ToArray();
                Assert.Equal(new[] { "cn=ann,cn=recipients,ou=first administrative group,o=contoso", "cn=bob,cn=recipients,ou=first administrative group,o=contoso" },
                    users.Select(u => (string) u.Attribute("systemId")).OrderBy(s => s));
            }
        }
    }
}
