using System;
using System.IO;
using System.Windows.Forms;
using log4net;
using TELLERA.Components;
using TELLERA.Components.Serialization;
using TELLERA.Components.Synchronization;
using TELLERA.Harvester.Console;
using TELLERA.Harvester.Console.Main;
using TELLERA.Harvester.HarvesterCore;

namespace TELLERA.Harvester.Import
{
    /// <summary>
    /// What the import editor does with task description files: a new import task through the
    /// first configured mail scan provider, opening and saving "&lt;id&gt;.taskdesc.xml" files as the
    /// Harvester reads them, and the configuration of the providers, all on this machine's
    /// provider manager.
    /// </summary>
    internal static class TaskOperation
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(TaskOperation));
        private static IProviderManager s_providerManager;

        public static IProviderManager ProviderManager
        {
            get
            {
                if (s_providerManager == null)
                {
                    s_providerManager = ComponentContext.newInstance().synchronizationComponent.ProviderManager;
                }
                return s_providerManager;
            }
        }

        public static TaskDesc CreateTask()
        {
            foreach (ProviderDesc pd in ProviderManager.EnumConfiguredProviders())
            {
                if (pd.SyncType == SyncType.MailScan)
                {
                    return ConsoleUtils.CreateImportJob(pd);
                }
            }
            MessageBox.Show("There is no configured mail scan provider to import from.");
            return null;
        }

        public static TaskDesc OpenTask(string path)
        {
            try
            {
                using (Stream input = File.OpenRead(path))
                {
                    return (TaskDesc)new ComponentSerializer(typeof(TaskDesc)).Deserialize(input);
                }
            }
            catch (Exception ex)
            {
                s_logger.Error("Unable to open task description file " + path, ex);
                return null;
            }
        }

        public static void SaveTask(TaskDesc task, string path)
        {
            ApplicationData.GetInstance().SaveTaskEntry(task, Path.GetDirectoryName(Path.GetFullPath(path)));
        }

        public static void EditProviderConfiguration(IWin32Window owner)
        {
            IProviderManager pm = ProviderManager;
            using (Form form = new ProviderConfigurationForm(pm,
                pm.GetCompatibleProviderDesc("E2K.MailScan", SyncType.ByMailbox),
                pm.GetCompatibleProviderDesc("E2K.MailScan", SyncType.BySoftDelete)))
            {
                form.ShowDialog(owner);
            }
        }
    }
}
