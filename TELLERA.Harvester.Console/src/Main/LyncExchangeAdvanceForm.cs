using System.Drawing;
using System.Windows.Forms;

namespace TELLERA.Harvester.Console.Main
{
    /// <summary>
    /// The advanced Lync archive setting: whether the Lync-enabled users of Exchange are found.
    /// </summary>
    public class LyncExchangeAdvanceForm : Form
    {
        private readonly CheckBox m_chkDisableIdentification = new CheckBox { Bounds = new Rectangle(12, 12, 396, 36), Text = "Disable identification of Lync enabled users in Exchange" };

        public LyncExchangeAdvanceForm()
        {
            Text = "Advanced";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 96);
            Button btnOK = new Button { Text = "OK", Bounds = new Rectangle(252, 62, 75, 24), DialogResult = DialogResult.OK };
            Button btnCancel = new Button { Text = "Cancel", Bounds = new Rectangle(333, 62, 75, 24), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { m_chkDisableIdentification, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        public bool DisableExchangeLyncEnabledUsersIdentification
        {
            get { return m_chkDisableIdentification.Checked; }
            set { m_chkDisableIdentification.Checked = value; }
        }
    }
}
