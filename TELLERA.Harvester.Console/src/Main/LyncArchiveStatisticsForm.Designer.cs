namespace TELLERA.Harvester.Console.Main
{
    partial class LyncArchiveStatisticsForm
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
            this.components = new System.ComponentModel.Container();
            this.label2 = new System.Windows.Forms.Label();
            this.labelTransformRateForExchange = new System.Windows.Forms.Label();
            this._transformRateForExchangeTextBox = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.labelTransformRateForLyncSQL = new System.Windows.Forms.Label();
            this._transformRateForLyncSQLTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.labelExportedFromExchange = new System.Windows.Forms.Label();
            this._totalMsgsExportedFromExchangeTextBox = new System.Windows.Forms.TextBox();
            this.labelExportedFromLyncSQL = new System.Windows.Forms.Label();
            this._totalMsgsExportedFromLyncSQLTextBox = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._refreshTimer = new System.Timers.Timer();
            this.buttonOK = new System.Windows.Forms.Button();
            this._lyncArchiveStatsToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._refreshTimer)).BeginInit();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(367, 110);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 13);
            this.label2.TabIndex = 39;
            this.label2.Text = "msgs/sec";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._lyncArchiveStatsToolTip.SetToolTip(this.label2, "Transformation rate to zip and create an index file for messages exported from Exchange user(s).");
            // 
            // labelTransformRateForExchange
            // 
            this.labelTransformRateForExchange.AutoSize = true;
            this.labelTransformRateForExchange.Location = new System.Drawing.Point(21, 122);
            this.labelTransformRateForExchange.Name = "labelTransformRateForExchange";
            this.labelTransformRateForExchange.Size = new System.Drawing.Size(251, 13);
            this.labelTransformRateForExchange.TabIndex = 38;
            this.labelTransformRateForExchange.Text = "Transform rate for messages from Exchange user(s):";
            this.labelTransformRateForExchange.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._lyncArchiveStatsToolTip.SetToolTip(this.labelTransformRateForExchange, "Transformation rate to zip and create an index file for messages exported from Exchange user(s).");
            // 
            // _transformRateForExchangeTextBox
            // 
            this._transformRateForExchangeTextBox.Location = new System.Drawing.Point(265, 107);
            this._transformRateForExchangeTextBox.Name = "_transformRateForExchangeTextBox";
            this._transformRateForExchangeTextBox.ReadOnly = true;
            this._transformRateForExchangeTextBox.Size = new System.Drawing.Size(96, 20);
            this._transformRateForExchangeTextBox.TabIndex = 37;
            this._transformRateForExchangeTextBox.Text = "0";
            this._lyncArchiveStatsToolTip.SetToolTip(this._transformRateForExchangeTextBox, "Transformation rate to zip and create an index file for messages exported from Exchange user(s).");
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(367, 84);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(53, 13);
            this.label12.TabIndex = 36;
            this.label12.Text = "msgs/sec";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._lyncArchiveStatsToolTip.SetToolTip(this.label12, "Transformation rate to zip and create index file for messages exported from Lync SQL archiving database(s).");
            // 
            // labelTransformRateForLyncSQL
            // 
            this.labelTransformRateForLyncSQL.AutoSize = true;
            this.labelTransformRateForLyncSQL.Location = new System.Drawing.Point(21, 96);
            this.labelTransformRateForLyncSQL.Name = "labelTransformRateForLyncSQL";
            this.labelTransformRateForLyncSQL.Size = new System.Drawing.Size(216, 13);
            this.labelTransformRateForLyncSQL.TabIndex = 35;
            this.labelTransformRateForLyncSQL.Text = "Transform rate for messages from Lync SQL:";
            this.labelTransformRateForLyncSQL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._lyncArchiveStatsToolTip.SetToolTip(this.labelTransformRateForLyncSQL, "Transformation rate to zip and create index file for messages exported from Lync SQL archiving database(s).");
            // 
            // _transformRateForLyncSQLTextBox
            // 
            this._transformRateForLyncSQLTextBox.Location = new System.Drawing.Point(265, 81);
            this._transformRateForLyncSQLTextBox.Name = "_transformRateForLyncSQLTextBox";
            this._transformRateForLyncSQLTextBox.ReadOnly = true;
            this._transformRateForLyncSQLTextBox.Size = new System.Drawing.Size(96, 20);
            this._transformRateForLyncSQLTextBox.TabIndex = 34;
            this._transformRateForLyncSQLTextBox.Text = "0";
            this._lyncArchiveStatsToolTip.SetToolTip(this._transformRateForLyncSQLTextBox, "Transformation rate to zip and create index file for messages exported from Lync SQL archiving database(s).");
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(367, 58);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 13);
            this.label1.TabIndex = 33;
            this.label1.Text = "msgs";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._lyncArchiveStatsToolTip.SetToolTip(this.label1, "Total messages exported from Exchange user(s) since Lync Archive service was last started.");
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(367, 33);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(31, 13);
            this.label9.TabIndex = 32;
            this.label9.Text = "msgs";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._lyncArchiveStatsToolTip.SetToolTip(this.label9, "Total messages exported from Lync SQL archiving database(s) since Lync Archive service was last started.");
            // 
            // labelExportedFromExchange
            // 
            this.labelExportedFromExchange.AutoSize = true;
            this.labelExportedFromExchange.Location = new System.Drawing.Point(21, 70);
            this.labelExportedFromExchange.Name = "labelExportedFromExchange";
            this.labelExportedFromExchange.Size = new System.Drawing.Size(236, 13);
            this.labelExportedFromExchange.TabIndex = 31;
            this.labelExportedFromExchange.Text = "Total messages exported from Exchange user(s):";
            this.labelExportedFromExchange.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._lyncArchiveStatsToolTip.SetToolTip(this.labelExportedFromExchange, "Total messages exported from Exchange user(s) since Lync Archive service was last started.");
            // 
            // _totalMsgsExportedFromExchangeTextBox
            // 
            this._totalMsgsExportedFromExchangeTextBox.Location = new System.Drawing.Point(265, 55);
            this._totalMsgsExportedFromExchangeTextBox.Name = "_totalMsgsExportedFromExchangeTextBox";
            this._totalMsgsExportedFromExchangeTextBox.ReadOnly = true;
            this._totalMsgsExportedFromExchangeTextBox.Size = new System.Drawing.Size(96, 20);
            this._totalMsgsExportedFromExchangeTextBox.TabIndex = 30;
            this._totalMsgsExportedFromExchangeTextBox.Text = "0";
            this._lyncArchiveStatsToolTip.SetToolTip(this._totalMsgsExportedFromExchangeTextBox, "Total messages exported from Exchange user(s) since Lync Archive service was last started.");
            // 
            // labelExportedFromLyncSQL
            // 
            this.labelExportedFromLyncSQL.AutoSize = true;
            this.labelExportedFromLyncSQL.Location = new System.Drawing.Point(21, 44);
            this.labelExportedFromLyncSQL.Name = "labelExportedFromLyncSQL";
            this.labelExportedFromLyncSQL.Size = new System.Drawing.Size(201, 13);
            this.labelExportedFromLyncSQL.TabIndex = 29;
            this.labelExportedFromLyncSQL.Text = "Total messages exported from Lync SQL:";
            this.labelExportedFromLyncSQL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._lyncArchiveStatsToolTip.SetToolTip(this.labelExportedFromLyncSQL, "Total messages exported from Lync SQL archiving database(s) since Lync Archive service was last started.");
            // 
            // _totalMsgsExportedFromLyncSQLTextBox
            // 
            this._totalMsgsExportedFromLyncSQLTextBox.Location = new System.Drawing.Point(265, 29);
            this._totalMsgsExportedFromLyncSQLTextBox.Name = "_totalMsgsExportedFromLyncSQLTextBox";
            this._totalMsgsExportedFromLyncSQLTextBox.ReadOnly = true;
            this._totalMsgsExportedFromLyncSQLTextBox.Size = new System.Drawing.Size(96, 20);
            this._totalMsgsExportedFromLyncSQLTextBox.TabIndex = 28;
            this._totalMsgsExportedFromLyncSQLTextBox.Text = "0";
            this._lyncArchiveStatsToolTip.SetToolTip(this._totalMsgsExportedFromLyncSQLTextBox, "Total messages exported from Lync SQL archiving database(s) since Lync Archive service was last started.");
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._transformRateForLyncSQLTextBox);
            this.groupBox1.Controls.Add(this._totalMsgsExportedFromLyncSQLTextBox);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this._totalMsgsExportedFromExchangeTextBox);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this._transformRateForExchangeTextBox);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Location = new System.Drawing.Point(13, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(485, 152);
            this.groupBox1.TabIndex = 40;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Statistics";
            // 
            // _refreshTimer
            // 
            this._refreshTimer.Interval = 500D;
            this._refreshTimer.SynchronizingObject = this;
            this._refreshTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.HandleRefreshTimerElapsed);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(220, 180);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 41;
            this.buttonOK.Text = "Close";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // _lyncArchiveStatsToolTip
            // 
            this._lyncArchiveStatsToolTip.AutoPopDelay = 30000;
            this._lyncArchiveStatsToolTip.InitialDelay = 100;
            this._lyncArchiveStatsToolTip.ReshowDelay = 100;
            // 
            // LyncArchiveStatisticsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(510, 215);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelTransformRateForExchange);
            this.Controls.Add(this.labelTransformRateForLyncSQL);
            this.Controls.Add(this.labelExportedFromExchange);
            this.Controls.Add(this.labelExportedFromLyncSQL);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "LyncArchiveStatisticsForm";
            this.Text = "Lync Archive Statistics";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._refreshTimer)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelTransformRateForExchange;
        private System.Windows.Forms.TextBox _transformRateForExchangeTextBox;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label labelTransformRateForLyncSQL;
        private System.Windows.Forms.TextBox _transformRateForLyncSQLTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label labelExportedFromExchange;
        private System.Windows.Forms.TextBox _totalMsgsExportedFromExchangeTextBox;
        private System.Windows.Forms.Label labelExportedFromLyncSQL;
        private System.Windows.Forms.TextBox _totalMsgsExportedFromLyncSQLTextBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Timers.Timer _refreshTimer;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.ToolTip _lyncArchiveStatsToolTip;
    }
}
