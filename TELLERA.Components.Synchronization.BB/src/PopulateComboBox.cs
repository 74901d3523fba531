using System;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using TELLERA.Datacenter.Services;

namespace TELLERA.Components.Synchronization.BB
{
	/// <summary>
	/// Base dialog shown while a combo box is being populated.
	/// </summary>
	public abstract class PopulateComboBox : Form
	{
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.Windows.Forms.Label lb_WaitingForData;
		private System.Windows.Forms.ProgressBar m_dataProgress;
		private System.Windows.Forms.Button m_cancelButton;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ComboBox m_comboBox;
		private bool m_cancelled;
		private bool m_done;
		/// <summary>
		/// Static, so one logger is shared by every derived dialog, and it is named after
		/// BESSyncProvider.
		/// </summary>
		protected static readonly ILog s_logger = LogManager.GetLogger(typeof(BESSyncProvider));
		public abstract void populateList_start();
		public abstract void populateListThread();

		protected PopulateComboBox(ComboBox cb, string displayText)
		{
			m_comboBox = cb;
			InitializeComponent();
			// Must follow InitializeComponent, which creates the label.
			lb_WaitingForData.Text = displayText;
		}

		/// <summary>
		/// Dispose the complete dialog box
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
			base.Dispose(disposing);
		}
		/// <summary>
		/// Access to the progress bar for child classes
		/// </summary>
		protected ProgressBar getProgressBar()
		{
			return m_dataProgress;
		}

		/// <summary>
		/// Returns wether the cancel button was pressed or not.
		/// </summary>
		protected bool Cancelled()
		{
			return m_cancelled;
		}

		/// <summary>
		/// Gets or sets whether the thread is done.
		/// </summary>
		protected bool Done
		{
			get
			{
				return m_done;
			}
			set
			{
				m_done = value; 
			}
		}
		protected ProgressBar DataProgress
		{
			get
			{
				return m_dataProgress;
			}
		}

		protected ComboBox BoxToPopulate
		{
			get
			{
				return m_comboBox;
			}
		}
		/// <summary>
		/// ButtonClick event handler.
		/// Disables the button and marks the operation as cancelled.
		/// </summary>
		private void cancelButton_Click(Object sender, EventArgs e)
		{
			m_cancelButton.Enabled = false;
			// Only a flag is set; nothing is stopped here, so derived code must poll Cancelled()
			// to end the filling. The button is disabled, so later clicks do nothing.
			m_cancelled = true;
		}

		/// <summary>
		/// Load event handler. 
		/// This method starts populating the list.
		/// </summary>
		private void onActivation(Object sender, EventArgs e)
		{
			// Runs from the Load event, so filling starts before the dialog is first shown and
			// every time it is loaded; derived classes begin their work here.
			populateList_start();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lb_WaitingForData = new System.Windows.Forms.Label();
			this.m_dataProgress = new System.Windows.Forms.ProgressBar();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lb_WaitingForData
			// 
			this.lb_WaitingForData.Location = new System.Drawing.Point(8, 8);
			this.lb_WaitingForData.Name = "lb_WaitingForData";
			this.lb_WaitingForData.Size = new System.Drawing.Size(288, 24);
			this.lb_WaitingForData.TabIndex = 0;
			this.lb_WaitingForData.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_dataProgress
			// 
			this.m_dataProgress.Location = new System.Drawing.Point(8, 40);
			this.m_dataProgress.Name = "m_dataProgress";
			this.m_dataProgress.Size = new System.Drawing.Size(272, 23);
			this.m_dataProgress.TabIndex = 1;
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.Location = new System.Drawing.Point(96, 72);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.Size = new System.Drawing.Size(64, 23);
			this.m_cancelButton.TabIndex = 2;
			this.m_cancelButton.Text = "Cancel";
			this.m_cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// PopulateComboBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(274, 104);
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_dataProgress);
			this.Controls.Add(this.lb_WaitingForData);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PopulateComboBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.onActivation);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
