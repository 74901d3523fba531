using System;
using System.Collections;
using System.Windows.Forms;

using TELLERA.Components.Synchronization.Directory;
using TELLERA.Recovery.Archive;

using log4net;

namespace TELLERA.Recovery.UI
{
	/// <summary>
	/// Picks a target mailbox: a drop-down of the mail users of the chosen directory provider.
	/// </summary>
	public class MailboxSelectControl : UserControl
	{
		private static readonly ILog s_logger = LogManager.GetLogger( typeof( MailboxSelectControl ) );

		private ComboBox m_mailboxes = new ComboBox();

		public MailboxSelectControl()
		{
			m_mailboxes.DropDownStyle = ComboBoxStyle.DropDownList;
			m_mailboxes.Dock = DockStyle.Top;
			Controls.Add( m_mailboxes );
		}

		public MailUser MailUser
		{
			get { return m_mailboxes.SelectedItem as MailUser; }
			set { m_mailboxes.SelectedItem = value; }
		}

		/// <summary>Lists the users with a mailbox from the directory provider.</summary>
		public void Populate()
		{
			m_mailboxes.Items.Clear();
			try
			{
				using ( IDirectorySyncProvider provider = RecoveryApplication.Context.GetDirectoryProvider() )
				{
					foreach ( object obj in provider.GetUserAccountEnumerable( new string[0] ) )
					{
						UserAccount account = obj as UserAccount;
						if ( account != null && account.EmailAddresses != null && account.EmailAddresses.Count > 0 )
						{
							m_mailboxes.Items.Add( new MailUser( account ) );
						}
					}
				}
			}
			catch ( Exception e )
			{
				s_logger.Error( "Unable to list the mailboxes", e );
			}
		}

		/// <summary>Selects the user of the given mail server and mailbox, if listed.</summary>
		public void SetMailUser( string mailServer, string mailboxId )
		{
			foreach ( MailUser user in m_mailboxes.Items )
			{
				if ( string.Equals( user.MailboxId, mailboxId, StringComparison.OrdinalIgnoreCase )
					&& ( string.Equals( user.ServerDisplayName, mailServer, StringComparison.OrdinalIgnoreCase )
						|| string.Equals( user.HomeServerDistinguishedName, mailServer, StringComparison.OrdinalIgnoreCase ) ) )
				{
					m_mailboxes.SelectedItem = user;
					return;
				}
			}
		}
	}
}
