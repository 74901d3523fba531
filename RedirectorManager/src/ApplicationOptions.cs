using System.Windows.Forms;
using TELLERA.Components.Config;

namespace RedirectorManager
{
	/// <summary>
	/// The options dialog. Whether the results of each action are shown is kept in the
	/// Redirector Manager's configuration; advanced mode (the logging button) lasts for the run.
	/// </summary>
	public class ApplicationOptions : Form
	{
		private const string SHOW_RESULTS = "ShowResults";

		private readonly CheckBox chk_ShowResults = new CheckBox { Text = "Show the results of each action", AutoSize = true };
		private readonly CheckBox chk_ShowAdvanced = new CheckBox { Text = "Show advanced options (sink logging)", AutoSize = true };

		public ApplicationOptions()
		{
			Text = "Options";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(300, 100);
			chk_ShowResults.Location = new System.Drawing.Point(12, 12);
			chk_ShowAdvanced.Location = new System.Drawing.Point(12, 38);
			chk_ShowResults.Checked = GetResultsFromRegistry();
			Button btn_OK = new Button { Text = "OK", Location = new System.Drawing.Point(213, 68), DialogResult = DialogResult.OK };
			btn_OK.Click += delegate { ConfigManager.Instance.SetValue(ConfigManager.REDIRECTOR_MANAGER_COMPONENT, SHOW_RESULTS, chk_ShowResults.Checked ? 1 : 0); };
			Controls.AddRange(new Control[] { chk_ShowResults, chk_ShowAdvanced, btn_OK });
			AcceptButton = btn_OK;
		}

		public bool ShowAdvanced
		{
			get { return chk_ShowAdvanced.Checked; }
		}

		/// <summary>True once the options have been saved.</summary>
		public static bool CheckRegistry()
		{
			return ConfigManager.Instance.GetValue(ConfigManager.REDIRECTOR_MANAGER_COMPONENT, SHOW_RESULTS, -1) != -1;
		}

		public static bool GetResultsFromRegistry()
		{
			return ConfigManager.Instance.GetValue(ConfigManager.REDIRECTOR_MANAGER_COMPONENT, SHOW_RESULTS, 0) == 1;
		}
	}
}
