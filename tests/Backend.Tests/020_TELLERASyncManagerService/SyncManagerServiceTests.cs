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
    /// Datacenter before it runs a task on demand.
    /// </summary>
    public class SyncManagerServiceTests
    {
        [Fact]
        public void ServesTheTasksOverRemotingAndRefusesARunOfAnUnsupportedVersion()
        {
            // The Datacenter's accounts name no current or supported version: every version is out of date.
            using (var datacenter = new DatacenterStandIn("<Datacenter><Customer id='1' name='Example'><Key value='SYNC-KEY' /></Customer></Datacenter>"))
            {
                ConfigManager config = ConfigManager.Instance;
                config.SetValue("SYNC_REGISTRATION_COMPONENT", "Registration Key", "SYNC-KEY");
                config.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers"));
                config.SaveObject("SYNC_TASKS_COMPONENT", "rim", new TaskDesc { Name = "RIM", ProviderID = "BES.Rim",
                    ImplTypeName = typeof(RimSyncTask).FullName, ParamsTypeName = typeof(RimTaskParameters).FullName, Schedule = new ScheduleData() }, typeof(TaskDesc));
                config.SaveObject("SYNC_TASKS_COMPONENT", @"rim\Parameters", new RimTaskParameters(), typeof(RimTaskParameters));
                // Mono writes changed registry keys to disk about 3 s after the change; the service reads them from there.
                Thread.Sleep(3500);
                string lockFile = Path.Combine(ProgramRunner.NewFolder(), "syncmgrsvc.lock");
                Process service = Process.Start(new ProcessStartInfo("mono-service",
                    "--no-daemon -l:\"" + lockFile + "\" \"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SyncManagerService.exe") + "\"") { UseShellExecute = false });
                try
                {
                    // The service keeps its channel's address as SYNC_SERVER_COMPONENT; this process reads that key
                    // once it is on disk (Mono keeps a key it has read and does not see later changes).
                    string server = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), "LocalMachine", "software", "tellera", "tellera", "sync manager", "server", "values.xml");
                    for (int i = 0; i < 150 && !File.Exists(server); i++)
                    {
                        Thread.Sleep(200);
                    }
                    var client = new SyncManagerClient();
                    Assert.True(client.Initialize());
                    Assert.Equal("RIM", client.TaskManager.Tasks["rim"].Name);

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
