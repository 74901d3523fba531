using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Datacenter;
using TELLERA.SyncManager.Core;
using Xunit;

namespace Backend.Tests.SyncManager
{
    /// <summary>
    /// The directory sync task run by SyncTaskExecHost over a directory provider that the ProviderManager
    /// loads from a Providers/*.xml: the users are spooled as XML, zipped and uploaded to the Datacenter,
    /// which reports the sync done; the Datacenter's request for the logs is answered after the run.
    /// </summary>
    public class DirectorySyncTests
    {
        [Fact]
        public void UploadsTheDirectoryAndCompletesWhenTheDatacenterHasProcessedIt()
        {
            using (var datacenter = new DatacenterStandIn("<Datacenter><Customer id='1' name='Example' sendLogs='true'><Key value='SYNC-KEY' /></Customer></Datacenter>"))
            {
                typeof(ServicesManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                typeof(ServicesConfiguration).GetField("webservicesUrl", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ServicesConfiguration.Default, null);
                ConfigManager config = ConfigManager.Instance;
                config.SetValue("SYNC_REGISTRATION_COMPONENT", "Registration Key", "SYNC-KEY");
                config.SetValue("SYNC_REGISTRATION_COMPONENT", "Org Name", "Example");
                string providers = ProgramRunner.NewFolder();
                File.WriteAllText(Path.Combine(providers, "Test.xml"),
                    "<providers><definitions><provider><desc sync='directory' system='Test' class='Directory' name='Test Directory' provider='Test.Directory'/>" +
                    "<impl type='" + typeof(UserListProvider).AssemblyQualifiedName + "' config='TELLERA.Components.Synchronization.ProviderConfig, TELLERA'/></provider></definitions></providers>");
                config.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", providers);
                var providerManager = new ProviderManager();
                providerManager.SaveProviderConfig("Test.Directory", providerManager.CreateProviderConfig("Test.Directory"));
                config.SaveObject("SYNC_TASKS_COMPONENT", "directory", new TaskDesc { Name = "Directory", ProviderID = "Test.Directory",
                    ImplTypeName = typeof(DirectorySyncTask).FullName, ParamsTypeName = typeof(DirectoryTaskParameters).FullName, Schedule = new ScheduleData() }, typeof(TaskDesc));
                config.SaveObject("SYNC_TASKS_COMPONENT", @"directory\Parameters", new DirectoryTaskParameters { FileLocation = ProgramRunner.NewFolder() }, typeof(DirectoryTaskParameters));

                // The service's log4net configuration (LOGGING_COMPONENT SyncManagerService): the file that is sent when asked.
                string logs = ProgramRunner.NewFolder();
                File.WriteAllText(Path.Combine(logs, "log4net.config"), "<log4net><appender name='file' type='log4net.Appender.FileAppender'><file value='" +
                    Path.Combine(logs, "syncmanager.log") + "' /><layout type='log4net.Layout.SimpleLayout' /></appender><root><level value='INFO' /><appender-ref ref='file' /></root></log4net>");
                config.SetValue("LOGGING_COMPONENT", "SyncManagerService", Path.Combine(logs, "log4net.config"));

                ProgramRunner.RunMain("SyncTaskExecHost", "directory", "MANUAL");
                log4net.LogManager.ResetConfiguration();

                var status = config.LoadObject<TaskStatus>("SYNC_TASKS_COMPONENT", @"directory\Status", typeof(TaskStatus));
                Assert.Equal(TaskState.Completed, status.State);
                Assert.StartsWith("Processed users directory.zip", status.Text);
                string logZip = Directory.GetFiles(Path.Combine(datacenter.DataFolder, "uploads", "SYNC-KEY"), "logfiles.zip", SearchOption.AllDirectories).Single();
                using (ZipArchive archive = ZipFile.OpenRead(logZip))
                {
                    Assert.Contains("Loaded task directory", new StreamReader(archive.Entries.Single().Open()).ReadToEnd());
                }
                string zip = Directory.GetFiles(Path.Combine(datacenter.DataFolder, "uploads", "SYNC-KEY"), "directory.zip", SearchOption.AllDirectories).Single();
                using (ZipArchive archive = ZipFile.OpenRead(zip))
                {
                    string spool = new StreamReader(archive.Entries.Single().Open()).ReadToEnd();
                    Assert.Contains("ann@example.com", spool);
                    Assert.DoesNotContain("carl@example.com", spool);
                }
            }
        }
    }

    /// <summary>A directory of two users, one of them outside the local organisation; no topology and no lists.</summary>
    public class UserListProvider : IDirectorySyncProvider
    {
        public ProviderDesc Desc { get; private set; }
        public void Initialize(IProviderManager pm, ProviderDesc desc, ProviderConfig config) { Desc = desc; }
        public string ValidateConfiguration(ProviderConfig config) { return null; }
        public void Dispose() { }
        public TopologyData GetTopology() { return new TopologyData(); }
        public TELLERA.Datacenter.Legacy.DirectoryService.AttributeData[] GetUserAttributes() { return new TELLERA.Datacenter.Legacy.DirectoryService.AttributeData[0]; }

        public IUserEnumerable GetUserAccountEnumerable(string[] attributes)
        {
            return new Users(User("Ann", "ann@example.com", true), User("Carl", "carl@example.com", false));
        }

        private static UserAccount User(string name, string address, bool local)
        {
            var user = new UserAccount { DisplayName = name, DistinguishedName = "CN=" + name + ",DC=example", SystemID = name, UserName = name, InLocalOrganization = local };
            user.EmailAddresses.Add(address);
            return user;
        }

        private class Users : ArrayList, IUserEnumerable
        {
            public Users(params UserAccount[] users) : base(users) { }
            public void Dispose() { }
        }

        public IUserEnumerable GetUserAccountsByServer(Server server, string[] attributes) { throw new NotSupportedException(); }
        public IDListEnumerable GetDistributionLists(TopologyData topologyData) { throw new NotSupportedException(); }
        public ICustomAccountEnumerable GetCustomAccounts(bool office365Enabled) { throw new NotSupportedException(); }
        public string GetEmailAddress(string primaryKey) { throw new NotSupportedException(); }
        public string GetOrgName() { return "Example"; }
        public UserAccount GetUserAccountBySMTPEmailAddress(string smtpEmailAddress) { throw new NotSupportedException(); }
        public TELLERA.Components.Synchronization.Directory.Store GetStore(string mailboxDBName) { throw new NotSupportedException(); }
        public void AddCloudTopology(ref TopologyData td, bool IsOffice365Enabled) { }
        public IUserEnumerable GetOffice365CloudUserAccountEnumerable(string[] attributes, string customLDAPQuery) { throw new NotSupportedException(); }
    }
}
