using System.Drawing;
using System.Windows.Forms;

namespace TELLERA.Utils.UI
{
    /// <summary>
    /// A program's start-up window: its name and version, the step it is at and a progress bar.
    /// </summary>
    public class SplashScreen : Form
    {
        private readonly Label m_lblAppName = new Label { Bounds = new Rectangle(12, 12, 376, 28), Font = new Font(FontFamily.GenericSansSerif, 14F, FontStyle.Bold) };
        private readonly Label m_lblVersion = new Label { Bounds = new Rectangle(12, 44, 376, 16) };
        private readonly Label m_lblStatus = new Label { Bounds = new Rectangle(12, 76, 376, 16) };
        private readonly ProgressBar m_progressBar = new ProgressBar { Bounds = new Rectangle(12, 100, 376, 16), Maximum = 10, Step = 1 };

        public SplashScreen()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 128);
            Controls.AddRange(new Control[] { m_lblAppName, m_lblVersion, m_lblStatus, m_progressBar });
        }

        public string AppName
        {
            get { return m_lblAppName.Text; }
            set { m_lblAppName.Text = value; Text = value; }
        }

        public string StartupProgressText
        {
            get { return m_lblStatus.Text; }
            set { m_lblStatus.Text = value; m_lblStatus.Refresh(); }
        }

        public ProgressBar StartupProgressBar
        {
            get { return m_progressBar; }
        }

        /// <summary>
        /// Shows the version of the program that runs.
        /// </summary>
        public void SetVersionToProduct()
        {
            m_lblVersion.Text = "Version " + Application.ProductVersion;
        }
    }
}
