/*
 * Fixed-size dialog that shows one provider config editor at a time inside a group box, with a
 * Close button whose DialogResult is OK. Assigning CurrentMailboxEditor swaps which editor is
 * visible and enables or disables the group box to match. MailboxGroupBox hands the box itself out
 * to callers.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELLERA.Components.Synchronization;
using log4net;

namespace TELLERA.Recovery.UI
{
	public class ProfileConfigForm : System.Windows.Forms.Form
	{
		private TELLERA.Components.Synchronization.ProviderConfigEditor m_currentMailboxEditor;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox m_groupBoxMailbox;
		private System.Windows.Forms.Button m_buttonClose;

		public ProfileConfigForm()
		{
			InitializeComponent();
			// Control rejects a transparent BackColor unless this style is set first, so these two
			// lines must stay in this order.
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
		}

		public ProviderConfigEditor CurrentMailboxEditor
		{
			get
			{
				return ( m_currentMailboxEditor );
			}
			set
			{
				// The previous editor is only hidden. It is not disposed or removed from its
				// parent.
				if ( m_currentMailboxEditor != null )
				{
					m_currentMailboxEditor.Hide();
				}

				// Nothing here adds the editor to a control collection. Dock.Fill and Show only
				// act on it where it already sits.
				m_currentMailboxEditor = value;
				if ( m_currentMailboxEditor != null )
				{
					m_currentMailboxEditor.BackgroundImage = this.BackgroundImage;
					m_currentMailboxEditor.Dock = DockStyle.Fill;
					m_currentMailboxEditor.Show();
					m_groupBoxMailbox.Enabled = true;
					m_groupBoxMailbox.Invalidate( true );
				}
				else
				{
					m_groupBoxMailbox.Enabled = false;
				}
			}
		}

		public GroupBox MailboxGroupBox
		{
			get
			{
				return ( m_groupBoxMailbox );
			}
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.m_groupBoxMailbox = new System.Windows.Forms.GroupBox();
			this.m_buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// m_groupBoxMailbox
			//
			this.m_groupBoxMailbox.Location = new System.Drawing.Point(12, 12);
			this.m_groupBoxMailbox.Name = "m_groupBoxMailbox";
			this.m_groupBoxMailbox.Size = new System.Drawing.Size(540, 660);
			this.m_groupBoxMailbox.TabIndex = 0;
			this.m_groupBoxMailbox.TabStop = false;
			this.m_groupBoxMailbox.Text = "Mailbox Access Settings";
			//
			// m_buttonClose
			//
			this.m_buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_buttonClose.Location = new System.Drawing.Point(428, 678);
			this.m_buttonClose.Name = "m_buttonClose";
			this.m_buttonClose.Size = new System.Drawing.Size(124, 30);
			this.m_buttonClose.TabIndex = 1;
			this.m_buttonClose.Text = "Close";
			this.m_buttonClose.UseVisualStyleBackColor = true;
			//
			// ProfileConfigForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(562, 715);
			this.Controls.Add(this.m_buttonClose);
			this.Controls.Add(this.m_groupBoxMailbox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProfileConfigForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Mailbox Access Configuration";
			this.ResumeLayout(false);
		}
	}
}
