/*
 * Lets the user choose what to recover from a checkbox tree with one root node over routing
 * groups, servers and stores, built from the archive's directory topology the first time the page
 * is activated. Each node shows how many users are to be recovered beneath it, and nodes with a
 * count of zero are greyed and cannot be checked. Checking or unchecking a node spreads that state
 * down to its children and up through its ancestors. Continue turns the checked nodes into the
 * session's recovery selection and jumps to the summary page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELLERA.Components.Utils;
using Directory = TELLERA.Components.Synchronization.Directory;

namespace TELLERA.Recovery.UI
{
	/// <summary>
	/// Summary description for ServerSelectPage.
	/// </summary>
	public class ServerSelectPage : WizardPanelForm
	{
		private System.Windows.Forms.LinkLabel backButton;
		private System.Windows.Forms.LinkLabel ContinueButton;
      private System.Windows.Forms.TreeView m_topologyTreeView;
      private System.ComponentModel.IContainer components;
      /// <summary>
      /// This colour only greys zero-count nodes; BeforeCheck is what keeps them from being
      /// checked.
      /// </summary>
      private static readonly Color s_disabledColor = Color.FromArgb( 0x33, 0x33, 0x33 );

      /// <summary>
      /// Set while AfterCheck spreads a change. Setting Checked from code raises AfterCheck again
      /// for each node touched, and those nested calls must return at once.
      /// </summary>
      private bool m_working = false;

      public ServerSelectPage()
		{
			InitializeComponent();

         Brander b = Brander.getInstance();
         label_Description.Text  = b.getBrandedText   ( "BrandingText", "RecoveryWizard.UI.ServerSelectPage.label_Description", label_Description.Text);
      }

      #region UI
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
         this.m_topologyTreeView = new System.Windows.Forms.TreeView();
         this.backButton = new System.Windows.Forms.LinkLabel();
         this.ContinueButton = new System.Windows.Forms.LinkLabel();
         this.panel1.SuspendLayout();
         this.panel1.Controls.Add(this.backButton);
         this.panel1.Controls.Add(this.ContinueButton);
         this.panel1.Controls.Add(this.m_topologyTreeView);
         this.panel1.Name = "panel1";
         this.panel1.Controls.SetChildIndex(this.m_topologyTreeView, 0);
         this.panel1.Controls.SetChildIndex(this.ContinueButton, 0);
         this.panel1.Controls.SetChildIndex(this.backButton, 0);
         this.panel1.Controls.SetChildIndex(this.label_Description, 0);
         this.label_Description.Name = "label_Description";
         this.label_Description.Text = "Select routing group, server, or store to recover. All users with mailboxes on th" +
      "e selected item will be recovered. The numbers in parentheses indicate the count" +
      " of users with TELLERA mailboxes to recover.";
         this.m_topologyTreeView.CheckBoxes = true;
         this.m_topologyTreeView.HideSelection = false;
         this.m_topologyTreeView.ImageIndex = -1;
         this.m_topologyTreeView.Location = new System.Drawing.Point(0, 80);
         this.m_topologyTreeView.Name = "m_topologyTreeView";
         this.m_topologyTreeView.SelectedImageIndex = -1;
         this.m_topologyTreeView.ShowRootLines = false;
         this.m_topologyTreeView.Size = new System.Drawing.Size(672, 272);
         this.m_topologyTreeView.TabIndex = 209;
         this.m_topologyTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.TopologyTreeView_AfterCheck);
         this.m_topologyTreeView.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.TopologyTreeView_BeforeCheck);
         this.backButton.BackColor = System.Drawing.Color.Transparent;
         this.backButton.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
         this.backButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
         this.backButton.Location = new System.Drawing.Point(552, 392);
         this.backButton.Name = "backButton";
         this.backButton.Size = new System.Drawing.Size(40, 23);
         this.backButton.TabIndex = 211;
         this.backButton.TabStop = true;
         this.backButton.Text = "Back";
         this.backButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
         this.backButton.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.backButton_LinkClicked);
         this.ContinueButton.BackColor = System.Drawing.Color.Transparent;
         this.ContinueButton.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
         this.ContinueButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
         this.ContinueButton.Location = new System.Drawing.Point(600, 392);
         this.ContinueButton.Name = "ContinueButton";
         this.ContinueButton.Size = new System.Drawing.Size(72, 23);
         this.ContinueButton.TabIndex = 210;
         this.ContinueButton.TabStop = true;
         this.ContinueButton.Text = "Continue";
         this.ContinueButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
         this.ContinueButton.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ContinueButton_LinkClicked);
         // 
         // ServerSelectPage
         // 
         this.Name = "ServerSelectPage";
         this.panel1.ResumeLayout(false);

      }
		#endregion

		private void backButton_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			PrevPanel();
		}

      /// <summary>
      /// A checked node adds its own Tag and its subtree is not walked, so a fully checked server
      /// contributes one ServerSet rather than one entry per store; only unchecked nodes are
      /// searched further.
      /// </summary>
      private void BuildSelection( TreeNode parent )
      {
         foreach ( TreeNode node in parent.Nodes )
         {
            if ( node.Checked )
            {
               Context.Session.RecoverySetSelection.Add( node.Tag );
            }
            else
            {
               BuildSelection( node );
            }
         }
      }

      private void ContinueButton_LinkClicked( object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e )
      {
         // The selection is rebuilt from scratch on every Continue, so earlier choices do not
         // linger after the user goes Back and changes the tree.
         Context.Session.RecoverySetSelection.Clear();
         foreach ( TreeNode node in m_topologyTreeView.Nodes )
         {
            BuildSelection( node );
         }
         // This jumps by name rather than to the next registered page, and the jump pushes this
         // page so Back from the summary returns here.
         Wizard.JumpToPage( "summary" );
      }
      #endregion

      #region Page state helpers

      public override void PageActivated()
		{
			// The tree is built only while it is empty, so later activations keep the user's
			// checks until ResetSelection clears the nodes.
			if ( m_topologyTreeView.Nodes.Count == 0 )
			{
            try
            {
               Cursor.Current = Cursors.WaitCursor;
               m_topologyTreeView.BeginUpdate();

               Directory.TopologyData topology = Context.ArchiveDirectory.Topology;

               TELLERA.Components.Synchronization.ProviderDesc provDesc = Context.Components.synchronizationComponent.ProviderManager.GetProviderDesc( Context.DirectoryProviderId );

               TreeNode orgNode = new TreeNode( provDesc.SystemType );
               m_topologyTreeView.Nodes.Add( orgNode );

               foreach ( Directory.Site site in topology.routingGroups )
               {
                  TreeNode sitenode = new TreeNode( site.displayName );
                  int siteUserCount = 0;

                  foreach ( Directory.Server server in site.servers )
                  {
                     TreeNode serverNode = new TreeNode( server.displayName );

                     int storeUserCount = 0;

                     foreach ( Directory.Store store in server.stores )
                     {
                        // Counts roll up the tree. For example, stores with 3 and 0 users make
                        // their server show (3) with the zero store greyed, and servers of 3 and 5
                        // make their routing group show (8).
                        int count = Context.ArchiveDirectory.GetCountToRecoverForStore( store );
                        
                        TreeNode storeNode = new TreeNode( store.displayName + " (" + count + ")" );
                        storeNode.Tag = new StoreSet( store, count );
  
                        if ( count == 0 )
                        {
                           storeNode.ForeColor = s_disabledColor;
                        }

                        serverNode.Nodes.Add( storeNode );
                        storeUserCount += count;
                     }

                     serverNode.Tag = new ServerSet( server, storeUserCount );

                     serverNode.Text += " (" + storeUserCount + ")";

                     // Zero-count servers and groups are collapsed and greyed, while those with
                     // users are expanded so their stores are visible.
                     if ( storeUserCount == 0 )
                     {
                        serverNode.ForeColor = s_disabledColor;
                        serverNode.Collapse();
                     }
                     else
                     {
                        serverNode.Expand();
                     }

                     sitenode.Nodes.Add( serverNode );
                     siteUserCount += storeUserCount;
                  }

                  sitenode.Tag = new SiteSet( site, siteUserCount );

                  sitenode.Text += " (" + siteUserCount + ")";

                  if ( siteUserCount == 0 )
                  {
                     sitenode.ForeColor = s_disabledColor;
                     sitenode.Collapse();
                  }
                  else
                  {
                     sitenode.Expand();
                  }
                  orgNode.Nodes.Add( sitenode );
               }
               orgNode.Expand();
               
               m_topologyTreeView.EndUpdate();
            }
            finally
            {
              Cursor.Current = Cursors.Default;
            }
         }
		}
      #endregion

      #region Tree operations
      /// <summary>
      /// Setting Checked here raises BeforeCheck for each child, so zero-count children stay
      /// unchecked while their siblings change; the recursion still visits their children.
      /// </summary>
      private void CheckChildren( TreeNode node, bool state )
      {
         foreach ( TreeNode child in node.Nodes )
         {
            child.Checked = state;
            CheckChildren( child, state );
         }
      }

      /// <summary>
      /// A parent becomes checked only when every child is already checked, and becomes unchecked as
      /// soon as any child is unchecked; the same rule then moves up to the next level.
      /// </summary>
      private void CheckParents( TreeNode parent, bool state )
      {
         if ( parent == null )
         {
            return;
         }
         
         // Zero-count children can never be checked, so a parent with any such child is never
         // checked by this method. Unchecking, however, always clears the parent and continues
         // upward.
         foreach ( TreeNode node in parent.Nodes )
         {
            if ( state && node.Checked != state )
            {
               return;
            }
         }

         parent.Checked = state;
         CheckParents( parent.Parent, state );
      }

      private void TopologyTreeView_AfterCheck( object sender, System.Windows.Forms.TreeViewEventArgs e )
      {
         if ( m_working )
         {
            return;
         }

         try
         {
            m_working = true;
            bool newState = e.Node.Checked;

            // Children are updated before parents so that CheckParents sees their new states when
            // it decides whether a parent is fully checked.
            CheckChildren( e.Node, newState );
            CheckParents( e.Node.Parent, newState );
         }
         finally
         {
            m_working = false;
         }
      }

      private void TopologyTreeView_BeforeCheck( object sender, System.Windows.Forms.TreeViewCancelEventArgs e )
      {
         // This also covers checks set from code by CheckChildren and CheckParents. Nodes whose
         // Tag is not a RecoverySet, such as the root, are never cancelled.
         RecoverySet set = e.Node.Tag as RecoverySet;
         if ( set != null && set.Count == 0 )
         {
            e.Cancel = true;
         }
      }
      #endregion

      public void ResetSelection()
      {
         m_topologyTreeView.Nodes.Clear();
      }


	}
}
