using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using RedirectorManager;
using TELLERA.Components.Config;
using TELLERA.Components.Install;
using Xunit;

namespace Backend.Tests.RedirectorManagerPart
{
    public class RedirectorManagerTests
    {
        [Fact]
        public void OptionsAreKeptForTheNextStart()
        {
            ConfigManager.Instance.SetValue(ConfigManager.REDIRECTOR_MANAGER_COMPONENT, "ShowResults", 0);
            Assert.False(ApplicationOptions.GetResultsFromRegistry());

            using (ApplicationOptions options = new ApplicationOptions())
            {
                options.Show();
                options.Controls.OfType<CheckBox>().First(c => c.Text.StartsWith("Show the results")).Checked = true;
                options.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            }

            Assert.True(ApplicationOptions.CheckRegistry());
            Assert.True(ApplicationOptions.GetResultsFromRegistry());
        }

        [Fact]
        public void AnOutOfDateVersionWhoseNoticeIsClosedStopsTheManager()
        {
            // In a domain of its own: the manager's shared context keeps the Datacenter it is first made with.
            Backend.Tests.SyncManagerConsole.SyncManagerConsoleTests.InDomainOfItsOwn(StartOutOfDate);
        }

        private static void StartOutOfDate()
        {
            // The machine is registered: the manager's shared context reads it when it is first made.
            ConfigManager.Instance.SetValue("SYNC_REGISTRATION_COMPONENT", "Registration Key", "SYNC-KEY");
            ConfigManager.Instance.SetValue("SYNC_REGISTRATION_COMPONENT", "Org Name", "Example");
            // The Datacenter's accounts name no current or supported version: this one is out of date.
            using (new DatacenterStandIn("<Datacenter />"))
            using (Timer closer = new Timer { Interval = 200 })
            using (Form manager = new RedirectorManager.RedirectorManager())
            {
                closer.Tick += delegate
                {
                    foreach (Form other in Application.OpenForms.Cast<Form>().Where(f => f != manager).ToList())
                        other.Close();
                };
                closer.Start();
                manager.Show();
                // A plain exception: Xunit's do not cross application domains.
                if (!manager.IsDisposed) throw new System.Exception("The manager goes on past the out-of-date notice.");
            }
        }

        [Fact]
        public void SinkLoggingIsSwitchedOnAndOff()
        {
            string installDir = ProgramRunner.NewFolder();
            using (RegistryKey sinkKey = Registry.LocalMachine.CreateSubKey(SinkSetup.SinkRegistryBase))
            {
                sinkKey.SetValue("installDir", installDir);
            }
            using (GenericProgress progress = new GenericProgress())
            {
                SinkSetup.SetSinkDebugging("EX1", "localhost", progress);
                Assert.Equal(Path.Combine(installDir, "RedirectorSink.log"), LogFile());

                SinkSetup.UnsetSinkDebugging("EX1", "localhost", progress);
                Assert.Equal("", LogFile());
                Assert.Equal(new[] { "Turning Redirector Sink logging on for EX1", "Done", "Turning Redirector Sink logging off for EX1", "Done" },
                    progress.LogList.Cast<string>());
            }
        }

        private static string LogFile()
        {
            using (RegistryKey logKey = Registry.LocalMachine.OpenSubKey(SinkSetup.LogRegistryBase))
            {
                return (string) logKey.GetValue("LogFile");
            }
        }
    }
}
