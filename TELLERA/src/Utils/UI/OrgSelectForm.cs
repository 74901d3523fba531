using System.Drawing;
using System.Windows.Forms;

namespace TELLERA.Utils.UI
{
    /// <summary>
    /// Asks for the organisation this installation serves, for customers with several.
    /// </summary>
    public class OrgSelectForm : Form
    {
        private readonly TextBox txt_OrgName = new TextBox { Bounds = new Rectangle(12, 32, 296, 20) };

        public OrgSelectForm()
        {
            Text = "Select Organization";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 96);
            Label lbl_OrgName = new Label { Text = "Organization name:", Bounds = new Rectangle(12, 12, 296, 16) };
            Button btn_OK = new Button { Text = "OK", Bounds = new Rectangle(152, 62, 75, 24), DialogResult = DialogResult.OK };
            Button btn_Cancel = new Button { Text = "Cancel", Bounds = new Rectangle(233, 62, 75, 24), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { lbl_OrgName, txt_OrgName, btn_OK, btn_Cancel });
            AcceptButton = btn_OK;
            CancelButton = btn_Cancel;
        }

        public string OrgName
        {
            get { return txt_OrgName.Text.Trim(); }
        }
    }
}
