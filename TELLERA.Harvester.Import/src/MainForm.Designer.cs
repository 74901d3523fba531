namespace TELLERA.Harvester.Import
{
    public partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Local Windows Controls

        private System.Windows.Forms.MenuStrip m_menu;
        private System.Windows.Forms.ToolStripMenuItem m_menuFile;
        private System.Windows.Forms.ToolStripMenuItem m_menuFileNew;
        private System.Windows.Forms.ToolStripMenuItem m_menuFileOpen;
        private System.Windows.Forms.ToolStripMenuItem m_menuFileSave;
        private System.Windows.Forms.ToolStripSeparator m_menuFileSeparator1;
        private System.Windows.Forms.ToolStripMenuItem m_menuFileEditConfig;
        private System.Windows.Forms.ToolStripSeparator m_menuFileSeparator2;
        private System.Windows.Forms.ToolStripMenuItem m_menuFileExit;
        private System.Windows.Forms.ToolStrip m_toolbar;
        private System.Windows.Forms.ToolStripButton m_toolbarNew;
        private System.Windows.Forms.ToolStripButton m_toolbarOpen;
        private System.Windows.Forms.ToolStripButton m_toolbarSave;
        private System.Windows.Forms.ToolStripButton m_toolbarEditProviderConfiguration;
        private System.Windows.Forms.ToolStripSeparator m_toolbarSeparator;
        private TaskEditor m_tskEditor;

        #endregion

        #region Local Common Dialog Controls

        private System.Windows.Forms.OpenFileDialog m_dlgOpen;
        private System.Windows.Forms.SaveFileDialog m_dlgSave;

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.m_menu = new System.Windows.Forms.MenuStrip();
            this.m_menuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuFileNew = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuFileOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuFileSave = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuFileSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_menuFileEditConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuFileSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_menuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.m_toolbar = new System.Windows.Forms.ToolStrip();
            this.m_toolbarNew = new System.Windows.Forms.ToolStripButton();
            this.m_toolbarOpen = new System.Windows.Forms.ToolStripButton();
            this.m_toolbarSave = new System.Windows.Forms.ToolStripButton();
            this.m_toolbarSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.m_toolbarEditProviderConfiguration = new System.Windows.Forms.ToolStripButton();
            this.m_dlgOpen = new System.Windows.Forms.OpenFileDialog();
            this.m_dlgSave = new System.Windows.Forms.SaveFileDialog();
            this.m_tskEditor = new TELLERA.Harvester.Import.TaskEditor();
            this.m_menu.SuspendLayout();
            this.m_toolbar.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_menu
            // 
            this.m_menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_menuFile});
            this.m_menu.Location = new System.Drawing.Point(0, 0);
            this.m_menu.Name = "m_menu";
            this.m_menu.Size = new System.Drawing.Size(556, 24);
            this.m_menu.TabIndex = 0;
            // 
            // m_menuFile
            // 
            this.m_menuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_menuFileNew,
            this.m_menuFileOpen,
            this.m_menuFileSave,
            this.m_menuFileSeparator1,
            this.m_menuFileEditConfig,
            this.m_menuFileSeparator2,
            this.m_menuFileExit});
            this.m_menuFile.Name = "m_menuFile";
            this.m_menuFile.Size = new System.Drawing.Size(35, 20);
            this.m_menuFile.Text = "&File";
            // 
            // m_menuFileNew
            // 
            this.m_menuFileNew.Image = global::TELLERA.Harvester.Import.Properties.Resources.New;
            this.m_menuFileNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_menuFileNew.Name = "m_menuFileNew";
            this.m_menuFileNew.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.m_menuFileNew.Size = new System.Drawing.Size(256, 22);
            this.m_menuFileNew.Text = "&New Task Description";
            this.m_menuFileNew.Click += new System.EventHandler(this.HandleNewClick);
            // 
            // m_menuFileOpen
            // 
            this.m_menuFileOpen.Image = global::TELLERA.Harvester.Import.Properties.Resources.Open;
            this.m_menuFileOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_menuFileOpen.Name = "m_menuFileOpen";
            this.m_menuFileOpen.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.m_menuFileOpen.Size = new System.Drawing.Size(256, 22);
            this.m_menuFileOpen.Text = "&Open Task Descrpition ...";
            this.m_menuFileOpen.Click += new System.EventHandler(this.HandleOpenClick);
            // 
            // m_menuFileSave
            // 
            this.m_menuFileSave.Enabled = false;
            this.m_menuFileSave.Image = global::TELLERA.Harvester.Import.Properties.Resources.Save;
            this.m_menuFileSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_menuFileSave.Name = "m_menuFileSave";
            this.m_menuFileSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.m_menuFileSave.Size = new System.Drawing.Size(256, 22);
            this.m_menuFileSave.Text = "&Save Task Description ...";
            this.m_menuFileSave.Click += new System.EventHandler(this.HandleSaveClick);
            // 
            // m_menuFileSeparator1
            // 
            this.m_menuFileSeparator1.Name = "m_menuFileSeparator1";
            this.m_menuFileSeparator1.Size = new System.Drawing.Size(253, 6);
            // 
            // m_menuFileEditConfig
            // 
            this.m_menuFileEditConfig.Image = global::TELLERA.Harvester.Import.Properties.Resources.Edit;
            this.m_menuFileEditConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_menuFileEditConfig.Name = "m_menuFileEditConfig";
            this.m_menuFileEditConfig.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.m_menuFileEditConfig.Size = new System.Drawing.Size(256, 22);
            this.m_menuFileEditConfig.Text = "&Edit Provider Configuration ...";
            this.m_menuFileEditConfig.Click += new System.EventHandler(this.HandleEditConfigClick);
            // 
            // m_menuFileSeparator2
            // 
            this.m_menuFileSeparator2.Name = "m_menuFileSeparator2";
            this.m_menuFileSeparator2.Size = new System.Drawing.Size(253, 6);
            // 
            // m_menuFileExit
            // 
            this.m_menuFileExit.Name = "m_menuFileExit";
            this.m_menuFileExit.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4)));
            this.m_menuFileExit.Size = new System.Drawing.Size(256, 22);
            this.m_menuFileExit.Text = "E&xit";
            this.m_menuFileExit.Click += new System.EventHandler(this.HandleExitClick);
            // 
            // m_toolbar
            // 
            this.m_toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_toolbarNew,
            this.m_toolbarOpen,
            this.m_toolbarSave,
            this.m_toolbarSeparator,
            this.m_toolbarEditProviderConfiguration});
            this.m_toolbar.Location = new System.Drawing.Point(0, 24);
            this.m_toolbar.Name = "m_toolbar";
            this.m_toolbar.Size = new System.Drawing.Size(556, 25);
            this.m_toolbar.TabIndex = 1;
            // 
            // m_toolbarNew
            // 
            this.m_toolbarNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_toolbarNew.Image = global::TELLERA.Harvester.Import.Properties.Resources.New;
            this.m_toolbarNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_toolbarNew.Name = "m_toolbarNew";
            this.m_toolbarNew.Size = new System.Drawing.Size(23, 22);
            this.m_toolbarNew.Text = "New Task Description";
            this.m_toolbarNew.Click += new System.EventHandler(this.HandleNewClick);
            // 
            // m_toolbarOpen
            // 
            this.m_toolbarOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_toolbarOpen.Image = global::TELLERA.Harvester.Import.Properties.Resources.Open;
            this.m_toolbarOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_toolbarOpen.Name = "m_toolbarOpen";
            this.m_toolbarOpen.Size = new System.Drawing.Size(23, 22);
            this.m_toolbarOpen.ToolTipText = "Open Task Description";
            this.m_toolbarOpen.Click += new System.EventHandler(this.HandleOpenClick);
            // 
            // m_toolbarSave
            // 
            this.m_toolbarSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_toolbarSave.Enabled = false;
            this.m_toolbarSave.Image = global::TELLERA.Harvester.Import.Properties.Resources.Save;
            this.m_toolbarSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_toolbarSave.Name = "m_toolbarSave";
            this.m_toolbarSave.Size = new System.Drawing.Size(23, 22);
            this.m_toolbarSave.ToolTipText = "Save Task Description";
            this.m_toolbarSave.Click += new System.EventHandler(this.HandleSaveClick);
            // 
            // m_toolbarSeparator
            // 
            this.m_toolbarSeparator.Name = "m_toolbarSeparator";
            this.m_toolbarSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // m_toolbarEditProviderConfiguration
            // 
            this.m_toolbarEditProviderConfiguration.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_toolbarEditProviderConfiguration.Image = global::TELLERA.Harvester.Import.Properties.Resources.Edit;
            this.m_toolbarEditProviderConfiguration.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_toolbarEditProviderConfiguration.Name = "m_toolbarEditProviderConfiguration";
            this.m_toolbarEditProviderConfiguration.Size = new System.Drawing.Size(23, 22);
            this.m_toolbarEditProviderConfiguration.ToolTipText = "Edit Provider Configuration";
            this.m_toolbarEditProviderConfiguration.Click += new System.EventHandler(this.HandleEditConfigClick);
            // 
            // m_dlgOpen
            // 
            this.m_dlgOpen.DefaultExt = "taskdesc.xml";
            this.m_dlgOpen.Filter = "Import task description files (*.taskdesc.xml)|*.taskdesc.xml";
            this.m_dlgOpen.Title = "Open import task description file";
            // 
            // m_dlgSave
            // 
            this.m_dlgSave.DefaultExt = "taskdesc.xml";
            this.m_dlgSave.Filter = "Import task description files (*.taskdesc.xml)|*.taskdesc.xml";
            this.m_dlgSave.Title = "Save import task description file";
            // 
            // m_tskEditor
            // 
            this.m_tskEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tskEditor.Location = new System.Drawing.Point(0, 49);
            this.m_tskEditor.Name = "m_tskEditor";
            this.m_tskEditor.Size = new System.Drawing.Size(556, 517);
            this.m_tskEditor.TabIndex = 2;
            this.m_tskEditor.Visible = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(556, 566);
            this.Controls.Add(this.m_tskEditor);
            this.Controls.Add(this.m_toolbar);
            this.Controls.Add(this.m_menu);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.m_menu;
            this.MinimumSize = new System.Drawing.Size(564, 600);
            this.Name = "MainForm";
            this.Text = "TELLERA Import";
            this.m_menu.ResumeLayout(false);
            this.m_menu.PerformLayout();
            this.m_toolbar.ResumeLayout(false);
            this.m_toolbar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
