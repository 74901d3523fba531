using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests.LoggingManager
{
    public class LoggingManagerTests
    {
        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void SetsLevelFileAndSizeOfAServiceConfigFromItsTemplate()
        {
            XDisplay.Ensure();
            string folder = ProgramRunner.NewFolder();
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string ext in new[] { ".config", ".template" })
                File.Copy(Path.Combine(bin, "SyncManagerService.log4net" + ext), Path.Combine(folder, "SyncManagerService.log4net" + ext));
            string config = Path.Combine(folder, "SyncManagerService.log4net.config");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\TELLERA\TELLERA\Logging"))
                key.SetValue("SyncManagerService", config);

            using (Form form = new global::LoggingManager.LoggingManager())
            {
                form.Show();
                Assert.True(Find<RadioButton>(form, "sm_Info").Checked);
                Assert.Equal(@"logs\SyncManagerService.log", Find<TextBox>(form, "m_textBoxSMFileName").Text);
                Find<RadioButton>(form, "sm_Debug").Checked = true;
                Find<TextBox>(form, "m_textBoxSMFileName").Text = @"D:\logs\sm.log";
                Find<NumericUpDown>(form, "m_numericUpDownSM").Value = 25;
                Find<Button>(form, "OK").PerformClick();
            }

            XmlDocument written = new XmlDocument();
            written.Load(config);
            Assert.Equal("DEBUG", written.SelectSingleNode("//root/level/@value").Value);
            Assert.Equal(@"D:\\logs\\sm.log", written.SelectSingleNode("//param[@name='File']/@value").Value);
            Assert.Equal("25MB", written.SelectSingleNode("//param[@name='MaximumFileSize']/@value").Value);
            Assert.Contains("@LEVEL@", File.ReadAllText(Path.Combine(folder, "SyncManagerService.log4net.template")));

            using (Form form = new global::LoggingManager.LoggingManager())
            {
                Assert.True(Find<RadioButton>(form, "sm_Debug").Checked);
                Assert.Equal(@"D:\logs\sm.log", Find<TextBox>(form, "m_textBoxSMFileName").Text);
                Assert.Equal(25, Find<NumericUpDown>(form, "m_numericUpDownSM").Value);
            }
            // A size above the box's default maximum of 100 is shown too.
            File.WriteAllText(config, File.ReadAllText(config).Replace("25MB", "250MB"));
            using (Form form = new global::LoggingManager.LoggingManager())
                Assert.Equal(250, Find<NumericUpDown>(form, "m_numericUpDownSM").Value);
        }
    }
}
