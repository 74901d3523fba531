using System.Collections;
using System.Windows.Forms;

namespace RedirectorManager
{
	/// <summary>
	/// Shows the messages an action logged, when the options ask for the results.
	/// </summary>
	public class ActionResults : Form
	{
		private readonly ListBox lst_Results = new ListBox { Dock = DockStyle.Fill };

		public ActionResults()
		{
			ClientSize = new System.Drawing.Size(480, 240);
			StartPosition = FormStartPosition.CenterParent;
			Button btn_OK = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
			Controls.Add(lst_Results);
			Controls.Add(btn_OK);
			AcceptButton = btn_OK;
		}

		public string Action
		{
			get { return Text; }
			set { Text = value; }
		}

		public void AddMessages(IList messages)
		{
			foreach (object message in messages)
			{
				lst_Results.Items.Add(message);
			}
		}
	}
}
