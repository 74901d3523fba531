/*
 * Asks how a manual run of the Outlook authentication task should update tokens, for all users or
 * for one user named by SMTP address. The choice is written into the task given to the
 * constructor. The combo box index is stored directly as ManualRunUpdateMode, and the address
 * field is shown only for index 1. OK saves the task through the task manager of the shared
 * application state, and SaveStatus tells the caller whether that save succeeded.
 */
using System;
using System.Windows.Forms;

using TELLERA.SyncManager.Core;

using log4net;

namespace TELLERA.SyncManager.Console.Main
{
    public partial class OutlookAuthenticationOptionsForm : System.Windows.Forms.Form
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(OutlookAuthenticationOptionsForm));

        /// <summary>
        /// The same object as the task's Parameters; Save edits it and assigns it back to the task
        /// before handing the task to the task manager.
        /// </summary>
        private OutlookAuthTaskParameters m_outlookAuthTaskParameters;
        private TaskDesc m_outlookAuthTask;

        public OutlookAuthenticationOptionsForm(TaskDesc outlookTask)
        {
            // Must run first, because it wires SelectedIndexChanged; selecting index 0 right after
            // then fires the handler, which hides the user field for the default all-users mode.
            this.InitializeComponent();

            //Default
            this.m_comboBoxUpdateMode.SelectedIndex = 0;

            this.m_outlookAuthTask = outlookTask;
            // Throws InvalidCastException if the task carries another parameter type; outlookTask
            // must not be null.
            this.m_outlookAuthTaskParameters = (OutlookAuthTaskParameters)outlookTask.Parameters;

            // Stays false unless an OK click leads to a successful Save.
            this.SaveStatus = false;
        }

        public Boolean SaveStatus
        {
            get; set;
        }

        private void m_comboBoxUpdateMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is All Users and index 1 is Single User, following the item order set in the
            // designer.
            if (m_comboBoxUpdateMode.SelectedIndex == 0) // Default to all user updates
            {
                m_labelUser.Hide();
                m_textBoxUser.Hide();
            }
            else // Update mode for single user
            {
                m_labelUser.Show();
                m_textBoxUser.Show();
            }
        }

        private void m_buttonCancel_Click(object sender, EventArgs e)
        {
            // Drops this form's reference to the task; the parameters object is only written by
            // Save, so cancelling before any OK click leaves it untouched.
            m_outlookAuthTask = null;
            this.Close();
        }

        /// <summary>
        /// Returns true only when the task manager accepts the task. A missing address, a null
        /// result from SaveTask or any exception returns false; the first and last show a message
        /// box, while the null result is only logged.
        /// </summary>
        private Boolean Save()
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Validate a user is provided in single user mode
                if (this.m_comboBoxUpdateMode.SelectedIndex == 1)
                {
                    if (this.m_textBoxUser.Text.Length > 0)
                    {
                        this.m_outlookAuthTaskParameters.ManualRunUserSMTPEmailAddress = this.m_textBoxUser.Text.Trim();
                    }
                    else
                    {
                        MessageBox.Show(this, "In single user mode, you must provide the user's smtp email address you want to update",
                            "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;

                    }
                }
                
                // Stores the combo index itself, so 0 means all users and 1 means single user;
                // reordering the designer items would change the saved meaning.
                this.m_outlookAuthTaskParameters.ManualRunUpdateMode = this.m_comboBoxUpdateMode.SelectedIndex;

                this.m_outlookAuthTask.Parameters = this.m_outlookAuthTaskParameters;

                // A null return from SaveTask is treated as failure.
                if (this.TaskManager.SaveTask(this.m_outlookAuthTask) == null)
                {
                    s_logger.Error("Can't save the OutlookAuth task, check SyncManagerService log for further detail");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                s_logger.Error("Error saving configuration", ex);
                MessageBox.Show(this, "Unable to save configuration changes", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Restores the cursor on every path, including the early returns inside try.
                Cursor.Current = Cursors.Default;
            }

            return false;
        }

        private void m_buttonOK_Click(object sender, EventArgs e)
        {
            // Each OK click replaces SaveStatus with that attempt's result, and the form is closed
            // here only on success.
            this.SaveStatus = this.Save();

            if (this.SaveStatus)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Fetched from the application state on each access rather than held in a field.
        /// </summary>
        private ITaskManager TaskManager
        {
            get
            {
                return ApplicationState.getInstance().SyncManagerClient.TaskManager;
            }
        }
    }
}
