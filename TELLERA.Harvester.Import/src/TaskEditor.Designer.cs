namespace TELLERA.Harvester.Import
{
    public partial class TaskEditor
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
            this.m_pnlSessionConfig = new System.Windows.Forms.Panel();
            this.m_txtJobName = new System.Windows.Forms.TextBox();
            this.m_lblJobName = new System.Windows.Forms.Label();
            this.m_grdSchedule = new TELLERA.Harvester.Console.Main.ScheduleGrid();
            this.SuspendLayout();
            // 
            // m_pnlSessionConfig
            // 
            this.m_pnlSessionConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pnlSessionConfig.Location = new System.Drawing.Point(8, 35);
            this.m_pnlSessionConfig.Name = "m_pnlSessionConfig";
            this.m_pnlSessionConfig.Size = new System.Drawing.Size(539, 134);
            this.m_pnlSessionConfig.TabIndex = 10;
            // 
            // m_txtJobName
            // 
            this.m_txtJobName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtJobName.Location = new System.Drawing.Point(121, 9);
            this.m_txtJobName.Name = "m_txtJobName";
            this.m_txtJobName.Size = new System.Drawing.Size(426, 20);
            this.m_txtJobName.TabIndex = 8;
            // 
            // m_lblJobName
            // 
            this.m_lblJobName.AutoSize = true;
            this.m_lblJobName.Location = new System.Drawing.Point(13, 12);
            this.m_lblJobName.Name = "m_lblJobName";
            this.m_lblJobName.Size = new System.Drawing.Size(58, 13);
            this.m_lblJobName.TabIndex = 7;
            this.m_lblJobName.Text = "Job Name:";
            // 
            // m_grdSchedule
            // 
            this.m_grdSchedule.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_grdSchedule.Location = new System.Drawing.Point(5, 175);
            this.m_grdSchedule.Name = "m_grdSchedule";
            this.m_grdSchedule.Size = new System.Drawing.Size(542, 196);
            this.m_grdSchedule.TabIndex = 12;
            // 
            // TaskEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_grdSchedule);
            this.Controls.Add(this.m_pnlSessionConfig);
            this.Controls.Add(this.m_txtJobName);
            this.Controls.Add(this.m_lblJobName);
            this.Name = "TaskEditor";
            this.Size = new System.Drawing.Size(550, 375);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Local Controls

        private System.Windows.Forms.Panel m_pnlSessionConfig;
        private System.Windows.Forms.TextBox m_txtJobName;
        private System.Windows.Forms.Label m_lblJobName;
        private Console.Main.ScheduleGrid m_grdSchedule;

        #endregion
    }
}
