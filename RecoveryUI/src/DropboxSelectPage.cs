using System.Drawing;
using System.Windows.Forms;

using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery.UI
{
	/// <summary>
	/// Recovers the archive's dropbox (the mail kept for no known mailbox) into a chosen mailbox.
	/// </summary>
	public class DropboxSelectPage : WizardPanelForm
	{
		private MailboxSelectControl m_mailboxSelectControl = new MailboxSelectControl();
		private bool m_isInitialized;

		public DropboxSelectPage()
		{
			label_Description.Text = "The dropbox holds archived mail that belongs to no known mailbox. Select a mailbox where all of it will be imported.";
			m_mailboxSelectControl.Location = new Point( 32, 120 );
			m_mailboxSelectControl.Size = new Size( 232, 56 );
			panel1.Controls.Add( m_mailboxSelectControl );
			AddLink( "Back", 552, 40 ).LinkClicked += delegate { PrevPanel(); };
			AddLink( "Continue", 600, 72 ).LinkClicked += ContinueButton_LinkClicked;
		}

		private LinkLabel AddLink( string text, int x, int width )
		{
			LinkLabel link = new LinkLabel();
			link.Font = new Font( "Tahoma", 9.75F, FontStyle.Bold );
			link.Location = new Point( x, 392 );
			link.Size = new Size( width, 23 );
			link.Text = text;
			panel1.Controls.Add( link );
			return link;
		}

		public override void PageActivated()
		{
			if ( !m_isInitialized )
			{
				m_isInitialized = true;
				m_mailboxSelectControl.Populate();
			}
		}

		public override void PageReset()
		{
			m_isInitialized = false;
			m_mailboxSelectControl.MailUser = null;
		}

		private void ContinueButton_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
		{
			MailboxDesc dropbox = Context.ArchiveDirectory.Dropbox;
			if ( m_mailboxSelectControl.MailUser == null || dropbox == null )
			{
				MessageBox.Show( "You must select a mailbox where the dropbox will be imported.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return;
			}
			dropbox.TargetUser = m_mailboxSelectControl.MailUser;
			Context.Session.RecoverySetSelection.Clear();
			Context.Session.RecoverySetSelection.Add( new SingleUserSet( dropbox ) );
			Wizard.JumpToPage( "summary" );
		}
	}
}
