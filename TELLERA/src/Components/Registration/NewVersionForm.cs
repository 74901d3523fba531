using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace TELLERA.Components.Registration
{
    /// <summary>
    /// Tells the user of the newest version, with its description and download link. OK means
    /// the user stops to upgrade; Continue goes on with this version.
    /// </summary>
    public class NewVersionForm : Form
    {
        private readonly Label lbl_Notice = new Label { Bounds = new Rectangle(12, 12, 396, 40) };
        private readonly TextBox txt_Description = new TextBox { Multiline = true, ReadOnly = true, Bounds = new Rectangle(12, 56, 396, 100) };
        private readonly LinkLabel lnk_Download = new LinkLabel { Bounds = new Rectangle(12, 162, 396, 20) };

        public NewVersionForm()
        {
            Text = "New Version";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 224);
            lnk_Download.LinkClicked += delegate { Process.Start(lnk_Download.Text); };
            Button btn_OK = new Button { Text = "OK", Bounds = new Rectangle(252, 190, 75, 24), DialogResult = DialogResult.OK };
            Button btn_Continue = new Button { Text = "Continue", Bounds = new Rectangle(333, 190, 75, 24), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { lbl_Notice, txt_Description, lnk_Download, btn_OK, btn_Continue });
        }

        public void SetVersionInfo(VersionData versionData, bool isViolation)
        {
            lbl_Notice.Text = (isViolation
                ? "This version is out of date and must be upgraded to version "
                : "A newer version is available: version ") + versionData.versionString;
            txt_Description.Text = versionData.description;
            lnk_Download.Text = versionData.softwareURL;
        }
    }
}
