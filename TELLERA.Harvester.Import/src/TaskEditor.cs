/*
 * Shows one import task for editing: a job name box, a schedule grid and a panel that hosts a
 * provider-specific mail scan session editor. EditTask stores the task and rebuilds the view by
 * first tearing down the old session editor and clearing the fields, then filling them from the
 * task. GetUpdatedTask goes the other way and writes the name, schedule and session configuration
 * back into the same TaskDesc object it was given. A session editor is built only when the
 * parameters are ImportTaskParameters, a provider is found for their ID and a provider manager has
 * been set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Components.Utils.UI;
using TELLERA.Harvester.Console;
using TELLERA.Harvester.Console.Main;
using TELLERA.Harvester.HarvesterCore;

namespace TELLERA.Harvester.Import
{
    /// <summary>
    /// Control class for managing import task descriptions.
    /// </summary>
    public partial class TaskEditor : UserControl
    {
        #region Private Attributes

        /// <summary>
        /// Passed to provider editors; set through ProviderManager, which refuses null.
        /// </summary>
        private IProviderManager m_manager;
        /// <summary>
        /// The task being edited; GetUpdatedTask changes this object in place rather than building
        /// a new one.
        /// </summary>
        private TaskDesc m_task;
        /// <summary>
        /// Created for each task by InitializeSessionConfigEditor and disposed on the next reset;
        /// stays null when no editor could be made.
        /// </summary>
        private MailScanSessionConfigEditor m_sessionConfigEditor;

        #endregion

        #region Constructors

        /// <summary>
        /// Default TaskEditor constructor.
        /// </summary>
        public TaskEditor()
        {
            InitializeComponent();

            m_manager = null;
            m_sessionConfigEditor = null;
        }

        #endregion

        #region Control Properties

        /// <summary>
        /// Provider manager used to obtain session configuration editors.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IProviderManager ProviderManager
        {
            get { return m_manager; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                m_manager = value;
            }
        }

        #endregion

        #region Internal Members

        /// <summary>
        /// Sets the TaskEditor's current view to show the specified description.
        /// </summary>
        /// <param name="task">Task the view will show.</param>
        /// <param name="mode">Mode the session configuration editor should operate in.</param>
        public void EditTask(TaskDesc task, MailScanSessionConfigEditorMode mode)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }

            m_task = task;
            RefreshTaskView(mode);
        }

        /// <summary>
        /// Returns an updated task description based on the current TaskEditor view.
        /// </summary>
        /// <returns>Updated task description.</returns>
        public TaskDesc GetUpdatedTask()
        {
            // Expects a task already set by EditTask. The job name is stored trimmed of
            // surrounding whitespace.
            m_task.Name = GetJobName();
            uint[] timesOfDay = m_grdSchedule.ScheduleData.ToUInt32Array();
            m_task.Schedule.TimesOfDay = timesOfDay;

            ImportTaskParameters iparams = m_task.Parameters as ImportTaskParameters;

            // With no session editor, or with parameters of another type, the stored session
            // configuration is left unchanged.
            if (iparams != null && m_sessionConfigEditor != null)
            {
                iparams.MailScanSessionConfig = m_sessionConfigEditor.GetUpdatedConfig();
            }

            return m_task;
        }

        #endregion

        #region Helper Methods

        private void RefreshTaskView(MailScanSessionConfigEditorMode mode)
        {
            if (m_task != null)
            {
                using (ControlUtils.CreateUpdateScope(this))
                {
                    // Reset must run before sync so the old session editor is removed and disposed
                    // before a new one is added, which leaves at most one editor in the panel.
                    ResetTaskView();
                    SyncTaskView(mode);
                }
            }
        }

        private void ResetTaskView()
        {
            if (m_sessionConfigEditor != null)
            {
                m_pnlSessionConfig.Controls.Remove(m_sessionConfigEditor);
                m_sessionConfigEditor.Dispose();
                m_sessionConfigEditor = null;
            }

            m_txtJobName.Text = string.Empty;

            m_grdSchedule.ScheduleData.Clear();
        }

        private void SyncTaskView(MailScanSessionConfigEditorMode mode)
        {
            if (m_task != null)
            {
                m_txtJobName.Text = m_task.Name;

                // Replaces the grid's data with an object built from the task's times of day, the
                // reverse of the conversion in GetUpdatedTask.
                m_grdSchedule.ScheduleData = ScheduleGridData.FromUInt32Array(m_task.Schedule.TimesOfDay);

                InitializeSessionConfigEditor(mode);
            }
        }

        private void InitializeSessionConfigEditor(MailScanSessionConfigEditorMode mode)
        {
            ImportTaskParameters iparams = m_task.Parameters as ImportTaskParameters;

            if (iparams != null)
            {
                IMailScanProvider provider = ConsoleUtils.GetMailScanProvider(iparams.MailScanProviderID);

                // An unknown provider ID, or no manager, leaves the panel empty and the editor
                // field null.
                if (provider != null && m_manager != null)
                {
                    m_sessionConfigEditor = provider.CreateSessionConfigEditor(m_manager, mode, iparams.MailScanSessionConfig);

                    if (m_sessionConfigEditor != null)
                    {
                        // Fills the panel, which is anchored on all sides, so the editor resizes
                        // with the control.
                        m_sessionConfigEditor.Dock = DockStyle.Fill;
                        m_pnlSessionConfig.Controls.Add(m_sessionConfigEditor);
                    }
                }
            }
        }

        private string GetJobName()
        {
            return m_txtJobName.Text.Trim();
        }

        #endregion
    }
}
