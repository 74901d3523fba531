using System.Windows.Forms;

namespace TELLERA.SyncManager.Core.Forms
{
	/// <summary>
	/// Asks for the organisation's new name, showing the current one (ProviderConfigUtils.RenameOrganization).
	/// </summary>
	public class OrgRenameForm : Form
	{
		private readonly TextBox m_current = new TextBox { ReadOnly = true, Left = 120, Top = 12, Width = 240 };
		private readonly TextBox m_new = new TextBox { Left = 120, Top = 42, Width = 240 };

		public OrgRenameForm()
		{
			Text = "Rename organisation";
			ClientSize = new System.Drawing.Size(372, 110);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 204, Top = 76 };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 285, Top = 76 };
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] {
				new Label { Text = "Current name:", Left = 12, Top = 15, Width = 100 }, m_current,
				new Label { Text = "New name:", Left = 12, Top = 45, Width = 100 }, m_new, ok, cancel });
		}

		public string CurrentName
		{
			get { return m_current.Text; }
			set { m_current.Text = value; }
		}

		public string NewName
		{
			get { return m_new.Text; }
			set { m_new.Text = value; }
		}
	}
}
