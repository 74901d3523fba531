namespace TELLERA.Harvester.Console.Main
{
    partial class LyncArchiveSummary
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_titleLabel = new System.Windows.Forms.Label();
            this.m_editScheduleButton = new System.Windows.Forms.Button();
            this.m_enableDisableLyncArchive = new System.Windows.Forms.Button();
            this.m_lblDescription = new System.Windows.Forms.Label();
            this.m_sectionPicture = new System.Windows.Forms.PictureBox();
            this.buttonStatistics = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_sectionPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // m_titleLabel
            // 
            this.m_titleLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_titleLabel.Font = new System.Drawing.Font("Trebuchet MS", 13F);
            this.m_titleLabel.ForeColor = System.Drawing.Color.DarkRed;
            this.m_titleLabel.Location = new System.Drawing.Point(0, 0);
            this.m_titleLabel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
            this.m_titleLabel.Name = "m_titleLabel";
            this.m_titleLabel.Size = new System.Drawing.Size(470, 32);
            this.m_titleLabel.TabIndex = 7;
            this.m_titleLabel.Text = "Lync Archive";
            // 
            // m_editScheduleButton
            // 
            this.m_editScheduleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_editScheduleButton.Location = new System.Drawing.Point(199, 76);
            this.m_editScheduleButton.Name = "m_editScheduleButton";
            this.m_editScheduleButton.Size = new System.Drawing.Size(111, 23);
            this.m_editScheduleButton.TabIndex = 8;
            this.m_editScheduleButton.Text = "Edit Settings ...";
            this.m_editScheduleButton.UseVisualStyleBackColor = true;
            this.m_editScheduleButton.Click += new System.EventHandler(this.HandleEditSettingsButtonClick);
            // 
            // m_enableDisableLyncArchive
            // 
            this.m_enableDisableLyncArchive.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_enableDisableLyncArchive.Location = new System.Drawing.Point(82, 76);
            this.m_enableDisableLyncArchive.Name = "m_enableDisableLyncArchive";
            this.m_enableDisableLyncArchive.Size = new System.Drawing.Size(111, 23);
            this.m_enableDisableLyncArchive.TabIndex = 9;
            this.m_enableDisableLyncArchive.Text = "Enable";
            this.m_enableDisableLyncArchive.UseVisualStyleBackColor = true;
            this.m_enableDisableLyncArchive.Click += new System.EventHandler(this.HandleEnableDisableButtonClick);
            // 
            // m_lblDescription
            // 
            this.m_lblDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblDescription.AutoSize = true;
            this.m_lblDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblDescription.Location = new System.Drawing.Point(79, 32);
            this.m_lblDescription.Name = "m_lblDescription";
            this.m_lblDescription.Size = new System.Drawing.Size(60, 13);
            this.m_lblDescription.TabIndex = 10;
            this.m_lblDescription.Text = "Description";
            // 
            // m_sectionPicture
            // 
            this.m_sectionPicture.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_sectionPicture.Image = global::TELLERA.Harvester.Console.Properties.Resources.archive;
            this.m_sectionPicture.Location = new System.Drawing.Point(0, 32);
            this.m_sectionPicture.Name = "m_sectionPicture";
            this.m_sectionPicture.Size = new System.Drawing.Size(73, 70);
            this.m_sectionPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.m_sectionPicture.TabIndex = 11;
            this.m_sectionPicture.TabStop = false;
            // 
            // buttonStatistics
            // 
            this.buttonStatistics.Location = new System.Drawing.Point(316, 76);
            this.buttonStatistics.Name = "buttonStatistics";
            this.buttonStatistics.Size = new System.Drawing.Size(117, 23);
            this.buttonStatistics.TabIndex = 12;
            this.buttonStatistics.Text = "Statistics";
            this.buttonStatistics.UseVisualStyleBackColor = true;
            this.buttonStatistics.Click += new System.EventHandler(this.buttonStatistics_Click);
            // 
            // LyncArchiveSummary
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonStatistics);
            this.Controls.Add(this.m_sectionPicture);
            this.Controls.Add(this.m_lblDescription);
            this.Controls.Add(this.m_editScheduleButton);
            this.Controls.Add(this.m_enableDisableLyncArchive);
            this.Controls.Add(this.m_titleLabel);
            this.Name = "LyncArchiveSummary";
            this.Size = new System.Drawing.Size(470, 102);
            ((System.ComponentModel.ISupportInitialize)(this.m_sectionPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label m_titleLabel;
        private System.Windows.Forms.Button m_editScheduleButton;
        private System.Windows.Forms.Button m_enableDisableLyncArchive;
        private System.Windows.Forms.Label m_lblDescription;
        private System.Windows.Forms.PictureBox m_sectionPicture;
        private System.Windows.Forms.Button buttonStatistics;
    }
}
