using System.ComponentModel;
using System.Windows.Forms;
using AutoScaleMode = System.Windows.Forms.AutoScaleMode;
using DataGridViewAutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode;
using DataGridViewColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode;
using DockStyle = System.Windows.Forms.DockStyle;
using Label = System.Windows.Forms.Label;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using TableLayoutPanel = System.Windows.Forms.TableLayoutPanel;
using ColumnStyle = System.Windows.Forms.ColumnStyle;
using RowStyle = System.Windows.Forms.RowStyle;
using SizeType = System.Windows.Forms.SizeType;

using AnchorStyles = System.Windows.Forms.AnchorStyles;

namespace TELLERA.Components.Synchronization.MailScan.Exchange
{
	partial class MapiMailScanSessionConfigEditor
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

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

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.m_tblLayout = new TableLayoutPanel();
			this.m_datStartTime = new System.Windows.Forms.DateTimePicker();
			this.m_grdUsers = new System.Windows.Forms.DataGridView();
			this.m_lblStartTime = new Label();
			this.m_lblRetention = new Label();
			this.m_numRetention = new System.Windows.Forms.NumericUpDown();
			this.m_lblDeletedItems = new Label();
			this.m_scanDeletedItems = new System.Windows.Forms.CheckBox();
			this.m_tblLayout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_grdUsers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numRetention)).BeginInit();
			this.SuspendLayout();
			// 
			// m_tblLayout
			// 
			this.m_tblLayout.ColumnCount = 2;
			this.m_tblLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110F));
			this.m_tblLayout.ColumnStyles.Add(new ColumnStyle());
			this.m_tblLayout.Controls.Add(this.m_datStartTime, 1, 0);
			this.m_tblLayout.Controls.Add(this.m_grdUsers, 0, 3);
			this.m_tblLayout.Controls.Add(this.m_lblStartTime, 0, 0);
			this.m_tblLayout.Controls.Add(this.m_lblRetention, 0, 1);
			this.m_tblLayout.Controls.Add(this.m_numRetention, 1, 1);
			this.m_tblLayout.Controls.Add(this.m_lblDeletedItems, 0, 2);
			this.m_tblLayout.Controls.Add(this.m_scanDeletedItems, 1, 2);
			this.m_tblLayout.Dock = DockStyle.Fill;
			this.m_tblLayout.Location = new Point(0, 0);
			this.m_tblLayout.Name = "m_tblLayout";
			this.m_tblLayout.RowCount = 4;
			this.m_tblLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
			this.m_tblLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
			this.m_tblLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
			this.m_tblLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 190F));
			this.m_tblLayout.Size = new Size(425, 280);
			this.m_tblLayout.TabIndex = 0;
			// 
			// m_datStartTime
			// 
			this.m_datStartTime.Anchor = AnchorStyles.Left;
			this.m_datStartTime.Location = new Point(113, 5);
			this.m_datStartTime.Name = "m_datStartTime";
			this.m_datStartTime.Size = new Size(200, 20);
			this.m_datStartTime.TabIndex = 1;
			// 
			// m_grdUsers
			// 
			this.m_grdUsers.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.m_grdUsers.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.m_tblLayout.SetColumnSpan(this.m_grdUsers, 2);
			this.m_grdUsers.Dock = DockStyle.Fill;
			this.m_grdUsers.Location = new Point(3, 93);
			this.m_grdUsers.Name = "m_grdUsers";
			this.m_grdUsers.Size = new Size(419, 184);
			this.m_grdUsers.TabIndex = 2;
			this.m_grdUsers.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.HandleGridUsersCellValidating);
			// 
			// m_lblStartTime
			// 
			this.m_lblStartTime.Anchor = AnchorStyles.Left;
			this.m_lblStartTime.AutoSize = true;
			this.m_lblStartTime.Location = new Point(3, 8);
			this.m_lblStartTime.Name = "m_lblStartTime";
			this.m_lblStartTime.Size = new Size(58, 13);
			this.m_lblStartTime.TabIndex = 0;
			this.m_lblStartTime.Text = "Start Time:";
			// 
			// m_lblRetention
			// 
			this.m_lblRetention.Anchor = AnchorStyles.Left;
			this.m_lblRetention.AutoSize = true;
			this.m_lblRetention.Location = new Point(3, 38);
			this.m_lblRetention.Name = "m_lblRetention";
			this.m_lblRetention.Size = new Size(98, 13);
			this.m_lblRetention.TabIndex = 3;
			this.m_lblRetention.Text = "Retention (in days):";
			// 
			// m_numRetention
			// 
			this.m_numRetention.Anchor = AnchorStyles.Left;
			this.m_numRetention.Location = new Point(113, 35);
			this.m_numRetention.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
			this.m_numRetention.Name = "m_numRetention";
			this.m_numRetention.Size = new Size(200, 20);
			this.m_numRetention.TabIndex = 4;
			// 
			// m_lblDeletedItems
			// 
			this.m_lblDeletedItems.Anchor = AnchorStyles.Left;
			this.m_lblDeletedItems.AutoSize = true;
			this.m_lblDeletedItems.Location = new Point(3, 62);
			this.m_lblDeletedItems.Name = "m_lblDeletedItems";
			this.m_lblDeletedItems.Size = new Size(72, 26);
			this.m_lblDeletedItems.TabIndex = 3;
			this.m_lblDeletedItems.Text = "Scan Deleted\r\nItems folder:";
			// 
			// m_scanDeletedItems
			// 
			this.m_scanDeletedItems.AutoSize = true;
			this.m_scanDeletedItems.Location = new Point(113, 63);
			this.m_scanDeletedItems.Name = "m_scanDeletedItems";
			this.m_scanDeletedItems.Size = new Size(156, 17);
			this.m_scanDeletedItems.TabIndex = 5;
			this.m_scanDeletedItems.Text = "Scan Deleted Items Folders";
			this.m_scanDeletedItems.UseVisualStyleBackColor = true;
			// 
			// MapiMailScanSessionConfigEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.m_tblLayout);
			this.Name = "MapiMailScanSessionConfigEditor";
			this.Size = new Size(425, 280);
			this.m_tblLayout.ResumeLayout(false);
			this.m_tblLayout.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_grdUsers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numRetention)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private TableLayoutPanel m_tblLayout;
		private Label m_lblStartTime;
		private System.Windows.Forms.DateTimePicker m_datStartTime;
		private System.Windows.Forms.DataGridView m_grdUsers;
		private Label m_lblRetention;
		private System.Windows.Forms.NumericUpDown m_numRetention;
		private Label m_lblDeletedItems;
		private System.Windows.Forms.CheckBox m_scanDeletedItems;

	}
}
