using System.Collections;
using System.Windows.Forms;

namespace RedirectorManager
{
	/// <summary>
	/// A small window over the main form that shows the progress of an action run outside a wizard.
	/// </summary>
	public class ActionProgress : Form
	{
		private readonly GenericProgress genericProgress = new GenericProgress();

		public ActionProgress(Form owner)
		{
			Owner = owner;
			Text = owner.Text;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(376, 112);
			genericProgress.Location = new System.Drawing.Point(8, 4);
			Controls.Add(genericProgress);
		}

		public IList LogList
		{
			get { return genericProgress.LogList; }
		}

		public void Perform(ActionCallback action)
		{
			action(genericProgress);
		}
	}
}
