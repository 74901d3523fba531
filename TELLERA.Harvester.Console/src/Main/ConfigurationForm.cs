using System;
using System.Drawing;
using System.Windows.Forms;
using TELLERA.Components.Synchronization;

namespace TELLERA.Harvester.Console.Main
{
    /// <summary>
    /// The VaultBox's configuration: the mail scan's providers and, through its button, the import
    /// jobs of the Harvester.
    /// </summary>
    public class ConfigurationForm : ProviderConfigurationForm
    {
        public ConfigurationForm()
            : this(ApplicationState.GetInstance().GetRemoteProviderManager())
        {
        }

        private ConfigurationForm(IProviderManager providerManager)
            : base(providerManager,
                   providerManager.GetCompatibleProviderDesc(ApplicationState.DEFAULT_MAILSCAN_PROVIDER, SyncType.ByMailbox),
                   providerManager.GetCompatibleProviderDesc(ApplicationState.DEFAULT_MAILSCAN_PROVIDER, SyncType.BySoftDelete))
        {
            Text = "Configuration";
            Button btnImportJobs = new Button { Name = "m_btnImportJobs", Text = "Import Jobs...", Bounds = new Rectangle(6, ClientSize.Height - 32, 100, 24) };
            btnImportJobs.Click += HandleImportJobsClick;
            Controls.Add(btnImportJobs);
        }

        private void HandleImportJobsClick(object sender, EventArgs e)
        {
            using (ImportJobConfigForm form = new ImportJobConfigForm(ApplicationState.GetInstance().GetTaskManager()))
            {
                form.ShowDialog(this);
            }
        }
    }
}
