/*
 * Shows and edits one flag of the Outlook authentication task. On construction the control looks
 * up that task through the shared application state and sets a check box from the task's stored
 * integer. A caller reads the edited choice back as 0 or 1 through OverwriteTokenAuthentication,
 * since the control itself does not save the task.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using TELLERA.SyncManager.Core;

using log4net;

namespace TELLERA.SyncManager.Console.Main
{
    public class OutlookAuthSyncConfig : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private CheckBox m_checkBoxOverwriteTokenAuthentication;
        private Label labelInfo;

        public OutlookAuthSyncConfig()
        {
            // This call is required by the Windows Form Designer.
            this.InitializeComponent();

            // The task is looked up by the ID held in the application state. InitializeComponent
            // must already have created the check box, and the singleton must already hold a
            // client with a task manager. The cast below throws InvalidCastException if the task's
            // parameters are of another type.
            ITaskManager taskManager = ApplicationState.getInstance().SyncManagerClient.TaskManager;
            TaskDesc task = taskManager.Tasks[ApplicationState.getInstance().OutlookAuthTaskId];
            OutlookAuthTaskParameters taskParams = (OutlookAuthTaskParameters) task.Parameters;

            // Only the exact value 1 checks the box, while 0, 2 or -1 all leave it unchecked. A
            // stored 2 would therefore come back as 0 through OverwriteTokenAuthentication.
            if (taskParams.OverwriteTokenAuthentication == 1)
            {
                this.m_checkBoxOverwriteTokenAuthentication.Checked = true;
            }
            else
            {
                this.m_checkBoxOverwriteTokenAuthentication.Checked = false;
            }
        }

        /// <summary>
        /// Maps the check box to the task parameter's integer form: checked gives 1, unchecked
        /// gives 0, mirroring the test in the constructor.
        /// </summary>
        public int OverwriteTokenAuthentication
        {
            get
            {
                if (this.m_checkBoxOverwriteTokenAuthentication.Checked)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Cursor saveCursor = this.Cursor;
            try
            {
                this.Cursor = Cursors.WaitCursor;
            }
            finally
            {
                this.Cursor = saveCursor;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposing is false when called from a finalizer, so the designer container is
            // released only on explicit disposal, while the base call runs in both cases.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_checkBoxOverwriteTokenAuthentication = new System.Windows.Forms.CheckBox();
            this.labelInfo = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_checkBoxOverwriteTokenAuthentication
            // 
            this.m_checkBoxOverwriteTokenAuthentication.AutoSize = true;
            this.m_checkBoxOverwriteTokenAuthentication.Location = new System.Drawing.Point(29, 47);
            this.m_checkBoxOverwriteTokenAuthentication.Name = "m_checkBoxOverwriteTokenAuthentication";
            this.m_checkBoxOverwriteTokenAuthentication.Size = new System.Drawing.Size(176, 17);
            this.m_checkBoxOverwriteTokenAuthentication.TabIndex = 0;
            this.m_checkBoxOverwriteTokenAuthentication.Text = "Overwrite Token Authentication";
            this.m_checkBoxOverwriteTokenAuthentication.UseVisualStyleBackColor = true;
            // 
            // labelInfo
            // 
            this.labelInfo.AutoSize = true;
            this.labelInfo.Location = new System.Drawing.Point(29, 15);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(334, 13);
            this.labelInfo.TabIndex = 1;
            this.labelInfo.Text = "Use this form for Outlook Authentication synchronization configuration";
            // 
            // OutlookAuthSyncConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.m_checkBoxOverwriteTokenAuthentication);
            this.Name = "OutlookAuthSyncConfig";
            this.Size = new System.Drawing.Size(613, 263);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
