using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using ExchangeStandIn;
using Microsoft.Exchange.WebServices.Data;
using TELLERA.Components.Config;
using TELLERA.Components.Registration;
using TELLERA.EWS;
using TELLERA.EWS.Synchronization;
using TELLERA.SyncManager.Console;
using TELLERA.SyncManager.Console.Wizard;
using TELLERA.SyncManager.Console.Wizard.Helpers;
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using TELLERA.SyncManager.Core;
using Xunit;

namespace Backend.Tests.SyncManagerConsole
{
    /// <summary>
    /// The first-run wizard (WPF, which Mono does not run) followed through its own helpers in the order its panes call them, against the
    /// Syncmgrsvc service, slapd, the mailbox store and the Datacenter stand-in: the version check, the registration check of a machine
    /// whose key the Datacenter no longer holds, the sign-in (a wrong, then the right password), the re-registration of the organisation
    /// registered on another server, the domain settings, the directory and mailbox providers with the three default tasks saved and the
    /// EWS validation of the user the wizard runs as, then the tasks' first run, which sends both mailboxes' contacts and calendar entries.
    /// </summary>
    public class FirstRunWizardTests
    {
        private static object Call(object target, string method)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[0]);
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

        [Fact]
        public void TheWizardsHelpersRegisterThisServerSaveTheProvidersAndDefaultTasksAndRunThem()
        {
            SyncManagerConsoleTests.InDomainOfItsOwn(RunWizard);
        }

