using System;
using System.Windows.Forms;

namespace TELLERA.SyncManager.Console.SetupWizard
{
	/// <summary>
	/// One step of the setup wizard: a heading with the step's place, the step's own controls in
	/// Body, and Back / Next / Cancel. Next closes with OK once OnNext accepts the step, Back
	/// closes with Retry, Cancel with Cancel.
	/// </summary>
	public class WizardRootForm : RootForm
	{
		private readonly Label label_step = new Label { Left = 10, Top = 70, Width = 500 };
		protected readonly Panel Body = new Panel { Left = 10, Top = 100, Width = 560, Height = 200 };
		protected readonly Button button_back = new Button { Text = "< Back", Left = 320, Top = 320, DialogResult = DialogResult.Retry };
		protected readonly Button button_next = new Button { Text = "Next >", Left = 405, Top = 320 };
		private readonly Button button_cancel = new Button { Text = "Cancel", Left = 490, Top = 320, DialogResult = DialogResult.Cancel };
		private readonly string m_title;

		public WizardRootForm(string title)
		{
			m_title = title;
			Text = "SyncManager Setup";
			Width = 600;
			Height = 390;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			button_next.Click += delegate
			{
				if (OnNext())
					DialogResult = DialogResult.OK;
			};
			Controls.AddRange(new Control[] { label_step, Body, button_back, button_next, button_cancel });
			AcceptButton = button_next;
			CancelButton = button_cancel;
		}

		/// <summary>The number of steps of the wizard.</summary>
		public int MaxSteps { get; set; }

		/// <summary>This step's place in the wizard, from 0.</summary>
		public int StepNumber { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			label_step.Text = string.Format("Step {0} of {1}: {2}", StepNumber + 1, MaxSteps, m_title);
			button_back.Enabled = StepNumber > 0;
			if (StepNumber == MaxSteps - 1)
				button_next.Text = "Finish";
			base.OnLoad(e);
		}

		/// <summary>Does the step's work; false keeps the wizard on this step.</summary>
		protected virtual bool OnNext()
		{
			return true;
		}

		protected Label AddText(string text, int top)
		{
			Label label = new Label { Text = text, Left = 0, Top = top, Width = Body.Width, Height = 40 };
			Body.Controls.Add(label);
			return label;
		}
	}
}
