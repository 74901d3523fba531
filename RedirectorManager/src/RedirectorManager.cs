/*
 * A Windows Forms tool that lists Exchange servers grouped by routing group and, through the
 * remote registry and SinkSetup calls, installs, repairs, upgrades, removes or toggles logging for
 * a redirector event sink on each one. On load it checks the product version, makes sure options
 * exist, probes the local IIS event objects, and then refreshes. A refresh fetches configuration
 * and customer capabilities, the directory topology and the back-end server list, then reads each
 * server's registry to give it a Status, an Action string and an enabled flag. Toolbar buttons
 * open a wizard over the site list, which GetServersForAction marks by Action. The wizard's
 * callback runs SinkSetup for each chosen server and finishes by re-running the refresh on the
 * same progress object. Fields such as m_siteList, m_valderaConfig, m_E2KServerCount and the SMTP
 * verb settings are written by the refresh and read by the action callbacks.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;

using TELLERA.Components;
using TELLERA.Components.Install;
using TELLERA.Components.Logging;
using TELLERA.Components.Registration;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Valdera;
using TELLERA.Components.Utils;
using TELLERA.Utils.UI;
using Version=System.Version;
using TopologyData = TELLERA.Components.Synchronization.Directory.TopologyData;

using TELLERA.Datacenter.Legacy.DirectoryService;
using TELLERA.Datacenter.Legacy.ValderaService;
using System.Diagnostics;

using log4net;

using SEOLib;

namespace RedirectorManager
{
	/// <summary>
	/// Summary description for RedirectorManager.
	/// </summary>
	public sealed class RedirectorManager : Form
	{		
		/// <summary>
		/// log4net logger shared by the static entry point, the exception handler and every
		/// instance method; it writes nothing useful until the constructor has called
		/// InitializeFromRegistry.
		/// </summary>
		private static readonly ILog logger = LogManager.GetLogger(typeof(RedirectorManager));

        /// <summary>
        /// Name passed to InitializeFromRegistry so that log4net picks up this tool's logging
        /// settings.
        /// </summary>
        private const string REDIRECTOR_MANAGER_LOGGING_ENTRY = "RedirectorManager";
		/// <summary>
		/// Action strings stored on each UIServer during a refresh. GetServersForAction tests them
		/// with Equals, so these three values are what tie a server's status to the wizards that
		/// may act on it.
		/// </summary>
		private static readonly String ACTION_INSTALL = "Install";
		private static readonly String ACTION_UPGRADE = "Upgrade";
		private static readonly String ACTION_REMOVE = "Remove";
        
        /// <summary>
        /// Single component context, held statically so that Main and the static
        /// GlobalExceptionHandler can reach its logComponent even when no form instance exists.
        /// </summary>
        private static readonly ComponentContext context = ComponentContext.newInstance();
        
        public static ComponentContext Context
        {
            get {return RedirectorManager.context;}
        }

		/// <summary>
		/// Key handed to ProviderManager.GetProvider to obtain the IDirectorySyncProvider that
		/// supplies the topology.
		/// </summary>
		public const string DirectoryProvider = "E2K.Directory";

		/// <summary>
		/// Stays at -1 until a refresh counts servers. The action callbacks add it to the selected
		/// server count when they size their progress bar.
		/// </summary>
		private int m_E2KServerCount = -1;
		/// <summary>
		/// Although readonly, this text and the two that follow are overwritten by branded text in
		/// the constructor, which the language allows because the constructor is where they are
		/// assigned.
		/// </summary>
		private readonly string m_newServerStatus = "This server is disabled in the TELLERA back end.";
		private readonly string m_haveYouRunSyncManager = "There are no servers.  Have you run the TELLERA SyncManager?";
		private readonly string m_queryingDalroNex = "Querying DalroNex for TELLERA Controller list.";

		private System.Windows.Forms.ColumnHeader serverName;
		private System.Windows.Forms.ColumnHeader serverVersion;
		private System.Windows.Forms.ColumnHeader configVersion;
		private System.Windows.Forms.ColumnHeader installedVersion;
		private System.Windows.Forms.ListView lstv_server;
		private System.Windows.Forms.Label lbl_Title;
		private System.Windows.Forms.Panel panel1;
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.ColumnHeader status;

		#region Toolbar Buttons

		private System.Windows.Forms.ToolBarButton tbtn_Refresh;
		private System.Windows.Forms.ToolBarButton tbtn_Install;
		private System.Windows.Forms.ToolBarButton tbtn_Repair;
		private System.Windows.Forms.ToolBarButton tbtn_Upgrade;
		private System.Windows.Forms.ToolBarButton tbtn_UnInstall;
		private System.Windows.Forms.ToolBarButton tbtn_Options;
		private System.Windows.Forms.ToolBarButton tbtn_SinkDebugging;
		private System.Windows.Forms.ToolBarButton tbtn_Help;

		private System.Windows.Forms.ToolBar tbar_Main;

		#endregion
		
		private System.Windows.Forms.ImageList imgl_ToolBarImages;
		private System.Windows.Forms.ImageList imgl_Topology;

		/// <summary>
		/// List of UISite built anew by each refresh once the back-end list has loaded. While it is
		/// null, the install, uninstall, repair and upgrade buttons show an error and stop.
		/// </summary>
		private IList m_siteList = null;
		/// <summary>
		/// Cached after the first successful fetch. GetVALDERAInformation skips the query while it
		/// is non-null, and install, repair and upgrade pass it on to SinkSetup.
		/// </summary>
		private ValderaConfig m_valderaConfig = null;
		private ExchServer[] m_backEndServerList = null;
		/// <summary>
		/// Back-end servers keyed by lower-cased display name. When two servers share a name, the
		/// first one stays in the table.
		/// </summary>
		private Hashtable m_backEndServerTable = null;
		private TopologyData m_TopData = null;
		/// <summary>
		/// Scope key compared with each server's StatusVerbScope registry value. It is only set
		/// when m_installSmtpVerb becomes true.
		/// </summary>
		private string m_smtpVerbScopeKey = null;
		/// <summary>
		/// When true, each refresh ends by showing the progress log in an ActionResults dialog. It
		/// is read from the registry at load and again after the options dialog closes.
		/// </summary>
		private bool m_ShowResults = false;

		/// <summary>
		/// False at start and changed only from the options dialog. It decides whether the Logging
		/// button is visible and whether CheckForLogging adds logging prefixes to the status text.
		/// </summary>
		private bool m_showAdvanced = false;
		/// <summary>
		/// Recomputed by GetVALDERAInformation on every refresh from the customer capabilities.
		/// </summary>
		private bool m_installSmtpVerb = false;

		/// <summary>
		/// Builds the controls, starts logging, swaps the default texts for branded ones and hides
		/// the Logging button, since m_showAdvanced is still false here.
		/// </summary>
		public RedirectorManager()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Must run before the first logger call, or the debug line below and any early errors
            // go to an unconfigured log.
            TELLERA.Components.Logging.InitializeLog4Net.InitializeFromRegistry(REDIRECTOR_MANAGER_LOGGING_ENTRY);

            logger.Debug("Start logging for RedirectorManager");

			Brander brander = Brander.getInstance();
			// The third argument is the fallback, so the designer text stays in place when no
			// branded entry exists.
			lbl_Title.Text = brander.getBrandedText("BrandingText", "RedirectorManager.RedirectorManager.lbl_Title", lbl_Title.Text);
			m_newServerStatus = brander.getBrandedText("BrandingText", "RedirectorManager.RedirectorManager.m_newServerStatus", m_newServerStatus);
			m_haveYouRunSyncManager = brander.getBrandedText("BrandingText", "RedirectorManager.RedirectorManager.m_haveYouRunSyncManager", m_haveYouRunSyncManager);
			m_queryingDalroNex = brander.getBrandedText("BrandingText", "RedirectorManager.RedirectorManager.m_queryingDalroNex", m_queryingDalroNex);
			this.Text = brander.getBrandedText("BrandingText", "RedirectorManager.RedirectorManager.Text", this.Text);

			// Applies the initial false m_showAdvanced, which hides and disables the Logging
			// button until the options say otherwise.
			ShowAdvanced();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released when disposing is true; the base class always
			// runs.
			if( disposing )
			{
				if (components != null) 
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RedirectorManager));
			this.lstv_server = new System.Windows.Forms.ListView();
			this.serverName = new System.Windows.Forms.ColumnHeader();
			this.serverVersion = new System.Windows.Forms.ColumnHeader();
			this.configVersion = new System.Windows.Forms.ColumnHeader();
			this.installedVersion = new System.Windows.Forms.ColumnHeader();
			this.status = new System.Windows.Forms.ColumnHeader();
			this.imgl_Topology = new System.Windows.Forms.ImageList(this.components);
			this.lbl_Title = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tbar_Main = new System.Windows.Forms.ToolBar();
			this.tbtn_Refresh = new System.Windows.Forms.ToolBarButton();
			this.tbtn_Install = new System.Windows.Forms.ToolBarButton();
			this.tbtn_Repair = new System.Windows.Forms.ToolBarButton();
			this.tbtn_Upgrade = new System.Windows.Forms.ToolBarButton();
			this.tbtn_UnInstall = new System.Windows.Forms.ToolBarButton();
			this.tbtn_Options = new System.Windows.Forms.ToolBarButton();
			this.tbtn_SinkDebugging = new System.Windows.Forms.ToolBarButton();
			this.imgl_ToolBarImages = new System.Windows.Forms.ImageList(this.components);
			this.tbtn_Help = new System.Windows.Forms.ToolBarButton();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lstv_server
			// 
			this.lstv_server.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lstv_server.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.serverName,
																						   this.serverVersion,
																						   this.configVersion,
																						   this.installedVersion,
																						   this.status});
			this.lstv_server.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstv_server.FullRowSelect = true;
			this.lstv_server.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lstv_server.HideSelection = false;
			this.lstv_server.Location = new System.Drawing.Point(0, 72);
			this.lstv_server.MultiSelect = false;
			this.lstv_server.Name = "lstv_server";
			this.lstv_server.Size = new System.Drawing.Size(720, 421);
			this.lstv_server.SmallImageList = this.imgl_Topology;
			this.lstv_server.TabIndex = 22;
			this.lstv_server.View = System.Windows.Forms.View.Details;
			this.lstv_server.DoubleClick += new System.EventHandler(this.lstv_server_DoubleClick);
			// 
			// serverName
			// 
			this.serverName.Text = "Server Name";
			this.serverName.Width = 150;
			// 
			// serverVersion
			// 
			this.serverVersion.Text = "Exchange Version";
			this.serverVersion.Width = 140;
			// 
			// configVersion
			// 
			this.configVersion.Text = "Sink Version";
			this.configVersion.Width = 75;
			// 
			// installedVersion
			// 
			this.installedVersion.Text = "Installed Version";
			this.installedVersion.Width = 90;
			// 
			// status
			// 
			this.status.Text = "Status";
			this.status.Width = 230;
			// 
			// imgl_Topology
			// 
			this.imgl_Topology.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imgl_Topology.ImageSize = new System.Drawing.Size(16, 16);
			this.imgl_Topology.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgl_Topology.ImageStream")));
			this.imgl_Topology.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// lbl_Title
			// 
			this.lbl_Title.Location = new System.Drawing.Point(8, 48);
			this.lbl_Title.Name = "lbl_Title";
			this.lbl_Title.Size = new System.Drawing.Size(608, 23);
			this.lbl_Title.TabIndex = 26;
			this.lbl_Title.Text = "Current TELLERA Configuration";
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.tbar_Main,
																				 this.lbl_Title});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(720, 72);
			this.panel1.TabIndex = 29;
			// 
			// tbar_Main
			// 
			this.tbar_Main.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						 this.tbtn_Refresh,
																						 this.tbtn_Install,
																						 this.tbtn_Repair,
																						 this.tbtn_Upgrade,
																						 this.tbtn_UnInstall,
																						 this.tbtn_Options,
																						 this.tbtn_SinkDebugging,
																						 this.tbtn_Help});
			this.tbar_Main.ButtonSize = new System.Drawing.Size(54, 39);
			this.tbar_Main.ImageList = this.imgl_ToolBarImages;
			this.tbar_Main.Location = new System.Drawing.Point(0, 0);
			this.tbar_Main.Name = "tbar_Main";
			this.tbar_Main.ShowToolTips = true;
			this.tbar_Main.Size = new System.Drawing.Size(720, 45);
			this.tbar_Main.TabIndex = 29;
			this.tbar_Main.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbar_Main_ButtonClick);
			// 
			// tbtn_Refresh
			// 
			this.tbtn_Refresh.ImageIndex = 2;
			this.tbtn_Refresh.Text = "Refresh";
			this.tbtn_Refresh.ToolTipText = "Refresh server list";
			// 
			// tbtn_Install
			// 
			this.tbtn_Install.ImageIndex = 0;
			this.tbtn_Install.Text = "Install";
			this.tbtn_Install.ToolTipText = "Install Redirector Sinks";
			// 
			// tbtn_Repair
			// 
			this.tbtn_Repair.ImageIndex = 3;
			this.tbtn_Repair.Text = "Repair";
			this.tbtn_Repair.ToolTipText = "Repair installed Redirector Sinks";
			// 
			// tbtn_Upgrade
			// 
			this.tbtn_Upgrade.ImageIndex = 5;
			this.tbtn_Upgrade.Text = "Upgrade";
			this.tbtn_Upgrade.ToolTipText = "Upgrade installed Redirector Sinks";
			// 
			// tbtn_UnInstall
			// 
			this.tbtn_UnInstall.ImageIndex = 4;
			this.tbtn_UnInstall.Text = "Uninstall";
			this.tbtn_UnInstall.ToolTipText = "UnInstall Redirector Sinks";
			// 
			// tbtn_Options
			// 
			this.tbtn_Options.ImageIndex = 1;
			this.tbtn_Options.Text = "Options";
			this.tbtn_Options.ToolTipText = "Configure Options";
			// 
			// tbtn_SinkDebugging
			// 
			this.tbtn_SinkDebugging.ImageIndex = 3;
			this.tbtn_SinkDebugging.Text = "Logging";
			this.tbtn_SinkDebugging.ToolTipText = "Toggle The Redirector Debugging";
			// 
			// imgl_ToolBarImages
			// 
			this.imgl_ToolBarImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imgl_ToolBarImages.ImageSize = new System.Drawing.Size(27, 19);
			this.imgl_ToolBarImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgl_ToolBarImages.ImageStream")));
			this.imgl_ToolBarImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// tbtn_Help
			// 
			this.tbtn_Help.ImageIndex = 6;
			this.tbtn_Help.Text = "Help ";
			this.tbtn_Help.ToolTipText = "Help";
			// 
			// RedirectorManager
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(720, 493);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lstv_server,
																		  this.panel1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "RedirectorManager";
			this.Text = "Redirector Manager";
			this.Load += new System.EventHandler(this.RedirectorManager_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
            // Visual styles and text rendering must be set before any window is created, which is
            // why these calls come before the form is constructed.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Launch the RedirectorManager...
			try
			{
				// Catches exceptions raised on the UI thread while the message loop runs.
				// Exceptions thrown by the constructor or escaping Run fall to the catch below
				// instead.
				System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(GlobalExceptionHandler);
				Application.Run(new RedirectorManager());
			}
			catch (Exception e)
			{
				// Shows the error with its exception and the shared log component, then logs the
				// message once the dialog closes.
				using (ErrorForm ef = new ErrorForm (e.Message, e, true, Context.logComponent)) 
				{
					ef.ShowDialog();
				}
                logger.Error(e.Message);
			}
		}

		/// <summary>
		/// Last-resort handler for UI-thread exceptions. If showing the ErrorForm itself fails, it
		/// falls back to a plain message box, logs the error and ends the application.
		/// </summary>
		private static void GlobalExceptionHandler(object sender, 
			System.Threading.ThreadExceptionEventArgs args) 
		{
			try
			{
				using (Form ef = new ErrorForm (args.Exception, true, Context.logComponent)) 
				{
					ef.ShowDialog();
				}
			}
			catch (Exception e){
				
				MessageBox.Show("Internal error: " + e.Message, "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Stop);
                logger.Error("Internal error: " + e.Message);
				Application.Exit();
			}
		}

		/// <summary>
		/// Startup sequence: version check, options check, IIS object probe, then the first
		/// refresh. Each step can stop or change what follows.
		/// </summary>
		private void RedirectorManager_Load(object sender, EventArgs e)
		{
            // Shows and paints the main window first, so the modal dialogs and the long refresh
            // below have a visible owner.
            Show();
            Update();

			// Perform the Free Check...
			RegistrationComponent rc = RedirectorManager.Context.registrationComponent;

			// A Current status skips the whole block below.
			VersionDetail versionDetail = rc.checkThisVersionInfo();
			// Only a Supported status whose dialog is not closed with OK goes on to load. OK on the
			// dialog, or an OutOfDate status, disposes the form and stops.
			if (versionDetail.status != VersionStatus.Current)
			{
				// OutOfDate counts as a violation, and NewVersionForm is told so when it displays
				// the current version details.
				bool isViolation = (versionDetail.status == VersionStatus.OutOfDate);
			
				NewVersionForm nvi = new NewVersionForm();
				
				VersionData currentVersion = rc.getCurrentVersionInfo();
				nvi.SetVersionInfo(currentVersion, isViolation);
				if (nvi.ShowDialog(this) == DialogResult.OK)
				{
					MessageBox.Show("This version of software is out of date.  Please contact support for help.",
						"Out of Date", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    logger.Error("This version of software is out of date.  Please contact support for help.");
                    Dispose();
					return;
				}

				if (isViolation)
				{
					Dispose(true);
					return;
				}
			}

			// On a first run with no stored options, the options dialog opens. Its handler already
			// refreshes once, so the refresh below makes a second pass.
			if (!ApplicationOptions.CheckRegistry())
			{
				// We have not set the options, show them...
				tbtn_options_Click();
			}

			// Read after the options dialog may have run, so a first-run choice takes effect at
			// once.
			m_ShowResults = ApplicationOptions.GetResultsFromRegistry();
			// Runs before the refresh so that the install, uninstall and upgrade buttons are
			// already disabled if the IIS objects are missing.
			CheckForLocalObjects();
			btn_serverList_Click();
			this.Update();
		}

		/// <summary>
		/// Warns and disables Install, Uninstall and Upgrade when the COM probe fails. Refresh,
		/// Repair, Options, Logging and Help are left as they were.
		/// </summary>
		private void CheckForLocalObjects()
		{
			if(!CheckForObjectCreation())
			{
				MessageBox.Show(this, "The IIS Service Objects were not found on the local computer.  Remotely deploying Redirector Sinks using the RedirectorManager requires IIS Service objects. One way to ensure the existence of these objects is to install the IIS SMTP Service.Some of the RedirectorManager features will be unavailable.",
					"IIS Requirement Check Failed", MessageBoxButtons.OK);
                logger.Error("The IIS Service Objects were not found on the local computer.  Remotely deploying Redirector Sinks using the RedirectorManager requires IIS Service objects. One way to ensure the existence of these objects is to install the IIS SMTP Service.Some of the RedirectorManager features will be unavailable.");

                tbtn_Install.Enabled = false;
				tbtn_UnInstall.Enabled = false;
				tbtn_Upgrade.Enabled = false;
			}
		}

		/// <summary>
		/// Walks the local SMTP event COM chain: Event.Util gives an indexed source GUID,
		/// Event.Manager gives the source type, and from there the source, its binding manager and
		/// the bindings collection follow. Any failure anywhere in the chain returns false. None of
		/// the objects is kept; only success matters.
		/// </summary>
		private bool CheckForObjectCreation()
		{
			try
			{
				// Passing true makes GetTypeFromProgID throw when the ProgID is not registered,
				// which turns a missing object into the false result below.
				Type eventUtilType = Type.GetTypeFromProgID("Event.Util", true);
				object eventUtilObject = Activator.CreateInstance(eventUtilType);
				IEventUtil eventUtil = (IEventUtil)eventUtilObject;

				// EVENTSINK_GUID_TRANSPORT_EVENTS = {1b3c0666-e470-11d1-aa67-00c04fa345f6}
				string eventsinkGuid = eventUtil.GetIndexedGUID("{1b3c0666-e470-11d1-aa67-00c04fa345f6}", 1);

				eventUtilType = Type.GetTypeFromProgID("Event.Manager", true);
				eventUtilObject = Activator.CreateInstance(eventUtilType);
				IEventManager eventManager = (IEventManager)eventUtilObject;

				// EVENTSINK_CATEGORY_SYNC_SOURCE = {fb65c4dc-e468-11d1-aa67-00c04fa345f6}
				object CATEGORY_SYNC_SOURCE = "{fb65c4dc-e468-11d1-aa67-00c04fa345f6}";
				// The COM Item accessors take their key by reference, so the GUID strings are
				// boxed into object locals first.
				IEventSourceType eventSourceType = eventManager.SourceTypes.Item(ref CATEGORY_SYNC_SOURCE);
				object eventsinkGuidObject = eventsinkGuid;
				IEventSource eventSource = eventSourceType.Sources.Item(ref eventsinkGuidObject);
				IEventBindingManager eventBindingManager = eventSource.GetBindingManager();

				// EVENTSINK_CATEGORY_SMTP_INBOUND  960252A3-0A3A-11D2-9E00-00C04FA322BA
				object retBindingCollection = eventBindingManager.Bindings["{960252A3-0A3A-11D2-9E00-00C04FA322BA}"];
				// if we didn't throw an exception we are capable of installing the sink.
			}
			catch(Exception)
			{
				return false;
			}

			return true;

		}

		/// <summary>
		/// Keeps the Logging button's visibility and enabled state in step with m_showAdvanced. It
		/// is called from the constructor and after the options dialog closes.
		/// </summary>
		private void ShowAdvanced()
		{
			if(m_showAdvanced)
			{
				tbtn_SinkDebugging.Enabled = true;
				tbtn_SinkDebugging.Visible = true;
			}
			else
			{
				tbtn_SinkDebugging.Enabled = false;
				tbtn_SinkDebugging.Visible = false;
			}
		}

		#region Methods Relevant for all operations

		/// <summary>
		/// Runs the refresh inside a modeless ActionProgress window, whose Perform calls
		/// SetServerListInformation with a progress object. The window is closed before the
		/// optional results dialog appears.
		/// </summary>
		private void btn_serverList_Click()
		{
			ActionProgress actionProgress = new ActionProgress(this);
			actionProgress.Show();
			actionProgress.Perform(new ActionCallback(SetServerListInformation));
			actionProgress.Close();

			// LogList holds the messages gathered during the refresh; they are shown only when
			// m_ShowResults is on.
			if(m_ShowResults)
			{
				ActionResults results = new ActionResults();
				results.Action = "Getting Server List";
                logger.Info("Getting Server List");
				results.AddMessages(actionProgress.LogList);
				results.ShowDialog(this);
			}
			this.Update();
		}

		/// <summary>
		/// Main refresh. It clears the list, fetches configuration and capabilities, then the
		/// topology, then the back-end server table. For each E2K server it opens the remote
		/// registry and runs an ordered chain of checks that sets Status, Action and IsEnabled.
		/// Finally it rebuilds the list view. The action callbacks call it again at the end with
		/// their own progress object.
		/// </summary>
		private void SetServerListInformation(GenericProgress actionProgress)
		{
			actionProgress.Show();
			actionProgress.Update();
			// Only Step and Minimum are set now. Maximum is set once the servers have been counted
			// further down.
			actionProgress.Step = 1;
			actionProgress.Minimum = 0;
			actionProgress.PerformStep();
			// The items are cleared before any query, so an early return below leaves the list
			// view empty.
			lstv_server.Items.Clear();
			actionProgress.UpdateProgress("Querying active directory for list of MS Exchange servers.");
            logger.Info("Querying active directory for list of MS Exchange servers.");
			RegistrationComponent rc = Context.registrationComponent;
			ValderaComponent valderaComponent = Context.valderaComponent;
			SynchronizationComponent syncComponent = Context.synchronizationComponent;

			// Settings are loaded from storage to supply the registration key used for the
			// configuration query.
			ValderaSettings valderaSettings = new ValderaSettings();
			valderaSettings.Load();

			// Will display it's own progress...
			if (!GetVALDERAInformation(rc, valderaComponent, valderaSettings.RegistrationKey, actionProgress))
				return;

			// Get the topology...
			IProviderManager providerManager = syncComponent.ProviderManager;
			// The provider is disposed as soon as the topology has been read. Only COMException is
			// handled here; other exception types leave this method.
			using (IDirectorySyncProvider dc = (IDirectorySyncProvider)providerManager.GetProvider(DirectoryProvider))
			{
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					m_TopData = dc.GetTopology();

				}
				catch(System.Runtime.InteropServices.COMException ce)
				{
					MessageBox.Show("Unable to get the topology from the data center. Please consult with your Administrator.\r\n\r\nError Message\t= " + ce.Message +
						"Error Code\t= " + ce.ErrorCode,"Redirector Manager",
						MessageBoxButtons.OK,MessageBoxIcon.Error);
                    logger.Error("Unable to get the topology from the data center. Please consult with your Administrator.\r\n\r\nError Message\t= " + ce.Message + "Error Code\t= " + ce.ErrorCode);
                    return;
				}
				finally
				{
					// The finally block resets the cursor whether or not GetTopology threw.
					Cursor.Current = Cursors.Default;
				}
			}
			actionProgress.PerformStep();
			
			Cursor.Current = Cursors.WaitCursor;
			
			// Get the back end server list...
			if (!GetBackEndServerList(rc, syncComponent, actionProgress))
				return;

			// A fresh list on every refresh, so UISite and UIServer objects from the previous run,
			// with their checked flags, are dropped.
			m_siteList = new System.Collections.ArrayList();
			
			// We need to know how many servers we have, so we can get the progress right...
			m_E2KServerCount = CountE2KServers(m_TopData.routingGroups);
			actionProgress.Minimum = 0;
            actionProgress.PerformStep();
			actionProgress.Maximum = m_E2KServerCount + 2;
			// One-based counter used in the "( n of m )" progress text. It is incremented in
			// finally, so it advances even when a server fails.
			int m_Count = 1;
            foreach (Site routingGroup in m_TopData.routingGroups)
			{
				UISite uiSite = new UISite(routingGroup.displayName);
				m_siteList.Add(uiSite);
                
                foreach (Server server in routingGroup.servers)
				{
					// Declared per server so that the finally block below can close the remote
					// hive opened for this server only.
					RegistryKey hklm = null;
					UIServer uiServer = new UIServer(server.displayName, server.serialNumber, server.internalName);
					if (uiServer.IsE2KServer)
					{
						RegistryKey sinkKey = null;
						try
						{
							// See if this server is SyncManager-enabled...
							if (IsServerBackEndDisabled(uiServer))
							{
								uiServer.Status = this.m_newServerStatus;
								uiServer.IsEnabled = false;
							}
							else
							{
								actionProgress.UpdateProgress("Checking remote registry of server " + server.networkAddress + " ( " + m_Count + " of " + m_E2KServerCount + " )");
                                logger.Info("Checking remote registry of server " + server.networkAddress + " ( " + m_Count + " of " + m_E2KServerCount + " )");
								// Connects to the remote HKLM by network address. Access problems
								// raise UnauthorizedAccessException or SecurityException, which
								// the catches below turn into "Access Denied" rows.
								hklm = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, server.networkAddress);
								
								// Make sure DCOM is enabled...
								bool isDCOMEnabled = this.IsDCOMEnabled(hklm);

								// The DCOM check runs before the sink key is read. A server with
								// DCOM off is disabled whether or not a sink is present.
								if (!isDCOMEnabled)
								{
									uiServer.Status = "The Redirector Manager cannot install the Redirector Sink on servers where DCOM is disabled.  For more information on enabling DCOM see MS KB article http://support.microsoft.com/default.aspx?scid=kb;en-us;825750";
									uiServer.IsEnabled = false;
                                    logger.Error("The Redirector Manager cannot install the Redirector Sink on servers where DCOM is disabled.  For more information on enabling DCOM see MS KB article http://support.microsoft.com/default.aspx?scid=kb;en-us;825750");
                                }
								else
								{
									// A null key means no sink is registered, which sends the
									// server to the install branch further down.
									sinkKey = hklm.OpenSubKey(SinkSetup.SinkRegistryBase);

									// Used only for the WMI and .NET prerequisite checks in both
									// branches below.
									MsiHelper msiHelper = new MsiHelper(server.displayName, server.networkAddress);
									if (sinkKey != null)
									{
										uiServer.SinkVersion = (string)sinkKey.GetValue("sinkversion");
										uiServer.InstalledVersion = (string)sinkKey.GetValue("installedVersion");
										uiServer.SinkInstallDirectory = (string)sinkKey.GetValue("installDir");
										string currentVerb = (string)sinkKey.GetValue("StatusVerbScope");
										// Unboxing a missing ESDMInstalled value throws, as does
										// new Version on a null or malformed SinkVersion. Either
										// failure lands in the general catch, giving the "Not
										// Properly Installed" status.
										uiServer.SetEsdmInstalled((int)sinkKey.GetValue("ESDMInstalled"));

										// Support upgrading a 6.9.405.2 version to 6.9.0
										Version sinkVersionLoaded = new Version(uiServer.SinkVersion);
										if(sinkVersionLoaded.CompareTo(new Version("6.9.405.2")) == 0)
										{
											uiServer.SinkVersion = "6.9.0";
										}
										else if(sinkVersionLoaded.CompareTo(new Version("6.9.1")) >= 0)
										{
											string message = @"Redirector Manager doesn't support sink versions 6.9.1 or greater";
											MessageBox.Show(message);
											throw new Exception(message);
										}

										// Starting with version 7.0 of the Redirector Manager, we do not support
										// ESDM 3.1 or earlier versions.  The uninstall for version 3.1 does not behave
										// the same as the newer version so it is hard to tell with certainty what is going
										// on with this sink version.
										if (!uiServer.IsEsdmInstalled)
										{
											// From here on, each else-if sets Status, Action and
											// IsEnabled, and the first match wins, so moving a
											// branch changes which message a server gets. Sinks
											// set up by the older installer are blocked before any
											// version comparison.
											uiServer.Status = "Event Sinks installed by older versions of the Event Sink Installer cannot be modified by the Redirector Manager";
                                            logger.Error("Event Sinks installed by older versions of the Event Sink Installer cannot be modified by the Redirector Manager");
                                            uiServer.IsEnabled = false;
										}
										else if (server.isClustered)
										{
											// An installed sink on a clustered server is shown but
											// cannot be selected for any action.
											uiServer.Status = "The Redirector Manager cannot modify the Redirector Sink on clustered servers";
                                            logger.Error("The Redirector Manager cannot modify the Redirector Sink on clustered servers");
                                            uiServer.IsEnabled = false;
										}
											// If Exchange Services are not running, we can't do this...
											// for now use the length of 3 and > 3 (ie 3.1 and 3.11 and such)
										else if (((uiServer.SinkVersion.Length < 4 && uiServer.InstalledVersion.Length > 3))
											|| (this.DLLVersionEqual2(uiServer.SinkVersion , "6.9.0")))
										{
											uiServer.Action = ACTION_REMOVE;
											uiServer.Status = "Upgrade not possible as there is no newer sink version than 6.9.0.";
											uiServer.IsEnabled = true;
											
											// See if it is in debug...
											CheckForLogging(uiServer,hklm);
										}
										else if (((uiServer.SinkVersion.Length < 4 && uiServer.InstalledVersion.Length > 3))
											|| (!this.DLLVersionEqual(uiServer.SinkVersion , uiServer.InstalledVersion)))
										{
											uiServer.Action = ACTION_REMOVE;
											uiServer.Status = "Waiting for Exchange Services to initialize or be restarted";
                                            logger.Info("Waiting for Exchange Services to initialize or be restarted");
											uiServer.IsEnabled = true;
											
											// See if it is in debug...
											CheckForLogging(uiServer,hklm);
										}
											// This means the sink was at version 3.0 or at best 3.10, not supported in this Redirector Manager version
										else if (new Version(uiServer.InstalledVersion).CompareTo(new Version(6, 4, 0, 0)) < 0)
										{
											uiServer.Action = ACTION_REMOVE;
											uiServer.Status = "This server was installed by an older Redirector Manager.  Software must be removed prior to installed the current version.";
                                            logger.Info("This server was installed by an older Redirector Manager.  Software must be removed prior to installed the current version.");
                                            uiServer.IsEnabled = true;
											
											// See if it is in debug...
											CheckForLogging(uiServer,hklm);
										}
										else if (!SinkSetup.InstallingOlderSink() && !msiHelper.IsWmiProductCapable())
										{
											// When InstallingOlderSink is true, both prerequisite
											// checks are skipped. WMI is tested first, so a server
											// lacking both prerequisites reports only WMI.
											uiServer.Status = "WMI Installation Provider not detected on Exchange server.";
                                            logger.Error("WMI Installation Provider not detected on Exchange server.");
                                            uiServer.IsEnabled = false;
										}
										else if (!SinkSetup.InstallingOlderSink() && !msiHelper.HasMicrosoftNet20(1))
										{
											uiServer.Status = "Microsoft .NET 2.0 SP1 not detected on Exchange server.";
                                            logger.Error("Microsoft .NET 2.0 SP1 not detected on Exchange server.");
                                            uiServer.IsEnabled = false;
										}
											// If the dll on the server is not the same version as the one in this directory, 
											// then this server needs to be upgraded....
										else if (!DLLVersionEqual(FileVersionInfo.GetVersionInfo(Path.Combine(Environment.CurrentDirectory, @"TELLERACatSink.dll")).FileVersion , uiServer.InstalledVersion))
										{
											// Compares the FileVersion of the sink DLL in the
											// current working directory, not the executable's
											// folder, with the server's InstalledVersion, part by
											// part and numerically.
											uiServer.Action = ACTION_UPGRADE;
											uiServer.Status = "This server can take advantage of a new Redirector Sink";
                                            logger.Info("This server can take advantage of a new Redirector Sink");
                                            uiServer.IsEnabled = true;

											// See if it is in debug...
											CheckForLogging(uiServer,hklm);
										}
											// If the installed and configured versions are different, then we show that this 
											// server needs to be restarted...
										else if (!uiServer.SinkVersion.Equals(uiServer.InstalledVersion))
										{
											// Reached only when the two versions match numerically
											// but differ as text. For example, "6.8.01" and
											// "6.8.1" pass DLLVersionEqual but fail Equals.
											uiServer.Action = ACTION_REMOVE;
											uiServer.Status = "The Exchange Services require a restart or initialize to take advantage of the new Redirector Sink";
                                            logger.Info("The Exchange Services require a restart or initialize to take advantage of the new Redirector Sink");
                                            uiServer.IsEnabled = true;
										
											// See if it is in debug...
											CheckForLogging(uiServer,hklm);
										}
											// If we have been told to support the sink verb, we need to reinstall
											// the sink...
										else if (this.m_installSmtpVerb
											&& (currentVerb == null || currentVerb != m_smtpVerbScopeKey))
										{
											// Applies only when capabilities call for the SMTP
											// verb and the server's StatusVerbScope is missing or
											// differs from the current scope key. The Upgrade
											// action then reinstalls the sink with the verb.
											uiServer.Action = ACTION_UPGRADE;
											uiServer.Status = "ActiveMailbox event sink not completely installed, make sure Controller Service is running, and restart the Redirector Service.";
											uiServer.IsEnabled = true;
                                            logger.Info("ActiveMailbox event sink not completely installed, make sure Controller Service is running, and restart the Redirector Service.");

                                            // See if it is in debug...
                                            CheckForLogging(uiServer, hklm);
										}
										else
										{
											// Every earlier check passed; Remove is the action
											// that lets Uninstall, Repair and Logging select this
											// server.
											uiServer.Action = ACTION_REMOVE;
											uiServer.Status = "Redirector Sink functioning properly";
                                            logger.Info("Redirector Sink functioning properly");
                                            uiServer.IsEnabled = true;
										
											// See if it is in debug...
											CheckForLogging(uiServer,hklm);
										}
									}
									else
									{
										// Since not installed, if this is clustered, don't allow...
										if(server.isClustered)
										{
											// With no sink installed, clustered servers are
											// disabled before the prerequisite checks are run.
											uiServer.Status = "The Redirector Manager cannot install the Redirector Sink on clustered servers";
                                            logger.Error("The Redirector Manager cannot install the Redirector Sink on clustered servers");
                                            uiServer.IsEnabled = false;
										}
										else if (!SinkSetup.InstallingOlderSink() && !msiHelper.IsWmiProductCapable())
										{
											uiServer.Status = "WMI Installation Provider not detected on Exchange server.";
                                            logger.Error("WMI Installation Provider not detected on Exchange server.");
                                            uiServer.IsEnabled = false;
										}
										else if (!SinkSetup.InstallingOlderSink() && !msiHelper.HasMicrosoftNet20(1))
										{
											uiServer.Status = "Microsoft .NET 2.0 SP1 not detected on Exchange server.";
                                            logger.Error("Microsoft .NET 2.0 SP1 not detected on Exchange server.");
                                            uiServer.IsEnabled = false;
                                        }
										else
										{
											// Placeholder texts fill the version columns; Action
											// Install makes the server a candidate for the Install
											// wizard only.
											uiServer.SinkVersion = "Not Installed";
											uiServer.Action = ACTION_INSTALL;
											uiServer.InstalledVersion = "Not Installed";
											uiServer.Status = "Install the Redirector Sink";
											uiServer.IsEnabled = true;
										}
									}
								}
							}
						}
						catch (UnauthorizedAccessException uae)
						{
							// The exception is kept on the UIServer, and the row shows "Access
							// Denied" in the sink version column.
							uiServer.Error = uae;
							uiServer.SinkVersion = "Access Denied";
							uiServer.Status = "The Redirector Manager is not authorized to access the registry on this server";
                            logger.Error("The Redirector Manager is not authorized to access the registry on this server");
                            uiServer.IsEnabled = false;
                        }
						catch (System.Security.SecurityException se)
						{
							uiServer.Error = se;
							uiServer.SinkVersion = "Access Denied";
							uiServer.Status = "The Redirector Manager does not have access to this server";
                            logger.Error("The Redirector Manager does not have access to this server");
                            uiServer.IsEnabled = false;
                        }
						catch (Exception e)
						{
							// Also catches the exception thrown deliberately for sink versions
							// 6.9.1 and later, plus parse, cast and connection failures.
							uiServer.SinkVersion = "Not Properly Installed";
							uiServer.Status = "The Redirector Sink is not properly installed or server is down";
                            logger.Error("The Redirector Sink is not properly installed or server is down");
							uiServer.IsEnabled = false;
							uiServer.Error = e;
						}
						finally
						{
							// Runs on every path, including the catches, so each E2K server adds
							// exactly one progress step and both registry handles are closed.
							m_Count++;
							if (hklm != null)
							{
								hklm.Close();
							}

							if(sinkKey != null)
							{
								sinkKey.Close();
							}

							// Update after each server...
							actionProgress.PerformStep();
						}
						
						// Every E2K server is added to its site whatever its outcome; disabled
						// ones show grey in the list. Servers that are not E2K are never added.
						uiServer.NetworkAddress = server.networkAddress;
						uiSite.AddServer(uiServer);
					}
				}
			}

			// Update the site grid...
			UpdateSites();
			
			actionProgress.UpdateProgress("Finished ...");
		}

		/// <summary>
		/// Treats DCOM as disabled only when the remote EnableDCOM value is the string "n" in
		/// either case. A null hive, a missing key or value, a non-string value or any exception
		/// all count as enabled.
		/// </summary>
		private bool IsDCOMEnabled(RegistryKey remoteHKLM)
		{
			if (remoteHKLM == null)
			{
				// We can't know so ...
				return true;
			}

			RegistryKey oleKey = null;
			bool isDCOMEnabled = true;
			try
			{
				oleKey = remoteHKLM.OpenSubKey(@"software\microsoft\ole");
				if (oleKey != null)
				{
					string dcomValue = (string)oleKey.GetValue("EnableDCOM");
					if (dcomValue != null && dcomValue.ToLower().Equals("n"))
					{
						isDCOMEnabled = false;
					}
				}
			}
			catch(Exception)
			{
				// DCOM is enabled...
			}
			finally
			{
				if (oleKey != null)
				{
					oleKey.Close();
				}
			}

			return isDCOMEnabled;
		}

		/// <summary>
		/// True only when the server's lower-cased name is found in the back-end table, the entry
		/// is flagged e2k, and sinkEnabled is false. Unknown servers, or a missing table, count as
		/// not disabled.
		/// </summary>
		private bool IsServerBackEndDisabled(UIServer server)
		{
			if (m_backEndServerTable != null)
			{
				ExchServer exchServer = (ExchServer)m_backEndServerTable[server.Name.ToLower()];
				if ((exchServer != null && exchServer.e2k) && !exchServer.sinkEnabled)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Update the site tree and the server tree for every 
		/// change...
		/// </summary>
		private void UpdateSites()
		{
            // Update only the server list...
            
            // Sort the sites firt...
			IComparer sortSites = new UISiteComparer();
			// ArrayList.Adapter wraps the IList so that it can be sorted in place. Sites and then
			// each site's servers are ordered by their comparers before rows are added.
			IComparer sortServers = new UIServerComparer();
			ArrayList.Adapter(m_siteList).Sort(sortSites);
			foreach (UISite site in m_siteList)
			{
				// Site rows are bold with image 0, and their Tag holds the UISite. The
				// double-click handler and GetServersForAction tell sites from servers by the row
				// text.
				ListViewItem siteListViewItem = new ListViewItem(new string[] { site.Name, "", "", "" }, -1,
					SystemColors.WindowText, SystemColors.Window, new Font("Microsoft Sans Serif", 8.25F, 
					FontStyle.Bold, GraphicsUnit.Point, ((System.Byte)(0))));
				siteListViewItem.Tag = site;
				siteListViewItem.ImageIndex = 0;
				this.lstv_server.Items.Add(siteListViewItem);

				// Sort the servers...
				ArrayList.Adapter(site.Servers).Sort(sortServers);
				foreach (UIServer server in site.Servers)
				{
					AddAsServer(server);
				}
			}
		}

		/// <summary>
		/// Appends one server row with image 1 and its UIServer in Tag. Disabled servers are drawn
		/// in grey italics.
		/// </summary>
		private void AddAsServer(UIServer server)
		{
			ListViewItem listViewItem;
			if (server.IsEnabled)
			{
				listViewItem = new ListViewItem(
					new string[] { 
									 server.Name,
									 server.ServerVersion,
                                     server.SinkVersion,
									 server.InstalledVersion,
									 server.Status, });
			}
			else
			{
				listViewItem = new ListViewItem(
					new string[] { 
									 server.Name,
									 server.ServerVersion,
                                     server.SinkVersion,
									 server.InstalledVersion,
									 server.Status, });
				listViewItem.Tag = server;
				listViewItem.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Italic, GraphicsUnit.Point, ((System.Byte)(0)));
				listViewItem.ForeColor = SystemColors.GrayText;
			}

			listViewItem.Tag = server;
			listViewItem.ImageIndex = 1;
			this.lstv_server.Items.Add(listViewItem);
		}

		/// <summary>
		/// Splits both strings on dots and compares each part as an integer, so "6.08" equals "6.8"
		/// while "6.8" and "6.8.0" differ in part count. A part that is not a number makes
		/// int.Parse throw.
		/// </summary>
		private bool DLLVersionEqual(string version1, string version2)
		{
			string[] version1Items = version1.Split('.');
			string[] version2Items = version2.Split('.');

			if (version1Items.Length != version2Items.Length)
			{
				return false;
			}

			for (int i=0; i<version1Items.Length; i++)
			{
				if(int.Parse(version1Items[i]) != int.Parse(version2Items[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Determines if two sink version items are equal
		/// </summary>
		/// <param name="first">item 1</param>
		/// <param name="second">item 2</param>
		/// <returns></returns>
		private bool DLLVersionEqual2(string first, string second)
		{
			Version version1 = new Version(first);
			Version version2 = new Version(second);

			return (version1.CompareTo(version2) ==0 );
		}

		/// <summary>
		/// If this is an older sink, we don't support the debug verb yet...
		/// </summary>
		/// <param name="server">server</param>
		/// <param name="remoteHKLM">remoteHKLM</param>
		private void CheckForLogging(UIServer server, RegistryKey remoteHKLM)
		{
			if (!m_showAdvanced)
			{
				return;
			}
			RegistryKey logKey = null;
			try
			{
				logKey = remoteHKLM.OpenSubKey(SinkSetup.LogRegistryBase);
				if (logKey != null)
				{
					server.SinkDebugFile = (string)logKey.GetValue("LogFile");
					if (m_showAdvanced)
					{
						// A path longer than three characters counts as logging on; for example,
						// "c:\a" is four characters, so it is reported as enabled.
						if (server.SinkDebugFile != null && server.SinkDebugFile.Length > 3)
						{
							server.Status = "[Logging Enabled] - " + server.Status;
						}
						else
						{
							server.Status = "[Logging Disabled] - " + server.Status;
						}
					}
				}
			}
			catch (Exception)
			{
				// do nothing, there is no logkey...
			}
			finally
			{
				if (logKey != null)
				{
					logKey.Close();
				}
			}
		}

		/// <summary>
		/// Looks up the back-end server list for the locally registered org name. BadOrgName and
		/// NoTopology end the refresh with a warning; any other status goes on to build the lookup
		/// table.
		/// </summary>
		private bool GetBackEndServerList(RegistrationComponent rc, SynchronizationComponent syncComponent, GenericProgress actionProgress)
		{
			actionProgress.UpdateProgress("Querying DalroNex for server list.");
            logger.Info("Querying DalroNex for server list.");
            string orgName = rc.LocalRegistration.OrgName;

            ServerInfoResponse serverInfoResponse = syncComponent.GetServerInfoForOrg(orgName);
			if(serverInfoResponse.status == (int)ServerInfoStatus.BadOrgName)
			{
				MessageBox.Show(this, "The registered version of the TELLERA Controller is not recognized",
					"Redirector Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                logger.Error("The registered version of the TELLERA Controller is not recognized");
				return false;
			}
			else if (serverInfoResponse.status == (int)ServerInfoStatus.NoTopology)
			{
				MessageBox.Show(this, m_haveYouRunSyncManager,
					"Redirector Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                logger.Error(m_haveYouRunSyncManager);
				return false;
			}

			m_backEndServerList = serverInfoResponse.servers;
			m_backEndServerTable = new Hashtable();

			foreach (ExchServer backEndServer in m_backEndServerList)
			{
				// Names are lower-cased to match the lookup in IsServerBackEndDisabled. A
				// duplicate name keeps the first server and skips later ones.
				if (!m_backEndServerTable.ContainsKey(backEndServer.displayName.ToLower()))
				{
					m_backEndServerTable.Add(backEndServer.displayName.ToLower(), backEndServer);
				}
			}

			return true;
		}

		/// <summary>
		/// Fetches the configuration once and caches it, then reloads the customer capabilities on
		/// every call to set the SMTP verb flag and scope key. If multi-org is enabled and no org
		/// is configured yet, it asks for one, saves it, and exits the application if none is
		/// given.
		/// </summary>
		private bool GetVALDERAInformation(RegistrationComponent rc, ValderaComponent valderaComponent, string registrationKey, GenericProgress actionProgress)
		{
			actionProgress.UpdateProgress(m_queryingDalroNex);
			if(m_valderaConfig == null)
			{
				ValderaDataResponse valderaDataResponse;
				// A status other than StatusOk shows a message box and ends the current refresh.
				do
				{
					Cursor.Current = Cursors.WaitCursor;
					try
					{
						 // The wait cursor is restored in finally even if the call throws.
						 valderaDataResponse= valderaComponent.getValderaConfig(registrationKey);
					}
					finally
					{
						Cursor.Current = Cursors.Default;
					}

					if (valderaDataResponse.status != (int)ValderaStatus.StatusOk)
					{
						ShowVALDERAErrorMessage(valderaDataResponse.status);
						return false;
					}
					else
					{
						// Cached for later refreshes and for the install, repair and upgrade
						// calls.
						m_valderaConfig = valderaDataResponse.valderaConfig;
					}
				} while (valderaDataResponse == null);
			}

			rc.LoadCustomerCapabilitiesByRegistrationKey();

			// See if the RM object needs to be installed...
			m_installSmtpVerb = false;
			// The verb flag is reset first, so a refresh after capabilities change clears it. It
			// becomes true only when replication is enabled and the capture type value is 1.
			if (rc.CustomerCapabilities.ReplicationEnabled
				&& rc.CustomerCapabilities.MessageCaptureType == (TELLERA.Datacenter.Services.Registration.CustomerCapabilities.MESSAGE_CAPTURE_TYPE)1)
			{
				m_installSmtpVerb = true;
				m_smtpVerbScopeKey = rc.GetReplicationScopeKey();
			}

			// Check for multi org functionality...
			if (rc.CustomerCapabilities.MultiOrgEnabled
				&& !rc.LocalRegistration.OrgNameConfigured)
			{
				using (OrgSelectForm orgSelect = new OrgSelectForm())
				{
					// Cancelling, or confirming an empty org name, calls Application.Exit and
					// returns false, which ends the current refresh.
					if (orgSelect.ShowDialog() == DialogResult.Cancel)
					{
						Application.Exit();
						return false;
					}

					string orgName = orgSelect.OrgName;
					if (orgName == null || orgName.Length == 0)
					{
						Application.Exit();
						return false;
					}
					
					// Configure the Controller with the selected org setting...
					rc.LocalRegistration.OrgName = orgName;
					rc.LocalRegistration.OrgNameConfigured = true;
					// Saved with OrgNameConfigured set, so later refreshes skip this prompt.
					rc.LocalRegistration.Save();
				}
			}

			return true;
		}

			/// <summary>
			/// Counts servers across all sites whose serial number passes IsE2KServer; a null list
			/// gives 0. For example, two sites holding 2 and 3 matching servers give 5.
			/// </summary>
			private int CountE2KServers(IList siteList)
		{
			if (siteList == null)
			{
				return 0;
			}
			int E2KServerCount = 0;
            
			foreach (Site site in siteList)
			{
				foreach (Server server in site.servers)
				{
					if (IsE2KServer(server.serialNumber))
					{
						E2KServerCount++;
					}
				}
			}

			return E2KServerCount;
		}

		private bool IsE2KServer(string serialNumber)
		{
			if (serialNumber == null)
			{
				return false;
			}
			// Ordinal, case-sensitive substring test: "...version 6..." matches, "Version 6" does
			// not, and a null serial number returns false.
			return (serialNumber.IndexOf("version 6",System.StringComparison.Ordinal) != (-1));
		}

		private void ShowVALDERAErrorMessage(int statusError)
		{
			string statusErrorString = GetVALDERAErrorString(statusError);
			
			// The message box and the log both carry the mapped text, not the numeric status.
			MessageBox.Show(this, statusErrorString
				, "VALDERA",MessageBoxButtons.OK, 
				MessageBoxIcon.Warning);
            logger.Error("TELLERA Controller message:" + statusErrorString);

        }

		/// <summary>
		/// Maps each ValderaStatus value to user text; any value without a case gives "Unknown
		/// status sent.".
		/// </summary>
		private static string GetVALDERAErrorString(int status)
		{
			switch (status)
			{
				case ((int)ValderaStatus.StatusUnknown):
					return "An unknown error occured.";

				case ((int)ValderaStatus.StatusOk):
					return "Status is OK.";

				case ((int)ValderaStatus.StatusBadRegistration):
					return "Incorrect registration information was passed.";

				case ((int)ValderaStatus.StatusBadService):
					return "You do not have the ability for partial activation.";

				case ((int)ValderaStatus.StatusGeneral):
					return "A login or password error has occurred.";
                
				default:
					return "Unknown status sent.";
			}
		}

		/// <summary>
		/// Marks the shared site list in place and returns m_siteList itself. The text of the
		/// selected row decides IsFrom: a server with that name, or any server in a site with that
		/// name, gets false; every other enabled server gets true. For enabled servers, IsChecked
		/// is cleared and then set again when their Action suits the requested action, which also
		/// enables their site. Disabled servers keep their flags.
		/// </summary>
		private IList GetServersForAction(ACTION action)
		{
			string selectedServer = null;
			if (lstv_server.SelectedItems.Count > 0 
				&& lstv_server.SelectedItems[0] != null)
			{
				selectedServer = lstv_server.SelectedItems[0].Text;
			}

			foreach (UISite site in m_siteList)
			{
				//Disable all sites by default also disable the candidates for MsgFrom
				bool isCandidate = !site.Name.Equals(selectedServer);
				// Every site starts disabled on each call, so only sites that gain a checked
				// server for this action end up enabled.
				site.IsEnabled = false;
				
				// Enable only the servers and site of a particular action, ignore the rest
				foreach (UIServer server in site.Servers)
				{
					if (server.IsEnabled)
					{
						// Deselect all, then check for the ones we want
						server.IsChecked = false;
						//Deselect the selected host if any
						if(selectedServer != null && server.Name.Equals(selectedServer))
						{
							//Dont allow the user to set the msgfrom to something other than AD
							server.IsFrom = false;
						}
						else
						{
							//msgfrom candidate - used for setting the sink debug info
							server.IsFrom = isCandidate;
						}
						
						// Install selects Action Install; Repair selects anything but Install;
						// Uninstall selects Remove or Upgrade; Upgrade selects Upgrade alone. Any
						// other ACTION value checks nothing.
						switch(action)
						{
							case ACTION.INSTALL :
								
								// For installation return Install servers
								if(server.Action.Equals(ACTION_INSTALL))
								{
									server.IsChecked = true;

									// We need to enable the parent site knode???
									site.IsEnabled = true;
								}
								break;

							case ACTION.REPAIR :
								
								// For repair return Remove, and Upgrade servers
								if(!server.Action.Equals(ACTION_INSTALL))
								{
									server.IsChecked = true;
										
									// We need to enable the parent site knode???
									site.IsEnabled = true;
								}
								break;

							case ACTION.UNINSTALL :
								
								// For uninstall wizard return Remove servers
								if(server.Action.Equals(ACTION_REMOVE) || server.Action.Equals(ACTION_UPGRADE))
								{
									server.IsChecked = true;

									// We need to enable the parent site knode???
									site.IsEnabled = true;
								}
								break;

							case ACTION.UPGRADE :
								
								// For upgrade wizard return Upgrade servers
								if(server.Action.Equals(ACTION_UPGRADE))
								{
									server.IsChecked = true;

									// We need to enable the parent site knode???
									site.IsEnabled = true;
								}
								break;
						}
					}
				}
			}
			return m_siteList;
		}

		/// <summary>
		/// Refuses to start without a site list, then opens the install wizard with InstallServers
		/// as its callback and the list marked for ACTION.INSTALL.
		/// </summary>
		private void btn_install_Click()
		{
			if(m_siteList == null)
			{
				MessageBox.Show("Redirector Manager was not able to find the topology. Unable to continue with the Install.",
					"Redirector Manager",
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error);
                logger.Error("Redirector Manager was not able to find the topology. Unable to continue with the Install.");
				
				return;
			}
			
			// Don't use the form based action progress since we cant reshow the wizard
			// If the wizard shows first this is not a problem
			using(MainWizardForm installWizard = new MainWizardForm(ACTION.INSTALL, new ActionCallback(InstallServers)))
			{
				installWizard.ServerList = GetServersForAction(ACTION.INSTALL);
				if(installWizard.ServerList.Count == 0)
				{
					MessageBox.Show(this, "There are no servers that can have the Redirector Sink installed on them.");
                    logger.Info("There are no servers that can have the Redirector Sink installed on them.");
				}
				else
				{
					installWizard.ShowDialog(this);
				}
			}
		}

		/// <summary>
		/// Runs inside the wizard's progress; Tag holds the wizard, which supplies the chosen
		/// servers and the restart choice. Maximum is the selected count plus the last
		/// m_E2KServerCount, for example 2 + 5 = 7. The refresh at the end sets its own Maximum
		/// once it has recounted.
		/// </summary>
		private void InstallServers(GenericProgress actionProgress)
		{
			MainWizardForm wizardForm = (MainWizardForm)actionProgress.Tag;
			IList serverList = wizardForm.ActiveServerList;
			actionProgress.Step = 1;
			actionProgress.Minimum = 0;
			actionProgress.Maximum = serverList.Count + m_E2KServerCount;
			
			foreach (UIServer server in serverList)
			{
				// The install folder is built under Program Files (x86) from the branded company
				// and product names plus "Sink".
				SinkSetup.InstallRedirector(
					m_valderaConfig,
					server.Name,
					server.InternalName,
					server.NetworkAddress,
					Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
					$@"{Brander.GetBrandCompanyName()}\{Brander.GetBrandProductName()}\Sink"),
					wizardForm.RestartServices,
					m_installSmtpVerb,
					m_smtpVerbScopeKey,
					actionProgress);
				actionProgress.PerformStep();
			}

			actionProgress.UpdateProgress("Finished Installing Redirector Sinks");
			actionProgress.UpdateSubProgress("");

			// Keeps the finished message visible for a second before the refresh replaces it.
			Thread.Sleep(1000);
			
			actionProgress.UpdateProgress("Starting Server Refresh...");
			// Reuses the same progress object, so the list view is rebuilt with statuses that show
			// the install results.
			SetServerListInformation(actionProgress);
		}

		/// <summary>
		/// Same guard and wizard pattern as install, using the servers marked for ACTION.UNINSTALL,
		/// whose Action is Remove or Upgrade.
		/// </summary>
		private void btn_uninstall_Click()
		{
			// If the topology wasn't found return an error
			if(m_siteList == null)
			{
				MessageBox.Show("Redirector Manager was not able to find the topology. Unable to continue with the Uninstall.",
					"Redirector Manager",
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error);
                logger.Error("Redirector Manager was not able to find the topology. Unable to continue with the Uninstall.");
                return;
			}
			
			// Don't use the form based action progress since we cant reshow the wizard
			// If the wizard shows first this is not a problem
			using(MainWizardForm uninstallWizard = new MainWizardForm(ACTION.UNINSTALL, new ActionCallback(UnInstallServers)))
			{
				uninstallWizard.ServerList = GetServersForAction(ACTION.UNINSTALL);
				if(uninstallWizard.ServerList.Count == 0)
				{
					MessageBox.Show("There are no servers that can have the Redirector Sink uninstalled.");
                    logger.Info("There are no servers that can have the Redirector Sink uninstalled.");
                }
				else
				{
					uninstallWizard.ShowDialog(this);
				}
			}
		}

		private void UnInstallServers(GenericProgress actionProgress)
		{
			MainWizardForm wizardForm = (MainWizardForm)actionProgress.Tag;
			IList serverList = wizardForm.ActiveServerList;
			actionProgress.Step = 1;
			actionProgress.Minimum = 0;
			actionProgress.Maximum = serverList.Count + m_E2KServerCount;
			
			foreach (UIServer server in serverList)
			{
				if (new Version(server.InstalledVersion) < new Version(6, 4, 0, 0))
				{
					// Handle the non-msi uninstall...
					SinkSetup.UninstallSink(server.NetworkAddress, server.Name, server.SinkInstallDirectory, server.InstalledVersion, m_installSmtpVerb, actionProgress);
				}
				else
				{
					// Handle the msi uninstall...
					SinkSetup.MsiUninstall(server.Name, server.NetworkAddress, actionProgress, wizardForm.RestartServices);
				}
				actionProgress.PerformStep();
			}

			actionProgress.UpdateProgress("Finished");
			actionProgress.UpdateSubProgress("");
			Thread.Sleep(1000);
			
			actionProgress.UpdateProgress("Starting Server Refresh...");
			Thread.Sleep(1000);
			SetServerListInformation(actionProgress);
		}

		/// <summary>
		/// Same guard and wizard pattern, using ACTION.REPAIR, which selects every enabled server
		/// whose Action is not Install.
		/// </summary>
		private void btn_repair_Click()
		{
			// If the topology wasn't found return an error
			if(m_siteList == null)
			{
				MessageBox.Show("Redirector Manager was not able to find the topology. Unable to continue with the Repair.",
					"Redirector Manager",
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error);
                logger.Error("Redirector Manager was not able to find the topology. Unable to continue with the Repair.");
                return;
			}
			
			// Don't use the form based action progress since we cant reshow the wizard
			// If the wizard shows first this is not a problem
			using(MainWizardForm repairWizard = new MainWizardForm(ACTION.REPAIR, new ActionCallback(RepairServers)))
			{
				repairWizard.ServerList = GetServersForAction(ACTION.REPAIR);
				if(repairWizard.ServerList.Count == 0)
				{
					MessageBox.Show(this, "There are no servers that can have the Redirector Sink repaired on them.");
				}
				else
				{
					repairWizard.ShowDialog(this);
				}
			}
		}

		private void RepairServers(GenericProgress actionProgress)
		{
			MainWizardForm wizardForm = (MainWizardForm)actionProgress.Tag;
			IList serverList = wizardForm.ActiveServerList;
			actionProgress.Step = 1;
			actionProgress.Minimum = 0;
			actionProgress.Maximum = serverList.Count + m_E2KServerCount;

			foreach (UIServer server in serverList)
			{
				if (new Version(server.InstalledVersion) < new Version(6, 4, 0, 0))
				{
					// Handle the non-msi repair...
					SinkSetup.RepairSink(
						m_valderaConfig,
						server.Name,
						server.InternalName, 
						server.NetworkAddress,
						server.SinkInstallDirectory,
						m_installSmtpVerb,
						m_smtpVerbScopeKey,
						actionProgress);
					
				}
				else
				{
					actionProgress.UpdateProgress("Initiating remote repair operation");
					SinkSetup.MsiRepair(server.Name, server.NetworkAddress, actionProgress);
				}
				actionProgress.PerformStep();
			}
			
			actionProgress.UpdateProgress("Finished");
			actionProgress.UpdateSubProgress("");
			Thread.Sleep(1000);
			
			actionProgress.UpdateProgress("Starting Server Refresh");
			Thread.Sleep(1000);
			this.SetServerListInformation(actionProgress);
		}

		/// <summary>
		/// Same guard and wizard pattern, using ACTION.UPGRADE, which selects only servers whose
		/// Action is Upgrade.
		/// </summary>
		private void btn_upgrade_Click()
		{
			if(m_siteList == null)
			{
				MessageBox.Show("Redirector Manager was not able to find the topology. Unable to continue with the Upgrade.",
					"Redirector Manager",
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error);
                logger.Error("Redirector Manager was not able to find the topology. Unable to continue with the Ungrade.");

				return;
			}
			
			// Don't use the form based action progress since we cant reshow the wizard
			// If the wizard shows first this is not a problem
			using (MainWizardForm upgradeWizard = new MainWizardForm(ACTION.UPGRADE, new ActionCallback(UpgradeServers)))
			{
				upgradeWizard.ServerList = GetServersForAction(ACTION.UPGRADE);
				if (upgradeWizard.ServerList.Count == 0)
				{
					MessageBox.Show(this, "There are no servers that can have the Redirector Sink upgraded.");
                    logger.Info("There are no servers that can have the Redirector Sink upgraded.");
                }
				else
				{
					upgradeWizard.ShowDialog(this);
				}
			}
		}

		private void UpgradeServers(GenericProgress actionProgress)
		{
			MainWizardForm wizardForm = (MainWizardForm)actionProgress.Tag;
			IList serverList = wizardForm.ActiveServerList;
			actionProgress.Step = 1;
			actionProgress.Minimum = 0;
			actionProgress.Maximum = serverList.Count + m_E2KServerCount;

			foreach (UIServer server in serverList)
			{
				// Each upgrade passes the cached configuration and the current SMTP verb settings,
				// so a server flagged for the missing verb is reinstalled with it.
				SinkSetup.UpgradeSink(
				m_valderaConfig,
				server.Name,
				server.InternalName,
				server.NetworkAddress,
				server.SinkInstallDirectory,
				m_installSmtpVerb,
				m_smtpVerbScopeKey,
				actionProgress);
				actionProgress.PerformStep();
			}

			actionProgress.UpdateProgress("Finished");
			actionProgress.UpdateSubProgress("");
			Thread.Sleep(1000);
			
			actionProgress.UpdateProgress("Starting Server Refresh...");
			Thread.Sleep(1000);
			SetServerListInformation(actionProgress);
		}

		private void tbtn_sinkDebugging_Click()
		{
			using(MainWizardForm wizardForm = new MainWizardForm(ACTION.SINK_DEBUGGING, new ActionCallback(SinkDebuggingServers)))
			{
				// Reuses the uninstall selection, so only servers with Action Remove or Upgrade
				// are offered for the logging toggle.
				wizardForm.ServerList = GetServersForAction(ACTION.UNINSTALL);
				if(wizardForm.ServerList.Count == 0)
				{
					MessageBox.Show(this, "There are no servers that can have the Redirector Sink upgraded.");
                    logger.Info("There are no servers that can have the Redirector Sink upgraded.");
                }
				else
				{
					wizardForm.ShowDialog(this);
				}
			}
		}

		private void SinkDebuggingServers(GenericProgress actionProgress)
		{
			MainWizardForm wizardForm = (MainWizardForm)actionProgress.Tag;
			IList serverList = wizardForm.ActiveServerList;
			actionProgress.Step = 1;
			actionProgress.Minimum = 0;
			actionProgress.Maximum = serverList.Count + m_E2KServerCount;
			
			foreach (UIServer server in serverList)
			{
				// Toggles per server: a recorded log file longer than three characters turns
				// logging off, and anything else turns it on. SinkDebugFile is only filled when
				// advanced mode was on during the last refresh.
				if (server.SinkDebugFile != null && server.SinkDebugFile.Length > 3)
				{
					SinkSetup.UnsetSinkDebugging(server.Name, server.NetworkAddress, actionProgress);
				}
				else
				{
					SinkSetup.SetSinkDebugging(server.Name, server.NetworkAddress, actionProgress);
				}
				actionProgress.PerformStep();
			}

			actionProgress.UpdateProgress("Finished");
			actionProgress.UpdateSubProgress("");
			Thread.Sleep(1000);
			
			actionProgress.UpdateProgress("Starting Server Refresh");
			Thread.Sleep(1000);
			
			SetServerListInformation(actionProgress);
		}

		/// <summary>
		/// Reloads both option flags after the dialog closes, updates the Logging button and
		/// refreshes, so the logging prefixes appear or vanish at once.
		/// </summary>
		private void tbtn_options_Click()
		{
			using (ApplicationOptions appOptionsDlg = new ApplicationOptions())
			{
				appOptionsDlg.ShowDialog(this);
				m_ShowResults = ApplicationOptions.GetResultsFromRegistry();
				m_showAdvanced = appOptionsDlg.ShowAdvanced;
				ShowAdvanced();
				btn_serverList_Click();
			}
		}

		private void tbtn_Help_Click()
		{
			// Looks for the help page beside the executable and opens it through the shell's
			// default handler.
			string exeDir = Path.GetDirectoryName(Application.ExecutablePath);
			if (exeDir == null)
			{
				return;
			}
			string helpFile = Path.Combine(exeDir, "RedirectorManagerHelp.htm");
			if (File.Exists(helpFile))
			{
				Process.Start(helpFile); 
			}
			else
			{
				MessageBox.Show(this, "Help not available", "Help");
                logger.Error("Help not available");
            }
		}
		#endregion

		#region private void tbar_Main_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		private void tbar_Main_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Dispatches on the button's position in tbar_Main.Buttons, which follows the AddRange
			// order in InitializeComponent: adding or reordering buttons means renumbering these
			// cases.
			switch(tbar_Main.Buttons.IndexOf(e.Button))
			{
				case 0:
					this.btn_serverList_Click();	
					break;
				case 1:
					this.btn_install_Click();	
					break;
				case 2:
					this.btn_repair_Click();	
					break;
				case 3:
					this.btn_upgrade_Click();	
					break;
				case 4:
					this.btn_uninstall_Click();	
					break;
				case 5:
					this.tbtn_options_Click();
					break;
				case 6:
					this.tbtn_sinkDebugging_Click();
					break;
				case 7:
					this.tbtn_Help_Click();
					break;
            }
		}
		#endregion

		#region public static void SaveToFile(IList stringList)
		/// <summary>
		/// Writes each entry of the list as one line to a file the user picks. FilterIndex is
		/// one-based, so 2 preselects "All files".
		/// </summary>
		public static void SaveToFile(IList stringList)
		{
			SaveFileDialog sf = new SaveFileDialog();
			sf.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
			sf.FilterIndex = 2;
			sf.RestoreDirectory = true;
			sf.OverwritePrompt = true;
			sf.Title = "Save Log File";

			if ( sf.ShowDialog () == DialogResult.OK )
			{
				StreamWriter sw = null;
				
				try
				{
					// Errors from opening or writing are shown and logged rather than thrown, and
					// the writer is closed in finally whenever it was created.
					sw = new StreamWriter(sf.OpenFile());
					foreach (string logEntry in stringList)
					{
						sw.WriteLine(logEntry);
					}
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message);
                    logger.Error(e.Message);
                }
				finally
				{
					if (sw != null)
					{
						sw.Close();
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Matches the selected row's text against site names first, then server names, site by
		/// site. The first match decides whether a routing-group message or the server's detail
		/// summary is shown.
		/// </summary>
		private void lstv_server_DoubleClick(object sender, EventArgs e)
		{
			if(lstv_server.SelectedItems.Count == 0 ||
				lstv_server.SelectedItems[0] == null)
				return;

			string selectedObject = lstv_server.SelectedItems[0].Text;
			foreach (UISite site in m_siteList)
			{
				if (site.Name.Equals(selectedObject))
				{
					MessageBox.Show(this, "Routing Group " + selectedObject, "Routing Group " + selectedObject);
					return;
				}
				foreach (UIServer server in site.Servers)
				{
					if(server.Name.Equals(selectedObject))
					{
						StringBuilder buf = new StringBuilder();
						buf.Append("Server Name\t: ").Append(server.Name).Append("\r\n");
						buf.Append("Routing Group\t: ").Append(site.Name).Append("\r\n");
						buf.Append("Network Address\t: ").Append(server.NetworkAddress).Append("\r\n");
						buf.Append("Server Version\t: ").Append(server.ServerVersion).Append("\r\n");
						buf.Append("Sink Version\t: ").Append(server.SinkVersion).Append("\r\n");
						buf.Append("Status\t\t: ").Append(server.Status).Append("\r\n");

						MessageBox.Show(this, buf.ToString(), "Server " + selectedObject);
						return;
					}
				}
			}
		}
	}
}
