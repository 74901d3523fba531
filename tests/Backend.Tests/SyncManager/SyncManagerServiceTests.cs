using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using TELLERA.SyncManager.Core;
using TELLERA.SyncManager.Core.Client;
using Xunit;

namespace Backend.Tests.SyncManager
{
    /// <summary>
    /// The Syncmgrsvc service under mono-service: it serves its task manager over .NET Remoting (found through
    /// the registry by SyncManagerClient, as the console finds it, with its task-status and provider managers), and checks the version with the
    /// Datacenter before it runs a task on demand: a refused version fails the run, a current one runs the directory sync (E2K.Directory).
    /// </summary>
    public class SyncManagerServiceTests
    {
        /// <summary>Starts Syncmgrsvc under mono-service once the saved settings are on disk, and waits for the address of its channel.</summary>
        internal static Process StartService()
        {
            // Mono writes changed registry keys to disk about 3 s after the change; the service reads them from there.
            Thread.Sleep(3500);
            string lockFile = Path.Combine(ProgramRunner.NewFolder(), "syncmgrsvc.lock");
            Process service = Process.Start(new ProcessStartInfo("mono-service",
                "--no-daemon -l:\"" + lockFile + "\" \"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SyncManagerService.exe") + "\"") { UseShellExecute = false });
            // The service keeps its channel's address as SYNC_SERVER_COMPONENT; this process reads that key
            // once it is on disk (Mono keeps a key it has read and does not see later changes).
            string server = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), "LocalMachine", "software", "tellera", "tellera", "sync manager", "server", "values.xml");
            for (int i = 0; i < 150 && !File.Exists(server); i++)
            {
                Thread.Sleep(200);
            }
            return service;
        }

        [Fact]
        public void ServesTheTasksOverRemotingAndRunsATaskOnDemandOnlyForASupportedVersion()
        {
            // The Datacenter's accounts name no current or supported version: every version is out of date.
            const string customer = "<Customer id='1' name='Example'><Key value='SYNC-KEY' /></Customer>";
            using (var datacenter = new DatacenterStandIn("<Datacenter>" + customer + "</Datacenter>"))
            using (var ad = new Backend.Tests.Exchange.ActiveDirectoryStandIn("dc=contoso,dc=local", DirectorySyncTests.Directory))
            {
                DirectorySyncTests.Configure(ad.Port);
                ConfigManager config = ConfigManager.Instance;
                config.SaveObject("SYNC_TASKS_COMPONENT", "directory", new TaskDesc { Name = "Directory", ProviderID = "E2K.Directory",
                    ImplTypeName = typeof(DirectorySyncTask).FullName, ParamsTypeName = typeof(DirectoryTaskParameters).FullName, Schedule = new ScheduleData() }, typeof(TaskDesc));
                config.SaveObject("SYNC_TASKS_COMPONENT", @"directory\Parameters", new DirectoryTaskParameters { FileLocation = ProgramRunner.NewFolder() }, typeof(DirectoryTaskParameters));
                config.SaveObject("SYNC_TASKS_COMPONENT", "rim", new TaskDesc { Name = "RIM", ProviderID = "BES.Rim",
                    ImplTypeName = typeof(RimSyncTask).FullName, ParamsTypeName = typeof(RimTaskParameters).FullName, Schedule = new ScheduleData() }, typeof(TaskDesc));
                config.SaveObject("SYNC_TASKS_COMPONENT", @"rim\Parameters", new RimTaskParameters(), typeof(RimTaskParameters));
                Process service = StartService();
                try
                {
                    var client = new SyncManagerClient();
                    Assert.True(client.Initialize());
                    Assert.Equal("RIM", client.TaskManager.Tasks["rim"].Name);
                    // A second client in the same process (the directory settings editor's, beside the console's) connects too.
                    using (var second = new SyncManagerClient())
                    {
                        Assert.True(second.Initialize());
                        Assert.Equal("RIM", second.TaskManager.Tasks["rim"].Name);
                    }

                    client.TaskManager.ExecuteTask("rim", RunType.MANUAL);
                    TaskStatus status = client.TaskManager.GetTaskStatus("rim");
                    for (int i = 0; i < 100 && status.IsRunning(); i++)
                    {
                        Thread.Sleep(200);
                        status = client.TaskManager.GetTaskStatus("rim");
                    }
                    Assert.Equal(TaskState.Failed, status.State);
                    Assert.Equal("This version of SyncManager is no longer supported by TELLERA", status.Text);
                    Assert.Equal(TaskState.Failed, client.TaskStatusManager.GetTaskStatusState("rim"));
                    Assert.Equal("BlackBerry Enterprise Server", client.ProviderManager.GetProviderDesc("BES.Rim").Name);

                    // This version is the current one: the directory sync runs and the Datacenter keeps what it sent.
                    File.WriteAllText(Path.Combine(datacenter.DataFolder, "accounts.xml"),
                        "<Datacenter><Version current='" + TELLERA.Components.VersionStamp.thisVersion + "' />" + customer + "</Datacenter>");
                    client.TaskManager.ExecuteTask("directory", RunType.MANUAL);
                    status = client.TaskManager.GetTaskStatus("directory");
                    for (int i = 0; i < 300 && status.IsRunning(); i++)
                    {
                        Thread.Sleep(200);
                        status = client.TaskManager.GetTaskStatus("directory");
                    }
                    Assert.Equal(TaskState.Completed, status.State);
                    Assert.True(File.Exists(Path.Combine(datacenter.DataFolder, "topology.xml")));
                    client.Dispose();
                }
                finally
                {
                    Process.Start("kill", service.Id.ToString()).WaitForExit();
                    service.WaitForExit(10000);
                }
            }
        }
    }
}
