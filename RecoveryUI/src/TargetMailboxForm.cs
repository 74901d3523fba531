/*
 * A dialog for choosing a target mailbox. The caller sets Description and may show the
 * apply-to-all checkbox, then reads SelectedMailUser and ApplyToAll. OK is accepted only once a
 * mailbox is chosen, while Cancel closes the dialog with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery.UI
{
	/// <summary>
	/// Summary description for TargetMailboxForm.
	/// </summary>
	public class TargetMailboxForm : System.Windows.Forms.Form
	{
		private Label m_desriptionLabel;
		private Button m_okButton;
		private Button m_cancelButton;
		private MailboxSelectControl m_mailboxSelectControl;
		/// <summary>
		/// Limits Populate to one call per form instance, however many times OnLoad runs.
		/// </summary>
		private bool m_mailboxSelectPopulated;
		private TableLayoutPanel m_tableLayoutPanel;
		private Panel m_panel;
		private CheckBox m_applyToAll;
		private System.ComponentModel.Container components = null;

		public TargetMailboxForm()
		{
			InitializeComponent();
			m_mailboxSelectPopulated = false;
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

		public MailUser SelectedMailUser
		{
			set
			{
				m_mailboxSelectControl.MailUser = value;
			}
			get
			{
				return m_mailboxSelectControl.MailUser;
			}
		}

		public string Description
		{
			set
			{
				m_desriptionLabel.Text = value;
			}
		}

		public bool ApplyToAll
		{
			get
			{
				return m_applyToAll.Checked;
			}
		}

		public bool ShowApplyToAllCheckbox
		{
			get
			{
				return m_applyToAll.Visible;
			}
			// Every change of visibility also unchecks the box, so ApplyToAll reads false until
			// the user ticks it again, and it stays false while the box is hidden.
			set
			{
				m_applyToAll.Visible = value;
				m_applyToAll.Checked = false;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
         this.m_desriptionLabel = new System.Windows.Forms.Label();
         this.m_okButton = new System.Windows.Forms.Button();
         this.m_cancelButton = new System.Windows.Forms.Button();
         this.m_mailboxSelectControl = new TELLERA.Recovery.UI.MailboxSelectControl();
         this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.m_panel = new System.Windows.Forms.Panel();
         this.m_applyToAll = new System.Windows.Forms.CheckBox();
         this.m_tableLayoutPanel.SuspendLayout();
         this.m_panel.SuspendLayout();
         this.SuspendLayout();
         // 
         // m_desriptionLabel
         // 
         this.m_desriptionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.m_desriptionLabel.Location = new System.Drawing.Point(3, 0);
         this.m_desriptionLabel.Name = "m_desriptionLabel";
         this.m_desriptionLabel.Padding = new System.Windows.Forms.Padding(15, 5, 15, 5);
         this.m_desriptionLabel.Size = new System.Drawing.Size(266, 40);
         this.m_desriptionLabel.TabIndex = 1;
         this.m_desriptionLabel.Text = "label1";
         // 
         // m_okButton
         // 
         this.m_okButton.Location = new System.Drawing.Point(3, 3);
         this.m_okButton.Name = "m_okButton";
         this.m_okButton.Size = new System.Drawing.Size(75, 23);
         this.m_okButton.TabIndex = 5;
         this.m_okButton.Text = "OK";
         this.m_okButton.Click += new System.EventHandler(this.OKButton_Click);
         // 
         // m_cancelButton
         // 
         this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.m_cancelButton.Location = new System.Drawing.Point(84, 3);
         this.m_cancelButton.Name = "m_cancelButton";
         this.m_cancelButton.Size = new System.Drawing.Size(75, 23);
         this.m_cancelButton.TabIndex = 5;
         this.m_cancelButton.Text = "Cancel";
         // 
         // m_mailboxSelectControl
         // 
         this.m_mailboxSelectControl.Dock = System.Windows.Forms.DockStyle.Fill;
         this.m_mailboxSelectControl.Location = new System.Drawing.Point(3, 43);
         this.m_mailboxSelectControl.MailUser = null;
         this.m_mailboxSelectControl.Name = "m_mailboxSelectControl";
         this.m_mailboxSelectControl.Padding = new System.Windows.Forms.Padding(15, 5, 15, 5);
         this.m_mailboxSelectControl.Size = new System.Drawing.Size(266, 59);
         this.m_mailboxSelectControl.TabIndex = 6;
         // 
         // m_tableLayoutPanel
         // 
         this.m_tableLayoutPanel.ColumnCount = 1;
         this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.m_tableLayoutPanel.Controls.Add(this.m_panel, 0, 3);
         this.m_tableLayoutPanel.Controls.Add(this.m_desriptionLabel, 0, 0);
         this.m_tableLayoutPanel.Controls.Add(this.m_mailboxSelectControl, 0, 1);
         this.m_tableLayoutPanel.Controls.Add(this.m_applyToAll, 0, 2);
         this.m_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.m_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
         this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
         this.m_tableLayoutPanel.RowCount = 4;
         this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
         this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 65F));
         this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
         this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
         this.m_tableLayoutPanel.Size = new System.Drawing.Size(272, 173);
         this.m_tableLayoutPanel.TabIndex = 7;
         // 
         // m_panel
         // 
         this.m_panel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.m_panel.Controls.Add(this.m_cancelButton);
         this.m_panel.Controls.Add(this.m_okButton);
         this.m_panel.Location = new System.Drawing.Point(108, 138);
         this.m_panel.Name = "m_panel";
         this.m_panel.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
         this.m_panel.Size = new System.Drawing.Size(161, 32);
         this.m_panel.TabIndex = 8;
         // 
         // m_applyToAll
         // 
         this.m_applyToAll.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.m_applyToAll.AutoSize = true;
         this.m_applyToAll.Location = new System.Drawing.Point(3, 108);
         this.m_applyToAll.Name = "m_applyToAll";
         this.m_applyToAll.Padding = new System.Windows.Forms.Padding(15, 0, 0, 0);
         this.m_applyToAll.Size = new System.Drawing.Size(266, 17);
         this.m_applyToAll.TabIndex = 9;
         this.m_applyToAll.Text = "Apply to all unmatched mailboxes";
         this.m_applyToAll.UseVisualStyleBackColor = true;
         this.m_applyToAll.Visible = false;
         // 
         // TargetMailboxForm
         // 
         this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
         this.CancelButton = this.m_cancelButton;
         this.ClientSize = new System.Drawing.Size(272, 173);
         this.ControlBox = false;
         this.Controls.Add(this.m_tableLayoutPanel);
         this.MaximumSize = new System.Drawing.Size(600, 207);
         this.MinimumSize = new System.Drawing.Size(280, 207);
         this.Name = "TargetMailboxForm";
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
         this.Text = "Select Mailbox";
         this.m_tableLayoutPanel.ResumeLayout(false);
         this.m_tableLayoutPanel.PerformLayout();
         this.m_panel.ResumeLayout(false);
         this.ResumeLayout(false);

      }
		#endregion

		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );
			if ( !m_mailboxSelectPopulated )
			{
				m_mailboxSelectControl.Populate();
				m_mailboxSelectPopulated = true;
			}
		}

		private void OKButton_Click( object sender, System.EventArgs e )
		{
			// Without a selection the dialog stays open and DialogResult is not set to OK.
			if ( m_mailboxSelectControl.MailUser == null )
			{
                MessageBox.Show( this, "Please select target mailbox", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
