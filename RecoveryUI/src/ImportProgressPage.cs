using System.Drawing;
using System.Windows.Forms;

using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery.UI
{
	/// <summary>
	/// Runs the import of the chosen recovery sets through MailboxImporter: its progress, the
	/// mailboxes done, a prompt for the target of a mailbox with none, Stop, then Continue to the
	/// finish page.
	/// </summary>
	public class ImportProgressPage : WizardPanelForm
	{
		private ProgressBar m_progressBar = new ProgressBar();
		private Label m_statusLabel = new Label();
		private ListBox m_importedList = new ListBox();
		private LinkLabel m_stopButton = new LinkLabel();
		private LinkLabel m_continueButton = new LinkLabel();
		private MailboxImporter m_importer;

		public ImportProgressPage()
		{
			label_Description.Text = "The mail of the selected mailboxes is being imported.";
			m_progressBar.Location = new Point( 32, 72 );
			m_progressBar.Size = new Size( 640, 20 );
			m_statusLabel.Location = new Point( 32, 100 );
			m_statusLabel.Size = new Size( 640, 20 );
			m_importedList.Location = new Point( 32, 128 );
			m_importedList.Size = new Size( 640, 250 );
			panel1.Controls.AddRange( new Control[] { m_progressBar, m_statusLabel, m_importedList } );
			AddLink( m_stopButton, "Stop", 552 ).LinkClicked += delegate { m_stopButton.Enabled = false; m_importer.StopImport(); };
			AddLink( m_continueButton, "Continue", 600 ).LinkClicked += delegate { NextPanel(); };
		}

		private LinkLabel AddLink( LinkLabel link, string text, int x )
		{
			link.Font = new Font( "Tahoma", 9.75F, FontStyle.Bold );
			link.Location = new Point( x, 392 );
			link.AutoSize = true;
			link.Text = text;
			panel1.Controls.Add( link );
			return link;
		}

		public override void PageActivated()
		{
			m_importedList.Items.Clear();
			m_progressBar.Value = 0;
			m_continueButton.Enabled = false;
			m_stopButton.Enabled = true;
			m_importer = new MailboxImporter();
			m_importer.ProgressCallback += Importer_Progress;
			m_importer.ImportedCallback += mailbox => Invoke( (MethodInvoker) delegate { m_importedList.Items.Add( mailbox ); } );
			m_importer.PromptCallback += PromptForTarget;
			if ( !m_importer.StartImport() )
			{
				Importer_Progress( "Unable to start the import. See the recovery log.", MailboxImporter.ImportPostProgressId );
			}
		}

		public override void PageDeactivated()
		{
			if ( m_importer != null )
			{
				m_importer.Dispose();
				m_importer = null;
			}
		}

		/// <summary>A percent updates the bar; ImportPostProgressId ends the import.</summary>
		private void Importer_Progress( string message, int percent )
		{
			if ( InvokeRequired )
			{
				Invoke( new ImportProgressCallback( Importer_Progress ), message, percent );
				return;
			}
			if ( message != null )
				m_statusLabel.Text = message;
			if ( percent == MailboxImporter.ImportPostProgressId )
			{
				m_progressBar.Value = 100;
				m_stopButton.Enabled = false;
				m_continueButton.Enabled = true;
			}
			else if ( percent >= 0 && percent <= 100 )
			{
				m_progressBar.Value = percent;
			}
		}

		private MailUser PromptForTarget( MailboxDesc source )
		{
			MailUser target = null;
			Invoke( (MethodInvoker) delegate
			{
				using ( TargetMailboxForm form = new TargetMailboxForm() )
				{
					form.Description = "Select the mailbox where the mail of " + source + " will be imported.";
					if ( form.ShowDialog( this ) == DialogResult.OK )
						target = form.SelectedMailUser;
				}
			} );
			return target;
		}
	}
}
