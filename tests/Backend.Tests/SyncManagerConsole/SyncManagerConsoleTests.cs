using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using TELLERA.SyncManager.Console;
using TELLERA.SyncManager.Console.Common;
using TELLERA.SyncManager.Console.Main;
using TELLERA.SyncManager.Core;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests.SyncManagerConsole
{
    /// <summary>
    /// The console's main form against the Syncmgrsvc service under mono-service: its BlackBerry row shows the task's
    /// status read over Remoting, and its "Sync now" runs the task on the service and shows the run's end state: refused for a version
    /// out of date, then, for the current version, the directory row's run Completed.
    /// </summary>
    public class SyncManagerConsoleTests
    {
        private const string ServerKey = @"Software\TELLERA\TELLERA\Sync Manager\Server";

        internal static void ForgetServer()
        {
            try
            {
                Registry.LocalMachine.DeleteSubKeyTree(ServerKey, false);
            }
            catch (DirectoryNotFoundException)
            {
                // Mono: the service removed the key's folder on stop, while this process still holds the key it read; the folder is made
                // again so that the key can be dropped.
                Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), "LocalMachine", "software", "tellera", "tellera", "sync manager", "server"));
                Registry.LocalMachine.DeleteSubKeyTree(ServerKey, false);
            }
        }

        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Sync now opens the run dialog, which follows the task until it ends; it is closed once it shows the end state, which is returned.
        /// A dialog that can no longer read the task's status, or that still runs after three minutes, is closed too: its status text is returned.
        /// </summary>
        private static string SyncNow(SyncActionControl row)
        {
            string shown = null;
            DateTime deadline = DateTime.Now.AddMinutes(3);
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += delegate
            {
                var dialog = Application.OpenForms.OfType<ManualRunDialog>().FirstOrDefault();
                if (dialog != null && Field<bool>(dialog, "m_canClose"))
                {
                    shown = Field<Label>(dialog, "label_State").Text;
                    dialog.Close();
                }
                else if (dialog != null && (!Field<Button>(dialog, "button_Stop").Enabled || DateTime.Now > deadline))
                {
                    shown = Field<Label>(dialog, "label_StatusText").Text;
                    dialog.Close();
                }
            };
            timer.Start();
            Field<Button>(row, "btn_syncNow").PerformClick();
            timer.Stop();
            return shown;
        }

        /// <summary>A process makes the console's ApplicationState once: each run gets an application domain of its own.</summary>
        internal static void InDomainOfItsOwn(CrossAppDomainDelegate run)
        {
            XDisplay.Ensure();
            AppDomain domain = AppDomain.CreateDomain("console", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(run);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void ShowsTheTaskStatusRowAndRunsASyncNowOnTheService()
        {
            InDomainOfItsOwn(RunConsole);
        }

        private static void RunConsole()
        {
            // The Datacenter's accounts name no current or supported version: the service refuses every run.
            const string customer = "<Customer id='1' name='Example'><Key value='SYNC-KEY' /><Capability name='RimSupport' value='true' /></Customer>";
            using (var datacenter = new DatacenterStandIn("<Datacenter>" + customer + "</Datacenter>"))
            using (var ad = new Backend.Tests.Exchange.ActiveDirectoryStandIn("dc=contoso,dc=local", Backend.Tests.SyncManager.DirectorySyncTests.Directory))
            {
                // The shared Datacenter clients are made again (in Configure), and the service's address of an earlier run is dropped:
                // Mono keeps a registry key it has read.
                Backend.Tests.SyncManager.DirectorySyncTests.Configure(ad.Port);
                ForgetServer();
                ConfigManager config = ConfigManager.Instance;
                string directoryId = ApplicationState.getInstance().DirectoryTaskId;
                config.SaveObject("SYNC_TASKS_COMPONENT", directoryId, new TaskDesc { Name = "Directory", ProviderID = "E2K.Directory",
                    ImplTypeName = typeof(DirectorySyncTask).FullName, ParamsTypeName = typeof(DirectoryTaskParameters).FullName, Schedule = new ScheduleData() }, typeof(TaskDesc));
                config.SaveObject("SYNC_TASKS_COMPONENT", directoryId + @"\Parameters", new DirectoryTaskParameters { FileLocation = ProgramRunner.NewFolder() }, typeof(DirectoryTaskParameters));
                string taskId = ApplicationState.getInstance().RimTaskId;
                config.SaveObject("SYNC_TASKS_COMPONENT", taskId, new TaskDesc { Name = "RIM", ProviderID = "BES.Rim",
                    ImplTypeName = typeof(RimSyncTask).FullName, ParamsTypeName = typeof(RimTaskParameters).FullName, Schedule = new ScheduleData() }, typeof(TaskDesc));
                config.SaveObject("SYNC_TASKS_COMPONENT", taskId + @"\Parameters", new RimTaskParameters(), typeof(RimTaskParameters));
                Process service = Backend.Tests.SyncManager.SyncManagerServiceTests.StartService();
                try
                {
                    // The welcome screen (WPF, not run here) connects the client and loads the customer's capabilities before the main form opens.
                    Assert.True(ApplicationState.getInstance().SyncManagerClient.Initialize());
                    Assert.True(ApplicationState.getInstance().componentContext.registrationComponent.LoadCustomerCapabilitiesByRegistrationKey());
                    using (var form = new MainForm())
                    {
                        form.Show();
                        var row = Field<SyncActionControl>(form, "syncActionControl_Rim");
                        Assert.Equal(TaskStatusMap.GetName(TaskState.NotRun), Field<Label>(row, "lbl_statusText").Text);

                        Assert.Equal("Failed", SyncNow(row));
                        Assert.Equal("This version of SyncManager is no longer supported by TELLERA", Field<Label>(row, "lbl_statusText").Text);

                        // This version is the current one: the directory row's Sync now runs the directory sync (E2K.Directory) to its end.
                        File.WriteAllText(Path.Combine(datacenter.DataFolder, "accounts.xml"),
                            "<Datacenter><Version current='" + TELLERA.Components.VersionStamp.thisVersion + "' />" + customer + "</Datacenter>");
                        var directoryRow = Field<SyncActionControl>(form, "syncActionControl_Directory");
                        Assert.Equal("Completed", SyncNow(directoryRow));
                        Assert.StartsWith("Processed users directory.zip", Field<Label>(directoryRow, "lbl_statusText").Text);
                    }
                    ApplicationState.getInstance().SyncManagerClient.Dispose();
                }
                finally
                {
                    Process.Start("kill", service.Id.ToString()).WaitForExit();
                    service.WaitForExit(10000);
                    ForgetServer();
                }
            }
        }
    }
}
