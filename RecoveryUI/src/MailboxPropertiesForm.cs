using System.Drawing;
using System.Windows.Forms;

using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery.UI
{
	/// <summary>
	/// A chosen mailbox of the archive: what the archive holds of it and, for a mailbox with no
	/// user in the directory, the target mailbox its mail is imported into.
	/// </summary>
	public class MailboxPropertiesForm : Form
	{
		private Label m_properties = new Label();
		private Button m_targetButton = new Button();
		private Button m_closeButton = new Button();
		private MailboxDesc m_mailbox;

		public MailboxPropertiesForm()
		{
			Text = "Mailbox properties";
			ClientSize = new Size( 400, 220 );
			FormBorderStyle = FormBorderStyle.FixedDialog;
			m_properties.Location = new Point( 8, 8 );
			m_properties.Size = new Size( 384, 170 );
			m_targetButton.Text = "Target mailbox...";
			m_targetButton.Location = new Point( 8, 186 );
			m_targetButton.AutoSize = true;
			m_targetButton.Click += delegate { ChooseTarget(); };
			m_closeButton.Text = "Close";
			m_closeButton.Location = new Point( 317, 186 );
			m_closeButton.DialogResult = DialogResult.OK;
			AcceptButton = CancelButton = m_closeButton;
			Controls.AddRange( new Control[] { m_properties, m_targetButton, m_closeButton } );
		}

		public MailboxDesc Mailbox
		{
			get { return m_mailbox; }
			set { m_mailbox = value; ShowMailbox(); }
		}

		private void ShowMailbox()
		{
			m_targetButton.Visible = !m_mailbox.HasUserAccount;
			m_properties.Text = "Name: " + m_mailbox.DisplayName
				+ "\nE-mail: " + m_mailbox.PrimaryEmail
				+ "\nServer: " + m_mailbox.ServerDisplayName
				+ "\nStore: " + m_mailbox.Store
				+ "\nMessages: " + m_mailbox.MessageCount
				+ "\nSize: " + Util.SizeFormatter.getInstance().format( m_mailbox.SizeOfMessages )
				+ "\nStatus: " + m_mailbox.Status.StatusText
				+ "\nImported into: " + ( m_mailbox.HasUserAccount ? m_mailbox.User : m_mailbox.TargetUser );
		}

		private void ChooseTarget()
		{
			using ( TargetMailboxForm form = new TargetMailboxForm() )
			{
				form.Description = "Select the mailbox where the mail of " + m_mailbox.DisplayName + " will be imported.";
				form.SelectedMailUser = m_mailbox.TargetUser;
				if ( form.ShowDialog( this ) == DialogResult.OK )
				{
					m_mailbox.TargetUser = form.SelectedMailUser;
					ShowMailbox();
				}
			}
		}
	}
}
