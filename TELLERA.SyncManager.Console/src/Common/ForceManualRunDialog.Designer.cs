namespace TELLERA.SyncManager.Console.Common
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using TELLERA.Components.Logging;
    using SyncManager.Core;
    using SyncManager.Console.Main;
    using TELLERA.Components.Utils;

    public class ForceManualRunDialog : Form
    {

        private PictureBox pictureBox2;
        private Label label_OperationName;
        private Button button_Cancel;
        private Button button_Ok;
        private Label label2;
        private Label label1;
        private TextBox yesTextBox;
        private bool m_force;
        private UIOptions m_UIOptions;

        public ForceManualRunDialog(UIOptions uioptions)
        {
            m_UIOptions = uioptions;
            this.InitializeComponent();

            // update the branding
            Brander brander = Brander.getInstance();
            this.label_OperationName.Text = brander.getBrandedText("BrandingText", "SyncManager.Console.Common.ForceManualRunDialog.label_OperationName", label_OperationName.Text);
            this.label2.Text = brander.getBrandedText("BrandingText", "SyncManager.Console.Common.ForceManualRunDialog.label2", label2.Text);

            // Set the Look & Feel
            this.label_OperationName.Text = string.Format(this.label_OperationName.Text, m_UIOptions.DisplayName);
            this.label2.Text = string.Format(this.label2.Text, m_UIOptions.DisplayName);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForceManualRunDialog));
            this.button_Cancel = new System.Windows.Forms.Button();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.label_OperationName = new System.Windows.Forms.Label();
            this.button_Ok = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.yesTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(393, 229);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(80, 25);
            this.button_Cancel.TabIndex = 123;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(17, 17);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(34, 34);
            this.pictureBox2.TabIndex = 112;
            this.pictureBox2.TabStop = false;
            // 
            // label_OperationName
            // 
            this.label_OperationName.Location = new System.Drawing.Point(60, 17);
            this.label_OperationName.Name = "label_OperationName";
            this.label_OperationName.Size = new System.Drawing.Size(375, 34);
            this.label_OperationName.TabIndex = 113;
            this.label_OperationName.Text = "The TELLERA system cannot accept directory syncs";
            this.label_OperationName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // button_Ok
            // 
            this.button_Ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Ok.Enabled = false;
            this.button_Ok.Location = new System.Drawing.Point(307, 229);
            this.button_Ok.Name = "button_Ok";
            this.button_Ok.Size = new System.Drawing.Size(80, 25);
            this.button_Ok.TabIndex = 122;
            this.button_Ok.Text = "OK";
            this.button_Ok.Click += new System.EventHandler(this.button_Ok_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(13, 62);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(454, 54);
            this.label2.TabIndex = 119;
            this.label2.Text = resources.GetString("label2.Text");
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(13, 132);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(454, 15);
            this.label1.TabIndex = 120;
            this.label1.Text = "To confirm that you want to force a manual run, type \"yes\" in the space below.";
            // 
            // yesTextBox
            // 
            this.yesTextBox.Location = new System.Drawing.Point(156, 161);
            this.yesTextBox.Name = "yesTextBox";
            this.yesTextBox.Size = new System.Drawing.Size(166, 20);
            this.yesTextBox.TabIndex = 121;
            this.yesTextBox.TextChanged += new System.EventHandler(this.yesTextBox_TextChanged);
            // 
            // ForceManualRunDialog
            // 
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(477, 258);
            this.Controls.Add(this.yesTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button_Ok);
            this.Controls.Add(this.label_OperationName);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ForceManualRunDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Manual {0} Sync";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private void button_Ok_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
            m_force = true;
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
            m_force = false;
        }

        private void yesTextBox_TextChanged(object sender, EventArgs e)
        {
            button_Ok.Enabled = "yes".Equals(yesTextBox.Text.ToLower());
        }


        public bool shouldForce()
        {
            return m_force;
        }
    }
}
