/*
 * Shows whether Lync archiving is enabled, lets the user flip that flag, and opens the settings
 * and statistics dialogs. The state lives only in the stored LyncArchiveParameters configuration.
 * Every handler loads it fresh, and RefreshView reloads it after a change so the caption and
 * description match what was saved.
 */
using System;
using System.Windows.Forms;

using TELLERA.Utils.Registry;
using log4net;

namespace TELLERA.Harvester.Console.Main
{
    public partial class LyncArchiveSummary : UserControl
    {
        const string _msgBoxCaption = "Lync Archive";
        const string EnableButtonText = "Enable";
        const string DisableButtonText = "Disable";
        static ILog _logger = LogManager.GetLogger(typeof(LyncArchiveSummary));

        public LyncArchiveSummary()
        {
            InitializeComponent();
            RefreshView();
        }

        void HandleEnableDisableButtonClick(object sender, EventArgs e)
        {
            LyncArchiveParameters lar = LyncArchiveParameters.LoadConfiguration();

            // Confirmation is asked only when turning archiving on; disabling goes ahead without a
            // prompt.
            if (!lar.EnableLyncArchive)
            {
                var result = MessageBox.Show(this, "Before enabling it, please make sure the directory sync has run at least once and distributed Lync archiving is configured (if necessary).\r\nWould you like to proceed?", _msgBoxCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);

                // The dialog offers only Yes and No, so declining leaves the stored flag and the
                // view unchanged.
                if (result == DialogResult.No)
                {
                    return;
                }
            }

            // Flips the freshly loaded value, so a change saved elsewhere since the control was
            // drawn is toggled from its stored state, not from the button caption.
            lar.EnableLyncArchive = !lar.EnableLyncArchive;

            LyncArchiveParameters.SaveConfiguration(lar);
            _logger.Info("EnableLyncArchive is " + (lar.EnableLyncArchive ? "enabled." : "disabled."));

            RefreshView();

        }

        void HandleEditSettingsButtonClick(object sender, EventArgs e)
        {
            using (LyncDistributedClientConfigForm configForm = new LyncDistributedClientConfigForm())
            {
                var result = configForm.ShowDialog(this);

                if (result == DialogResult.OK)
                {
                    configForm.Close();
                }
            }
        }

        void RefreshView()
        {
            LyncArchiveParameters lar = LyncArchiveParameters.LoadConfiguration();

            // The caption names the action, the opposite of the current state, so an enabled
            // archive shows Disable.
            if (lar.EnableLyncArchive)
            {
                m_enableDisableLyncArchive.Text = DisableButtonText;
                m_lblDescription.Text = "Lync archive is currently enabled.";
            }
            else
            {
                m_enableDisableLyncArchive.Text = EnableButtonText;
                m_lblDescription.Text = "Lync archive is currently disabled.";
            }
        }

        private void buttonStatistics_Click(object sender, EventArgs e)
        {
            // The dialog is modal and is disposed when the using block ends, whatever result it
            // returns; the settings dialog above follows the same pattern.
            using (LyncArchiveStatisticsForm lyncArchiveStatisticsForm = new LyncArchiveStatisticsForm())
            {
                var result = lyncArchiveStatisticsForm.ShowDialog(this);

                if (result == DialogResult.OK)
                {
                    lyncArchiveStatisticsForm.Close();
                }
            }

        }

    }
}
