namespace TELLERA.SyncManager.Console.Main
{
    partial class OutlookAuthenticationOptionsForm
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
            this.m_textBoxUser = new System.Windows.Forms.TextBox();
            this.m_comboBoxUpdateMode = new System.Windows.Forms.ComboBox();
            this.groupBoxOptions = new System.Windows.Forms.GroupBox();
            this.m_labelUser = new System.Windows.Forms.Label();
            this.m_labelUpdateMode = new System.Windows.Forms.Label();
            this.m_buttonOK = new System.Windows.Forms.Button();
            this.m_buttonCancel = new System.Windows.Forms.Button();
            this.labelInfo = new System.Windows.Forms.Label();
            this.groupBoxOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_textBoxUser
            // 
            this.m_textBoxUser.Location = new System.Drawing.Point(163, 116);
            this.m_textBoxUser.MaxLength = 256;
            this.m_textBoxUser.Name = "m_textBoxUser";
            this.m_textBoxUser.Size = new System.Drawing.Size(229, 22);
            this.m_textBoxUser.TabIndex = 2;
            // 
            // m_comboBoxUpdateMode
            // 
            this.m_comboBoxUpdateMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboBoxUpdateMode.FormattingEnabled = true;
            this.m_comboBoxUpdateMode.Items.AddRange(new object[] {
            "All Users",
            "Single User"});
            this.m_comboBoxUpdateMode.Location = new System.Drawing.Point(163, 82);
            this.m_comboBoxUpdateMode.Name = "m_comboBoxUpdateMode";
            this.m_comboBoxUpdateMode.Size = new System.Drawing.Size(140, 24);
            this.m_comboBoxUpdateMode.TabIndex = 1;
            this.m_comboBoxUpdateMode.SelectedIndexChanged += new System.EventHandler(this.m_comboBoxUpdateMode_SelectedIndexChanged);
            // 
            // groupBoxOptions
            // 
            this.groupBoxOptions.Controls.Add(this.labelInfo);
            this.groupBoxOptions.Controls.Add(this.m_labelUser);
            this.groupBoxOptions.Controls.Add(this.m_labelUpdateMode);
            this.groupBoxOptions.Controls.Add(this.m_textBoxUser);
            this.groupBoxOptions.Controls.Add(this.m_comboBoxUpdateMode);
            this.groupBoxOptions.Location = new System.Drawing.Point(12, 12);
            this.groupBoxOptions.Name = "groupBoxOptions";
            this.groupBoxOptions.Size = new System.Drawing.Size(407, 162);
            this.groupBoxOptions.TabIndex = 3;
            this.groupBoxOptions.TabStop = false;
            this.groupBoxOptions.Text = "Manual run option";
            // 
            // m_labelUser
            // 
            this.m_labelUser.AutoSize = true;
            this.m_labelUser.Location = new System.Drawing.Point(18, 118);
            this.m_labelUser.Name = "m_labelUser";
            this.m_labelUser.Size = new System.Drawing.Size(174, 17);
            this.m_labelUser.TabIndex = 4;
            this.m_labelUser.Text = "User SMTP Email Address";
            // 
            // m_labelUpdateMode
            // 
            this.m_labelUpdateMode.AutoSize = true;
            this.m_labelUpdateMode.Location = new System.Drawing.Point(18, 82);
            this.m_labelUpdateMode.Name = "m_labelUpdateMode";
            this.m_labelUpdateMode.Size = new System.Drawing.Size(93, 17);
            this.m_labelUpdateMode.TabIndex = 3;
            this.m_labelUpdateMode.Text = "Update Mode";
            // 
            // m_buttonOK
            // 
            this.m_buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_buttonOK.Location = new System.Drawing.Point(235, 191);
            this.m_buttonOK.Name = "m_buttonOK";
            this.m_buttonOK.Size = new System.Drawing.Size(75, 23);
            this.m_buttonOK.TabIndex = 3;
            this.m_buttonOK.Text = "OK";
            this.m_buttonOK.UseVisualStyleBackColor = true;
            this.m_buttonOK.Click += new System.EventHandler(this.m_buttonOK_Click);
            // 
            // m_buttonCancel
            // 
            this.m_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_buttonCancel.Location = new System.Drawing.Point(329, 191);
            this.m_buttonCancel.Name = "m_buttonCancel";
            this.m_buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.m_buttonCancel.TabIndex = 4;
            this.m_buttonCancel.Text = "Cancel";
            this.m_buttonCancel.UseVisualStyleBackColor = true;
            this.m_buttonCancel.Click += new System.EventHandler(this.m_buttonCancel_Click);
            // 
            // labelInfo
            // 
            this.labelInfo.AutoSize = true;
            this.labelInfo.Location = new System.Drawing.Point(18, 27);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(428, 34);
            this.labelInfo.TabIndex = 5;
            this.labelInfo.Text = "Please choose whether to update the Outlook token authentication\r\nfor all users o" +
    "r a single user";
            // 
            // OutlookAuthenticationOptionsForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(432, 226);
            this.Controls.Add(this.m_buttonCancel);
            this.Controls.Add(this.m_buttonOK);
            this.Controls.Add(this.groupBoxOptions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OutlookAuthenticationOptionsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Outlook Authentication Update";
            this.groupBoxOptions.ResumeLayout(false);
            this.groupBoxOptions.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TextBox m_textBoxUser;
        private System.Windows.Forms.ComboBox m_comboBoxUpdateMode;
        private System.Windows.Forms.GroupBox groupBoxOptions;
        private System.Windows.Forms.Label m_labelUpdateMode;
        private System.Windows.Forms.Label m_labelUser;
        private System.Windows.Forms.Button m_buttonOK;
        private System.Windows.Forms.Button m_buttonCancel;
        private System.Windows.Forms.Label labelInfo;
    }
}
