using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using ExchangeStandIn;
using Microsoft.Exchange.WebServices.Data;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using TELLERA.EWS;
using TELLERA.EWS.Synchronization;
using TELLERA.SyncManager.Console;
using TELLERA.SyncManager.Console.Wizard;
using TELLERA.SyncManager.Console.Wizard.Helpers;
using TELLERA.SyncManager.Core;
using Backend.Tests.SyncManager;
using Xunit;

namespace Backend.Tests.SyncManagerConsole
{
    /// <summary>
    /// The first-run wizard's mailbox step against the Syncmgrsvc service: SyncTasksSetup saves E2K.Mailbox with its EWS settings
    /// and gives the contacts and calendar tasks that provider; those tasks, run by SyncTaskExecHost, send both users' contacts
    /// and calendar entries to the Datacenter.
    /// </summary>
    public class MailboxProviderSetupTests
    {
        [Fact]
        public void TheWizardSavesTheEwsMailboxProviderAndItsContactsAndCalendarTasksSyncBothMailboxes()
        {
            // A process registers the service's Remoting types once (as the console does): the run gets an application domain of its own.
            AppDomain domain = AppDomain.CreateDomain("wizard", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(RunWizard);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>A contact and tomorrow's appointment in the mailbox, as Outlook keeps them.</summary>
        private static void FillMailbox(string address, string contact, string meeting)
        {
            MailStore.OpenMailbox(address);
            var ews = new EwsMailboxConnection().CreateExchangeServiceToImpersonateUser(address, null);
            var item = new EmailMessage(ews) { ItemClass = "IPM.Contact" };
            item.SetExtendedProperty(new ExtendedPropertyDefinition(0x3001, MapiPropertyType.String), contact);
            item.SetExtendedProperty(new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8083, MapiPropertyType.String), contact.Split(' ')[0].ToLower() + "@fabrikam.com");
            item.Save(WellKnownFolderName.Contacts);
            var appointment = new EmailMessage(ews) { ItemClass = "IPM.Appointment", Subject = meeting };
            appointment.SetExtendedProperty(new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x820D, MapiPropertyType.SystemTime), DateTime.UtcNow.AddDays(1));
            appointment.SetExtendedProperty(new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x820E, MapiPropertyType.SystemTime), DateTime.UtcNow.AddDays(1).AddHours(1));
            appointment.SetExtendedProperty(new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8223, MapiPropertyType.Boolean), false);
            appointment.Save(WellKnownFolderName.Calendar);
        }

        private static void RunWizard()
        {
            const string customer = "<Customer id='1' name='Example'><Key value='SYNC-KEY' /><Capability name='ClientOutlookEnabled' value='true' /></Customer>";
            // The administrator running the wizard, a user of the domain without a mailbox (UserPrincipal.Current: the editor's test address).
            string admin = "dn: cn=Admin,cn=Users,dc=contoso,dc=local\nobjectClass: user\nobjectClass: extensibleObject\ndistinguishedName: cn=Admin,cn=Users,dc=contoso,dc=local\nuserAccountControl: 512\nsAMAccountName: " + Environment.UserName +
                "\nmail: admin@contoso.local\n\n";
            using (var datacenter = new DatacenterStandIn("<Datacenter>" + customer + "</Datacenter>"))
            using (var ad = new Backend.Tests.Exchange.ActiveDirectoryStandIn("dc=contoso,dc=local", DirectorySyncTests.Directory + admin))
            {
                DirectorySyncTests.Configure(ad.Port);
                Environment.SetEnvironmentVariable("USERDNSDOMAIN", "127.0.0.1:" + ad.Port + "/dc=contoso,dc=local");
                Environment.SetEnvironmentVariable("EXCHANGE_STORE", ProgramRunner.NewFolder());
                FillMailbox("ann@contoso.local", "Dora Fox", "Review");
                FillMailbox("bob@contoso.local", "Eve Hart", "Budget");
                SyncManagerConsoleTests.ForgetServer();
                Process service = SyncManagerServiceTests.StartService();
                try
                {
                    ApplicationState state = ApplicationState.getInstance();
                    Assert.True(state.SyncManagerClient.Initialize());
                    Assert.True(state.componentContext.registrationComponent.LoadCustomerCapabilitiesByRegistrationKey());
                    // The directory step has saved E2K.Directory for the Default Directory task.
                    var wizard = new ConfigurationData();
                    wizard.InitializeSyncTaskDefinitions();
                    wizard.DirectorySync.Task.ProviderID = "E2K.Directory";
                    var setup = new SyncTasksSetup(wizard);
                    Func<string, bool> step = name => (bool) typeof(SyncTasksSetup).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(setup, null);

                    Assert.True(step("SetupMailboxProvider"));
                    Assert.IsType<EWSProviderConfig>(state.componentContext.synchronizationComponent.ProviderManager.LoadProviderConfig("E2K.Mailbox"));
                    Assert.Equal(new[] { "E2K.Mailbox", "E2K.Mailbox" }, new[] { wizard.ContactsSync.Task.ProviderID, wizard.CalendarSync.Task.ProviderID });
                    Assert.True(step("SetupContactsSync"));
                    Assert.True(step("SetupCalendarSync"));
                    Assert.Equal("E2K.Mailbox", state.SyncManagerClient.TaskManager.Tasks["Default OutlookAuth"].ProviderID);
                    state.SyncManagerClient.Dispose();
                    // Mono writes the service's registry changes to disk some seconds later.
                    Thread.Sleep(3500);
                }
                finally
                {
                    Process.Start("kill", service.Id.ToString()).WaitForExit();
                    service.WaitForExit(10000);
                    SyncManagerConsoleTests.ForgetServer();
                }

                foreach (string task in new[] { "Default Contacts", "Default Calendar" })
                {
                    ProgramRunner.RunMain("SyncTaskExecHost", task, "MANUAL");
                    Assert.Equal(TaskState.Completed, ConfigManager.Instance.LoadObject<TaskStatus>("SYNC_TASKS_COMPONENT", task + @"\Status", typeof(TaskStatus)).State);
                }
                string zip = Directory.GetFiles(Path.Combine(datacenter.DataFolder, "uploads", "SYNC-KEY"), "contacts.zip", SearchOption.AllDirectories).Single();
                using (var archive = System.IO.Compression.ZipFile.OpenRead(zip))
                {
                    string spool = string.Concat(archive.Entries.Select(e => new StreamReader(e.Open()).ReadToEnd()));
                    Assert.Contains("dora@fabrikam.com", spool);
                    Assert.Contains("eve@fabrikam.com", spool);
                }
                XElement calendar = XDocument.Load(Path.Combine(datacenter.DataFolder, "calendar.xml")).Root;
                Assert.Equal(new[] { "ann@contoso.local:Review", "bob@contoso.local:Budget" }, calendar.Elements("Calendar")
                    .Select(c => (string) c.Attribute("email") + ":" + c.Element("Entry").Element("eventTitle").Value).OrderBy(s => s));
            }
        }
    }
}
