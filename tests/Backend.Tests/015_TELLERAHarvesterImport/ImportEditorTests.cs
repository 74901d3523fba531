using System;
using System.IO;
using System.Windows.Forms;
using TELLERA.Components.Serialization;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Harvester.Console.Main;
using TELLERA.Harvester.HarvesterCore;
using TELLERA.Harvester.Import;
using Xunit;

namespace Backend.Tests.HarvesterImport
{
    [Collection("Harvester console")]
    public class ImportEditorTests
    {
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
            TaskDesc task;
            using (Stream input = File.OpenRead(file))
                task = (TaskDesc)new ComponentSerializer(typeof(TaskDesc)).Deserialize(input);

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
