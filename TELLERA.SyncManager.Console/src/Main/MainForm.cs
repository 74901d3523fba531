/*
 * Drives the main console window, which shows one SyncActionControl section each for the
 * directory, contacts, calendar, BlackBerry and Outlook authentication tasks, each bound through a
 * UIOptions holder. The constructor looks up the task descriptors by id from the task manager and
 * binds them to the sections. It decides which sections to show from customer capabilities and the
 * contacts provider's capabilities, creates or repairs the Outlook authentication task when it is
 * supported, then resizes the window to fit the visible sections. PopulateValues refreshes every
 * section when the form is activated and on a timer. The timer interval drops to half a second
 * while any section reports a running sync and returns to a minute otherwise. Configure buttons
 * open modal dialogs that receive the task descriptors held in this form's fields.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Timers;
using System.ServiceProcess;
using System.Diagnostics;

using TELLERA.SyncManager.Core;
using TELLERA.SyncManager.Console;

using TELLERA.Components.Synchronization;

using TELLERA.Components.Utils;

namespace TELLERA.SyncManager.Console.Main
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm : RootForm
	{
        /// <summary>
        /// Starts enabled at 60000 ms. Its Elapsed handler runs on the form's thread because
        /// SynchronizingObject is set to the form. PopulateValues switches the interval between 500
        /// and 60000.
        /// </summary>
        private System.Timers.Timer m_statusUpdateTimer;
		private System.ComponentModel.IContainer components;
		protected log4net.ILog m_logger;
		private ITaskManager m_itm;
		/// <summary>
		/// Task descriptors are looked up by id in the constructor. The code treats a null
		/// descriptor as a task that has not been configured yet.
		/// </summary>
		private TaskDesc m_directoryTask;
		private TaskDesc m_contactsTask;
		private TaskDesc m_rimTask;
		private TaskDesc m_calendarTask;
        private TaskDesc m_outlookAuthTask;
		/// <summary>
		/// Taken from customer capabilities; when false the BlackBerry label, button and section
		/// are hidden.
		/// </summary>
		private bool m_hasRimSupport;
        /// <summary>
        /// True only when the customer has Outlook client support and the contacts provider
        /// advertises OutlookAuthentication, or when there is no contacts task at all.
        /// </summary>
        private bool m_hasOutlookAuthenticationSupport;
        private System.Windows.Forms.Button btn_configureDirectory;
        private SyncActionControl syncActionControl_Directory;
        private SyncActionControl syncActionControl_Contacts;
        private SyncActionControl syncActionControl_Calendar;
		private SyncActionControl syncActionControl_Rim;
        private GLabel gLabel_directory;
        private GLabel gLabel_mailbox;
	    private System.Windows.Forms.ImageList iconImages;
		private System.Windows.Forms.LinkLabel linklbl_telleraBase;
		private GLabel gLabel1;
		private Button btn_configureRim;
        private SyncActionControl syncActionControl_OutlookAuth;
        private GLabel gLabelOutlookAuth;

		/// <summary>
		/// Constructor, create controls and populate if database exists
		/// </summary>
		public MainForm()
		{
			// Any exception during setup is logged and swallowed, so the form still opens,
			// possibly with only some sections assigned or laid out.
			try
			{
				m_logger = log4net.LogManager.GetLogger(this.GetType());

				// Must run before the task binding below, because the section controls and
				// iconImages are created here.
				InitializeComponent();

				this.m_itm = this.applicationState.SyncManagerClient.TaskManager;
				ITaskCollection tasks = m_itm.Tasks;
				m_directoryTask = tasks[this.applicationState.DirectoryTaskId];
				m_contactsTask = tasks[this.applicationState.ContactsTaskId];
				m_calendarTask = tasks[this.applicationState.CalendarTaskId];
				m_rimTask = tasks[this.applicationState.RimTaskId];
	            m_hasRimSupport = this.componentContext.registrationComponent.CustomerCapabilities.HasRimSupport;
	            m_outlookAuthTask = tasks[this.applicationState.OutlookAuthTaskId];

				var brander = Brander.getInstance();
				linklbl_telleraBase.Text = brander.getBrandedText("BrandingText", "SyncManager.Console.Main.MainForm.linklbl_telleraBaseText", linklbl_telleraBase.Text);

	            // Image indexes 0 to 4 follow the order of the entries in iconImages. Only the
	            // directory section gets its Test button.
	            UIOptions directoryUIOptions = new UIOptions(m_directoryTask, "Directory", iconImages.Images[0], true);
	            UIOptions contactsUIOptions = new UIOptions(m_contactsTask, "Contacts", iconImages.Images[1], false);
	            UIOptions calendarUIOptions = new UIOptions(m_calendarTask, "Calendar", iconImages.Images[2], false);
	            UIOptions rimUIOptions = new UIOptions(m_rimTask, "BlackBerry", iconImages.Images[3], false);
	            UIOptions outlookAuthUIOptions = new UIOptions(m_outlookAuthTask, "Outlook Authentication Update", iconImages.Images[4], false);

	            // Each section receives its UIOptions and the same "Not configured" text.
	            syncActionControl_Directory.AssignControl(directoryUIOptions, "Not configured");
	            syncActionControl_Contacts.AssignControl(contactsUIOptions, "Not configured");
	            syncActionControl_Calendar.AssignControl(calendarUIOptions, "Not configured");
	            syncActionControl_Rim.AssignControl(rimUIOptions, "Not configured");
	            syncActionControl_OutlookAuth.AssignControl(outlookAuthUIOptions, "Not configured");

	            syncActionControl_Directory.BackgroundImage = BackgroundImage;
	            syncActionControl_Contacts.BackgroundImage = BackgroundImage;
	            syncActionControl_Calendar.BackgroundImage = BackgroundImage;
	            syncActionControl_Rim.BackgroundImage = BackgroundImage;
	            syncActionControl_OutlookAuth.BackgroundImage = BackgroundImage;


	            // Starts as true so that, when there is no contacts task, only the customer
	            // capability decides support.
	            bool hasOutlookAuthSupportbyContactProvider = true;
	            if(m_contactsTask != null)
	            {
	                // A missing provider instance only raises a warning; the provider descriptor
	                // is still read and checked just below.
	                if (componentContext.synchronizationComponent.ProviderManager.GetProvider(m_contactsTask.ProviderID) == null )
	                {
	                    MessageBox.Show("Contact, Calendar, and potentially other synchronizations will fail until the MAPI profile has been configured and validated by using the \"Configure\" button", "Warning", MessageBoxButtons.OK,MessageBoxIcon.Warning);
	                }
	                ProviderDesc contactProvider = componentContext.synchronizationComponent.ProviderManager.GetProviderDesc(m_contactsTask.ProviderID);

	                // Capabilities is a flag set, so a zero result from the mask means the
	                // OutlookAuthentication bit is absent.
	                if((contactProvider.Capabilities & SyncCapabilities.OutlookAuthentication) == 0)
	                {
	                    hasOutlookAuthSupportbyContactProvider = false;
	                }
	            }
	            m_hasOutlookAuthenticationSupport = hasOutlookAuthSupportbyContactProvider && this.componentContext.registrationComponent.CustomerCapabilities.HasOutlookClientSupport;

	            // The task is created or repaired only when a contacts task exists, because its
	            // ProviderID is copied from the contacts task.
	            if (m_hasOutlookAuthenticationSupport && m_contactsTask != null)
	            {
	                if (m_outlookAuthTask == null)
	                {
	                    //Create Task and add OutlookAuthTaskParameters
	                    m_outlookAuthTask = new TaskDesc();
	                    // Stores the implementation and parameter types by their full names on the
	                    // new descriptor.
	                    m_outlookAuthTask.ImplTypeName = typeof(OutlookAuthSyncTask).FullName;
	                    m_outlookAuthTask.ParamsTypeName = typeof(OutlookAuthTaskParameters).FullName;
	                    OutlookAuthTaskParameters taskParams = new OutlookAuthTaskParameters();
	                    m_outlookAuthTask.Parameters = taskParams;
	                    this.m_outlookAuthTask.ProviderID = m_contactsTask.ProviderID;
	                    // ID and Name both come from the parameters' OutlookTaskName.
	                    m_outlookAuthTask.ID = taskParams.OutlookTaskName;
	                    m_outlookAuthTask.Name = taskParams.OutlookTaskName;
	                    TaskManagerWrapper tmw = new TaskManagerWrapper();
	                    // A null result from SaveTask counts as failure and is only logged.
	                    // m_outlookAuthTask keeps the unsaved descriptor and is still passed to
	                    // the configure dialog.
	                    if (tmw.SaveTask(m_outlookAuthTask) == null)
	                    {
	                        m_logger.Error("Can't save the OutlookAuth task, check SyncManagerService log for further detail");
	                    }
	                }
	                else if (m_outlookAuthTask.Parameters == null)
	                {
	                    // Repairs an existing task that was loaded without parameters, filling the
	                    // same fields as the create branch and saving it again.
	                    OutlookAuthTaskParameters taskParams = new OutlookAuthTaskParameters();
	                    m_outlookAuthTask.Parameters = taskParams;
	                    m_outlookAuthTask.ID = taskParams.OutlookTaskName;
	                    m_outlookAuthTask.Name = taskParams.OutlookTaskName;
	                    this.m_outlookAuthTask.ProviderID = m_contactsTask.ProviderID;
	                    TaskManagerWrapper tmw = new TaskManagerWrapper();
	                    if (tmw.SaveTask(m_outlookAuthTask) == null)
	                    {
	                        m_logger.Error("Can't save the OutlookAuth task after updating OutlookAuthTaskParameters, check SyncManagerService log for further detail");
	                    }
	                }
	            }
	            else
	            {
	                m_logger.Debug("Outlook Authentication is not supported. Customer Capabilities on OutlookClientSupport = " +
	                                this.componentContext.registrationComponent.CustomerCapabilities.HasOutlookClientSupport +
	                                ", OutlookAuthSupport by Provider = " + hasOutlookAuthSupportbyContactProvider
	                                );
	            }
	            if(!m_hasOutlookAuthenticationSupport)
	            {
	                gLabelOutlookAuth.Hide();
	                syncActionControl_OutlookAuth.Hide();
	            }

				// The 530 height set first is always replaced by the inner branch. Without
				// BlackBerry or Outlook authentication the height is 470; without BlackBerry but
				// with Outlook authentication it is 580. Width is taken from ClientSize.
				if (!m_hasRimSupport)
				{
					btn_configureRim.Hide();
					gLabel1.Hide();
					syncActionControl_Rim.Hide();
	                Size = new Size(ClientSize.Width, 530);
	                if (!m_hasOutlookAuthenticationSupport)
	                {
	                    Size = new Size(ClientSize.Width, 470);
	                }
	                else
	                {
	                    Size = new Size(ClientSize.Width, 580);
	                }

				}
	            else if (!m_hasOutlookAuthenticationSupport)
	            {
	                // With BlackBerry but no Outlook authentication, the BlackBerry section moves
	                // up into the Outlook slot (label at y 402, control at y 431). The button goes
	                // to y 404, 2 pixels below the label top, and the height is 580.
	                syncActionControl_Rim.Location = syncActionControl_OutlookAuth.Location;
	                gLabel1.Location = gLabelOutlookAuth.Location;
	                btn_configureRim.Location = new Point(btn_configureRim.Location.X, gLabel1.Location.Y + 2);
	                Size = new Size(ClientSize.Width, 580);
	            }

	            // On a node where isPrimary is 0 and DistributedSync is 1, the directory section
	            // is disabled.
	            DistributedMailboxSyncData distributedSyncData = ApplicationState.LoadDistributedSync();
	            if (distributedSyncData.isPrimary == 0 && distributedSyncData.DistributedSync == 1)
	            {
	                syncActionControl_Directory.Enabled = false;
	            }

				//force this to align to the right border margin, since we're in some cases hiding controls
				var newLocation = new System.Drawing.Point(this.ClientSize.Width - this.help.Size.Width - 18, this.help.Location.Y);
				// Places the help control 18 pixels inside the right edge of the current client
				// width, keeping its vertical position.
				this.help.Location = newLocation;
			}
			catch (Exception ex)
			{
				m_logger.Error(ex);
			}
        }

        /// <summary>
        /// Disposes the designer container, which owns iconImages, before the base form disposes.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.m_statusUpdateTimer = new System.Timers.Timer();
			this.gLabel_directory = new TELLERA.SyncManager.Console.Main.GLabel();
			this.syncActionControl_Directory = new TELLERA.SyncManager.Console.Main.SyncActionControl();
			this.btn_configureDirectory = new System.Windows.Forms.Button();
			this.gLabel_mailbox = new TELLERA.SyncManager.Console.Main.GLabel();
			this.syncActionControl_Contacts = new TELLERA.SyncManager.Console.Main.SyncActionControl();
			this.syncActionControl_Calendar = new TELLERA.SyncManager.Console.Main.SyncActionControl();
			this.iconImages = new System.Windows.Forms.ImageList(this.components);
			this.linklbl_telleraBase = new System.Windows.Forms.LinkLabel();
			this.gLabel1 = new TELLERA.SyncManager.Console.Main.GLabel();
			this.syncActionControl_Rim = new TELLERA.SyncManager.Console.Main.SyncActionControl();
			this.btn_configureRim = new System.Windows.Forms.Button();
			this.gLabelOutlookAuth = new TELLERA.SyncManager.Console.Main.GLabel();
			this.syncActionControl_OutlookAuth = new TELLERA.SyncManager.Console.Main.SyncActionControl();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.help)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_statusUpdateTimer)).BeginInit();
			this.SuspendLayout();

			// m_statusUpdateTimer
			this.m_statusUpdateTimer.Enabled = true;
			this.m_statusUpdateTimer.Interval = 60000;
			this.m_statusUpdateTimer.SynchronizingObject = this;
			this.m_statusUpdateTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.statusUpdateTimer_Elapsed);

			// gLabel_directory
			this.gLabel_directory.BackColor = System.Drawing.Color.Transparent;
			this.gLabel_directory.BeginColor = System.Drawing.Color.SteelBlue;
			this.gLabel_directory.EndColor = System.Drawing.Color.Transparent;
			this.gLabel_directory.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.gLabel_directory.ForeColor = System.Drawing.Color.White;
			this.gLabel_directory.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.gLabel_directory.Location = new System.Drawing.Point(8, 67);
			this.gLabel_directory.Name = "gLabel_directory";
			this.gLabel_directory.Size = new System.Drawing.Size(730, 29);
			this.gLabel_directory.TabIndex = 0;
			this.gLabel_directory.Text = "Directory Sync";
			// 
			// syncActionControl_Directory
			// 
			this.syncActionControl_Directory.BackColor = System.Drawing.SystemColors.Control;
			this.syncActionControl_Directory.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.syncActionControl_Directory.Location = new System.Drawing.Point(12, 96);
			this.syncActionControl_Directory.Name = "syncActionControl_Directory";
			this.syncActionControl_Directory.Size = new System.Drawing.Size(730, 93);
			this.syncActionControl_Directory.TabIndex = 2;
			// 
			// btn_configureDirectory
			// 
			this.btn_configureDirectory.BackColor = System.Drawing.SystemColors.Control;
            this.btn_configureDirectory.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.btn_configureDirectory.Location = new System.Drawing.Point(569, 72);
			this.btn_configureDirectory.Name = "btn_configureDirectory";
			this.btn_configureDirectory.Size = new System.Drawing.Size(104, 24);
			this.btn_configureDirectory.TabIndex = 1;
			this.btn_configureDirectory.Text = "Configure ...";
			this.btn_configureDirectory.UseVisualStyleBackColor = false;
			this.btn_configureDirectory.Click += new System.EventHandler(this.btn_configureDirectory_Click);

			// gLabel_mailbox
			this.gLabel_mailbox.BackColor = System.Drawing.Color.Transparent;
			this.gLabel_mailbox.BeginColor = System.Drawing.Color.SteelBlue;
			this.gLabel_mailbox.EndColor = System.Drawing.Color.Transparent;
			this.gLabel_mailbox.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.gLabel_mailbox.ForeColor = System.Drawing.Color.White;
			this.gLabel_mailbox.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.gLabel_mailbox.Location = new System.Drawing.Point(8, 191);
			this.gLabel_mailbox.Name = "gLabel_mailbox";
			this.gLabel_mailbox.Size = new System.Drawing.Size(730, 28);
			this.gLabel_mailbox.TabIndex = 0;
			this.gLabel_mailbox.Text = "Mailbox Data Sync";
			// 
			// syncActionControl_Contacts
			// 
			this.syncActionControl_Contacts.BackColor = System.Drawing.SystemColors.Control;
			this.syncActionControl_Contacts.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.syncActionControl_Contacts.Location = new System.Drawing.Point(12, 219);
			this.syncActionControl_Contacts.Name = "syncActionControl_Contacts";
			this.syncActionControl_Contacts.Size = new System.Drawing.Size(730, 91);
			this.syncActionControl_Contacts.TabIndex = 3;
			// 
			// syncActionControl_Calendar
			// 
			this.syncActionControl_Calendar.BackColor = System.Drawing.SystemColors.Control;
            this.syncActionControl_Calendar.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.syncActionControl_Calendar.Location = new System.Drawing.Point(12, 308);
			this.syncActionControl_Calendar.Name = "syncActionControl_Calendar";
			this.syncActionControl_Calendar.Size = new System.Drawing.Size(730, 94);
			this.syncActionControl_Calendar.TabIndex = 4;
			// 
			// iconImages
			// 
			this.iconImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("iconImages.ImageStream")));
			this.iconImages.TransparentColor = System.Drawing.Color.Transparent;
			this.iconImages.Images.SetKeyName(0, "");
			this.iconImages.Images.SetKeyName(1, "");
			this.iconImages.Images.SetKeyName(2, "");
			this.iconImages.Images.SetKeyName(3, "");
            this.iconImages.Images.SetKeyName(4, "OutlookAuthIcon.GIF");
			// 
			// linklbl_telleraBase
			// 
			this.linklbl_telleraBase.ActiveLinkColor = System.Drawing.Color.Blue;
			this.linklbl_telleraBase.BackColor = System.Drawing.Color.Transparent;
			this.linklbl_telleraBase.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.linklbl_telleraBase.Enabled = false;
			this.linklbl_telleraBase.Location = new System.Drawing.Point(0, 652);
			this.linklbl_telleraBase.Name = "linklbl_telleraBase";
			this.linklbl_telleraBase.Size = new System.Drawing.Size(756, 21);
			this.linklbl_telleraBase.TabIndex = 0;
			this.linklbl_telleraBase.TabStop = true;
			this.linklbl_telleraBase.Text = "* Feature not available in EAS Base. For information on upgrading to EAS Premium please click here or call 800-555-0100.";
			this.linklbl_telleraBase.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.linklbl_telleraBase.Visible = false;
			this.linklbl_telleraBase.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linklbl_telleraBase_LinkClicked);
			// 
			// gLabel1
			// 
			this.gLabel1.BackColor = System.Drawing.Color.Transparent;
			this.gLabel1.BeginColor = System.Drawing.Color.SteelBlue;
			this.gLabel1.EndColor = System.Drawing.Color.Transparent;
			this.gLabel1.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.gLabel1.ForeColor = System.Drawing.Color.White;
			this.gLabel1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.gLabel1.Location = new System.Drawing.Point(8, 525);
			this.gLabel1.Name = "gLabel1";
			this.gLabel1.Size = new System.Drawing.Size(730, 29);
			this.gLabel1.TabIndex = 0;
			this.gLabel1.Text = "BlackBerry Sync";
			// 
			// syncActionControl_Rim
			// 
			this.syncActionControl_Rim.BackColor = System.Drawing.SystemColors.Control;
			this.syncActionControl_Rim.Location = new System.Drawing.Point(12, 554);
			this.syncActionControl_Rim.Name = "syncActionControl_Rim";
			this.syncActionControl_Rim.Size = new System.Drawing.Size(730, 95);
			this.syncActionControl_Rim.TabIndex = 6;
			// 
			// btn_configureRim
			// 
			this.btn_configureRim.BackColor = System.Drawing.SystemColors.Control;
			this.btn_configureRim.Location = new System.Drawing.Point(569, 531);
			this.btn_configureRim.Name = "btn_configureRim";
			this.btn_configureRim.Size = new System.Drawing.Size(104, 24);
			this.btn_configureRim.TabIndex = 5;
			this.btn_configureRim.Text = "Configure...";
			this.btn_configureRim.UseVisualStyleBackColor = false;
			this.btn_configureRim.Click += new System.EventHandler(this.btn_configureRim_Click);

            // gLabelOutlookAuth
            this.gLabelOutlookAuth.BackColor = System.Drawing.Color.Transparent;
            this.gLabelOutlookAuth.BeginColor = System.Drawing.Color.SteelBlue;
            this.gLabelOutlookAuth.EndColor = System.Drawing.Color.Transparent;
            this.gLabelOutlookAuth.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
            this.gLabelOutlookAuth.ForeColor = System.Drawing.Color.White;
            this.gLabelOutlookAuth.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.gLabelOutlookAuth.Location = new System.Drawing.Point(8, 402);
            this.gLabelOutlookAuth.Name = "gLabelOutlookAuth";
            this.gLabelOutlookAuth.Size = new System.Drawing.Size(730, 29);
            this.gLabelOutlookAuth.TabIndex = 7;
            this.gLabelOutlookAuth.Text = "Outlook Authentication Update";
            // 
            // syncActionControl_OutlookAuth
            // 
            this.syncActionControl_OutlookAuth.BackColor = System.Drawing.SystemColors.Control;
            this.syncActionControl_OutlookAuth.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            this.syncActionControl_OutlookAuth.Location = new System.Drawing.Point(12, 431);
            this.syncActionControl_OutlookAuth.Name = "syncActionControl_OutlookAuth";
            this.syncActionControl_OutlookAuth.Size = new System.Drawing.Size(730, 94);
            this.syncActionControl_OutlookAuth.TabIndex = 8; 

			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(756, 673);
            this.Controls.Add(this.gLabelOutlookAuth);
            this.Controls.Add(this.syncActionControl_OutlookAuth);
			this.Controls.Add(this.btn_configureRim);
			this.Controls.Add(this.syncActionControl_Rim);
			this.Controls.Add(this.gLabel1);
			this.Controls.Add(this.linklbl_telleraBase);
			this.Controls.Add(this.syncActionControl_Calendar);
			this.Controls.Add(this.gLabel_mailbox);
			this.Controls.Add(this.btn_configureDirectory);
			this.Controls.Add(this.syncActionControl_Directory);
			this.Controls.Add(this.gLabel_directory);
			this.Controls.Add(this.syncActionControl_Contacts);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainForm";
			this.Activated += new System.EventHandler(this.MainForm_Activated);
			this.Closed += new System.EventHandler(this.MainForm_Closed);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainForm_Paint);
			this.Controls.SetChildIndex(this.panel1, 0);
			this.Controls.SetChildIndex(this.syncActionControl_Contacts, 0);
			this.Controls.SetChildIndex(this.gLabel_directory, 0);
			this.Controls.SetChildIndex(this.syncActionControl_Directory, 0);
			this.Controls.SetChildIndex(this.btn_configureDirectory, 0);
			this.Controls.SetChildIndex(this.gLabel_mailbox, 0);
			this.Controls.SetChildIndex(this.syncActionControl_Calendar, 0);
			this.Controls.SetChildIndex(this.linklbl_telleraBase, 0);
			this.Controls.SetChildIndex(this.gLabel1, 0);
			this.Controls.SetChildIndex(this.syncActionControl_Rim, 0);
			this.Controls.SetChildIndex(this.btn_configureRim, 0);
            this.Controls.SetChildIndex(this.syncActionControl_OutlookAuth, 0);
            this.Controls.SetChildIndex(this.gLabelOutlookAuth, 0);

			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.help)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_statusUpdateTimer)).EndInit();
			this.ResumeLayout(false);
		}


		#endregion

		private void MainForm_Closed(object sender, System.EventArgs e)
		{
			// Closing the main window ends the whole application, not just this form.
			Application.Exit();
		}


		#region UI event handlers
		/// <summary>
        /// btn_configureDirectory_Click - Configure button click handler for the Directory
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btn_configureDirectory_Click(object sender, System.EventArgs e)
		{
            // The dialog receives the directory, contacts, calendar and Outlook authentication
            // descriptors together with componentContext, and is shown modally with this form as
            // owner.
            using (TaskConfigForm configForm = new TaskConfigForm(m_directoryTask,
													   m_contactsTask,
													   m_calendarTask,
                                                       m_outlookAuthTask,
													   componentContext))
			{
				configForm.Owner = this;
                configForm.ShowDialog(this);
            }
		}


		/// <summary>
		/// btn_configureRim_Click - BB Config button click handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btn_configureRim_Click(object sender, System.EventArgs e)
		{
			// The BlackBerry dialog may receive a null task; afterwards its RimTask property is
			// checked to see whether a task was created.
			using (RimConfigForm configForm = new RimConfigForm(m_rimTask))
			{
				configForm.Owner = this;
				configForm.ShowDialog(this);

				//Show RIM control if it wasnt configured
				if (m_rimTask == null && configForm.RimTask != null)
				{
					// Adopts the newly created task and rebinds the section, so the next
					// PopulateValues call refreshes it.
					m_rimTask = configForm.RimTask;
					this.syncActionControl_Rim.Task = m_rimTask;
				}
			} 
		}

		/// <summary>
		/// Runs on the form's thread through the timer's SynchronizingObject, so PopulateValues can
		/// touch controls directly.
		/// </summary>
		void statusUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				PopulateValues();
			}
			catch (Exception)
			{
				// Falls back to the one-minute interval before rethrowing, so a failing refresh is
				// not retried every half second.
				this.m_statusUpdateTimer.Interval = 60000;
				throw;
			}
		}
		#endregion

		/// <summary>
		/// PopulateValues - Pull current status for all the components and update UI
		/// </summary>
		private void PopulateValues()
		{
			// If any of the directory, contacts or calendar tasks is missing, only the directory
			// configure button is disabled. No section is refreshed and the timer interval is left
			// as it was.
			if (m_directoryTask == null || m_calendarTask == null || m_contactsTask == null)
			{
				btn_configureDirectory.Enabled = false;
				return;
			}

            // Each section's PopulateValues returns whether its sync is running. Every section is
            // refreshed, and the flag ends up true if any one of them reports true.
            bool hasSyncsInProgress = syncActionControl_Directory.PopulateValues();
            hasSyncsInProgress |= this.syncActionControl_Contacts.PopulateValues();
            hasSyncsInProgress |= this.syncActionControl_Calendar.PopulateValues() ;
            hasSyncsInProgress |= this.syncActionControl_Rim.PopulateValues();
			hasSyncsInProgress |= this.syncActionControl_OutlookAuth.PopulateValues();
			// Example: if only the calendar reports a running sync, polling switches to 500 ms.
			// Once all five sections report false, it returns to 60000 ms.
			if (hasSyncsInProgress)
			{
				this.m_statusUpdateTimer.Interval = 500;
			}
			else
			{
				this.m_statusUpdateTimer.Interval = 60000;
			}
		}

		private void MainForm_Activated(object sender, EventArgs e)
		{
			// Refreshes status immediately whenever the window gains focus, without waiting for
			// the timer.
			PopulateValues();
		}

		#region Unused methods
		private void MainForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

		}
		#endregion

		/// <summary>
		/// linklbl_telleraBase_LinkClicked - If user clicks on the label indicating this is a Base install and
		/// that the feature is not supported, shows the send information form.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void linklbl_telleraBase_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
            // Shown modally and disposed when closed; nothing is read back from it.
            using (SendInformationForm notificationForm = new SendInformationForm())
            {
                notificationForm.ShowDialog(this);
            }
        }
    }


    /// <summary>
    /// UIOptions
    /// </summary>
    public class UIOptions
    {
        /// <summary>
        /// Bundles the task descriptor, section title, icon and Test button flag passed to
        /// SyncActionControl.AssignControl. Only Task can be changed after construction.
        /// </summary>
        private TaskDesc m_taskDesc;
        private string m_displayName;
        private Image m_graphic;
        private bool m_showTestButton;

        /// <summary>
        /// UIOptions - Constructor
        /// </summary>
        /// <param name="task"></param>
        /// <param name="displayName"></param>
        /// <param name="graphic"></param>
        /// <param name="showTestButton"></param>
        public UIOptions(TaskDesc task, string displayName, Image graphic, bool showTestButton)
        {
            m_taskDesc = task;
            m_displayName = displayName;
            m_graphic = graphic;
            m_showTestButton = showTestButton;
        }


        /// <summary>
        /// Task - Reference to the actual Task
        /// </summary>
        public TaskDesc Task
        {
            // Settable so a section can be bound to a task created later, for example by the
            // BlackBerry configuration dialog.
            get { return m_taskDesc; }
            set { m_taskDesc = value; }
        }


        /// <summary>
        /// DisplayName - Name to display to the end user
        /// </summary>
        public string DisplayName
        {
            get { return m_displayName; }
        }


        /// <summary>
        /// Graphic - Image to draw in association with the UI element
        /// </summary>
        public Image Graphic
        {
            get { return m_graphic; }
        }


        /// <summary>
        /// ShowTestButton - Designates whether to show the Test button.
        /// </summary>
        public bool ShowTestButton
        {
            get { return m_showTestButton; }
        }
    }
}
