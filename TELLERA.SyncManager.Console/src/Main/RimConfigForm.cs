/*
 * Edits the BlackBerry sync task. The form embeds the configuration editor of the provider found
 * for BES, rimdevice and the Rim sync type inside the settings group box. Save persists that
 * provider configuration, points the task at it and saves the task through the task manager. Given
 * a task, the form edits it; given null, it builds a new default task that reaches the task
 * manager only through a save. After the dialog closes, RimTask gives the caller the task, or null
 * after Cancel.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using log4net;

using TELLERA.Components.Logging;
using TELLERA.Components.Synchronization;
using TELLERA.SyncManager.Core;

namespace TELLERA.SyncManager.Console.Main
{
    /// <summary>
    /// Summary description for RimConfigForm.
    /// </summary>
    public class RimConfigForm : System.Windows.Forms.Form
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(TaskConfigForm));

        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Button btn_save;
        private System.Windows.Forms.Button btn_cancel;
        private System.Windows.Forms.GroupBox groupBox_rimSettings;
        /// <summary>
        /// Null when CreateEditor finds no matching provider or editor, or when creating it throws.
        /// </summary>
        private ProviderConfigEditor m_besProviderConfigEditor;
        private TaskDesc m_rimTask;

        public RimConfigForm(TaskDesc rimTask)
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();

            // Create bes editor
            this.m_besProviderConfigEditor = this.CreateEditor(this.groupBox_rimSettings);

            // A null argument switches to create mode, where the new task exists only in this form
            // until doSave saves it.
            if (rimTask != null)
            {
                //Task exists => Edit task mode
                this.m_rimTask = rimTask;
            }
            else
            {
                //Task don't exists => Create task mode
                this.m_rimTask = this.createRimTask();
            }
            this.populateValues();
        }

        public TaskDesc RimTask
        {
            get
            { 
                return this.m_rimTask;
            }
        }

        /// <summary>
        /// Builds a task with the fixed ID and name "Default Rim", the RimSyncTask implementation
        /// type and fresh RimTaskParameters. ProviderID starts empty and is filled by doSave from
        /// the persisted provider configuration.
        /// </summary>
        private TaskDesc createRimTask()
        {
            TaskDesc newTask = new TaskDesc();
            newTask.ID = "Default Rim";
            newTask.ImplTypeName = typeof(TELLERA.SyncManager.Core.RimSyncTask).FullName;
            newTask.Name = "Default Rim";
            newTask.ProviderID = "";
            newTask.Parameters = new TELLERA.SyncManager.Core.RimTaskParameters();
            newTask.ParamsTypeName = typeof(TELLERA.SyncManager.Core.RimTaskParameters).FullName;

            return newTask;
        }

        private void populateValues()
        {
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The designer container is released only on explicit disposal, while the base call
            // runs in both cases.
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btn_save        = new System.Windows.Forms.Button();
            this.btn_cancel      = new System.Windows.Forms.Button();
            this.groupBox_rimSettings = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();

            //
            // btn_save
            //
            this.btn_save.Location = new System.Drawing.Point(200, 304);
            this.btn_save.Name = "btn_save";
            this.btn_save.TabIndex = 3;
            this.btn_save.Text = "Save";
            this.btn_save.Click += new System.EventHandler(this.btn_save_Click);

            //
            // btn_cancel
            //
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.Location = new System.Drawing.Point(280, 304);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.TabIndex = 4;
            this.btn_cancel.Text = "Cancel";
            this.btn_cancel.Click += new System.EventHandler(this.btn_cancel_Click);

            //
            // groupBox_rimSettings
            //
            this.groupBox_rimSettings.Location = new System.Drawing.Point(8, 32);
            this.groupBox_rimSettings.Name     = "groupBox_rimSettings";
            this.groupBox_rimSettings.Size     = new System.Drawing.Size(576, 264);
            this.groupBox_rimSettings.TabIndex = 5;
            this.groupBox_rimSettings.TabStop = false;
            this.groupBox_rimSettings.Text = "Sync Settings";

            //
            // RimConfigForm
            //
            this.AcceptButton   = this.btn_save;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton   = this.btn_cancel;
            this.ClientSize     = new System.Drawing.Size(594, 336);
            this.ControlBox     = false;
            this.Controls.Add(this.groupBox_rimSettings);
            this.Controls.Add(this.btn_cancel);
            this.Controls.Add(this.btn_save);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "RimConfigForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "BlackBerry Config";
            this.ResumeLayout(false);
        }
        #endregion

        private IProviderManager ProviderManager
        {
            get
            {
                return ApplicationState.getInstance().SyncManagerClient.ProviderManager;
            }
        }

        /// <summary>
        /// Looked up from the application state on each access.
        /// </summary>
        private ITaskManager TaskManager
        {
            get
            {
                return ApplicationState.getInstance().SyncManagerClient.TaskManager;
            }
        }

        /// <summary>
        /// Returns null in three cases: no provider matches BES, rimdevice and the Rim sync type;
        /// the utilities return no editor; or an exception occurs, in which case an error dialog is
        /// shown first. Otherwise the editor becomes a child of ownerGroup and is returned.
        /// </summary>
        private ProviderConfigEditor CreateEditor(GroupBox ownerGroup)
        {
            try
            {
                ProviderConfigUtils utils = ApplicationState.getInstance().ProviderConfigUtils;
                ProviderDesc provider = utils.FindProvider(
                    "BES",
                    "rimdevice",
                    SyncType.Rim);
                if (provider == null)
                {
                    return null;
                }

                ProviderConfigEditor editor = utils.InitProviderConfigEditor(provider);
                if (editor == null)
                {
                    return null;
                }

                // Setup the location.
                editor.Left = 8;
                // Left and Top are relative to ownerGroup, since the editor is added to that
                // group's controls below.
                editor.Top = 16;
                editor.BackgroundImage = this.BackgroundImage;

                ownerGroup.Controls.Add(editor);
                return editor;
            }
            catch (Exception e)
            {
                // The using block disposes the error form after its modal display, and the method
                // still returns null, so the form opens without an editor.
                using (ErrorForm errorForm =
                    new ErrorForm("Unable to initialize configuration editor. Please make sure all required software is installed.",
                    e, true, ApplicationState.getInstance().componentContext.logComponent))
                {
                    errorForm.ShowDialog(this);
                }
                return null;
            }
        }

        /// <summary>
        /// Has three outcomes. A null config or a false Persist returns silently with the task
        /// unchanged. A null from SaveTask is turned into an exception and ends in the error
        /// message box. Success shows a confirmation. The cursor is reset in every case.
        /// </summary>
        private void doSave()
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                ProviderConfig config = this.m_besProviderConfigEditor.ProviderConfig;
                if (config == null)
                {
                    return;
                }

                // Persist rewrites the provider's key in place, then the task is pointed at the
                // config. When Persist returns false, the method returns before the task changes.
                if (!config.Persist())
                {
                    return;
                }

                // For a task built by createRimTask, this replaces the empty ProviderID set there.
                this.m_rimTask.ProviderID = config.ProviderID;
                if (TaskManager.SaveTask(m_rimTask) == null)
                {
                    // Throwing routes the null result to the catch below, so it is logged and
                    // reported like any other save error.
                    throw new ApplicationException("Can't update sync task");
                }

                MessageBox.Show(this, "Configuration updated", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                s_logger.Error("Error saving configuration", e);
                MessageBox.Show(this, "Unable to save configuration changes", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// doSave reports its own errors, and the dialog closes afterwards whatever the outcome,
        /// keeping m_rimTask so RimTask still returns it.
        /// </summary>
        private void btn_save_Click(object sender, System.EventArgs e)
        {
            //Do the save operation
            this.doSave();

            //Close Dialog
            this.Close();
        }

        private void btn_cancel_Click(object sender, System.EventArgs e)
        {
            // A null RimTask after the dialog closes lets the caller tell Cancel apart from Save.
            this.m_rimTask = null;

            //"Go back to previous Form & close this Form
            this.Close();
        }
    }
}
