using System;
using System.Drawing;
using System.Windows.Forms;
using TELLERA.Components.Synchronization;

namespace TELLERA.Harvester.Console.Main
{
    /// <summary>
    /// Asks for the settings of the providers the mail scan reads through (the mailbox scan's and
    /// the soft-delete scan's) and saves them with the Harvester's provider manager.
    /// </summary>
    public class ProviderConfigurationForm : Form
    {
        private readonly ProviderConfigurationControl m_providers = new ProviderConfigurationControl { Location = new Point(0, 0) };

        public ProviderConfigurationForm(IProviderManager providerManager, ProviderDesc mailboxDesc, ProviderDesc softDeleteDesc)
        {
            Text = "Provider Configuration";
            StartPosition = FormStartPosition.CenterScreen;
            AutoScroll = true;
            ClientSize = new Size(m_providers.Width, m_providers.Height + 40);
            Button btnOK = new Button { Text = "OK", Bounds = new Rectangle(m_providers.Width - 162, m_providers.Height + 8, 75, 24) };
            Button btnCancel = new Button { Text = "Cancel", Bounds = new Rectangle(m_providers.Width - 81, m_providers.Height + 8, 75, 24), DialogResult = DialogResult.Cancel };
            btnOK.Click += HandleOKClick;
            Controls.AddRange(new Control[] { m_providers, btnOK, btnCancel });
            CancelButton = btnCancel;

            m_providers.ProviderManager = providerManager;
            if (softDeleteDesc != null)
            {
                m_providers.SetDirectoryProvider(softDeleteDesc);
            }
            if (mailboxDesc != null)
            {
                m_providers.SetMailboxProvider(mailboxDesc);
            }
        }

        private void HandleOKClick(object sender, EventArgs e)
        {
            if (m_providers.Save())
            {
                ApplicationState.GetInstance().ProvidersConfigured = true;
                DialogResult = DialogResult.OK;
            }
            else
            {
                ConsoleUtils.ErrorMessage(AppResources.MessageUnableToSaveConfiguration);
            }
        }
    }
}
