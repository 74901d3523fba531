// Stand-in for SMS.Windows.Forms, the wizard framework the product's wizards derive from: a form
// that shows its pages one at a time, with Back, Next, Finish and Cancel buttons.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SMS.Windows.Forms
{
    [Flags]
    public enum WizardButton
    {
        Back = 1,
        Next = 2,
        Finish = 4
    }

    /// <summary>The wizard: its pages are the WizardPage controls added to it, in order.</summary>
    public class WizardForm : Form
    {
        protected readonly Button m_backButton = new Button { Text = "< Back" };
        protected readonly Button m_nextButton = new Button { Text = "Next >" };
        protected readonly Button m_finishButton = new Button { Text = "Finish" };
        protected readonly Button m_cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        private readonly List<WizardPage> m_pages = new List<WizardPage>();
        private int m_current = -1;

        public WizardForm()
        {
            ClientSize = new Size(497, 360);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            int x = 170;
            foreach (Button button in new[] { m_backButton, m_nextButton, m_finishButton, m_cancelButton })
            {
                button.SetBounds(x, 325, 75, 23);
                x += 80;
                Controls.Add(button);
            }
            m_backButton.Click += delegate { Move(CurrentPage.OnWizardBack(), -1); };
            m_nextButton.Click += delegate { Move(CurrentPage.OnWizardNext(), 1); };
            m_finishButton.Click += delegate { DialogResult = DialogResult.OK; Close(); };
            CancelButton = m_cancelButton;
        }

        public WizardPage CurrentPage { get { return m_current < 0 ? null : m_pages[m_current]; } }

        protected override void OnLoad(EventArgs e)
        {
            foreach (Control control in Controls)
            {
                WizardPage page = control as WizardPage;
                if (page != null)
                {
                    page.Visible = false;
                    page.SetBounds(0, 0, ClientSize.Width, 313);
                    m_pages.Add(page);
                }
            }
            base.OnLoad(e);
            Activate(0);
        }

        public void SetWizardButtons(WizardButton buttons)
        {
            m_backButton.Enabled = (buttons & WizardButton.Back) != 0;
            m_nextButton.Enabled = (buttons & WizardButton.Next) != 0;
            m_finishButton.Enabled = (buttons & WizardButton.Finish) != 0;
            m_nextButton.Visible = !m_finishButton.Enabled;
        }

        public void SetFinishText(string text)
        {
            m_finishButton.Text = text;
        }

        /// <summary>Moves to the named page, or by step when the page gave no name.</summary>
        private void Move(string pageName, int step)
        {
            int index = pageName == null ? m_current + step : m_pages.FindIndex(p => p.Name == pageName);
            if (index >= 0 && index < m_pages.Count)
            {
                Activate(index);
            }
        }

        private void Activate(int index)
        {
            WizardPage page = m_pages[index];
            if (CurrentPage != null)
            {
                CurrentPage.Visible = false;
            }
            m_current = index;
            page.Visible = true;
            if (!page.OnSetActive())
            {
                return;
            }
            // A page that works on its own (a progress page) runs once it is shown, then goes on
            // as the button it returns would, even while that button is hidden.
            BeginInvoke((MethodInvoker)delegate
            {
                if (CurrentPage == page && page.DoAction() == WizardButton.Next)
                {
                    Move(page.OnWizardNext(), 1);
                }
            });
        }
    }

    public class WizardPage : UserControl
    {
        protected WizardForm Wizard { get { return (WizardForm)ParentForm; } }

        protected internal virtual bool OnSetActive() { return true; }

        protected internal virtual string OnWizardNext() { return null; }

        protected internal virtual string OnWizardBack() { return null; }

        protected internal virtual WizardButton DoAction() { return 0; }
    }

    /// <summary>First and last pages: a watermark picture on the left and a large title.</summary>
    public class ExteriorWizardPage : WizardPage
    {
        protected Label m_titleLabel = new Label { Font = new Font("Verdana", 12F, FontStyle.Bold) };
        protected PictureBox m_watermarkPicture = new PictureBox { Dock = DockStyle.Left, Width = 164, SizeMode = PictureBoxSizeMode.StretchImage };

        public ExteriorWizardPage()
        {
            BackColor = SystemColors.Window;
            m_titleLabel.SetBounds(176, 16, 300, 100);
            Controls.Add(m_titleLabel);
            Controls.Add(m_watermarkPicture);
        }
    }

    /// <summary>Inner pages: a white header with title, subtitle and picture above the page's controls.</summary>
    public class InteriorWizardPage : WizardPage
    {
        protected Panel m_headerPanel = new Panel { Dock = DockStyle.Top, Height = 58, BackColor = SystemColors.Window };
        protected Label m_headerSeparator = new Label { BorderStyle = BorderStyle.Fixed3D, Height = 2, Dock = DockStyle.Top };
        protected Label m_titleLabel = new Label { BackColor = SystemColors.Window };
        protected Label m_subtitleLabel = new Label { BackColor = SystemColors.Window };
        protected PictureBox m_headerPicture = new PictureBox { BackColor = SystemColors.Window };

        public InteriorWizardPage()
        {
            m_titleLabel.SetBounds(16, 8, 400, 16);
            m_subtitleLabel.SetBounds(32, 26, 380, 28);
            m_headerPicture.SetBounds(440, 5, 49, 49);
            Controls.Add(m_titleLabel);
            Controls.Add(m_subtitleLabel);
            Controls.Add(m_headerPicture);
            Controls.Add(m_headerSeparator);
            Controls.Add(m_headerPanel);
        }
    }
}
