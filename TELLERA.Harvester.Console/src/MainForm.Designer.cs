namespace TELLERA.Harvester.Console
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.m_taskPane = new XPExplorerBar.TaskPane();
            this.m_vaultBoxExpando = new XPExplorerBar.Expando();
            this.m_configurationTaskItem = new XPExplorerBar.TaskItem();
            this.m_telleraTaskItem = new XPExplorerBar.TaskItem();
            this.m_diagnosticsExpando = new XPExplorerBar.Expando();
            this.m_traceMessageTaskItem = new XPExplorerBar.TaskItem();
            this.m_zoneCheckTaskItem = new XPExplorerBar.TaskItem();
            this.m_headerPanel = new System.Windows.Forms.Panel();
            this.m_appTitleLabel = new System.Windows.Forms.Label();
            this.m_contentFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.m_descriptionLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_taskPane)).BeginInit();
            this.m_taskPane.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_vaultBoxExpando)).BeginInit();
            this.m_vaultBoxExpando.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_diagnosticsExpando)).BeginInit();
            this.m_diagnosticsExpando.SuspendLayout();
            this.m_headerPanel.SuspendLayout();
            this.m_contentFlowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_taskPane
            // 
            this.m_taskPane.AutoScrollMargin = new System.Drawing.Size(12, 12);
            this.m_taskPane.CustomSettings.GradientEndColor = System.Drawing.Color.FromArgb(((int)(((byte)(253)))), ((int)(((byte)(236)))), ((int)(((byte)(204)))));
            this.m_taskPane.CustomSettings.GradientStartColor = System.Drawing.Color.FromArgb(((int)(((byte)(253)))), ((int)(((byte)(236)))), ((int)(((byte)(204)))));
            this.m_taskPane.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_taskPane.Expandos.AddRange(new XPExplorerBar.Expando[] {
            this.m_vaultBoxExpando,
            this.m_diagnosticsExpando});
            this.m_taskPane.Location = new System.Drawing.Point(0, 67);
            this.m_taskPane.Name = "m_taskPane";
            this.m_taskPane.Size = new System.Drawing.Size(210, 575);
            this.m_taskPane.TabIndex = 6;
            // 
            // m_vaultBoxExpando
            // 
            this.m_vaultBoxExpando.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_vaultBoxExpando.AutoLayout = true;
            this.m_vaultBoxExpando.CanCollapse = false;
            this.m_vaultBoxExpando.CustomHeaderSettings.NormalBorder = new XPExplorerBar.Border(2, 2, 2, 0);
            this.m_vaultBoxExpando.CustomHeaderSettings.NormalBorderColor = System.Drawing.Color.Gray;
            this.m_vaultBoxExpando.CustomHeaderSettings.NormalGradientEndColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.m_vaultBoxExpando.CustomHeaderSettings.NormalGradientStartColor = System.Drawing.Color.DarkGray;
            this.m_vaultBoxExpando.CustomHeaderSettings.SpecialBorderColor = System.Drawing.Color.Gray;
            this.m_vaultBoxExpando.CustomHeaderSettings.SpecialGradientEndColor = System.Drawing.Color.Gainsboro;
            this.m_vaultBoxExpando.CustomHeaderSettings.SpecialGradientStartColor = System.Drawing.Color.Gray;
            this.m_vaultBoxExpando.CustomHeaderSettings.TitleFont = new System.Drawing.Font("Trebuchet MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_vaultBoxExpando.CustomHeaderSettings.TitleGradient = true;
            this.m_vaultBoxExpando.CustomHeaderSettings.TitleRadius = 5;
            this.m_vaultBoxExpando.CustomSettings.NormalBackColor = System.Drawing.Color.White;
            this.m_vaultBoxExpando.CustomSettings.NormalBorderColor = System.Drawing.Color.Silver;
            this.m_vaultBoxExpando.CustomSettings.SpecialBackColor = System.Drawing.Color.White;
            this.m_vaultBoxExpando.CustomSettings.SpecialBorderColor = System.Drawing.Color.Silver;
            this.m_vaultBoxExpando.ExpandedHeight = 80;
            this.m_vaultBoxExpando.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.m_vaultBoxExpando.ForeColor = System.Drawing.Color.Black;
            this.m_vaultBoxExpando.Items.AddRange(new System.Windows.Forms.Control[] {
            this.m_configurationTaskItem,
            this.m_telleraTaskItem});
            this.m_vaultBoxExpando.Location = new System.Drawing.Point(12, 12);
            this.m_vaultBoxExpando.Name = "m_vaultBoxExpando";
            this.m_vaultBoxExpando.Size = new System.Drawing.Size(186, 80);
            this.m_vaultBoxExpando.SpecialGroup = true;
            this.m_vaultBoxExpando.TabIndex = 0;
            this.m_vaultBoxExpando.Text = "VaultBox";
            // 
            // m_configurationTaskItem
            // 
            this.m_configurationTaskItem.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_configurationTaskItem.BackColor = System.Drawing.Color.Transparent;
            this.m_configurationTaskItem.Image = ((System.Drawing.Image)(resources.GetObject("m_configurationTaskItem.Image")));
            this.m_configurationTaskItem.Location = new System.Drawing.Point(12, 33);
            this.m_configurationTaskItem.Name = "m_configurationTaskItem";
            this.m_configurationTaskItem.Size = new System.Drawing.Size(160, 16);
            this.m_configurationTaskItem.TabIndex = 0;
            this.m_configurationTaskItem.Text = "Configuration";
            this.m_configurationTaskItem.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.m_configurationTaskItem.UseVisualStyleBackColor = false;
            this.m_configurationTaskItem.Click += new System.EventHandler(this.HandleConfigurationItemClicked);
            // 
            // m_telleraTaskItem
            // 
            this.m_telleraTaskItem.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_telleraTaskItem.BackColor = System.Drawing.Color.Transparent;
            this.m_telleraTaskItem.Image = ((System.Drawing.Image)(resources.GetObject("m_telleraTaskItem.Image")));
            this.m_telleraTaskItem.Location = new System.Drawing.Point(12, 53);
            this.m_telleraTaskItem.Name = "m_telleraTaskItem";
            this.m_telleraTaskItem.Size = new System.Drawing.Size(160, 16);
            this.m_telleraTaskItem.TabIndex = 1;
            this.m_telleraTaskItem.Text = "Login to TELLERA ";
            this.m_telleraTaskItem.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.m_telleraTaskItem.UseVisualStyleBackColor = false;
            this.m_telleraTaskItem.Click += new System.EventHandler(this.HandleGoToTELLERAClick);
            // 
            // m_diagnosticsExpando
            // 
            this.m_diagnosticsExpando.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_diagnosticsExpando.AutoLayout = true;
            this.m_diagnosticsExpando.CustomHeaderSettings.NormalBorder = new XPExplorerBar.Border(2, 2, 2, 0);
            this.m_diagnosticsExpando.CustomHeaderSettings.NormalBorderColor = System.Drawing.Color.Gray;
            this.m_diagnosticsExpando.CustomHeaderSettings.NormalGradientEndColor = System.Drawing.Color.Silver;
            this.m_diagnosticsExpando.CustomHeaderSettings.NormalGradientStartColor = System.Drawing.Color.Gainsboro;
            this.m_diagnosticsExpando.CustomHeaderSettings.SpecialBorderColor = System.Drawing.Color.Gray;
            this.m_diagnosticsExpando.CustomHeaderSettings.TitleFont = new System.Drawing.Font("Trebuchet MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_diagnosticsExpando.CustomHeaderSettings.TitleGradient = true;
            this.m_diagnosticsExpando.CustomHeaderSettings.TitleRadius = 5;
            this.m_diagnosticsExpando.CustomSettings.NormalBackColor = System.Drawing.Color.White;
            this.m_diagnosticsExpando.CustomSettings.NormalBorderColor = System.Drawing.Color.White;
            this.m_diagnosticsExpando.CustomSettings.SpecialBorderColor = System.Drawing.Color.White;
            this.m_diagnosticsExpando.ExpandedHeight = 80;
            this.m_diagnosticsExpando.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.m_diagnosticsExpando.ForeColor = System.Drawing.Color.Black;
            this.m_diagnosticsExpando.Items.AddRange(new System.Windows.Forms.Control[] {
            this.m_traceMessageTaskItem,
            this.m_zoneCheckTaskItem});
            this.m_diagnosticsExpando.Location = new System.Drawing.Point(12, 104);
            this.m_diagnosticsExpando.Name = "m_diagnosticsExpando";
            this.m_diagnosticsExpando.Size = new System.Drawing.Size(186, 80);
            this.m_diagnosticsExpando.TabIndex = 0;
            this.m_diagnosticsExpando.Text = "Diagnostics";
            this.m_diagnosticsExpando.Visible = false;
            // 
            // m_traceMessageTaskItem
            // 
            this.m_traceMessageTaskItem.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_traceMessageTaskItem.BackColor = System.Drawing.Color.Transparent;
            this.m_traceMessageTaskItem.Image = ((System.Drawing.Image)(resources.GetObject("m_traceMessageTaskItem.Image")));
            this.m_traceMessageTaskItem.Location = new System.Drawing.Point(12, 33);
            this.m_traceMessageTaskItem.Name = "m_traceMessageTaskItem";
            this.m_traceMessageTaskItem.Size = new System.Drawing.Size(160, 16);
            this.m_traceMessageTaskItem.TabIndex = 0;
            this.m_traceMessageTaskItem.Text = "Send Trace Message";
            this.m_traceMessageTaskItem.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.m_traceMessageTaskItem.UseVisualStyleBackColor = false;
            // 
            // m_zoneCheckTaskItem
            // 
            this.m_zoneCheckTaskItem.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_zoneCheckTaskItem.BackColor = System.Drawing.Color.Transparent;
            this.m_zoneCheckTaskItem.Image = ((System.Drawing.Image)(resources.GetObject("m_zoneCheckTaskItem.Image")));
            this.m_zoneCheckTaskItem.Location = new System.Drawing.Point(12, 53);
            this.m_zoneCheckTaskItem.Name = "m_zoneCheckTaskItem";
            this.m_zoneCheckTaskItem.Size = new System.Drawing.Size(160, 16);
            this.m_zoneCheckTaskItem.TabIndex = 1;
            this.m_zoneCheckTaskItem.Text = "Check Zones in DNS";
            this.m_zoneCheckTaskItem.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.m_zoneCheckTaskItem.UseVisualStyleBackColor = false;
            // 
            // m_headerPanel
            // 
            this.m_headerPanel.BackgroundImage = global::TELLERA.Harvester.Console.Properties.Resources.bcknd_header;
            this.m_headerPanel.Controls.Add(this.m_appTitleLabel);
            this.m_headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_headerPanel.Location = new System.Drawing.Point(0, 0);
            this.m_headerPanel.Name = "m_headerPanel";
            this.m_headerPanel.Size = new System.Drawing.Size(717, 67);
            this.m_headerPanel.TabIndex = 1;
            // 
            // m_appTitleLabel
            // 
            this.m_appTitleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_appTitleLabel.AutoSize = true;
            this.m_appTitleLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_appTitleLabel.Font = new System.Drawing.Font("Trebuchet MS", 22F);
            this.m_appTitleLabel.ForeColor = System.Drawing.Color.White;
            this.m_appTitleLabel.Location = new System.Drawing.Point(469, 9);
            this.m_appTitleLabel.Name = "m_appTitleLabel";
            this.m_appTitleLabel.Size = new System.Drawing.Size(248, 38);
            this.m_appTitleLabel.TabIndex = 2;
            this.m_appTitleLabel.Text = "VaultBox Console";
            // 
            // m_contentFlowLayoutPanel
            // 
            this.m_contentFlowLayoutPanel.AutoScroll = true;
            this.m_contentFlowLayoutPanel.Controls.Add(this.label1);
            this.m_contentFlowLayoutPanel.Controls.Add(this.m_descriptionLabel);
            this.m_contentFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_contentFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.m_contentFlowLayoutPanel.Location = new System.Drawing.Point(210, 67);
            this.m_contentFlowLayoutPanel.Name = "m_contentFlowLayoutPanel";
            this.m_contentFlowLayoutPanel.Size = new System.Drawing.Size(507, 575);
            this.m_contentFlowLayoutPanel.TabIndex = 7;
            this.m_contentFlowLayoutPanel.WrapContents = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Trebuchet MS", 13F);
            this.label1.ForeColor = System.Drawing.Color.DarkRed;
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Margin = new System.Windows.Forms.Padding(3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(185, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = "VaultBox Components";
            // 
            // m_descriptionLabel
            // 
            this.m_descriptionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_descriptionLabel.Location = new System.Drawing.Point(10, 39);
            this.m_descriptionLabel.Margin = new System.Windows.Forms.Padding(10);
            this.m_descriptionLabel.Name = "m_descriptionLabel";
            this.m_descriptionLabel.Size = new System.Drawing.Size(171, 30);
            this.m_descriptionLabel.TabIndex = 2;
            this.m_descriptionLabel.Text = "The VaultBox is responsible for receiving, gathering, compressing, encrypting, and" +
                " transferring mail data to TELLERA.";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(717, 642);
            this.Controls.Add(this.m_contentFlowLayoutPanel);
            this.Controls.Add(this.m_taskPane);
            this.Controls.Add(this.m_headerPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "VaultBox Console";
            this.Shown += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_taskPane)).EndInit();
            this.m_taskPane.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_vaultBoxExpando)).EndInit();
            this.m_vaultBoxExpando.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_diagnosticsExpando)).EndInit();
            this.m_diagnosticsExpando.ResumeLayout(false);
            this.m_headerPanel.ResumeLayout(false);
            this.m_headerPanel.PerformLayout();
            this.m_contentFlowLayoutPanel.ResumeLayout(false);
            this.m_contentFlowLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel m_headerPanel;
        private System.Windows.Forms.Label m_appTitleLabel;
        private XPExplorerBar.TaskPane m_taskPane;
        private XPExplorerBar.Expando m_vaultBoxExpando;
        private XPExplorerBar.TaskItem m_configurationTaskItem;
        private XPExplorerBar.Expando m_diagnosticsExpando;
        private XPExplorerBar.TaskItem m_traceMessageTaskItem;
        private XPExplorerBar.TaskItem m_zoneCheckTaskItem;
        private XPExplorerBar.TaskItem m_telleraTaskItem;
        private System.Windows.Forms.FlowLayoutPanel m_contentFlowLayoutPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label m_descriptionLabel;
    }
}
