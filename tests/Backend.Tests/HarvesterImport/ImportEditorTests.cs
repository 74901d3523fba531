using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Backend.Tests.Exchange;
using TELLERA.Components.Serialization;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Components.Synchronization.MailScan.Exchange;
using TELLERA.Harvester.Console.Main;
using TELLERA.Harvester.HarvesterCore;
using TELLERA.Harvester.Import;
using Xunit;

namespace Backend.Tests.HarvesterImport
{
    [Collection("Harvester console")]
    public class ImportEditorTests
    {
        private static TaskDesc Read(string file)
        {
            using (Stream input = File.OpenRead(file))
                return (TaskDesc)new ComponentSerializer(typeof(TaskDesc)).Deserialize(input);
        }

        /// <summary>Clicks the item, answering the file dialog that it opens with the path.</summary>
        private static void ClickAndChoose(ToolStripItem item, string dialogTitle, string path)
        {
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += delegate
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == dialogTitle);
                    if (dialog != null)
                    {
                        timer.Stop();
                        dialog.ActiveControl.Text = path;
                        ((IButtonControl)dialog.AcceptButton).PerformClick();
                    }
                };
                timer.Start();
                item.PerformClick();
            }
        }

        /// <summary>File > New makes an import task of the configured mail scan provider, whose session keeps its unlimited retention; Save writes it under the name chosen.</summary>
        [Fact]
        public void NewTaskIsSavedUnderTheNameChosen()
        {
            Environment.SetEnvironmentVariable("EXCHANGE_STORE", ProgramRunner.NewFolder());
            ExchangeProviders.Configure(3890, true);
            string file = Path.Combine(ProgramRunner.NewFolder(), "nightly.taskdesc.xml");
            // Mono's file dialogs keep their settings in the home folder: ~/.mono/mwf_config (written at exit) goes beside the file, ~/.recently-used is put back
            // and a ~/.mono that the settings' start made is removed.
            string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal), mono = Path.Combine(home, ".mono");
            bool hadMono = Directory.Exists(mono);
            Type config = typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig");
            RuntimeHelpers.RunClassConstructor(config.TypeHandle);
            config.GetNestedType("MWFConfigInstance", BindingFlags.NonPublic).GetField("full_file_name", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Path.Combine(Path.GetDirectoryName(file), "mwf_config"));
            string recent = Path.Combine(home, ".recently-used");
            string kept = File.Exists(recent) ? File.ReadAllText(recent) : null;
            try
            {
                using (MainForm form = new MainForm())
                {
                    form.Show();
                    ToolStripMenuItem menu = (ToolStripMenuItem)form.MainMenuStrip.Items["m_menuFile"];
                    menu.DropDownItems["m_menuFileNew"].PerformClick();
                    ClickAndChoose(menu.DropDownItems["m_menuFileSave"], "Save import task description file", file);
                }
            }
            finally
            {
                if (kept == null) File.Delete(recent); else File.WriteAllText(recent, kept);
                if (!hadMono && Directory.Exists(mono) && Directory.GetFileSystemEntries(mono).Length == 0) Directory.Delete(mono);
            }

            TaskDesc saved = Read(file);
            ImportTaskParameters parameters = (ImportTaskParameters)saved.Parameters;
            Assert.Equal("nightly", saved.ID);
            Assert.Equal("E2K.MailScan", parameters.MailScanProviderID);
            Assert.Equal(TimeSpan.MaxValue, ((MapiMailScanSessionConfig)parameters.MailScanSessionConfig).RetentionInterval);
        }

        /// <summary>Without a mail scan provider on this machine no session editor opens, so the file names no import parameters.</summary>
        [Fact]
        public void EditorTakesTheNameAndTheHoursOfATaskFile()
        {
            string file = Path.Combine(ProgramRunner.NewFolder(), "import1.taskdesc.xml");
            File.WriteAllText(file,
                "<TaskDesc><ID>import1</ID><Category>Import</Category><Name>Import 1</Name>" +
                "<ExecutorImplType>TELLERA.Harvester.HarvesterCore.ImportTask, TELLERA.Harvester.HarvesterCore</ExecutorImplType>" +
                "<Schedule><TimesOfDay><Item>0</Item><Item>1</Item><Item>0</Item><Item>0</Item><Item>0</Item><Item>0</Item><Item>0</Item></TimesOfDay></Schedule>" +
                "<ParamsType>TELLERA.Harvester.HarvesterCore.ArchivingTaskParameters, TELLERA.Harvester.HarvesterCore</ParamsType>" +
                "<Parameters><MailScanProviderID>E2K.MailScan</MailScanProviderID></Parameters></TaskDesc>");
            TaskDesc task = Read(file);

            using (Form form = new Form())
            {
                TaskEditor editor = new TaskEditor();
                form.Controls.Add(editor);
                form.Show();
                editor.EditTask(task, MailScanSessionConfigEditorMode.NotStarted);
                TextBox name = (TextBox)editor.Controls.Find("m_txtJobName", true)[0];
                ScheduleGrid grid = (ScheduleGrid)editor.Controls.Find("m_grdSchedule", true)[0];
                Assert.Equal("Import 1", name.Text);
                Assert.True(grid.ScheduleData.GetData(DayOfWeek.Monday, 0));

                name.Text = " Nightly import ";
                grid.ScheduleData.SetHourForAllDays(23, true);
                TaskDesc updated = editor.GetUpdatedTask();

                Assert.Equal("Nightly import", updated.Name);
                Assert.Equal(new uint[] { 0x800000, 0x800001, 0x800000, 0x800000, 0x800000, 0x800000, 0x800000 }, updated.Schedule.TimesOfDay);
            }
        }
    }
}
