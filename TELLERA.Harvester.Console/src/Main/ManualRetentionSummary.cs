using System;
using System.Drawing;
using System.Windows.Forms;
using TELLERA.Harvester.HarvesterCore;

namespace TELLERA.Harvester.Console.Main
{
    /// <summary>
    /// Shows the state and schedule of the manual retention task and starts or stops it, as the
    /// stubbing summary does for the stubbing task.
    /// </summary>
    public class ManualRetentionSummary : SummaryControl
    {
        private readonly ITaskManager m_manager;
        private readonly Label m_lblStatusDescription = new Label { Bounds = new Rectangle(3, 40, 460, 16) };
        private readonly Label m_lblScheduleDescription = new Label { Bounds = new Rectangle(3, 60, 460, 16) };
        private readonly Button m_startStopButton = new Button { Bounds = new Rectangle(3, 84, 75, 23), Text = "Start" };
        private readonly Timer m_timRefresh = new Timer { Interval = ConsoleUtils.REFRESH_INTERVAL_MILLISECONDS };

        public ManualRetentionSummary()
        {
            BannerTitle = "Manual Retention Task";
            Controls.AddRange(new Control[] { m_lblStatusDescription, m_lblScheduleDescription, m_startStopButton });
            m_manager = ApplicationState.GetInstance().GetTaskManager();
            m_startStopButton.Click += HandleStartStopButtonClick;
            m_timRefresh.Tick += (sender, e) => RefreshView();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            RefreshView();
        }

        public void RefreshView()
        {
            TaskDesc job = ConsoleUtils.GetDefaultManualRetentionJob(m_manager);
            m_timRefresh.Enabled = job != null;
            if (job == null)
            {
                m_lblStatusDescription.Text = AppResources.MessageNoActiveManualRetentionJob;
                m_lblScheduleDescription.Text = string.Empty;
                return;
            }

            m_startStopButton.Text = job.Schedule.IsScheduled ? "Stop" : "Start";
            TaskStatus status = m_manager.GetTaskStatus(job.ID);
            m_lblStatusDescription.Text = ConsoleUtils.GetJobStatusDescription(status);
            m_lblScheduleDescription.Text = ConsoleUtils.GetJobScheduleDescription(job, status);
        }

        private void HandleStartStopButtonClick(object sender, EventArgs e)
        {
            TaskDesc job = ConsoleUtils.GetDefaultManualRetentionJob(m_manager);
            if (job == null)
            {
                MessageBox.Show(this, AppResources.MessageNoActiveManualRetentionJob, AppResources.TitleError);
                return;
            }

            if (job.Schedule.IsScheduled)
            {
                m_manager.Suspend(job.ID);
            }
            else
            {
                m_manager.RunOnSchedule(job.ID);
            }
            RefreshView();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_timRefresh.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
