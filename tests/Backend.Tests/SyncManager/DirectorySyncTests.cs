using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory.Exchange;
using Backend.Tests.Exchange;
using TELLERA.SyncManager.Core;
using Xunit;

namespace Backend.Tests.SyncManager
{
    /// <summary>
    /// The directory sync task run by SyncTaskExecHost over the Exchange directory provider (E2K.Directory, Active Directory
    /// in slapd): the topology is sent, the users and the group are spooled as XML, zipped and uploaded to the Datacenter,
    /// which reports the sync done; the Datacenter's request for the logs is answered after the run.
    /// </summary>
    public class DirectorySyncTests
    {
        /// <summary>The directory of the provider's test with both users enabled: Ann, Bob, the contact Carl, the group Sales and a routing group.</summary>
        internal static readonly string Directory = Backend.Tests.Exchange.E2KDirectoryProviderTests.Directory.Replace("userAccountControl: 514", "userAccountControl: 512");

        /// <summary>Registers this machine with the Datacenter and configures E2K.Directory for slapd, as the console's setup does.</summary>
        internal static void Configure(int ldapPort)
        {
            ConfigManager config = ConfigManager.Instance;
            config.SetValue("SYNC_REGISTRATION_COMPONENT", "Registration Key", "SYNC-KEY");
            config.SetValue("SYNC_REGISTRATION_COMPONENT", "Org Name", "Contoso");
            config.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers"));
            var providerManager = new ProviderManager();
            var directory = (E2KDirectoryProviderConfig) providerManager.CreateProviderConfig("E2K.Directory");
            directory.Server = "127.0.0.1";
            directory.Port = ldapPort;
            directory.TreeString = "contoso.local";
            Assert.True(providerManager.SaveProviderConfig("E2K.Directory", directory));
        }

        /// <summary>Run too with the option that keeps the spooled files after the upload (AlwaysUseFiles).</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UploadsTheTopologyUsersAndGroupOfActiveDirectoryAndCompletesWhenTheDatacenterHasProcessedThem(bool alwaysUseFiles)
        {
            using (var datacenter = new DatacenterStandIn("<Datacenter><Customer id='1' name='Example' sendLogs='true'><Key value='SYNC-KEY' /></Customer></Datacenter>"))
            using (var ad = new ActiveDirectoryStandIn("dc=contoso,dc=local", Directory))
            {
                Configure(ad.Port);
                ConfigManager config = ConfigManager.Instance;
                config.SaveObject("SYNC_TASKS_COMPONENT", "directory", new TaskDesc { Name = "Directory", ProviderID = "E2K.Directory",
                    ImplTypeName = typeof(DirectorySyncTask).FullName, ParamsTypeName = typeof(DirectoryTaskParameters).FullName, Schedule = new ScheduleData() }, typeof(TaskDesc));
                config.SaveObject("SYNC_TASKS_COMPONENT", @"directory\Parameters", new DirectoryTaskParameters { FileLocation = ProgramRunner.NewFolder(), AlwaysUseFiles = alwaysUseFiles }, typeof(DirectoryTaskParameters));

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
                string logZip = System.IO.Directory.GetFiles(Path.Combine(datacenter.DataFolder, "uploads", "SYNC-KEY"), "logfiles.zip", SearchOption.AllDirectories).Single();
                using (ZipArchive archive = ZipFile.OpenRead(logZip))
                {
                    Assert.Contains("Loaded task directory", new StreamReader(archive.Entries.Single().Open()).ReadToEnd());
                }
                XElement topology = XDocument.Load(Path.Combine(datacenter.DataFolder, "topology.xml")).Root.Element("Topology");
                Assert.Equal("First Routing Group", topology.Element("routingGroups").Elements().Single().Element("displayName").Value);
                // The contact Carl comes as a custom account among the lists.
                Assert.Equal(new[] { "Ann Lee", "Bob Ray", "Carl Berg", "Sales" }, new[] { "directory.zip", "dlist.zip" }.SelectMany(file =>
                {
                    string zip = System.IO.Directory.GetFiles(Path.Combine(datacenter.DataFolder, "uploads", "SYNC-KEY"), file, SearchOption.AllDirectories).Single();
                    using (ZipArchive archive = ZipFile.OpenRead(zip))
                    {
                        return archive.Entries.SelectMany(e => XDocument.Load(e.Open()).Descendants().Where(n => n.Name == "UserAccount" || n.Name == "DistributionListData")
                            .Select(n => (string) n.Attribute("displayName"))).ToList();
                    }
                }).Distinct().OrderBy(n => n));
            }
        }
    }
}