        /// <summary>Xunit's assertion exceptions do not cross application domains: a failure comes back as its text.</summary>
        private static void RunWizard()
        {
            try
            {
                FollowTheWizard();
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        private static void FollowTheWizard()
        {
            // The organisation's SyncManager is registered as primary on EX2; this machine's key is no longer held.
            string accounts = "<Datacenter><Version current='" + TELLERA.Components.VersionStamp.thisVersion + "' /><Customer id='1' name='Example'>" +
                "<User name='admin@example' password='secret' /><Key value='1.EX2' name='Contoso' machine='EX2' primary='true' /></Customer></Datacenter>";
            // The wizard runs as Ann: the directory's sAMAccountName of this process's user.
            string directory = Backend.Tests.SyncManager.DirectorySyncTests.Directory.Replace("sAMAccountName: ann", "sAMAccountName: " + Environment.UserName);
            using (var datacenter = new DatacenterStandIn(accounts))
            using (var ad = new Backend.Tests.Exchange.ActiveDirectoryStandIn("dc=contoso,dc=local", directory))
            {
                // A registered primary SyncManager, as the install leaves it.
                ConfigManager config = ConfigManager.Instance;
                config.SaveObject("SYNC_MANAGER_COMPONENT", new DistributedMailboxSyncData(), typeof(DistributedMailboxSyncData));
                config.SetValue("TELLERA_COMPONENT", "CustomerID", 1);
                config.SetValue("SYNC_REGISTRATION_COMPONENT", "Registration Key", "1.THIS");
                config.SetValue("SYNC_REGISTRATION_COMPONENT", "Org Name", "Contoso");
                config.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers"));
                // The DNS domain of the user the wizard runs as (Windows sets it at logon): here slapd's address.
                Environment.SetEnvironmentVariable("USERDNSDOMAIN", "127.0.0.1:" + ad.Port + "/dc=contoso,dc=local");
                Environment.SetEnvironmentVariable("EXCHANGE_STORE", ProgramRunner.NewFolder());
                FillMailbox("ann@contoso.local", "Dora Fox", "Review");
                FillMailbox("bob@contoso.local", "Eve Hart", "Budget");
                SyncManagerConsoleTests.ForgetServer();
                Process service = Backend.Tests.SyncManager.SyncManagerServiceTests.StartService();
                try
                {
                    ApplicationState appState = ApplicationState.getInstance();
                    RegistrationComponent registration = appState.componentContext.registrationComponent;
                    var window = new NullMainWindow { AppState = appState };
                    ConfigurationData configData = window.ConfigData;

                    // Welcome pane: the version check, the client's start past the service's (Mono lists no services), the registration check.
                    var checks = new WelcomePageChecks(window, new WelcomeViewModel());
                    Assert.True(((CheckForUpdatesTaskResult) Call(checks, "CheckForUpdates")).ThisIsTheLatestVersion);
                    Assert.True(appState.SyncManagerClient.Initialize());
                    configData.InitializeSyncTaskDefinitions();
                    Assert.False((bool) Call(checks, "ValidateRegistration"));

                    // Credentials and sign-in panes: the organisation's SyncManager is on another server.
                    var login = new DatacenterLogin(registration, configData);
                    Assert.Equal(RegistrationValidationResult.BadCredentials, login.ProbeLogin("admin@example", "wrong").Result.ValidationResult);
                    ProbeLoginTaskResponse signedIn = login.ProbeLogin("admin@example", "secret").Result;
                    Assert.Equal(RegistrationValidationResult.AnotherMachineIsRegistered, signedIn.ValidationResult);
                    Assert.Equal("EX2", signedIn.OtherServerWhereSyncManagerIsRegistered);

                    // Re-registration pane: this server becomes the primary; its new key passes the registration check and it stays primary.
                    Assert.True(registration.RegisterSyncManager(true, registration.LocalRegistration.OrgName));
                    Assert.True((bool) Call(checks, "ValidateRegistration"));
                    Assert.Equal(1, ApplicationState.LoadDistributedSync().isPrimary);
                    Assert.Equal(RegistrationValidationResult.OK, login.ProbeLogin("admin@example", "secret").Result.ValidationResult);

                    // Ports and protocols pane: opened before any domain is entered, then OK with the LDAP port and domain; the
                    // accounts pane's Synchronize takes the domain controller.
                    Assert.Equal("", PortsAndProtocolsViewModel.SplitDomainsToMultiline(configData.DirectoryProvider.Domains));
                    configData.DirectoryProvider.Port = ad.Port;
                    configData.DirectoryProvider.Domains = PortsAndProtocolsViewModel.ParseDomains("contoso.local\n");
                    configData.DirectoryProvider.DomainController = "127.0.0.1";
                    // The tasks' spool folders of this run (by default in CommonApplicationData).
                    foreach (SyncTask task in new[] { configData.DirectorySync, configData.ContactsSync, configData.CalendarSync })
                    {
                        task.Task.Parameters.FileLocation = ProgramRunner.NewFolder();
                    }

                    // Sync progress pane: the providers and the default tasks are saved and EWS is validated, then the tasks run. A message
                    // box that the setup shows (a provider's editor, a refused configuration) is closed and its caption kept.
                    var shown = new List<string>();
                    var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    timer.Tick += delegate
                    {
                        foreach (Form box in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                        {
                            shown.Add(box.Text);
                            box.Close();
                        }
                    };
                    timer.Start();
                    SyncTasksSetupResult setup = new SyncTasksSetup(configData).Setup();
                    timer.Stop();
                    Assert.Empty(shown);
                    Assert.True(setup.Result);
                    ITaskCollection tasks = appState.SyncManagerClient.TaskManager.Tasks;
                    Assert.Equal(new[] { "E2K.Directory", "E2K.Mailbox", "E2K.Mailbox" },
                        new[] { appState.DirectoryTaskId, appState.ContactsTaskId, appState.CalendarTaskId }.Select(id => tasks[id].ProviderID));
                    Assert.IsType<EWSProviderConfig>(appState.SyncManagerClient.ProviderManager.LoadProviderConfig("E2K.Mailbox"));
                    var progress = new SyncProgressViewModel();
                    var jobs = new SyncJobs(progress, window);
                    typeof(SyncJobs).GetMethod("ExecuteSyncTasks", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(jobs, new object[] { progress });
                    Assert.All(new[] { configData.DirectorySync, configData.ContactsSync, configData.CalendarSync }, t => Assert.Equal(SyncTaskResult.Success, t.Result));
                    // The Datacenter holds both users' contacts and calendar entries.
                    string zip = Directory.GetFiles(Path.Combine(datacenter.DataFolder, "uploads"), "contacts.zip", SearchOption.AllDirectories).Single();
                    using (var archive = System.IO.Compression.ZipFile.OpenRead(zip))
                    {
                        string spool = string.Concat(archive.Entries.Select(e => new StreamReader(e.Open()).ReadToEnd()));
                        Assert.Contains("dora@fabrikam.com", spool);
                        Assert.Contains("eve@fabrikam.com", spool);
                    }
                    XElement calendar = XDocument.Load(Path.Combine(datacenter.DataFolder, "calendar.xml")).Root;
                    Assert.Equal(new[] { "ann@contoso.local:Review", "bob@contoso.local:Budget" }, calendar.Elements("Calendar")
                        .Select(c => (string) c.Attribute("email") + ":" + c.Element("Entry").Element("eventTitle").Value).OrderBy(t => t));

                    // The welcome pane once this version is no longer supported: its notice dismissed, the wizard ends.
                    File.WriteAllText(Path.Combine(datacenter.DataFolder, "accounts.xml"), accounts.Replace(TELLERA.Components.VersionStamp.thisVersion, "99.0"));
                    object outdated = ((CheckForUpdatesTaskResult) Call(checks, "CheckForUpdates")).Detail;
                    timer.Start();
                    Assert.False((bool) checks.GetType().GetMethod("UserAcceptsThisVersion", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(checks, new[] { outdated }));
                    timer.Stop();
                    Assert.Single(shown);
                    appState.SyncManagerClient.Dispose();
                }
                finally
                {
                    Process.Start("kill", service.Id.ToString()).WaitForExit();
                    service.WaitForExit(10000);
                    SyncManagerConsoleTests.ForgetServer();
                }
            }
        }
    }
}
