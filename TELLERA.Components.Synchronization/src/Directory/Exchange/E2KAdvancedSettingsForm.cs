/*
 * Shows a fixed dialog for editing the LDAP port, the maximum result count and the list of domain
 * trees as text. Callers set Port, MaxResults and DomainTrees before showing it and read them back
 * after an OK result, and each property converts directly to and from its text box. When the tree
 * box is empty, the constructor fills it from ADSystemInfo, and Requery refills it the same way.
 * Validating handlers reject out-of-range port and result values while focus is in their boxes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TELLERA.Components.Synchronization.Directory.Exchange
{
	/// <summary>
	/// Summary description for E2KAdvancedSettingsForm.
	/// </summary>
	public class E2KAdvancedSettingsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button_Ok;
		private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.Label maxResultsLabel;
		private System.Windows.Forms.Label portLabel;
		private System.Windows.Forms.TextBox maxResultsTextBox;
		private System.Windows.Forms.TextBox portTextBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label_QueryType;
		private System.Windows.Forms.GroupBox domainTreesGroupBox;
		private System.Windows.Forms.TextBox textBox_ServerDomain;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button m_buttonRequery;
        private System.Windows.Forms.Label label_LDAP;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public E2KAdvancedSettingsForm()
		{
			InitializeComponent();

			// DomainTrees reads the multiline box that InitializeComponent has just built, so the
			// directory is asked for trees whenever that box holds no lines; a caller that sets
			// DomainTrees afterwards replaces the result.
			if (DomainTrees == null || DomainTrees.Length < 1)
			{
                DomainTrees = GetTreesFromGC();
			}
		}

        /// <summary>
        /// Copies the COM array returned by GetTrees into a string array of the same length,
        /// casting each element to string as it goes.
        /// </summary>
        public static string[] GetTreesFromGC()
        {
            ActiveDs.ADSystemInfoClass Info = new ActiveDs.ADSystemInfoClass();
            int i = 0;
            Array Trees = (Array)Info.GetTrees();
            string[] strT = new string[Trees.Length];
            foreach (string strTree in Trees)
            {
                strT[i] = strTree;
                i++;
            }
            return strT;
        }

		public int Port
		{
			get
			{
				// An empty box means no port and maps to 0, mirroring the setter, which clears the
				// box when given 0.
				if (portTextBox.Text.Length == 0)
				{
					return 0;
				}
				return int.Parse(portTextBox.Text);
			}
			set
			{
				if (value == 0)
				{
					portTextBox.Text = "";
					return;
				}
				portTextBox.Text = value.ToString();
			}
		}

		public int MaxResults
		{
			get
			{
				// Throws on empty or non-numeric text; the Validating handler rejects such text
				// before focus can leave the box.
				return int.Parse(maxResultsTextBox.Text);
			}
			set
			{
				maxResultsTextBox.Text = value.ToString();
			}
		}

		public string[] DomainTrees
		{
			get
			{
				// Each line of the multiline box holds one tree name.
				return textBox_ServerDomain.Lines;
			}
			set
			{
				textBox_ServerDomain.Lines = value;
			}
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
			this.button_Ok = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.maxResultsLabel = new System.Windows.Forms.Label();
			this.portLabel = new System.Windows.Forms.Label();
			this.maxResultsTextBox = new System.Windows.Forms.TextBox();
			this.portTextBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label_QueryType = new System.Windows.Forms.Label();
			this.domainTreesGroupBox = new System.Windows.Forms.GroupBox();
			this.textBox_ServerDomain = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.m_buttonRequery = new System.Windows.Forms.Button();
			this.label_LDAP = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.domainTreesGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// button_Ok
			// 
			this.button_Ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_Ok.Location = new System.Drawing.Point(176, 240);
			this.button_Ok.Name = "button_Ok";
			this.button_Ok.Size = new System.Drawing.Size(75, 23);
			this.button_Ok.TabIndex = 10;
			this.button_Ok.Text = "OK";
			// 
			// button_Cancel
			// 
			this.button_Cancel.CausesValidation = false;
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point(256, 240);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(75, 23);
			this.button_Cancel.TabIndex = 11;
			this.button_Cancel.Text = "Cancel";
			// 
			// maxResultsLabel
			// 
			this.maxResultsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.maxResultsLabel.Location = new System.Drawing.Point(8, 112);
			this.maxResultsLabel.Name = "maxResultsLabel";
			this.maxResultsLabel.Size = new System.Drawing.Size(88, 16);
			this.maxResultsLabel.TabIndex = 8;
			this.maxResultsLabel.Text = "&Max Results:";
			// 
			// portLabel
			// 
			this.portLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.portLabel.Location = new System.Drawing.Point(8, 80);
			this.portLabel.Name = "portLabel";
			this.portLabel.Size = new System.Drawing.Size(80, 16);
			this.portLabel.TabIndex = 6;
			this.portLabel.Text = "&Port:";
			// 
			// maxResultsTextBox
			// 
			this.maxResultsTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.maxResultsTextBox.Location = new System.Drawing.Point(96, 112);
			this.maxResultsTextBox.Name = "maxResultsTextBox";
			this.maxResultsTextBox.Size = new System.Drawing.Size(96, 20);
			this.maxResultsTextBox.TabIndex = 9;
			this.maxResultsTextBox.Text = "";
			this.maxResultsTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.maxResultsTextBox_Validating);
			// 
			// portTextBox
			// 
			this.portTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.portTextBox.Location = new System.Drawing.Point(96, 80);
			this.portTextBox.Name = "portTextBox";
			this.portTextBox.Size = new System.Drawing.Size(96, 20);
			this.portTextBox.TabIndex = 7;
			this.portTextBox.Text = "";
			this.portTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.portTextBox_Validating);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(240, 56);
			this.label1.TabIndex = 1;
			this.label1.Text = "These settings control how SyncManager connects to the Active Directory Global Catalog or Domain Controller using the LDAP protocol.";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.portLabel);
			this.groupBox1.Controls.Add(this.portTextBox);
			this.groupBox1.Controls.Add(this.maxResultsLabel);
			this.groupBox1.Controls.Add(this.maxResultsTextBox);
			this.groupBox1.Controls.Add(this.label_QueryType);
			this.groupBox1.Location = new System.Drawing.Point(8, 72);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(240, 152);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "LDAP Connection";
			// 
			// label_QueryType
			// 
			this.label_QueryType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label_QueryType.Location = new System.Drawing.Point(8, 32);
			this.label_QueryType.Name = "label_QueryType";
			this.label_QueryType.Size = new System.Drawing.Size(80, 16);
			this.label_QueryType.TabIndex = 3;
			this.label_QueryType.Text = "&Query Type:";
			this.label_QueryType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// domainTreesGroupBox
			// 
			this.domainTreesGroupBox.Controls.Add(this.textBox_ServerDomain);
			this.domainTreesGroupBox.Controls.Add(this.m_buttonRequery);
			this.domainTreesGroupBox.Location = new System.Drawing.Point(256, 72);
			this.domainTreesGroupBox.Name = "domainTreesGroupBox";
			this.domainTreesGroupBox.Size = new System.Drawing.Size(248, 152);
			this.domainTreesGroupBox.TabIndex = 12;
			this.domainTreesGroupBox.TabStop = false;
			this.domainTreesGroupBox.Text = "Domain Trees";
			// 
			// textBox_ServerDomain
			// 
			this.textBox_ServerDomain.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBox_ServerDomain.Location = new System.Drawing.Point(8, 24);
			this.textBox_ServerDomain.Multiline = true;
			this.textBox_ServerDomain.Name = "textBox_ServerDomain";
			this.textBox_ServerDomain.Size = new System.Drawing.Size(232, 88);
			this.textBox_ServerDomain.TabIndex = 105;
			this.textBox_ServerDomain.Text = "";
			// 
			// m_buttonRequery
			// 
			this.m_buttonRequery.Location = new System.Drawing.Point(88, 120);
			this.m_buttonRequery.Name = "m_buttonRequery";
			this.m_buttonRequery.Size = new System.Drawing.Size(75, 23);
			this.m_buttonRequery.TabIndex = 14;
			this.m_buttonRequery.Text = "Requery";
			this.m_buttonRequery.Click += new System.EventHandler(this.m_buttonRequery_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(256, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(240, 56);
			this.label2.TabIndex = 13;
			this.label2.Text = "These settings control the list of domains that SyncManager searches for when doing synchronization of servers and users.";
			// 
			// label_LDAP
			// 
			this.label_LDAP.AutoSize = true;
			this.label_LDAP.Location = new System.Drawing.Point(96, 34);
			this.label_LDAP.Name = "label_LDAP";
			this.label_LDAP.Size = new System.Drawing.Size(35, 13);
			this.label_LDAP.TabIndex = 10;
			this.label_LDAP.Text = "LDAP";
			// 
			// m_buttonRequery
			// 
			this.m_buttonRequery.Location = new System.Drawing.Point(88, 120);
			this.m_buttonRequery.Name = "m_buttonRequery";
			this.m_buttonRequery.TabIndex = 14;
			this.m_buttonRequery.Text = "Requery";
			this.m_buttonRequery.Click += new System.EventHandler(this.m_buttonRequery_Click);
			// 
			// E2KAdvancedSettingsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.button_Cancel;
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(514, 279);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.domainTreesGroupBox);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button_Ok);
			this.Controls.Add(this.button_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "E2KAdvancedSettingsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Advanced Settings";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.domainTreesGroupBox.ResumeLayout(false);
			this.domainTreesGroupBox.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private bool isInteger(int min, int max, string text)
		{
			try
			{
				int value = int.Parse(text);
				return value > 0 && value < max;
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		private bool isWithinRange(int min, int max, string text)
		{
			try
			{
				int value = int.Parse(text);
				// Both bounds are inclusive: with 10 and 10000, the values 10 and 10000 pass and 9
				// fails, and unparsable text returns false.
				return value >= min && !(value > max);
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		private void portTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// An empty box is accepted and reads back as port 0; otherwise isInteger accepts only
			// 1 through 32766, so 389 passes while 0 and 40000 are rejected.
			if (portTextBox.Text.Length == 0 || isInteger(0, 32767, portTextBox.Text))
			{
				return;
			}
			MessageBox.Show(this, portTextBox.Text + " is not valid value for port", this.Text);
			// Cancelling the event keeps focus in the box; the Cancel button does not cause
			// validation, so the dialog can still be dismissed.
			e.Cancel = true;
		}

		private void maxResultsTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (isWithinRange(10, 10000, maxResultsTextBox.Text))
			{
				return;
			}
			MessageBox.Show(this, "Max Results must be a number between 10 and 10000", this.Text);
			e.Cancel = true;
		}

		private void m_buttonRequery_Click(object sender, System.EventArgs e)
		{
			DomainTrees = GetTreesFromGC();
		}
	}
}
