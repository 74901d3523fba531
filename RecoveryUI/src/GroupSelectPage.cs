using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery.UI
{
	/// <summary>
	/// Recovers the mailboxes of chosen groups: the archive's groups (distribution lists of the
	/// analysed directory), each expanded to its member mailboxes.
	/// </summary>
	public class GroupSelectPage : WizardPanelForm
	{
		private CheckedListBox m_groupList = new CheckedListBox();
		private LinkLabel m_backButton = new LinkLabel();
		private LinkLabel m_continueButton = new LinkLabel();

		private class GroupItem
		{
			public string DN;
			public string Name;
			public override string ToString() { return Name; }
		}

		public GroupSelectPage()
		{
			label_Description.Text = "Select the groups whose members' mailboxes will be recovered.";
			m_groupList.Location = new Point( 32, 72 );
			m_groupList.Size = new Size( 640, 300 );
			m_groupList.CheckOnClick = true;
			m_groupList.Sorted = true;
			AddLink( m_backButton, "Back", 552, 40 ).LinkClicked += delegate { PrevPanel(); };
			AddLink( m_continueButton, "Continue", 600, 72 ).LinkClicked += ContinueButton_LinkClicked;
			panel1.Controls.Add( m_groupList );
		}

		private LinkLabel AddLink( LinkLabel link, string text, int x, int width )
		{
			link.Font = new Font( "Tahoma", 9.75F, FontStyle.Bold );
			link.Location = new Point( x, 392 );
			link.Size = new Size( width, 23 );
			link.Text = text;
			panel1.Controls.Add( link );
			return link;
		}

		public override void PageActivated()
		{
			if ( m_groupList.Items.Count == 0 )
			{
				foreach ( DictionaryEntry group in Context.ArchiveDirectory.GroupsByDN )
				{
					m_groupList.Items.Add( new GroupItem { DN = (string) group.Key, Name = (string) group.Value } );
				}
			}
		}

		/// <summary>Clears the list and its checks for a new selection.</summary>
		public void ResetSelection()
		{
			m_groupList.Items.Clear();
		}

		private void ContinueButton_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
		{
			if ( m_groupList.CheckedItems.Count == 0 )
			{
				MessageBox.Show( "Please select at least one group before continuing.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return;
			}
			Context.Session.RecoverySetSelection.Clear();
			foreach ( GroupItem item in m_groupList.CheckedItems )
			{
				Context.Session.RecoverySetSelection.Add( new GroupSet( new ExpandedGroup( item.DN, item.Name ) ) );
			}
			Wizard.JumpToPage( "summary" );
		}
	}
}
