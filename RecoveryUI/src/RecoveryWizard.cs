/*
 * Hosts a fixed sequence of wizard pages in one form and shows one at a time below a header strip.
 * AddPage registers each page in order, giving it a position and a name; ShowNextPanel steps by
 * position, while the jump methods look pages up by name. Every forward step or jump pushes the
 * page being left onto a history stack. Back and ReturnToPage pop from that stack, so backward
 * moves retrace the pages actually visited rather than the registration order, and every switch
 * runs through ShowPage.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Resources;
using System.Collections.Specialized;

using TELLERA.Components.Utils;

using log4net;

namespace TELLERA.Recovery.UI
{
	/// <summary>
	/// RecoveryWizard hosts the wizard pages.
	/// </summary>
	public class RecoveryWizard : System.Windows.Forms.Form
	{
      private static readonly ILog s_logger = LogManager.GetLogger( typeof( RecoveryWizard ) );

      private System.Windows.Forms.Panel panel1;
		private System.ComponentModel.Container components;
		private WizardPanelForm currentPageControl;
		private int currentPanelIndex;
		private IList pages = new ArrayList( 4 );
		private IList helpTags = new ArrayList( 4 );
		private IDictionary m_pagesByName = new HybridDictionary( 5 );
		/// <summary>
		/// Holds the pages left by a forward step or jump, with the most recent on top; only
		/// ShowPrevPanel and ReturnToPage take pages off it.
		/// </summary>
		private Stack m_visitedPages = new Stack();
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox help;

      public RecoveryWizard()
		{
			InitializeComponent();

         Brander b = Brander.getInstance();
         pictureBox1.Image              = b.getBrandedImage (   "RecoveryWizard.UI.RecoveryWizard.pictureBox1",   "Image"            , pictureBox1.Image              );
         panel1.BackgroundImage         = b.getBrandedImage (   "RecoveryWizard.UI.RecoveryWizard.panel1",        "BackgroundImage"  , panel1.BackgroundImage         );
         help.Image                     = b.getBrandedImage (   "RecoveryWizard.UI.RecoveryWizard.help",          "Image"            , help.Image                     );
         this.Text                      = b.getBrandedText  (   "BrandingText",   "RecoveryWizard.UI.RecoveryWizard.Text", this.Text                     );

         // Registration order sets each page's Index and the order ShowNextPanel walks: welcome is
         // 0, summary is 10 and finish is 12. A name can be registered only once, because the
         // dictionary's Add rejects a duplicate key.
         AddPage( new WelcomeForm(),                   "welcome" );
			AddPage( new ArchiveSelectForm(),             "archive" );
         AddPage( new DirectoryConfigForm(),           "directory" );
         AddPage( new ArchiveAnalysisPage(),           "analyze" );
         AddPage( new TaskSelectPage(),                "tasks" );
			AddPage( new ServerSelectPage(),              "server" );
         AddPage( new UserSelectPage(),                "user" );
         AddPage( new GroupSelectPage(),               "group" );
         AddPage( new DropboxSelectPage(),             "dropbox" );
         AddPage( new DiscoverySelectPage(),           "discovery" );
         AddPage( new RecoverySummaryPage(),           "summary" );
         AddPage( new ImportProgressPage(),            "progress" );
         AddPage( new RecoveryCompletePage(),          "finish" );
		}

		public WizardPanelForm GetPage( string name )
		{
			return (WizardPanelForm) m_pagesByName[name];
		}

		public void AddPage( WizardPanelForm page, string name )
		{
			page.Visible = false;
			page.Location = new Point( 0, 80 );
			page.Size = new Size( 744, 448 );
			// Index is read before the Add, so it equals the page's slot in pages, which ShowPage
			// later copies into currentPanelIndex.
			page.Index = pages.Count;
			pages.Add( page );
			Controls.Add( page );
			page.Name = name;
			helpTags.Add( name );
			m_pagesByName.Add( name, page );
		}

		/// <summary>
		/// On the last page this does nothing; otherwise the page being left is pushed so Back can
		/// return to it.
		/// </summary>
		public void ShowNextPanel() 
		{
			int nextIdx = currentPanelIndex + 1;
			if ( nextIdx < pages.Count )
			{
				ShowPage( nextIdx, true );
			}
		}

		public void ShowPrevPanel() 
		{
			if ( m_visitedPages.Count == 0 )
			{
				return;
			}

			// The popped page is shown without pushing, so repeated Back presses walk down the
			// stack until it is empty, as it is on the first page.
			WizardPanelForm newPage = (WizardPanelForm) m_visitedPages.Pop();
			ShowPage( newPage, false );
		}

		public void ReturnToPage( string name )
		{
			WizardPanelForm page = (WizardPanelForm) m_pagesByName[name];
			if ( page == null )
			{
				return;
			}
			// The Contains check guarantees that the loop below stops at the named page,
			// discarding every page visited after it. For example, if the stack holds welcome,
			// archive and directory, returning to archive pops directory and archive and leaves
			// only welcome.
			if ( !m_visitedPages.Contains( page ) )
			{
				return;
			}
			while ( m_visitedPages.Pop() != page );
			ShowPage( page, false );
		}

		/// <summary>
		/// The index must lie within the registered pages, or the list indexer throws.
		/// </summary>
		public void JumpToPage( int index )
		{
			ShowPage( index, true );
		}

		public void JumpToPage( string name )
		{
			WizardPanelForm page = (WizardPanelForm) m_pagesByName[name];
			if ( page == null )
			{
				return;
			}
			ShowPage( page, true );
		}
		
		private void ShowPage( int index, bool pushExisting )
		{
			ShowPage( (WizardPanelForm) pages[ index ], pushExisting );
		}

      private void ShowPage( WizardPanelForm newPage, bool pushExisting )
		{
			SuspendLayout();
			if ( currentPageControl != null )
			{
				// The old page is told it is deactivated before it is hidden and before the new
				// page is activated, so each page handles leaving before the next one starts.
				currentPageControl.PageDeactivated();
				currentPageControl.Visible = false;
			    if ( pushExisting )
			    {
				    m_visitedPages.Push( currentPageControl );
			    }
			}
			currentPageControl = newPage;
         // The index comes from the page itself rather than from the caller, so after a name jump
         // or Back, ShowNextPanel still steps from the right position.
         currentPanelIndex = newPage.Index;
         currentPageControl.Visible = true;
			Invalidate( true );                       // Refresh form, just to make sure!
			currentPageControl.PageActivated();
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
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
         System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RecoveryWizard));
         this.panel1 = new System.Windows.Forms.Panel();
         this.help = new System.Windows.Forms.PictureBox();
         this.pictureBox1 = new System.Windows.Forms.PictureBox();
         this.panel1.SuspendLayout();
         this.SuspendLayout();
         this.panel1.BackColor = System.Drawing.Color.Transparent;
         this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
         this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
                     this.help,
                     this.pictureBox1});
         this.panel1.Name = "panel1";
         this.panel1.Size = new System.Drawing.Size(750, 68);
         this.panel1.TabIndex = 99;
         this.help.BackColor = System.Drawing.Color.Red;
         this.help.Cursor = System.Windows.Forms.Cursors.Hand;
         this.help.Image = ((System.Drawing.Image)(resources.GetObject("help.Image")));
         this.help.Location = new System.Drawing.Point(703, 24);
         this.help.Name = "help";
         this.help.Size = new System.Drawing.Size(20, 19);
         this.help.TabIndex = 103;
         this.help.TabStop = false;
         this.help.Click += new System.EventHandler(this.help_Click);
         this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
         this.pictureBox1.Name = "pictureBox1";
         this.pictureBox1.Size = new System.Drawing.Size(470, 68);
         this.pictureBox1.TabIndex = 102;
         this.pictureBox1.TabStop = false;
         this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
         this.BackColor = System.Drawing.SystemColors.Window;
         this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
         this.ClientSize = new System.Drawing.Size(742, 523);
         this.Controls.AddRange(new System.Windows.Forms.Control[] {
                     this.panel1});
         this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.MaximizeBox = false;
         this.Name = "RecoveryWizard";
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
         this.Text = "TELLERA RecoveryManager";
         this.panel1.ResumeLayout(false);
         this.ResumeLayout(false);

      }
		#endregion

      private void help_Click(object sender, System.EventArgs e)
      {
          System.Diagnostics.Process.Start("explorer.exe", "\"http://help.example/?pageid=oneconnect_help#cshid=recovery\"");
      }


		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );
			if ( pages.Count > 0 )
			{
				// The first page is shown without pushing, so the history starts empty and Back on
				// that page has no effect.
				ShowPage( 0, false );
			}
		}

		public void ResetPages()
		{
			// Each registered page resets itself through PageReset; the current page and the
			// history stack are left as they are.
			foreach ( WizardPanelForm page in m_pagesByName.Values )
			{
				s_logger.Debug( "resetting: " + page.Name );
				page.PageReset();
			}
      }
	}
}
