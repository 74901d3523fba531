/*
 * Runs the import application's window: New, Open and Save, from the menu or the toolbar, create,
 * load or store a TaskDesc through the static TaskOperation helpers and pass it to the embedded
 * TaskEditor. The editor gets its provider manager in the constructor, before any task is shown.
 * Save reads the edited task back out of the editor, so Save is enabled only once a task has been
 * placed in it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Components.Utils.UI;
using TELLERA.Harvester.HarvesterCore;

namespace TELLERA.Harvester.Import
{
    /// <summary>
    /// Application form for import session management.
    /// </summary>
    public partial class MainForm : Form
    {
        #region Constructors

        /// <summary>
        /// Creates a new MainForm instance.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

            // Must come after InitializeComponent, which creates the editor, and the editor's
            // setter rejects a null manager.
            m_tskEditor.ProviderManager = TaskOperation.ProviderManager;
        }

        #endregion

        #region Control Event Handlers

        private void HandleNewClick(object sender, EventArgs e)
        {
            TaskDesc task;

            using (ControlUtils.CreateWaitCursorScope(this))
            {
                task = TaskOperation.CreateTask();
                EditTask(task, MailScanSessionConfigEditorMode.New);
            }
        }

        private void HandleOpenClick(object sender, EventArgs e)
        {
            if (m_dlgOpen.ShowDialog(this) == DialogResult.OK)
            {
                // Lets the form repaint the area the closed dialog covered before the load below
                // blocks the UI thread.
                Application.DoEvents();

                using (ControlUtils.CreateWaitCursorScope(this))
                {
                    string path = m_dlgOpen.FileName;
                    TaskDesc task = TaskOperation.OpenTask(path);

                    // A null result means the file could not be loaded, so the user gets a message
                    // and the current view is left as it was.
                    if (task == null)
                    {
                        string errmsg = string.Format("Failed to open task description file at '{0}'.", path);
                        MessageBox.Show(this, errmsg);
                    }
                    else
                    {
                        // A task that already has a schedule opens the session config editor in
                        // Started mode, and an unscheduled one opens it in NotStarted mode.
                        bool forSchedule = task.Schedule.IsScheduled;
                        MailScanSessionConfigEditorMode mode = forSchedule ? MailScanSessionConfigEditorMode.Started : MailScanSessionConfigEditorMode.NotStarted;

                        EditTask(task, mode);
                    }
                }
            }
        }

        private void HandleSaveClick(object sender, EventArgs e)
        {
            TaskDesc task = m_tskEditor.GetUpdatedTask();

            if (task == null)
            {
                MessageBox.Show(this, "Failed to save updated task description information. There is no task being edited.");
            }

            // The task ID is offered as the default file name.
            m_dlgSave.FileName = task.ID;

            if (m_dlgSave.ShowDialog(this) == DialogResult.OK)
            {
                string path = m_dlgSave.FileName;
                // The file name has a double extension, so it is stripped twice:
                // Daily.taskdesc.xml gives Daily.taskdesc and then Daily, which becomes the task
                // ID if it differs from the current one.
                string tmpname = Path.GetFileNameWithoutExtension(path);
                string name = Path.GetFileNameWithoutExtension(tmpname);

                if (name != task.ID)
                {
                    task.ID = name;
                }

                TaskOperation.SaveTask(task, path);
            }
        }

        private void HandleEditConfigClick(object sender, EventArgs e)
        {
            using (ControlUtils.CreateWaitCursorScope(this))
            {
                // Processes pending messages so the form redraws under the wait cursor before the
                // configuration editor runs.
                Application.DoEvents();

                TaskOperation.EditProviderConfiguration(this);
            }
        }

        private void HandleExitClick(object sender, EventArgs e)
        {
            Application.Exit();
        }

        #endregion

        #region Local Methods

        private void EditTask(TaskDesc task, MailScanSessionConfigEditorMode mode)
        {
            // A null task is ignored. Otherwise the editor, hidden at startup, is shown, and the
            // Save menu item and toolbar button, which start disabled, are enabled.
            if (task != null)
            {
                m_tskEditor.EditTask(task, mode);
                m_tskEditor.Visible = true;

                m_menuFileSave.Enabled = true;
                m_toolbarSave.Enabled = true;
            }
        }

        #endregion
    }
}
