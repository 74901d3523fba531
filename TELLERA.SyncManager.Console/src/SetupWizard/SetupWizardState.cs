using System.Windows.Forms;

namespace TELLERA.SyncManager.Console.SetupWizard
{
	/// <summary>
	/// Walks the setup wizard's steps in order: Next goes on, Back goes back, Cancel ends it.
	/// </summary>
	public class SetupWizardState
	{
		private readonly WizardRootForm[] m_screens;

		public SetupWizardState(WizardRootForm[] screens)
		{
			m_screens = screens;
		}

		public void start()
		{
			int step = 0;
			while (step >= 0 && step < m_screens.Length)
			{
				DialogResult result = m_screens[step].ShowDialog();
				if (result == DialogResult.OK)
					step++;
				else if (result == DialogResult.Retry)
					step--;
				else
					break;
			}
		}
	}
}
