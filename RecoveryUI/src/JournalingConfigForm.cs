using System;
using System.Drawing;
using System.Windows.Forms;

using TELLERA.Recovery.Archive;
using Directory = TELLERA.Components.Synchronization.Directory;

namespace TELLERA.Recovery.UI
{
	/// <summary>
	/// Where the import journals each store's mail: per routing group, server or store, to a
	/// journal mailbox, to none, or as its parent. The settings are the archive directory's
	/// journal configs, saved with OK.
	/// </summary>
	public class JournalingConfigForm : Form
	{
		private TreeView m_tree = new TreeView();
		private ComboBox m_setting = new ComboBox();
		private Button m_mailboxButton = new Button();
		private Button m_okButton = new Button();
		private Button m_cancelButton = new Button();

		public JournalingConfigForm()
		{
			Text = "Journaling";
			ClientSize = new Size( 480, 360 );
			FormBorderStyle = FormBorderStyle.FixedDialog;
			m_tree.Location = new Point( 8, 8 );
			m_tree.Size = new Size( 464, 280 );
			m_tree.HideSelection = false;
			m_tree.AfterSelect += delegate { ShowSelected(); };
			m_setting.DropDownStyle = ComboBoxStyle.DropDownList;
			m_setting.Items.AddRange( new object[] { JournalSetting.None, JournalSetting.Mailbox, JournalSetting.Inherit } );
			m_setting.Location = new Point( 8, 296 );
			m_setting.SelectionChangeCommitted += delegate { ChangeSelected( (JournalSetting) m_setting.SelectedItem, null ); };
			m_mailboxButton.Text = "Mailbox...";
			m_mailboxButton.Location = new Point( 140, 295 );
			m_mailboxButton.Click += MailboxButton_Click;
			m_okButton.Text = "OK";
			m_okButton.Location = new Point( 316, 328 );
			m_okButton.Click += delegate { Context.ArchiveDirectory.SaveJournalConfig(); DialogResult = DialogResult.OK; };
			m_cancelButton.Text = "Cancel";
			m_cancelButton.Location = new Point( 397, 328 );
			m_cancelButton.DialogResult = DialogResult.Cancel;
			AcceptButton = m_okButton;
			CancelButton = m_cancelButton;
			Controls.AddRange( new Control[] { m_tree, m_setting, m_mailboxButton, m_okButton, m_cancelButton } );
		}

		private RecoveryContext Context
		{
			get { return RecoveryApplication.Context; }
		}

		/// <summary>Fills the tree with the archive's routing groups, their servers and stores.</summary>
		public void PopulateTree()
		{
			m_tree.Nodes.Clear();
			AddNode( m_tree.Nodes, RecoveryArchiveDirectory.DEFAULT_JOURNAL_ITEM, "All stores (default)" );
			foreach ( Directory.Site site in Context.ArchiveDirectory.Topology.routingGroups )
			{
				TreeNode siteNode = AddNode( m_tree.Nodes, site, site.displayName );
				foreach ( Directory.Server server in site.servers )
				{
					TreeNode serverNode = AddNode( siteNode.Nodes, server, server.displayName );
					foreach ( Directory.Store store in server.stores )
					{
						AddNode( serverNode.Nodes, store, store.displayName );
					}
				}
			}
			m_tree.ExpandAll();
			ShowSelected();
		}

		private TreeNode AddNode( TreeNodeCollection nodes, object item, string name )
		{
			TreeNode node = nodes.Add( name );
			node.Tag = Context.ArchiveDirectory.GetJournalConfig( item );
			node.Text = name + " - " + NodeText( (JournalConfig) node.Tag );
			return node;
		}

		private static string NodeText( JournalConfig config )
		{
			return config.Setting == JournalSetting.Mailbox && config.Target != null ? config.Target.ToString() : config.Setting.ToString();
		}

		private void ShowSelected()
		{
			JournalConfig config = m_tree.SelectedNode == null ? null : (JournalConfig) m_tree.SelectedNode.Tag;
			m_setting.Enabled = m_mailboxButton.Enabled = config != null;
			if ( config != null )
				m_setting.SelectedItem = config.Setting;
		}

		private void ChangeSelected( JournalSetting setting, MailUser target )
		{
			TreeNode node = m_tree.SelectedNode;
			if ( node == null )
				return;
			JournalConfig config = (JournalConfig) node.Tag;
			if ( setting == JournalSetting.Mailbox && target == null && config.Target == null )
			{
				MailboxButton_Click( this, EventArgs.Empty );
				return;
			}
			config.Setting = setting;
			if ( target != null )
				config.Target = target;
			node.Text = node.Text.Substring( 0, node.Text.LastIndexOf( " - " ) ) + " - " + NodeText( config );
			ShowSelected();
		}

		private void MailboxButton_Click( object sender, EventArgs e )
		{
			using ( TargetMailboxForm form = new TargetMailboxForm() )
			{
				form.Description = "Select the journal mailbox.";
				if ( form.ShowDialog( this ) == DialogResult.OK )
					ChangeSelected( JournalSetting.Mailbox, form.SelectedMailUser );
				else
					ShowSelected();
			}
		}
	}
}
