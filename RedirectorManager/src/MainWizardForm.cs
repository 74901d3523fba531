using System.Collections;
using System.Windows.Forms;
using SMS.Windows.Forms;

namespace RedirectorManager
{
	/// <summary>
	/// The wizard of one action: welcome, choice of servers, restart of services, confirmation,
	/// the action itself (run through the callback on the progress page) and its summary.
	/// </summary>
	public class MainWizardForm : WizardForm
	{
		private readonly ActionCallback m_actionCallback;

		public MainWizardForm(ACTION action, ActionCallback actionCallback)
		{
			m_actionCallback = actionCallback;
			Controls.AddRange(new Control[]
			{
				new WizardWelcome(action), new WizardChooseServers(action), new WizardRestartServices(action),
				new WizardRestartServicesConfirm(action), new WizardConfirmActions(action), new WizardProgress(action),
				new WizardSummary(action)
			});
		}

		/// <summary>The sites, each with its servers, as GetServersForAction marked them.</summary>
		public IList ServerList { get; set; }

		/// <summary>The servers chosen on the server page.</summary>
		public IList ActiveServerList { get; set; }

		public bool RestartServices { get; set; }

		/// <summary>The progress messages of the action, shown by the summary page.</summary>
		public IList LogList { get; set; } = new ArrayList();

		public string Title
		{
			get { return Text; }
			set { Text = value; }
		}

		public void Action(GenericProgress progress)
		{
			m_actionCallback(progress);
		}

		public void SetCancelVisible(bool visible)
		{
			m_cancelButton.Visible = visible;
		}

		public void SetBackVisible(bool visible)
		{
			m_backButton.Visible = visible;
		}

		public void SetNextVisible(bool visible)
		{
			m_nextButton.Visible = visible;
		}
	}
}
