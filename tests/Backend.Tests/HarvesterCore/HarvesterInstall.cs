using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using TELLERA.Components.Config;
using TELLERA.Harvester.HarvesterCore;

namespace Backend.Tests.HarvesterCore
{
    /// <summary>
    /// What an installed VaultBox holds for the Harvester: the Datacenter stand-in, the sync
    /// registration and the vault box key in the registry (written through, as the Harvester's own
    /// processes read them), and a task file.
    /// </summary>
    public sealed class HarvesterInstall : IDisposable
    {
        private readonly DatacenterStandIn m_datacenter;

        public string Folder { get; private set; }
        public string TaskFile { get; private set; }
        public string DataFolder { get { return m_datacenter.DataFolder; } }

        /// <summary>An import (ImportTask) through a mail scan provider that is not there, and no Datacenter data.</summary>
        public HarvesterInstall() : this("ImportTask", "Import", "<Customer id='1' name='Example' />")
        {
        }

        /// <summary>A task of this executor (and its parameters) through a provider that is not there; the vault box is the customer's.</summary>
        public HarvesterInstall(string executor, string category, string customer)
        {
            m_datacenter = new DatacenterStandIn("<Datacenter>" + customer + "</Datacenter>");
            File.WriteAllText(Path.Combine(m_datacenter.DataFolder, "vaultboxes.xml"), "<vaultboxes><VaultBox customer='1' key='VB-1' /></vaultboxes>");
            File.WriteAllText(Path.Combine(m_datacenter.DataFolder, "valderas.xml"), "<valderas><Valdera customer='1' key='VAL-1' /></valderas>");
            string root = Environment.Is64BitProcess ? @"Software\Wow6432Node\TELLERA\TELLERA" : @"Software\TELLERA\TELLERA";
            Write(root, null, null);
            Write(root + @"\Sync Manager\Registration", "Registration Key", "REG-1");
            Write(root + @"\VaultBox", "VBRegistration", "VB-1");
            // The install's own providers, whichever folder an earlier test of this process chose.
            ConfigManager.Instance.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers"));
            Folder = ProgramRunner.NewFolder();
            TaskFile = Path.Combine(Folder, "task1.taskdesc.xml");
            File.WriteAllText(TaskFile,
                "<TaskDesc><ID>task1</ID><Category>" + category + "</Category><Name>Task 1</Name>" +
                "<ExecutorImplType>TELLERA.Harvester.HarvesterCore." + executor + ", TELLERA.Harvester.HarvesterCore</ExecutorImplType>" +
                "<Schedule><TimesOfDay>" + string.Concat(new string[7].Select(d => "<Item>16777215</Item>")) + "</TimesOfDay></Schedule>" +
                "<ParamsType>TELLERA.Harvester.HarvesterCore." + executor + "Parameters, TELLERA.Harvester.HarvesterCore</ParamsType>" +
                "<Parameters><MailScanProviderID>NoSuch.MailScan</MailScanProviderID></Parameters></TaskDesc>");
        }

        private static void Write(string path, string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
            {
                if (name != null)
                {
                    key.SetValue(name, value);
                }
                key.Flush();
            }
        }

        /// <summary>Runs a program of bin/ as its own process in the task file's folder and returns its output.</summary>
        public string Run(string program, string arguments)
        {
            using (Process process = Start(program, arguments))
            {
                // A run that does not end within five minutes is stopped, so that the test fails rather than hangs.
                var output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(300000))
                {
                    process.Kill();
                }
                return output.Result;
            }
        }

        /// <summary>Starts a program of bin/ as its own process in the task file's folder, its input and output redirected.</summary>
        public Process Start(string program, string arguments)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program + ".exe");
            return Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = Folder,
            });
        }

        public void Dispose()
        {
            m_datacenter.Dispose();
            // The Harvester's settings folder is the machine's (CommonApplicationData): left empty, it goes with its parent.
            DirectoryInfo settings = new DirectoryInfo(ApplicationData.GetInstance().SettingsPath.Replace('\\', Path.DirectorySeparatorChar));
            try
            {
                for (DirectoryInfo folder = settings; folder.Exists && !folder.EnumerateFileSystemInfos().Any(); folder = folder.Parent)
                {
                    folder.Delete();
                }
            }
            catch (DirectoryNotFoundException)
            {
                // Gone already: nothing is left to remove.
            }
        }
    }
}
