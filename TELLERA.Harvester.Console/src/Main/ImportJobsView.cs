using System;
using System.Windows.Forms;
using TELLERA.Components.Synchronization;
using TELLERA.Harvester.HarvesterCore;

namespace TELLERA.Harvester.Console.Main
{
    /// <summary>
    /// The import jobs of the task manager: a list to create, edit, delete and activate them from,
    /// a new job reading through the chosen mail scan provider.
    /// </summary>
    public class ImportJobsView : UserControl
    {
        private const string ImportCategory = "Import";

        private readonly ImportJobListView m_lvwJobs = new ImportJobListView { Dock = DockStyle.Fill };
        private readonly ComboBox m_cboProviders = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160, DisplayMember = "Name" };
        private readonly Button m_btnNew = new Button { Text = "New" };
        private readonly Button m_btnEdit = new Button { Text = "Edit" };
        private readonly Button m_btnDelete = new Button { Text = "Delete" };
        private readonly Button m_btnActivate = new Button { Text = "Activate" };
        private ITaskManager m_manager;
        private TaskDesc m_activeJob;

        public event EventHandler<ImportJobActivatedEventArgs> JobActivated;

        public ImportJobsView()
        {
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.AddRange(new Control[] { m_cboProviders, m_btnNew, m_btnEdit, m_btnDelete, m_btnActivate });
            Controls.Add(m_lvwJobs);
            Controls.Add(buttons);
            m_btnNew.Click += HandleNewClick;
            m_btnEdit.Click += (sender, e) => EditJob(m_lvwJobs.GetSelectedJob());
            m_btnDelete.Click += HandleDeleteClick;
            m_btnActivate.Click += HandleActivateClick;
        }

        public void SetTaskManager(ITaskManager manager)
        {
            m_manager = manager;
            m_cboProviders.Items.Clear();
            m_cboProviders.Items.AddRange(ConsoleUtils.GetMailScanProviders());
            if (m_cboProviders.Items.Count > 0)
            {
                m_cboProviders.SelectedIndex = 0;
            }
            RefreshJobs();
        }

        public void SetActiveJob(TaskDesc job)
        {
            m_activeJob = job;
            RefreshJobs();
        }

        public void ClearActiveJob()
        {
            m_activeJob = null;
            RefreshJobs();
        }

        public void RefreshJobs()
        {
            m_lvwJobs.Items.Clear();
            foreach (TaskDesc job in ConsoleUtils.SortJobsByName(m_manager.GetTaskDescsByCategory(ImportCategory)))
            {
                m_lvwJobs.Items.Add(m_lvwJobs.CreateJobItem(m_manager, job, m_manager.GetTaskStatus(job.ID)));
            }
            m_btnActivate.Enabled = m_activeJob == null;
        }

        private void HandleNewClick(object sender, EventArgs e)
        {
            ProviderDesc provider = m_cboProviders.SelectedItem as ProviderDesc;
            if (provider == null)
            {
                ConsoleUtils.ErrorMessage(AppResources.ExceptionImportTaskProviderNotFound);
                return;
            }

            using (ImportJobEditForm form = ImportJobEditForm.CreateNewImportJobForm(provider))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    TaskChangeAction.Create.CommitChange(m_manager, form.GetUpdatedTask());
                    RefreshJobs();
                }
            }
        }

        private void EditJob(TaskDesc job)
        {
            if (job != null && ConsoleUtils.EditImportJob(this, m_manager, job))
            {
                RefreshJobs();
            }
        }

        private void HandleDeleteClick(object sender, EventArgs e)
        {
            TaskDesc job = m_lvwJobs.GetSelectedJob();
            if (job != null && job != m_activeJob && TaskChangeAction.Delete.CommitChange(m_manager, job))
            {
                RefreshJobs();
            }
        }

        private void HandleActivateClick(object sender, EventArgs e)
        {
            TaskDesc job = m_lvwJobs.GetSelectedJob();
            if (job != null)
            {
                JobActivated?.Invoke(this, new ImportJobActivatedEventArgs(job));
            }
        }
    }
}
