using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TELLERA.Harvester.HarvesterCore;
using TELLERA.Harvester.HarvesterCore.Client;
using TELLERA.Harvester.HarvesterCore.Database;
using TELLERA.Harvester.HarvesterCore.MessageMatch;
using Xunit;

namespace Backend.Tests.HarvesterCore
{
    /// <summary>The Harvester's task plumbing (028's console host, 031's task host) and its local databases.</summary>
    public class HarvesterTests
    {
        [Fact]
        public void CommandRunsTheTaskFileInTheTaskHostAndRecordsItsFailureBesideTheFile()
        {
            using (HarvesterInstall install = new HarvesterInstall())
            {
                // A machine whose mail scan provider is not configured (other tests configure it).
                new TELLERA.Components.Synchronization.ProviderManager().DeleteProviderConfig("E2K.MailScan");
                Assert.Contains("Task completed with status Failed", install.Run("HarvesterCommand", "task1.taskdesc.xml -r"));

                string status = File.ReadAllText(Path.Combine(install.Folder, "task1.taskstatus.xml"));
                Assert.Contains("<Completion>Failed</Completion>", status);
                Assert.Contains("<IsScheduled>False</IsScheduled>", File.ReadAllText(install.TaskFile));
            }
        }

        [Fact]
        public void CommandServesTheConsoleItsTasksUntilEnter()
        {
            using (HarvesterInstall install = new HarvesterInstall())
            using (Process server = install.Start("HarvesterCommand", ""))
            {
                Assert.Equal("Loaded saved tasks into Harvester. Press Enter to quit.", server.StandardOutput.ReadLine());
                // In a domain of its own, as this process's registry may keep an earlier server's address.
                AppDomain domain = AppDomain.CreateDomain("console client", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    domain.DoCallBack(SaveActivateAndDeleteATask);
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
                server.StandardInput.WriteLine();
                Assert.True(server.WaitForExit(30000));
            }
        }

        private static void SaveActivateAndDeleteATask()
        {
            using (HarvesterClient client = new HarvesterClient())
            {
                Assert.True(client.Initialize());
                // A second client of the same process, as the vault box monitor's two task monitors may be.
                using (HarvesterClient other = new HarvesterClient())
                    Assert.True(other.Initialize());
                string id = Guid.NewGuid().ToString("N");
                TaskDesc desc = new TaskDesc(id, TaskCategory.Import, "Import", new Schedule(), "TELLERA.Harvester.HarvesterCore.ImportTask, TELLERA.Harvester.HarvesterCore",
                    "TELLERA.Harvester.HarvesterCore.ImportTaskParameters, TELLERA.Harvester.HarvesterCore") { Parameters = new ImportTaskParameters() };
                Assert.True(client.TaskManager.SaveTask(desc));
                string file = Path.Combine(ApplicationData.GetInstance().SettingsPath, id + ".taskdesc.xml");
                Assert.True(File.Exists(file));

                Assert.True(client.TaskManager.Activate(id));
                Assert.Equal(id, client.TaskManager.GetActiveTask(TaskCategory.Import));
                Assert.True(client.TaskManager.Deactivate(id));
                Assert.True(client.TaskManager.DeleteTask(id));
                Assert.False(File.Exists(file));
            }
        }

        [Fact]
        public void TaskHostRunsATaskFileDirectlyAndFailsWithoutItsProvider()
        {
            using (HarvesterInstall install = new HarvesterInstall())
            {
                string output = install.Run("HarvesterTaskHost", "@task1.taskdesc.xml");
                Assert.Contains("Could not retrieve Mail Scan Provider for the task", output);
                Assert.Contains("Task finished: Failed", output);
            }
        }

        [Fact]
        public void ManualRetentionAsksTheDatacenterForItsPoliciesAndWaitsWhileThereAreNone()
        {
            const string customer = "<Customer id='1' name='Example'><ManualClassification userID='7' systemID='ann@contoso.local'>" +
                "<Policy tag='3' version='1' folder='Inbox\\Keep' retainDays='365' createFolder='true' /></ManualClassification></Customer>";
            using (HarvesterInstall install = new HarvesterInstall("ManualRetentionTask", "ManualRetention", customer))
            {
                string output = install.Run("HarvesterTaskHost", "@task1.taskdesc.xml");
                Assert.Contains("Could not retrieve Mail Scan Provider for the task", output);
                Assert.Contains("Task finished: Failed", output);
            }
            using (HarvesterInstall install = new HarvesterInstall("ManualRetentionTask", "ManualRetention", "<Customer id='1' name='Example' />"))
            {
                string output = install.Run("HarvesterTaskHost", "@task1.taskdesc.xml");
                Assert.Contains("Data center reported no manual policies", output);
                Assert.Contains("Task finished: Pending", output);
            }
        }

        [Fact]
        public void MessageCacheReportsTheLatestCachedStatusAndNotFoundForTheOthers()
        {
            using (new HarvesterInstall())
            {
                // In a domain of its own, as the Datacenter client it connects is kept for the process.
                AppDomain domain = AppDomain.CreateDomain("message cache", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    domain.DoCallBack(FindStatusOfACachedAndAnUncachedMessage);
                    Assert.Equal("Found,NotFound", domain.GetData("statuses"));
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
            }
        }

        private static void FindStatusOfACachedAndAnUncachedMessage()
        {
            string known = Guid.NewGuid().ToString("N");
            using (MessageCacheRecordset cache = new MessageCacheRecordset(MessageCacheDatabaseInstancer.Instance.Database))
            {
                cache.SaveItems(new[] { new MessageCacheData { MessageID = known, ImportStatus = MessageImportStatus.Submitted } });
                // A later answer for the same message replaces the cached one.
                cache.SaveItems(new[] { new MessageCacheData { MessageID = known, ImportStatus = MessageImportStatus.Found } });
            }
            using (MessageFinder finder = new MessageFinder(TELLERA.Components.ComponentContext.newInstance(), "VB-1"))
            {
                AppDomain.CurrentDomain.SetData("statuses", string.Join(",", finder.FindStatusByUniqueIDs(new[] { known, Guid.NewGuid().ToString("N") })));
            }
        }

        [Fact]
        public void MessageCacheTrimKeepsTheNewestRowsUpToItsLimit()
        {
            using (new HarvesterInstall())
            {
                AppDomain domain = AppDomain.CreateDomain("message cache trim", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    domain.DoCallBack(TrimACacheOfThreeToTwo);
                    Assert.Equal("NotFound,Found,Found", domain.GetData("statuses"));
                    Assert.Equal(2, domain.GetData("rows"));
                    Assert.Equal(0, domain.GetData("saved"));
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
            }
        }

        private static void TrimACacheOfThreeToTwo()
        {
            string[] ids = { Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N") };
            MessageCacheDatabase database = MessageCacheDatabaseInstancer.Instance.Database;
            MessageCacheData oldest;
            using (MessageCacheRecordset cache = new MessageCacheRecordset(database))
            {
                foreach (string id in ids)
                {
                    cache.SaveItems(new[] { new MessageCacheData { MessageID = id, ImportStatus = MessageImportStatus.Found } });
                    System.Threading.Thread.Sleep(20);
                }
                oldest = cache.GetMessageCacheItems(new[] { ids[0] }).Single();
            }
            // The limit of HARVESTER_DATABASE_COMPONENT, which each task's run trims the cache to first, where an install allows it.
            TELLERA.Components.Config.ConfigManager.Instance.SetValue("HARVESTER_CONFIG_DEBUG_COMPONENT", "DisableCacheClearance", false);
            TELLERA.Components.Config.ConfigManager.Instance.SetValue("HARVESTER_DATABASE_COMPONENT", "MsgCountLimit", 2);
            try
            {
                MessageFinder.TrimLocalDB();
            }
            finally
            {
                TELLERA.Components.Config.ConfigManager.Instance.SetValue("HARVESTER_DATABASE_COMPONENT", "MsgCountLimit", -1);
            }
            // An update of the row the trim removed fails at commit: nothing is saved.
            using (MessageCacheRecordset cache = new MessageCacheRecordset(database))
                AppDomain.CurrentDomain.SetData("saved", cache.SaveItems(new[] { oldest }));
            using (MessageFinder finder = new MessageFinder(TELLERA.Components.ComponentContext.newInstance(), "VB-1"))
            using (NHibernate.ISession session = database.OpenSession())
            {
                AppDomain.CurrentDomain.SetData("statuses", string.Join(",", finder.FindStatusByUniqueIDs(ids)));
                AppDomain.CurrentDomain.SetData("rows", Convert.ToInt32(session.CreateSQLQuery("SELECT COUNT(*) FROM MessageCache").UniqueResult()));
            }
        }

        [Fact]
        public void StatisticsAreKeptPerTaskAndUser()
        {
            string task = Guid.NewGuid().ToString("N");
            StatsDAO<ImportStats> stats = StatTracker.GetStatsDAO<ImportStats>(task);
            stats.SaveStats(new ImportStats { Name = "ann", MessagesImported = 3 });
            stats.SaveStats(new ImportStats { Name = "bob", MessagesImported = 5 });
            StatTracker.GetStatsDAO<ImportStats>(Guid.NewGuid().ToString("N")).SaveStats(new ImportStats { Name = "ann", MessagesImported = 7 });

            Assert.Equal(3, stats.GetUserStats("ann").MessagesImported);
            Assert.Equal(new[] { "ann", "bob" }, stats.GetTaskStats().Select(s => s.Name).OrderBy(n => n));
            Assert.Equal(2, stats.ClearTaskStats());
            Assert.Empty(stats.GetTaskStats());
        }
    }
}
