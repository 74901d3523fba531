using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TELLERA.Harvester.Console.Main
{
	public class SummaryControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label m_titleLabel;
	
		public SummaryControl()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
		}

		[System.ComponentModel.Category( "Appearance" )]
		public string BannerTitle
		{
			get
			{
				return m_titleLabel.Text;
			}
			set
			{
				m_titleLabel.Text = value;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_titleLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_titleLabel
			// 
			this.m_titleLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_titleLabel.Font = new System.Drawing.Font( "Trebuchet MS", 13F );
			this.m_titleLabel.ForeColor = System.Drawing.Color.DarkRed;
			this.m_titleLabel.Location = new System.Drawing.Point( 0, 0 );
			this.m_titleLabel.Margin = new System.Windows.Forms.Padding( 0, 0, 0, 25 );
			this.m_titleLabel.Name = "m_titleLabel";
			this.m_titleLabel.Size = new System.Drawing.Size( 470, 32 );
			this.m_titleLabel.TabIndex = 6;
			this.m_titleLabel.Text = "Title";
			// 
			// SummaryControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.Controls.Add( this.m_titleLabel );
			this.Name = "SummaryControl";
			this.Size = new System.Drawing.Size( 470, 130 );
			this.ResumeLayout( false );

		}
		#endregion
	}
}
