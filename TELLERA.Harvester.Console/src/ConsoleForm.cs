/*
 * Base form with a white banner docked at the top: a title and description on the left, and a logo
 * in a fixed 80-pixel column on the right. Derived forms set BannerTitle and BannerDescription to
 * fill it.
 */
using System.Windows.Forms;

namespace TELLERA.Harvester.Console
{
    /// <summary>
    /// Convenience class providing banner functionality for any form that needs banner-style headers.
    /// </summary>
    public class ConsoleForm : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label m_lblBannerTitle;
        private System.Windows.Forms.Label m_lblBannerDescription;
        private System.Windows.Forms.TableLayoutPanel m_tblBanner;
        private System.Windows.Forms.PictureBox m_picBannerLogo;
        private System.Windows.Forms.Panel m_pnlBannerText;

        public ConsoleForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both banner properties read and write the label text directly, so a change shows at once
        /// and no separate field exists.
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        public string BannerTitle
        {
            get { return m_lblBannerTitle.Text; }
            set { m_lblBannerTitle.Text = value; }
        }


        [System.ComponentModel.Category("Appearance")]
        public string BannerDescription
        {
            get { return m_lblBannerDescription.Text; }
            set { m_lblBannerDescription.Text = value; }
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConsoleForm));
            this.m_lblBannerDescription = new System.Windows.Forms.Label();
            this.m_lblBannerTitle = new System.Windows.Forms.Label();
            this.m_tblBanner = new System.Windows.Forms.TableLayoutPanel();
            this.m_picBannerLogo = new System.Windows.Forms.PictureBox();
            this.m_pnlBannerText = new System.Windows.Forms.Panel();
            this.m_tblBanner.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_picBannerLogo)).BeginInit();
            this.m_pnlBannerText.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_lblBannerDescription
            // 
            this.m_lblBannerDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblBannerDescription.Location = new System.Drawing.Point(22, 43);
            this.m_lblBannerDescription.Name = "m_lblBannerDescription";
            this.m_lblBannerDescription.Size = new System.Drawing.Size(431, 30);
            this.m_lblBannerDescription.TabIndex = 1;
            this.m_lblBannerDescription.Text = "This is the banner description.";
            // 
            // m_lblBannerTitle
            // 
            this.m_lblBannerTitle.AutoSize = true;
            this.m_lblBannerTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblBannerTitle.Location = new System.Drawing.Point(3, 9);
            this.m_lblBannerTitle.Name = "m_lblBannerTitle";
            this.m_lblBannerTitle.Size = new System.Drawing.Size(123, 24);
            this.m_lblBannerTitle.TabIndex = 0;
            this.m_lblBannerTitle.Text = "Banner Title";
            // 
            // m_tblBanner
            // 
            this.m_tblBanner.BackColor = System.Drawing.Color.White;
            this.m_tblBanner.ColumnCount = 2;
            this.m_tblBanner.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tblBanner.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.m_tblBanner.Controls.Add(this.m_picBannerLogo, 1, 0);
            this.m_tblBanner.Controls.Add(this.m_pnlBannerText, 0, 0);
            this.m_tblBanner.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_tblBanner.Location = new System.Drawing.Point(0, 0);
            this.m_tblBanner.Name = "m_tblBanner";
            this.m_tblBanner.RowCount = 1;
            this.m_tblBanner.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tblBanner.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_tblBanner.Size = new System.Drawing.Size(542, 80);
            this.m_tblBanner.TabIndex = 1;
            // 
            // m_picBannerLogo
            // 
            this.m_picBannerLogo.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_picBannerLogo.Image = ((System.Drawing.Image)(resources.GetObject("m_picBannerLogo.Image")));
            this.m_picBannerLogo.Location = new System.Drawing.Point(465, 3);
            this.m_picBannerLogo.Name = "m_picBannerLogo";
            this.m_picBannerLogo.Size = new System.Drawing.Size(74, 73);
            this.m_picBannerLogo.TabIndex = 2;
            this.m_picBannerLogo.TabStop = false;
            // 
            // m_pnlBannerText
            // 
            this.m_pnlBannerText.Controls.Add(this.m_lblBannerTitle);
            this.m_pnlBannerText.Controls.Add(this.m_lblBannerDescription);
            this.m_pnlBannerText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_pnlBannerText.Location = new System.Drawing.Point(3, 3);
            this.m_pnlBannerText.Name = "m_pnlBannerText";
            this.m_pnlBannerText.Size = new System.Drawing.Size(456, 74);
            this.m_pnlBannerText.TabIndex = 3;
            // 
            // ConsoleForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(542, 416);
            this.Controls.Add(this.m_tblBanner);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "ConsoleForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TELLERA Harvester";
            this.m_tblBanner.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_picBannerLogo)).EndInit();
            this.m_pnlBannerText.ResumeLayout(false);
            this.m_pnlBannerText.PerformLayout();
            this.ResumeLayout(false);
        }

    }
}
