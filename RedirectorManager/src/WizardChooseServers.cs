/*
 * Wizard page that splits the checked servers of every site between two trees: a From tree on the
 * left and a To tree on the right, which holds the servers that are handed on. Each server's
 * IsFrom flag decides its side. The buttons only change these flags, then DrawFromToLists clears
 * and rebuilds both trees from the shared site list, so the trees keep no state of their own.
 * OnSetActive takes the site list from the wizard if none was set and draws the trees.
 * OnWizardNext passes the checked, enabled servers on the To side back to the wizard as
 * ActiveServerList.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SMS.Windows.Forms;

using System.Collections.Generic;
using System.Linq;


namespace RedirectorManager
{
    public class WizardChooseServers : InteriorWizardPage
	{
        /// <summary>
        /// Page key passed to getText together with m_Action, so this page's strings are looked up.
        /// </summary>
        private static readonly int page = 1;
        private Button btn_Add;
        private Button btn_AddAll;
        private Button btn_Remove;
        private Button btn_RemoveAll;
        private IContainer components;
        private ImageList imgl_Topology;
        private Label lbl_From;
        private Label lbl_To;
        /// <summary>
        /// Sites whose servers carry the IsChecked, IsFrom and IsEnabled flags that drive both
        /// trees; set by SetServers, or read from the wizard on first activation if still null.
        /// </summary>
        private IList m_siteList;
        /// <summary>
        /// The ACTION given to the constructor, kept as an int because it is the first key of every
        /// text lookup.
        /// </summary>
        private int m_Action;
        private TreeView treev_FromList;
        private TreeView treev_ToList;
        private WizardText wizardText;
        

        /// <summary>
        /// Builds no controls and leaves m_Action at 0.
        /// </summary>
        public WizardChooseServers()
        {
            wizardText = WizardText.getInstance();
        }

		public WizardChooseServers(ACTION action)
		{
            wizardText = WizardText.getInstance();
            // This call is required by the Windows.Forms Designer.
			this.InitializeComponent();

            m_Action = (int) action;
		}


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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardChooseServers));
            this.btn_Remove = new System.Windows.Forms.Button();
            this.btn_RemoveAll = new System.Windows.Forms.Button();
            this.btn_Add = new System.Windows.Forms.Button();
            this.btn_AddAll = new System.Windows.Forms.Button();
            this.treev_ToList = new System.Windows.Forms.TreeView();
            this.imgl_Topology = new System.Windows.Forms.ImageList(this.components);
            this.treev_FromList = new System.Windows.Forms.TreeView();
            this.lbl_From = new System.Windows.Forms.Label();
            this.lbl_To = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_headerPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // m_titleLabel
            // 
            this.m_titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold);
            this.m_titleLabel.Text = "Choose the servers to install the event sink on.";
            // 
            // m_subtitleLabel
            // 
            this.m_subtitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F);
            this.m_subtitleLabel.Text = "Please choose the list of servers to install the event sink on.";
            // 
            // m_headerPicture
            // 
            this.m_headerPicture.Image = ((System.Drawing.Image)(resources.GetObject("m_headerPicture.Image")));
            // 
            // btn_Remove
            // 
            this.btn_Remove.Location = new System.Drawing.Point(208, 208);
            this.btn_Remove.Name = "btn_Remove";
            this.btn_Remove.Size = new System.Drawing.Size(80, 23);
            this.btn_Remove.TabIndex = 11;
            this.btn_Remove.Text = "<- Remove";
            this.btn_Remove.Click += new System.EventHandler(this.btn_Remove_Click);
            // 
            // btn_RemoveAll
            // 
            this.btn_RemoveAll.Location = new System.Drawing.Point(208, 240);
            this.btn_RemoveAll.Name = "btn_RemoveAll";
            this.btn_RemoveAll.Size = new System.Drawing.Size(80, 23);
            this.btn_RemoveAll.TabIndex = 10;
            this.btn_RemoveAll.Text = "Remove All";
            this.btn_RemoveAll.Click += new System.EventHandler(this.btn_RemoveAll_Click);
            // 
            // btn_Add
            // 
            this.btn_Add.Location = new System.Drawing.Point(208, 136);
            this.btn_Add.Name = "btn_Add";
            this.btn_Add.Size = new System.Drawing.Size(80, 23);
            this.btn_Add.TabIndex = 9;
            this.btn_Add.Text = "Add ->";
            this.btn_Add.Click += new System.EventHandler(this.btn_Add_Click);
            // 
            // btn_AddAll
            // 
            this.btn_AddAll.Location = new System.Drawing.Point(208, 168);
            this.btn_AddAll.Name = "btn_AddAll";
            this.btn_AddAll.Size = new System.Drawing.Size(80, 23);
            this.btn_AddAll.TabIndex = 8;
            this.btn_AddAll.Text = "Add All";
            this.btn_AddAll.Click += new System.EventHandler(this.btn_AddAll_Click);
            // 
            // treev_ToList
            // 
            this.treev_ToList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treev_ToList.ImageIndex = 0;
            this.treev_ToList.ImageList = this.imgl_Topology;
            this.treev_ToList.Location = new System.Drawing.Point(296, 88);
            this.treev_ToList.Name = "treev_ToList";
            this.treev_ToList.SelectedImageIndex = 0;
            this.treev_ToList.Size = new System.Drawing.Size(192, 224);
            this.treev_ToList.TabIndex = 7;
            this.treev_ToList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treev_ToList_AfterSelect);
            // 
            // imgl_Topology
            // 
            this.imgl_Topology.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgl_Topology.ImageStream")));
            this.imgl_Topology.TransparentColor = System.Drawing.Color.Transparent;
            this.imgl_Topology.Images.SetKeyName(0, "");
            this.imgl_Topology.Images.SetKeyName(1, "");
            // 
            // treev_FromList
            // 
            this.treev_FromList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treev_FromList.ImageIndex = 0;
            this.treev_FromList.ImageList = this.imgl_Topology;
            this.treev_FromList.Location = new System.Drawing.Point(8, 88);
            this.treev_FromList.Name = "treev_FromList";
            this.treev_FromList.SelectedImageIndex = 0;
            this.treev_FromList.Size = new System.Drawing.Size(192, 224);
            this.treev_FromList.TabIndex = 6;
            this.treev_FromList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treev_FromList_AfterSelect);
            this.treev_FromList.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treev_FromList_BeforeSelect);
            // 
            // lbl_From
            // 
            this.lbl_From.Location = new System.Drawing.Point(16, 64);
            this.lbl_From.Name = "lbl_From";
            this.lbl_From.Size = new System.Drawing.Size(136, 23);
            this.lbl_From.TabIndex = 12;
            this.lbl_From.Text = "lbl_From";
            // 
            // lbl_To
            // 
            this.lbl_To.Location = new System.Drawing.Point(304, 64);
            this.lbl_To.Name = "lbl_To";
            this.lbl_To.Size = new System.Drawing.Size(136, 23);
            this.lbl_To.TabIndex = 13;
            this.lbl_To.Text = "lbl_To";
            // 
            // WizardChooseServers
            // 
            this.Controls.Add(this.lbl_To);
            this.Controls.Add(this.lbl_From);
            this.Controls.Add(this.btn_Remove);
            this.Controls.Add(this.btn_RemoveAll);
            this.Controls.Add(this.btn_Add);
            this.Controls.Add(this.btn_AddAll);
            this.Controls.Add(this.treev_ToList);
            this.Controls.Add(this.treev_FromList);
            this.Name = "WizardChooseServers";
            this.Size = new System.Drawing.Size(496, 352);
            this.Controls.SetChildIndex(this.m_headerPanel, 0);
            this.Controls.SetChildIndex(this.m_headerSeparator, 0);
            this.Controls.SetChildIndex(this.m_titleLabel, 0);
            this.Controls.SetChildIndex(this.m_subtitleLabel, 0);
            this.Controls.SetChildIndex(this.m_headerPicture, 0);
            this.Controls.SetChildIndex(this.treev_FromList, 0);
            this.Controls.SetChildIndex(this.treev_ToList, 0);
            this.Controls.SetChildIndex(this.btn_AddAll, 0);
            this.Controls.SetChildIndex(this.btn_Add, 0);
            this.Controls.SetChildIndex(this.btn_RemoveAll, 0);
            this.Controls.SetChildIndex(this.btn_Remove, 0);
            this.Controls.SetChildIndex(this.lbl_From, 0);
            this.Controls.SetChildIndex(this.lbl_To, 0);
            ((System.ComponentModel.ISupportInitialize)(this.m_headerPicture)).EndInit();
            this.ResumeLayout(false);

        } 
		#endregion


        /// <summary>
        /// Fills the captions for the current action, makes sure a site list is present, then
        /// redraws both trees; returns false, with nothing changed, when the base page refuses
        /// activation.
        /// </summary>
        protected override bool OnSetActive()
        {
            if (!base.OnSetActive())
                return false;

            // Only Back for now; DrawFromToLists ends in SetButtons, which adds Next once the To
            // tree has nodes.
            base.Wizard.SetWizardButtons(SMS.Windows.Forms.WizardButton.Back);

            ((MainWizardForm)Wizard).Title = wizardText.getText(m_Action, page, 0);
            // Index 0 above gave the wizard title; 1 to 4 give header title, subtitle and the
            // captions over the From and To trees.
            m_titleLabel.Text = wizardText.getText(m_Action, page, 1);
            m_subtitleLabel.Text = wizardText.getText(m_Action, page, 2);
            lbl_From.Text = wizardText.getText(m_Action, page, 3);
            lbl_To.Text = wizardText.getText(m_Action, page, 4);

            treev_ToList.Nodes.Clear();

            // Get servers from wizard
            if (m_siteList == null)
                m_siteList = ((MainWizardForm)Wizard).ServerList;

            DrawFromToLists();
            return true;
        }

        /// <summary>
        /// Collects the servers to act on before moving forward.
        /// </summary>
        protected override string OnWizardNext()
        {
            ArrayList ListOfActiveServers = new ArrayList();

            foreach (UISite site in m_siteList)
            {
                foreach (UIServer server in site.Servers)
                {
                    // IsFrom false means the server sits in the To tree; greyed (disabled) servers
                    // there are left out, and unchecked servers never appear in either tree.
                    if ((server.IsChecked == true) && (server.IsEnabled == true) && (server.IsFrom == false))
                    {
                        ListOfActiveServers.Add(server);
                    }
                }
            }
            ((MainWizardForm)Wizard).ActiveServerList = ListOfActiveServers;
           
            return base.OnWizardNext();
        }

        /// <summary>
        /// Puts one node per site into the From tree and marks every checked server as From, so all
        /// selectable servers start on the left.
        /// </summary>
        public void SetServers(IList sites)
        {
            m_siteList = sites;
            int listSiteIndex = -1;

            foreach (UISite site in m_siteList)
            {
                AddAsSite(site, treev_FromList);
                if (checkedServers(site) > 0)
                {
                    // AddAsServer finds the parent by index, so this is the index of the site node
                    // just appended.
                    listSiteIndex = treev_FromList.Nodes.Count - 1;
                    foreach (UIServer server in site.Servers)
                    {
                        if (server.IsChecked)
                        {
                            AddAsServer(listSiteIndex, server, treev_FromList);
                            server.IsFrom = true;
                        }//end if
                    }//end foreach
                }//end if
            }//end foreach

        }//end function

        private int checkedServers(UISite site)
        {

            // Sites where this is 0 are left out of both trees.
            return (from UIServer server in site.Servers where server.IsChecked select server).Count();

        }//end function

        /// <summary>
        /// Rebuilds both trees from the IsFrom flags and then updates the wizard buttons; every
        /// button handler ends here.
        /// </summary>
        private void DrawFromToLists()
        {
            treev_FromList.BeginUpdate();
            treev_ToList.BeginUpdate();
            
            treev_FromList.Nodes.Clear();
            treev_ToList.Nodes.Clear();
            // Each counter starts at -1 and grows only when a site node is added to its tree, so
            // it is always the index of that tree's last site node. Example: site A has only To
            // servers and site B has both. For A, FROM stays -1 and TO becomes 0. For B, FROM
            // becomes 0 and TO becomes 1. A server is only added to a tree whose site node was
            // just added, because serverStateCount counted it.
            int listSiteIndexFROM = -1;
            int listSiteIndexTO = -1;

            foreach (UISite site in m_siteList)
            {
                if (checkedServers(site) > 0)
                {
                    if (serverStateCount(site, true) > 0)
                    {
                        listSiteIndexFROM++;
                        AddAsSite(site, treev_FromList);
                    }//end if
                    if (serverStateCount(site, false) > 0)
                    {
                        listSiteIndexTO++;
                        AddAsSite(site, treev_ToList);
                    }//end if

                    foreach (UIServer server in site.Servers)
                    {
                        if (server.IsFrom && server.IsChecked)
                        {
                            AddAsServer(listSiteIndexFROM, server, treev_FromList);
                        }
                        else if (server.IsChecked)
                        {
                            AddAsServer(listSiteIndexTO, server, treev_ToList);
                        }
                    }//end foreach
                }//end if
            }//end foreach

            treev_ToList.ExpandAll();
            treev_FromList.ExpandAll();

            treev_ToList.EndUpdate();
            treev_FromList.EndUpdate();
            
            SetButtons();

        }//end function

        //counting checked servers with a specific state... 
        private int serverStateCount(UISite site, bool fromState)
        {
            // Checked servers of the site on the requested side; a site gets a node in a tree only
            // when this is above 0.
            var query = from UIServer server in site.Servers where server.IsChecked && server.IsFrom == fromState select server;

            return query.Count();
        }

        #region TreeView
        /// <summary>
        /// Bold top-level node with image 0; the UISite is kept in Tag so the handlers can tell
        /// sites from servers.
        /// </summary>
        private void AddAsSite(UISite site, TreeView treeView)
        {
            TreeNode node = new TreeNode {
                    Tag = site,
                    NodeFont = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold),
                    Text = site.Name,
                    ImageIndex = 0,
                    SelectedImageIndex = 0
                };

            treeView.Nodes.Add(node);
        }

        /// <summary>
        /// siteIndex must be the index of an existing site node in treeView, or the indexer throws.
        /// </summary>
        private void AddAsServer(int siteIndex, UIServer server, TreeView treeView)
        {
            TreeNode node = new TreeNode {
                        Tag = server
                    };

            // Disabled servers are shown in grey italics; the From tree will not let them be
            // selected.
            if (!server.IsEnabled)
            {
                node.NodeFont = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic);
                node.ForeColor = SystemColors.GrayText;
            }
            else
            {
                node.NodeFont = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
            }
            // Image 1 when not selected, 0 when selected; the AfterSelect handlers reset the
            // selected image to 1 for servers so their icon stays the same.
            node.ImageIndex = 1;
            node.SelectedImageIndex = 0;
            node.Text = server.Name;
            
            treeView.Nodes[siteIndex].Nodes.Add(node);
        }

        private void btn_Add_Click(object sender, EventArgs e)
        {
            TreeNode node = treev_FromList.SelectedNode;
            if (node == null) return;

            AddNode(node);
            DrawFromToLists();
        }

        /// <summary>
        /// A site node moves all of its servers, disabled ones too, though those cannot be selected
        /// one by one.
        /// </summary>
        private void AddNode(TreeNode node)
        {
            if (node == null) return;

            UISite site = node.Tag as UISite;
            UIServer server = node.Tag as UIServer;

            // It is a site - recursively call
            if (site != null)
            {
                foreach(TreeNode child in node.Nodes)
                {
                    AddNode(child);
                } 
            }
            else if (server != null)
            {
                // Clearing IsFrom moves the server to the To side at the next redraw.
                server.IsFrom = false;
            }
            
            // Expand the parent if possible
            if (node.Parent != null)
            {
                node.Parent.Expand();
            }

            treev_FromList.SelectedNode = null;
            treev_ToList.SelectedNode = null;
        }

        /// <summary>
        /// Moves the selected To node, or every server under a selected site, back to the From
        /// side.
        /// </summary>
        private void btn_Remove_Click(object sender, EventArgs e)
        {
            TreeNode node = treev_ToList.SelectedNode;
            if (node == null) return;

            treev_FromList.BeginUpdate();
            treev_ToList.BeginUpdate();

            RemoveNode(node);

            treev_FromList.EndUpdate();
            treev_ToList.EndUpdate();

            DrawFromToLists();
        }

        /// <summary>
        /// Mirror of AddNode: sets IsFrom to true for the node's server or, for a site, for each of
        /// its servers.
        /// </summary>
        private void RemoveNode(TreeNode node)
        {
            if (node == null) return;

            UISite site = node.Tag as UISite;
            UIServer server = node.Tag as UIServer;
            
            // It is a site - recursively call
            if (site != null)
            {
                foreach (TreeNode child in node.Nodes)
                {
                    RemoveNode(child);
                }
            }
            else if (server != null)
            {
                server.IsFrom = true;
            }

            // Expand the parent if possible
            if (node.Parent != null)
            {
                node.Parent.Expand();
            }
            treev_FromList.SelectedNode = null;
            treev_ToList.SelectedNode = null;
        }

        /// <summary>
        /// Moves every server to the To side, then redraws.
        /// </summary>
        private void btn_AddAll_Click(object sender, EventArgs e)
        {
            treev_FromList.BeginUpdate();
            treev_ToList.BeginUpdate();

            ChangeAll(false);

            treev_FromList.EndUpdate();
            treev_ToList.EndUpdate();

            DrawFromToLists();
        }

        
        /// <summary>
        /// Moves every server back to the From side, then redraws.
        /// </summary>
        private void btn_RemoveAll_Click(object sender, EventArgs e)
        {
            treev_FromList.BeginUpdate();
            treev_ToList.BeginUpdate();

            ChangeAll(true);

            treev_FromList.EndUpdate();
            treev_ToList.EndUpdate();

            DrawFromToLists();
        }

        /// <summary>
        /// Sets the flag on every server, unchecked and disabled ones included; unchecked servers
        /// stay out of both trees anyway.
        /// </summary>
        private void ChangeAll(bool isFrom)
        {
            foreach (UISite site in m_siteList)
            {
                foreach(UIServer server in site.Servers)
                {
                    server.IsFrom = isFrom;
                }
            }
        }

        private void treev_FromList_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Both site and server tags are read as UIBase, so a Tag of any other type makes this
            // cast throw.
            UIBase item = (UIBase) e.Node.Tag;
            if (!item.IsEnabled)
            {
                // Cancelling keeps a disabled site or server from being selected, so Add cannot
                // start from it.
                e.Cancel = true;
                treev_FromList.SelectedNode = null;
            }
        }
        

        /// <summary>
        /// Sets the selected image to 0 for a site and 1 for a server.
        /// </summary>
        private void treev_FromList_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (treev_FromList.SelectedNode == null)
            {
                return;
            }
            treev_FromList.BeginUpdate();

            UISite site = e.Node.Tag as UISite;
            treev_FromList.SelectedNode.SelectedImageIndex = site != null ? 0 : 1;

            treev_FromList.EndUpdate();
        }

        private void treev_ToList_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (treev_ToList.SelectedNode == null)
            {
                return;
            }

            treev_ToList.BeginUpdate();

            UISite site = e.Node.Tag as UISite;
            treev_ToList.SelectedNode.SelectedImageIndex = site != null ? 0 : 1;
            
            treev_ToList.EndUpdate();
        }
        #endregion

        /// <summary>
        /// Next is offered only while at least one site has servers on the To side, so the wizard
        /// cannot go on with an empty target list.
        /// </summary>
        private void SetButtons()
        {
            if (treev_ToList.Nodes.Count > 0)
            {
                Wizard.SetWizardButtons(SMS.Windows.Forms.WizardButton.Back | SMS.Windows.Forms.WizardButton.Next);
            }
            else
            {
                Wizard.SetWizardButtons(SMS.Windows.Forms.WizardButton.Back);
            }
        }
	}
}
