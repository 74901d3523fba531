using System;
using System.Diagnostics;
using System.Windows.Forms;
using Backend.Tests.HarvesterCore;
using TELLERA.Components;
using TELLERA.Components.Config;
using TELLERA.Harvester.Console;
using TELLERA.Harvester.Console.Main;
using TELLERA.Harvester.HarvesterCore;
using TELLERA.Harvester.HarvesterCore.Client;
using Xunit;

namespace Backend.Tests.HarvesterConsole
{
    /// <summary>The VaultBox Console's start-up against a Harvester server and a customer with stubbing.</summary>
    public sealed class ConsoleStartUp : IDisposable
    {
        public readonly HarvesterInstall Install;
        public readonly Process Server;
        public readonly bool Started;
        private readonly System.Collections.Generic.List<string> m_savedTasks = new System.Collections.Generic.List<string>();

        public ConsoleStartUp()
        {
            XDisplay.Ensure();
            Install = new HarvesterInstall("ImportTask", "Import",
                "<Version current='" + VersionStamp.thisVersion + "' /><Customer id='1' name='Example'><Key value='VB-1' /><Capability name='StubbingEnabled' value='True' /></Customer>");
            Server = Install.Start("HarvesterCommand", "");
            Server.StandardOutput.ReadLine();
            // The saved tasks are the machine's (<CommonApplicationData>/TELLERA TELLERA/Harvester): only those of this run go at the end.
            using (HarvesterClient client = new HarvesterClient())
            {
                client.Initialize();
                ForEachTask(client.TaskManager, desc => m_savedTasks.Add(desc.ID));
            }
            Started = ApplicationInit.Run();
        }

        /// <summary>The server's task manager over the channel the console registered.</summary>
        public static ITaskManager TaskManager()
        {
            ServerObjectConfig config = (ServerObjectConfig)ConfigManager.Instance.LoadObject<ServerObjectConfig>("HARVESTER_SERVER_COMPONENT", typeof(ServerObjectConfig));
            return (ITaskManager)Activator.GetObject(typeof(ITaskManager), config.TaskManagerUri);
        }

        private static void ForEachTask(ITaskManager manager, Action<TaskDesc> action)
        {
            foreach (string category in new[] { TaskCategory.Stubbing, TaskCategory.Archiving })
                foreach (TaskDesc desc in manager.GetTaskDescsByCategory(category))
                    action(desc);
        }

        public void Dispose()
        {
            ITaskManager manager = TaskManager();
            ForEachTask(manager, desc =>
            {
                // A scheduled task is suspended first: the manager deletes no scheduled task.
                if (!m_savedTasks.Contains(desc.ID) && manager.Suspend(desc.ID)) manager.DeleteTask(desc.ID);
            });
            Server.StandardInput.WriteLine();
            Server.WaitForExit(30000);
            Install.Dispose();
            // The console's exit releases its Harvester client and the channel it holds, which the other tests' clients register anew.
            typeof(ApplicationInit).Assembly.GetType("TELLERA.Harvester.Console.ApplicationState")
                .GetMethod("HandleApplicationExit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { null, EventArgs.Empty });
        }
    }

    /// <summary>The console and the import editor share the process-wide console state, so they run on one installation.</summary>
    [CollectionDefinition("Harvester console")]
    public class ConsoleCollection : ICollectionFixture<ConsoleStartUp>
    {
    }

    [Collection("Harvester console")]
    public class ConsoleTests
    {
        private readonly ConsoleStartUp m_startUp;

        public ConsoleTests(ConsoleStartUp startUp)
        {
            m_startUp = startUp;
        }

        private static TaskDesc ActiveTask(string category)
        {
            ITaskManager manager = ConsoleStartUp.TaskManager();
            string id = manager.GetActiveTask(category);
            return id == null ? null : manager.TaskDescs[id];
        }

        [Fact]
        public void StartUpChecksVersionAndCapabilitiesAndGivesTheServerItsStubbingAndArchivingTasks()
        {
            Assert.True(m_startUp.Started);
            // Each comes from the saved tasks, else the console made and activated its default one.
            Assert.NotNull(ActiveTask(TaskCategory.Stubbing));
            Assert.IsType<StubbingTaskParameters>(ActiveTask(TaskCategory.Stubbing).Parameters);
            Assert.IsType<ArchivingTaskParameters>(ActiveTask(TaskCategory.Archiving).Parameters);
        }

        [Fact]
        public void StubbingSummaryStartsTheStubbingTaskOnItsSchedule()
        {
            using (Form form = new Form())
            {
                StubbingSummary summary = new StubbingSummary();
                form.Controls.Add(summary);
                form.Show();
                Button startStop = (Button)summary.Controls.Find("m_startStopButton", true)[0];
                TaskDesc stubbing = ActiveTask(TaskCategory.Stubbing);
                Assert.Equal(stubbing.Schedule.IsScheduled ? "Stop" : "Start", startStop.Text);
                if (stubbing.Schedule.IsScheduled)
                {
                    return;
                }

                startStop.PerformClick();

                Assert.True(ActiveTask(TaskCategory.Stubbing).Schedule.IsScheduled);
                Assert.Equal("Stop", startStop.Text);
            }
        }
    }
}
