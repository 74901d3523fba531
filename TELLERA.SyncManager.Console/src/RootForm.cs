using System.Windows.Forms;
using TELLERA.Components;

namespace TELLERA.SyncManager.Console
{
	/// <summary>
	/// Base of the console's forms: hands them the application state and its component context.
	/// </summary>
	public class RootForm : Form
	{
		/// <summary>The banner: a logo on the left, the help icon on the right.</summary>
		protected Panel panel1 = new Panel { Dock = DockStyle.Top, Height = 60 };
		protected PictureBox pictureBox1 = new PictureBox { Location = new System.Drawing.Point(8, 8), Size = new System.Drawing.Size(200, 44) };
		protected PictureBox help = new PictureBox { Location = new System.Drawing.Point(700, 16), Size = new System.Drawing.Size(32, 32) };

		public RootForm()
		{
			panel1.Controls.Add(pictureBox1);
			panel1.Controls.Add(help);
			Controls.Add(panel1);
		}

		protected ApplicationState applicationState
		{
			get { return ApplicationState.getInstance(); }
		}

		protected ComponentContext componentContext
		{
			get { return applicationState.componentContext; }
		}
	}
}
