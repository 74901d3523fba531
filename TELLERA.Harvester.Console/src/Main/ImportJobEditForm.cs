/*
 * Edits an import job's name, daily schedule and mail-scan session settings in a modal dialog.
 * Instances come from two factory methods: one for a new job built from a provider description,
 * and one for an existing task, whose editor mode depends on whether the task has started. The
 * constructor copies the name and schedule into the controls. It then asks the provider named in
 * the task's ImportTaskParameters for a session-config editor and places that editor in a panel.
 * OK stays disabled while validation reports an error. After the dialog closes, GetUpdatedTask
 * writes the edited values back into the same TaskDesc and returns it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Harvester.HarvesterCore;

namespace TELLERA.Harvester.Console.Main
{
    public class ImportJobEditForm : ConsoleForm
    {
        /// <summary>
        /// Bit flags, so each check can OR its own bit into one result; MissingJobName is the only
        /// check made.
        /// </summary>
        [Flags]
        private enum ValidationError
        {
            None = 0x0,
            MissingJobName = 0x1,
        };

        /// <summary>
        /// Negative padding pulls the error icon 16 pixels inward so it sits inside the right edge
        /// of the text box.
        /// </summary>
        private const int ErrorIconPadding = -16;

        /// <summary>
        /// The task being edited; GetUpdatedTask changes this object in place and returns it.
        /// </summary>
        private TaskDesc m_task;
        private MailScanSessionConfigEditor m_sessionConfigEditor;

        private System.ComponentModel.IContainer components;
        private Button m_btnCancel;
        private Button m_btnOK;
        private ScheduleGrid m_grdSchedule;
        private Label m_lblJobName;
        private TextBox m_txtJobName;
        private ErrorProvider m_errProvider;
        private Panel m_pnlSessionConfig;

        /// <summary>
        /// Throws InvalidOperationException from InitializeSessionConfigEditor when the parameters
        /// are not ImportTaskParameters or their provider is not found.
        /// </summary>
        private ImportJobEditForm(TaskDesc task, MailScanSessionConfigEditorMode mode)
            : base()
        {
            InitializeComponent();

            m_task = task;
            m_txtJobName.Text = task.Name;
            // The schedule's TimesOfDay array goes into the grid here and is turned back into an
            // array by GetUpdatedTask.
            m_grdSchedule.ScheduleData = ScheduleGridData.FromUInt32Array(task.Schedule.TimesOfDay);

            InitializeSessionConfigEditor(mode);
        }

        public static ImportJobEditForm CreateNewImportJobForm(ProviderDesc providerDesc)
        {
            if (providerDesc == null) 
            { 
                throw new ArgumentNullException("providerDesc");
            }

            TaskDesc task = ConsoleUtils.CreateImportJob(providerDesc);
            return new ImportJobEditForm(
                task, MailScanSessionConfigEditorMode.New);
        }

        public static ImportJobEditForm CreateUpdateImportJobForm(
            TaskDesc task, bool isTaskStarted)
        {
            if (task == null) { throw new ArgumentNullException("task"); }

            // True gives Started and false gives NotStarted; the New mode is only used by
            // CreateNewImportJobForm.
            MailScanSessionConfigEditorMode mode = (isTaskStarted) ?
                MailScanSessionConfigEditorMode.Started :
                MailScanSessionConfigEditorMode.NotStarted;

            return new ImportJobEditForm(task, mode);
        }

        /// <summary>
        /// The name is stored trimmed, e.g. "  Daily  " becomes "Daily". If the parameters have the
        /// wrong type, the exception comes after the name and schedule are already written.
        /// </summary>
        public TaskDesc GetUpdatedTask()
        {
            m_task.Name = GetJobName();

            uint[] schedule = m_grdSchedule.ScheduleData.ToUInt32Array();
            m_task.Schedule.TimesOfDay = schedule;

            ImportTaskParameters parameters = m_task.Parameters as ImportTaskParameters;
            if (parameters == null)
            {
                throw new InvalidOperationException(
                    AppResources.ExceptionInvalidImportTaskParametersType);
            }
            
            parameters.MailScanSessionConfig = m_sessionConfigEditor.GetUpdatedConfig();

            return m_task;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // OK starts disabled when the loaded name is blank; unlike UpdateValidationUI, this
            // check shows no error icon.
            if (ValidateJobData() != ValidationError.None)
            {
                m_btnOK.Enabled = false;
            }
        }

        private void UpdateValidationUI()
        {
            ValidationError err = ValidateJobData();

            // A masked test, so this check still works if more flags are added.
            if ((err & ValidationError.MissingJobName) > 0)
            {
                m_errProvider.SetIconAlignment(m_txtJobName, ErrorIconAlignment.MiddleRight);
                m_errProvider.SetIconPadding(m_txtJobName, ErrorIconPadding);
                m_errProvider.SetError(m_txtJobName, AppResources.MessageInvalidJobName);
            }
            else
            {
                // An empty message clears the icon.
                m_errProvider.SetError(m_txtJobName, string.Empty);
            }

            if (err != ValidationError.None)
            {
                m_btnOK.Enabled = false;
            }
            else
            {
                m_btnOK.Enabled = true;
            }
        }

        private ValidationError ValidateJobData()
        {
            ValidationError err = ValidationError.None;

            // Because the name is trimmed, whitespace alone counts as missing: "   " becomes "".
            if (GetJobName().Length == 0)
            {
                err |= ValidationError.MissingJobName;
            }

            return err;
        }

        private void HandleBtnOKClick(object sender, EventArgs e)
        {
            // DialogResult is set here because the designer assigns no DialogResult to m_btnOK,
            // unlike m_btnCancel.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void HandleBtnCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void HandleTxtJobNameTextChanged(object sender, EventArgs e)
        {
            UpdateValidationUI();
        }

        private string GetJobName()
        {
            return m_txtJobName.Text.Trim();
        }

        private void InitializeSessionConfigEditor(MailScanSessionConfigEditorMode mode)
        {
            ImportTaskParameters parameters = m_task.Parameters as ImportTaskParameters;
            if (parameters == null)
            {
                throw new InvalidOperationException(
                    AppResources.ExceptionInvalidImportTaskParametersType);
            }

            // The provider is looked up by the ID stored in the task, and the lookup fails with an
            // exception rather than leaving the editor empty.
            IMailScanProvider provider =
                ConsoleUtils.GetMailScanProvider(parameters.MailScanProviderID);

            if (provider == null)
            {
                throw new InvalidOperationException(
                    AppResources.ExceptionImportTaskProviderNotFound);
            }

            IProviderManager providerManager = 
                ApplicationState.GetInstance().GetProviderManager();

            // The editor receives the mode and the current session config; GetUpdatedTask later
            // reads its result through GetUpdatedConfig.
            m_sessionConfigEditor = provider.CreateSessionConfigEditor(
                providerManager,
                mode,
                parameters.MailScanSessionConfig);

            m_sessionConfigEditor.Dock = DockStyle.Fill;
            m_pnlSessionConfig.Controls.Add(m_sessionConfigEditor);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnOK = new System.Windows.Forms.Button();
            this.m_grdSchedule = new TELLERA.Harvester.Console.Main.ScheduleGrid();
            this.m_lblJobName = new System.Windows.Forms.Label();
            this.m_txtJobName = new System.Windows.Forms.TextBox();
            this.m_errProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_pnlSessionConfig = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.m_errProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Location = new System.Drawing.Point(455, 463);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
            this.m_btnCancel.TabIndex = 5;
            this.m_btnCancel.Text = "&Cancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            this.m_btnCancel.Click += new System.EventHandler(this.HandleBtnCancelClick);
            // 
            // m_btnOK
            // 
            this.m_btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnOK.Location = new System.Drawing.Point(374, 463);
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.Size = new System.Drawing.Size(75, 23);
            this.m_btnOK.TabIndex = 4;
            this.m_btnOK.Text = "&OK";
            this.m_btnOK.UseVisualStyleBackColor = true;
            this.m_btnOK.Click += new System.EventHandler(this.HandleBtnOKClick);
            // 
            // m_grdSchedule
            // 
            this.m_grdSchedule.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right))));
            this.m_grdSchedule.Location = new System.Drawing.Point(12, 255);
            this.m_grdSchedule.Name = "m_grdSchedule";
            this.m_grdSchedule.Size = new System.Drawing.Size(518, 196);
            this.m_grdSchedule.TabIndex = 3;
            // 
            // m_lblJobName
            // 
            this.m_lblJobName.AutoSize = true;
            this.m_lblJobName.Location = new System.Drawing.Point(20, 92);
            this.m_lblJobName.Name = "m_lblJobName";
            this.m_lblJobName.Size = new System.Drawing.Size(58, 13);
            this.m_lblJobName.TabIndex = 0;
            this.m_lblJobName.Text = "Job Name:";
            // 
            // m_txtJobName
            // 
            this.m_txtJobName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtJobName.Location = new System.Drawing.Point(89, 89);
            this.m_txtJobName.Name = "m_txtJobName";
            this.m_txtJobName.Size = new System.Drawing.Size(443, 20);
            this.m_txtJobName.TabIndex = 1;
            this.m_txtJobName.TextChanged += new System.EventHandler(this.HandleTxtJobNameTextChanged);
            // 
            // m_errProvider
            // 
            this.m_errProvider.ContainerControl = this;
            // 
            // m_pnlSessionConfig
            // 
            this.m_pnlSessionConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pnlSessionConfig.Location = new System.Drawing.Point(15, 115);
            this.m_pnlSessionConfig.Name = "m_pnlSessionConfig";
            this.m_pnlSessionConfig.Size = new System.Drawing.Size(515, 134);
            this.m_pnlSessionConfig.TabIndex = 6;
            // 
            // ImportJobEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BannerDescription = "Edit the name, type, and schedule of an import job.";
            this.BannerTitle = "Edit Import Job";
            this.ClientSize = new System.Drawing.Size(542, 498);
            this.Controls.Add(this.m_pnlSessionConfig);
            this.Controls.Add(this.m_txtJobName);
            this.Controls.Add(this.m_lblJobName);
            this.Controls.Add(this.m_grdSchedule);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOK);
            this.MinimizeBox = false;
            this.Name = "ImportJobEditForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Controls.SetChildIndex(this.m_btnOK, 0);
            this.Controls.SetChildIndex(this.m_btnCancel, 0);
            this.Controls.SetChildIndex(this.m_grdSchedule, 0);
            this.Controls.SetChildIndex(this.m_lblJobName, 0);
            this.Controls.SetChildIndex(this.m_txtJobName, 0);
            this.Controls.SetChildIndex(this.m_pnlSessionConfig, 0);
            ((System.ComponentModel.ISupportInitialize)(this.m_errProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
