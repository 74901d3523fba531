using System;
using System.Windows.Forms;
using TELLERA.SyncManager.Core;
using TaskPeriod = TELLERA.Components.Synchronization.Period;

namespace TELLERA.SyncManager.Console.Main
{
	/// <summary>
	/// Edits a task's schedule (period and start hour) and saves the task through the service.
	/// </summary>
	public class EditScheduleForm : Form
	{
		private readonly TaskDesc m_task;
		private readonly ComboBox combo_period = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 10, Top = 10, Width = 160 };
		private readonly NumericUpDown num_startHour = new NumericUpDown { Minimum = 0, Maximum = 23, Left = 180, Top = 10, Width = 60 };

		public EditScheduleForm(UIOptions options)
		{
			m_task = options.Task;
			Text = "Schedule: " + options.DisplayName;
			Width = 280;
			Height = 120;
			combo_period.DataSource = Enum.GetValues(typeof(TaskPeriod));
			Button ok = new Button { Text = "OK", Left = 10, Top = 45, DialogResult = DialogResult.OK };
			ok.Click += delegate { Save(); };
			Controls.AddRange(new Control[] { combo_period, num_startHour, ok });
			AcceptButton = ok;
			if (m_task != null && m_task.Schedule != null)
			{
				combo_period.SelectedItem = m_task.Schedule.Period;
				num_startHour.Value = m_task.Schedule.StartHour;
			}
		}

		private void Save()
		{
			if (m_task == null)
				return;
			ScheduleData schedule = m_task.Schedule == null ? new ScheduleData() : new ScheduleData(m_task.Schedule);
			schedule.Period = (TaskPeriod)combo_period.SelectedItem;
			schedule.StartHour = (int)num_startHour.Value;
			m_task.Schedule = schedule;
			new TaskManagerWrapper().SaveTask(m_task);
		}
	}
}
