/*
 * Lets the user pick a log level, log file path and maximum size in MB for seven services, and
 * writes these into each service's config file. The constructor builds one LogInfo per service
 * key. Each LogInfo reads its config path from a registry value under HKLM and fills its controls
 * from that config's XML. On OK, each service's config is deleted and regenerated from a template
 * file by replacing the @LEVEL@, @FILE@ and @SIZE@ tokens with the chosen values. Cancel closes
 * the form without writing anything.
 */
#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TELLERA.Components.Utils;
using Microsoft.Win32;

#endregion

namespace LoggingManager
{
	/// <summary>
	/// Shows one group box per service, and hands each group's controls to a LogInfo in the
	/// constructor.
	/// </summary>
	public class LoggingManager : Form
	{
        /// <summary>
        /// Designer-created controls: each service has a group box, four radio buttons, a file text
        /// box and a size control, with labels beside them.
        /// </summary>
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton sm_Info;
        private System.Windows.Forms.RadioButton sm_Debug;
        private System.Windows.Forms.RadioButton sm_Warn;
        private System.Windows.Forms.RadioButton sm_None;
        private System.Windows.Forms.RadioButton rm_Warn;
        private System.Windows.Forms.RadioButton rm_Debug;
        private System.Windows.Forms.RadioButton rm_Info;
        private System.Windows.Forms.RadioButton rm_None;
        private System.Windows.Forms.RadioButton valdera_Warn;
        private System.Windows.Forms.RadioButton valdera_Debug;
        private System.Windows.Forms.RadioButton valdera_Info;
        private System.Windows.Forms.RadioButton valdera_None;
        private System.Windows.Forms.Label Transfer;
        private System.Windows.Forms.RadioButton trans_None;
        private System.Windows.Forms.RadioButton trans_Info;
        private System.Windows.Forms.RadioButton trans_Debug;
        private System.Windows.Forms.RadioButton trans_Warn;
        private System.Windows.Forms.RadioButton vb_Debug;
        private System.Windows.Forms.RadioButton vb_Warn;
        private System.Windows.Forms.RadioButton vb_None;
        private System.Windows.Forms.RadioButton vb_Info;
        private System.Windows.Forms.Label VaultBox;
        private System.Windows.Forms.GroupBox m_groupBoxVALDERA;
        private System.Windows.Forms.GroupBox m_groupBoxRM;
        private System.Windows.Forms.GroupBox m_groupBoxSM;
        private System.Windows.Forms.GroupBox m_groupBoxTans;
        private System.Windows.Forms.GroupBox m_groupBoxVB;
        private System.Windows.Forms.TextBox m_textBoxSMFileName;
        private System.Windows.Forms.TextBox m_textBoxRMFileName;
        private System.Windows.Forms.TextBox m_textBoxVALDERAFileName;
        private System.Windows.Forms.TextBox m_textBoxVBFileName;
        private System.Windows.Forms.TextBox m_textBoxTransFileName;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.NumericUpDown m_numericUpDownTrans;
        private System.Windows.Forms.NumericUpDown m_numericUpDownVALDERA;
        private System.Windows.Forms.NumericUpDown m_numericUpDownRM;
        private System.Windows.Forms.NumericUpDown m_numericUpDownSM;
        private System.Windows.Forms.NumericUpDown m_numericUpDownVB;

        /// <summary>
        /// The auth and harvest groups use the same set of controls as the five groups above.
        /// </summary>
        private System.Windows.Forms.GroupBox m_groupBoxAuth;
        private System.Windows.Forms.Label Auth;
        private System.Windows.Forms.TextBox m_textBoxAuthFileName;
        private System.Windows.Forms.Label AuthFileLabel;
        private System.Windows.Forms.Label AuthSizeLabel;
        private System.Windows.Forms.NumericUpDown m_numericUpDownAuth;
        private System.Windows.Forms.RadioButton auth_None;
        private System.Windows.Forms.RadioButton auth_Info;
        private System.Windows.Forms.RadioButton auth_Debug;
        private System.Windows.Forms.RadioButton auth_Warn;
        
        private System.Windows.Forms.GroupBox m_groupBoxHarvest;
        private System.Windows.Forms.Label Harvest;
        private System.Windows.Forms.RadioButton harvest_None;
        private System.Windows.Forms.RadioButton harvest_Info;
        private System.Windows.Forms.RadioButton harvest_Debug;
        private System.Windows.Forms.RadioButton harvest_Warn;
        private System.Windows.Forms.TextBox m_textBoxHarvestFileName;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label16;
		private System.Windows.Forms.NumericUpDown m_numericUpDownHarvest;
        
        
		private System.ComponentModel.Container components = null;

		[STAThread]
		static void Main() 
		{
			// Visual styles and text rendering must be set before any window is created, which is
			// why they come before Run.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new LoggingManager());
		}

		/// <summary>
		/// Maps each short key to its LogInfo; it is filled once in the constructor and read by
		/// OK_Click.
		/// </summary>
		private Hashtable m_loggingMap = new Hashtable();

		/// <summary>
		/// The order in which OK_Click rewrites the configs; each entry has to match a key added in
		/// the constructor.
		/// </summary>
		private readonly string[] m_logs = 
		{
            "sm", 
            "rm", 
            "valdera", 
            "vb", 
            "trans",
            "auth",
		    "harvest"
		};

		public LoggingManager()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// InitializeComponent must have run, because each LogInfo sets its controls at once.
			// Each button array is ordered None, Info, Warn, Debug to match Levels. If a config
			// cannot be parsed, the exception leaves the constructor and the form never opens.
			m_loggingMap["sm"] = new LogInfo("SyncManagerService", "sm", m_groupBoxSM, new[] { sm_None, sm_Info, sm_Warn, sm_Debug }, m_textBoxSMFileName, m_numericUpDownSM);
			m_loggingMap["rm"] = new LogInfo("RecoveryManager", "rm", m_groupBoxRM, new[] { rm_None, rm_Info, rm_Warn, rm_Debug }, m_textBoxRMFileName, m_numericUpDownRM);
			m_loggingMap["valdera"] = new LogInfo("VALDERAService", "valdera", m_groupBoxVALDERA, new[] { valdera_None, valdera_Info, valdera_Warn, valdera_Debug }, m_textBoxVALDERAFileName, m_numericUpDownVALDERA);
			m_loggingMap["vb"] = new LogInfo("TELLERAStoreDriver", "vb", m_groupBoxVB, new[] { vb_None, vb_Info, vb_Warn, vb_Debug }, m_textBoxVBFileName, m_numericUpDownVB);
			m_loggingMap["trans"] = new LogInfo("SRTransferService", "trans", m_groupBoxTans, new[] { trans_None, trans_Info, trans_Warn, trans_Debug }, m_textBoxTransFileName, m_numericUpDownTrans);
            m_loggingMap["auth"] = new LogInfo("AuthenticationManager", "auth", m_groupBoxAuth, new[] { auth_None, auth_Info, auth_Warn, auth_Debug }, m_textBoxAuthFileName, m_numericUpDownAuth);
            m_loggingMap["harvest"] = new LogInfo("HarvesterTaskHost", "harvest", m_groupBoxHarvest, new[] { harvest_None, harvest_Info, harvest_Warn, harvest_Debug }, m_textBoxHarvestFileName, m_numericUpDownHarvest);
		}


		/// <summary>
		/// Managed components are released only when disposing is true; the base call always runs.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// Rewrites every service's config from the current control values, then closes the form.
		/// </summary>
		private void OK_Click(object sender, System.EventArgs e)
		{
			// Each entry must be a key of m_loggingMap, otherwise the cast yields null and the
			// call throws.
			foreach (string file in m_logs)
			{
				// CleanFile must run before SetLoggingValues. SetLoggingValues switches m_fileName
				// to the template path, so the reverse order would delete the template. If the
				// template cannot be read, the config stays deleted and the exception leaves the
				// remaining services unprocessed.
				LogInfo logInfo = (LogInfo) m_loggingMap[file];
				logInfo.CleanFile();
				logInfo.SetLoggingValues();
			}
			// Disposing the main form closes it and ends Application.Run.
			Dispose();
		}

		/// <summary>
		/// Closes without writing, so any changes made in the controls are discarded.
		/// </summary>
		private void Cancel_Click(object sender, System.EventArgs e)
		{
			Dispose();    
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoggingManager));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.sm_Info = new System.Windows.Forms.RadioButton();
            this.sm_Debug = new System.Windows.Forms.RadioButton();
            this.sm_Warn = new System.Windows.Forms.RadioButton();
            this.rm_Warn = new System.Windows.Forms.RadioButton();
            this.rm_Debug = new System.Windows.Forms.RadioButton();
            this.rm_Info = new System.Windows.Forms.RadioButton();
            this.valdera_Warn = new System.Windows.Forms.RadioButton();
            this.valdera_Debug = new System.Windows.Forms.RadioButton();
            this.valdera_Info = new System.Windows.Forms.RadioButton();
            this.valdera_None = new System.Windows.Forms.RadioButton();
            this.rm_None = new System.Windows.Forms.RadioButton();
            this.sm_None = new System.Windows.Forms.RadioButton();
            this.m_groupBoxVALDERA = new System.Windows.Forms.GroupBox();
            this.m_textBoxVALDERAFileName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.m_numericUpDownVALDERA = new System.Windows.Forms.NumericUpDown();
            this.m_groupBoxRM = new System.Windows.Forms.GroupBox();
            this.m_textBoxRMFileName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.m_numericUpDownRM = new System.Windows.Forms.NumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.m_groupBoxSM = new System.Windows.Forms.GroupBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.m_numericUpDownSM = new System.Windows.Forms.NumericUpDown();
            this.m_textBoxSMFileName = new System.Windows.Forms.TextBox();
            this.m_groupBoxTans = new System.Windows.Forms.GroupBox();
            this.Transfer = new System.Windows.Forms.Label();
            this.trans_None = new System.Windows.Forms.RadioButton();
            this.trans_Info = new System.Windows.Forms.RadioButton();
            this.trans_Debug = new System.Windows.Forms.RadioButton();
            this.trans_Warn = new System.Windows.Forms.RadioButton();
            this.m_textBoxTransFileName = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.m_numericUpDownTrans = new System.Windows.Forms.NumericUpDown();
            this.m_groupBoxVB = new System.Windows.Forms.GroupBox();
            this.vb_Info = new System.Windows.Forms.RadioButton();
            this.vb_Debug = new System.Windows.Forms.RadioButton();
            this.vb_Warn = new System.Windows.Forms.RadioButton();
            this.vb_None = new System.Windows.Forms.RadioButton();
            this.VaultBox = new System.Windows.Forms.Label();
            this.m_textBoxVBFileName = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.m_numericUpDownVB = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.Cancel = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.m_groupBoxAuth = new System.Windows.Forms.GroupBox();
            this.Auth = new System.Windows.Forms.Label();
            this.auth_None = new System.Windows.Forms.RadioButton();
            this.auth_Info = new System.Windows.Forms.RadioButton();
            this.auth_Debug = new System.Windows.Forms.RadioButton();
            this.auth_Warn = new System.Windows.Forms.RadioButton();
            this.m_textBoxAuthFileName = new System.Windows.Forms.TextBox();
            this.AuthFileLabel = new System.Windows.Forms.Label();
            this.AuthSizeLabel = new System.Windows.Forms.Label();
            this.m_numericUpDownAuth = new System.Windows.Forms.NumericUpDown();
            this.m_groupBoxHarvest = new System.Windows.Forms.GroupBox();
            this.Harvest = new System.Windows.Forms.Label();
            this.harvest_None = new System.Windows.Forms.RadioButton();
            this.harvest_Info = new System.Windows.Forms.RadioButton();
            this.harvest_Debug = new System.Windows.Forms.RadioButton();
            this.harvest_Warn = new System.Windows.Forms.RadioButton();
            this.m_textBoxHarvestFileName = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.m_numericUpDownHarvest = new System.Windows.Forms.NumericUpDown();
            this.m_groupBoxVALDERA.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownVALDERA)).BeginInit();
            this.m_groupBoxRM.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownRM)).BeginInit();
            this.m_groupBoxSM.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownSM)).BeginInit();
            this.m_groupBoxTans.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownTrans)).BeginInit();
            this.m_groupBoxVB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownVB)).BeginInit();
            this.m_groupBoxAuth.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownAuth)).BeginInit();
            this.m_groupBoxHarvest.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownHarvest)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "SyncManager";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 23);
            this.label2.TabIndex = 1;
            this.label2.Text = "RecoveryManager";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 24);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 23);
            this.label3.TabIndex = 2;
            this.label3.Text = "VALDERA";
            // 
            // sm_Info
            // 
            this.sm_Info.Location = new System.Drawing.Point(120, 24);
            this.sm_Info.Name = "sm_Info";
            this.sm_Info.Size = new System.Drawing.Size(50, 24);
            this.sm_Info.TabIndex = 3;
            this.sm_Info.Text = "Info";
            // 
            // sm_Debug
            // 
            this.sm_Debug.Location = new System.Drawing.Point(176, 24);
            this.sm_Debug.Name = "sm_Debug";
            this.sm_Debug.Size = new System.Drawing.Size(56, 24);
            this.sm_Debug.TabIndex = 4;
            this.sm_Debug.Text = "Debug";
            // 
            // sm_Warn
            // 
            this.sm_Warn.Location = new System.Drawing.Point(240, 24);
            this.sm_Warn.Name = "sm_Warn";
            this.sm_Warn.Size = new System.Drawing.Size(56, 24);
            this.sm_Warn.TabIndex = 5;
            this.sm_Warn.Text = "Warn";
            // 
            // rm_Warn
            // 
            this.rm_Warn.Location = new System.Drawing.Point(240, 24);
            this.rm_Warn.Name = "rm_Warn";
            this.rm_Warn.Size = new System.Drawing.Size(56, 24);
            this.rm_Warn.TabIndex = 8;
            this.rm_Warn.Text = "Warn";
            // 
            // rm_Debug
            // 
            this.rm_Debug.Location = new System.Drawing.Point(176, 24);
            this.rm_Debug.Name = "rm_Debug";
            this.rm_Debug.Size = new System.Drawing.Size(56, 24);
            this.rm_Debug.TabIndex = 7;
            this.rm_Debug.Text = "Debug";
            // 
            // rm_Info
            // 
            this.rm_Info.Location = new System.Drawing.Point(120, 24);
            this.rm_Info.Name = "rm_Info";
            this.rm_Info.Size = new System.Drawing.Size(56, 24);
            this.rm_Info.TabIndex = 6;
            this.rm_Info.Text = "Info";
            // 
            // valdera_Warn
            // 
            this.valdera_Warn.Location = new System.Drawing.Point(240, 24);
            this.valdera_Warn.Name = "valdera_Warn";
            this.valdera_Warn.Size = new System.Drawing.Size(56, 24);
            this.valdera_Warn.TabIndex = 11;
            this.valdera_Warn.Text = "Warn";
            // 
            // valdera_Debug
            // 
            this.valdera_Debug.Location = new System.Drawing.Point(176, 24);
            this.valdera_Debug.Name = "valdera_Debug";
            this.valdera_Debug.Size = new System.Drawing.Size(56, 24);
            this.valdera_Debug.TabIndex = 10;
            this.valdera_Debug.Text = "Debug";
            // 
            // valdera_Info
            // 
            this.valdera_Info.Location = new System.Drawing.Point(120, 24);
            this.valdera_Info.Name = "valdera_Info";
            this.valdera_Info.Size = new System.Drawing.Size(56, 24);
            this.valdera_Info.TabIndex = 9;
            this.valdera_Info.Text = "Info";
            // 
            // valdera_None
            // 
            this.valdera_None.Location = new System.Drawing.Point(304, 24);
            this.valdera_None.Name = "valdera_None";
            this.valdera_None.Size = new System.Drawing.Size(56, 24);
            this.valdera_None.TabIndex = 14;
            this.valdera_None.Text = "None";
            // 
            // rm_None
            // 
            this.rm_None.Location = new System.Drawing.Point(304, 24);
            this.rm_None.Name = "rm_None";
            this.rm_None.Size = new System.Drawing.Size(56, 24);
            this.rm_None.TabIndex = 13;
            this.rm_None.Text = "None";
            // 
            // sm_None
            // 
            this.sm_None.Location = new System.Drawing.Point(304, 24);
            this.sm_None.Name = "sm_None";
            this.sm_None.Size = new System.Drawing.Size(56, 24);
            this.sm_None.TabIndex = 12;
            this.sm_None.Text = "None";
            // 
            // m_groupBoxVALDERA
            // 
            this.m_groupBoxVALDERA.Controls.Add(this.label3);
            this.m_groupBoxVALDERA.Controls.Add(this.valdera_None);
            this.m_groupBoxVALDERA.Controls.Add(this.valdera_Info);
            this.m_groupBoxVALDERA.Controls.Add(this.valdera_Debug);
            this.m_groupBoxVALDERA.Controls.Add(this.valdera_Warn);
            this.m_groupBoxVALDERA.Controls.Add(this.m_textBoxVALDERAFileName);
            this.m_groupBoxVALDERA.Controls.Add(this.label5);
            this.m_groupBoxVALDERA.Controls.Add(this.label11);
            this.m_groupBoxVALDERA.Controls.Add(this.m_numericUpDownVALDERA);
            this.m_groupBoxVALDERA.Location = new System.Drawing.Point(8, 136);
            this.m_groupBoxVALDERA.Name = "m_groupBoxVALDERA";
            this.m_groupBoxVALDERA.Size = new System.Drawing.Size(720, 56);
            this.m_groupBoxVALDERA.TabIndex = 15;
            this.m_groupBoxVALDERA.TabStop = false;
            // 
            // m_textBoxVALDERAFileName
            // 
            this.m_textBoxVALDERAFileName.Location = new System.Drawing.Point(408, 24);
            this.m_textBoxVALDERAFileName.Name = "m_textBoxVALDERAFileName";
            this.m_textBoxVALDERAFileName.Size = new System.Drawing.Size(192, 20);
            this.m_textBoxVALDERAFileName.TabIndex = 17;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(376, 24);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(32, 23);
            this.label5.TabIndex = 20;
            this.label5.Text = "File";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(616, 24);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(56, 23);
            this.label11.TabIndex = 22;
            this.label11.Text = "Size MB";
            // 
            // m_numericUpDownVALDERA
            // 
            this.m_numericUpDownVALDERA.Location = new System.Drawing.Point(672, 24);
            this.m_numericUpDownVALDERA.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_numericUpDownVALDERA.Name = "m_numericUpDownVALDERA";
            this.m_numericUpDownVALDERA.Size = new System.Drawing.Size(40, 20);
            this.m_numericUpDownVALDERA.TabIndex = 21;
            this.m_numericUpDownVALDERA.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // m_groupBoxRM
            // 
            this.m_groupBoxRM.Controls.Add(this.rm_Info);
            this.m_groupBoxRM.Controls.Add(this.rm_Debug);
            this.m_groupBoxRM.Controls.Add(this.rm_Warn);
            this.m_groupBoxRM.Controls.Add(this.rm_None);
            this.m_groupBoxRM.Controls.Add(this.label2);
            this.m_groupBoxRM.Controls.Add(this.m_textBoxRMFileName);
            this.m_groupBoxRM.Controls.Add(this.label4);
            this.m_groupBoxRM.Controls.Add(this.m_numericUpDownRM);
            this.m_groupBoxRM.Controls.Add(this.label10);
            this.m_groupBoxRM.Location = new System.Drawing.Point(8, 72);
            this.m_groupBoxRM.Name = "m_groupBoxRM";
            this.m_groupBoxRM.Size = new System.Drawing.Size(720, 56);
            this.m_groupBoxRM.TabIndex = 16;
            this.m_groupBoxRM.TabStop = false;
            // 
            // m_textBoxRMFileName
            // 
            this.m_textBoxRMFileName.Location = new System.Drawing.Point(408, 24);
            this.m_textBoxRMFileName.Name = "m_textBoxRMFileName";
            this.m_textBoxRMFileName.Size = new System.Drawing.Size(192, 20);
            this.m_textBoxRMFileName.TabIndex = 15;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(376, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(32, 23);
            this.label4.TabIndex = 19;
            this.label4.Text = "File";
            // 
            // m_numericUpDownRM
            // 
            this.m_numericUpDownRM.Location = new System.Drawing.Point(672, 24);
            this.m_numericUpDownRM.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_numericUpDownRM.Name = "m_numericUpDownRM";
            this.m_numericUpDownRM.Size = new System.Drawing.Size(40, 20);
            this.m_numericUpDownRM.TabIndex = 19;
            this.m_numericUpDownRM.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(616, 24);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(56, 23);
            this.label10.TabIndex = 20;
            this.label10.Text = "Size MB";
            // 
            // m_groupBoxSM
            // 
            this.m_groupBoxSM.Controls.Add(this.label9);
            this.m_groupBoxSM.Controls.Add(this.label8);
            this.m_groupBoxSM.Controls.Add(this.m_numericUpDownSM);
            this.m_groupBoxSM.Controls.Add(this.m_textBoxSMFileName);
            this.m_groupBoxSM.Controls.Add(this.label1);
            this.m_groupBoxSM.Controls.Add(this.sm_Warn);
            this.m_groupBoxSM.Controls.Add(this.sm_None);
            this.m_groupBoxSM.Controls.Add(this.sm_Info);
            this.m_groupBoxSM.Controls.Add(this.sm_Debug);
            this.m_groupBoxSM.Location = new System.Drawing.Point(8, 8);
            this.m_groupBoxSM.Name = "m_groupBoxSM";
            this.m_groupBoxSM.Size = new System.Drawing.Size(720, 56);
            this.m_groupBoxSM.TabIndex = 17;
            this.m_groupBoxSM.TabStop = false;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(376, 24);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(32, 23);
            this.label9.TabIndex = 18;
            this.label9.Text = "File";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(616, 24);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(56, 23);
            this.label8.TabIndex = 17;
            this.label8.Text = "Size MB";
            // 
            // m_numericUpDownSM
            // 
            this.m_numericUpDownSM.Location = new System.Drawing.Point(672, 24);
            this.m_numericUpDownSM.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_numericUpDownSM.Name = "m_numericUpDownSM";
            this.m_numericUpDownSM.Size = new System.Drawing.Size(40, 20);
            this.m_numericUpDownSM.TabIndex = 16;
            this.m_numericUpDownSM.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // m_textBoxSMFileName
            // 
            this.m_textBoxSMFileName.Location = new System.Drawing.Point(408, 24);
            this.m_textBoxSMFileName.Name = "m_textBoxSMFileName";
            this.m_textBoxSMFileName.Size = new System.Drawing.Size(192, 20);
            this.m_textBoxSMFileName.TabIndex = 13;
            // 
            // m_groupBoxTans
            // 
            this.m_groupBoxTans.Controls.Add(this.Transfer);
            this.m_groupBoxTans.Controls.Add(this.trans_None);
            this.m_groupBoxTans.Controls.Add(this.trans_Info);
            this.m_groupBoxTans.Controls.Add(this.trans_Debug);
            this.m_groupBoxTans.Controls.Add(this.trans_Warn);
            this.m_groupBoxTans.Controls.Add(this.m_textBoxTransFileName);
            this.m_groupBoxTans.Controls.Add(this.label7);
            this.m_groupBoxTans.Controls.Add(this.label13);
            this.m_groupBoxTans.Controls.Add(this.m_numericUpDownTrans);
            this.m_groupBoxTans.Location = new System.Drawing.Point(8, 264);
            this.m_groupBoxTans.Name = "m_groupBoxTans";
            this.m_groupBoxTans.Size = new System.Drawing.Size(720, 56);
            this.m_groupBoxTans.TabIndex = 17;
            this.m_groupBoxTans.TabStop = false;
            // 
            // Transfer
            // 
            this.Transfer.Location = new System.Drawing.Point(8, 24);
            this.Transfer.Name = "Transfer";
            this.Transfer.Size = new System.Drawing.Size(100, 23);
            this.Transfer.TabIndex = 2;
            this.Transfer.Text = "Transfer Service";
            // 
            // trans_None
            // 
            this.trans_None.Location = new System.Drawing.Point(304, 24);
            this.trans_None.Name = "trans_None";
            this.trans_None.Size = new System.Drawing.Size(56, 24);
            this.trans_None.TabIndex = 14;
            this.trans_None.Text = "None";
            // 
            // trans_Info
            // 
            this.trans_Info.Location = new System.Drawing.Point(120, 24);
            this.trans_Info.Name = "trans_Info";
            this.trans_Info.Size = new System.Drawing.Size(56, 24);
            this.trans_Info.TabIndex = 9;
            this.trans_Info.Text = "Info";
            // 
            // trans_Debug
            // 
            this.trans_Debug.Location = new System.Drawing.Point(176, 24);
            this.trans_Debug.Name = "trans_Debug";
            this.trans_Debug.Size = new System.Drawing.Size(56, 24);
            this.trans_Debug.TabIndex = 10;
            this.trans_Debug.Text = "Debug";
            // 
            // trans_Warn
            // 
            this.trans_Warn.Location = new System.Drawing.Point(240, 24);
            this.trans_Warn.Name = "trans_Warn";
            this.trans_Warn.Size = new System.Drawing.Size(56, 24);
            this.trans_Warn.TabIndex = 11;
            this.trans_Warn.Text = "Warn";
            // 
            // m_textBoxTransFileName
            // 
            this.m_textBoxTransFileName.Location = new System.Drawing.Point(408, 24);
            this.m_textBoxTransFileName.Name = "m_textBoxTransFileName";
            this.m_textBoxTransFileName.Size = new System.Drawing.Size(192, 20);
            this.m_textBoxTransFileName.TabIndex = 21;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(376, 24);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(32, 23);
            this.label7.TabIndex = 22;
            this.label7.Text = "File";
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(616, 24);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(56, 23);
            this.label13.TabIndex = 26;
            this.label13.Text = "Size MB";
            // 
            // m_numericUpDownTrans
            // 
            this.m_numericUpDownTrans.Location = new System.Drawing.Point(672, 24);
            this.m_numericUpDownTrans.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_numericUpDownTrans.Name = "m_numericUpDownTrans";
            this.m_numericUpDownTrans.Size = new System.Drawing.Size(40, 20);
            this.m_numericUpDownTrans.TabIndex = 25;
            this.m_numericUpDownTrans.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // m_groupBoxVB
            // 
            this.m_groupBoxVB.Controls.Add(this.vb_Info);
            this.m_groupBoxVB.Controls.Add(this.vb_Debug);
            this.m_groupBoxVB.Controls.Add(this.vb_Warn);
            this.m_groupBoxVB.Controls.Add(this.vb_None);
            this.m_groupBoxVB.Controls.Add(this.VaultBox);
            this.m_groupBoxVB.Controls.Add(this.m_textBoxVBFileName);
            this.m_groupBoxVB.Controls.Add(this.label6);
            this.m_groupBoxVB.Controls.Add(this.m_numericUpDownVB);
            this.m_groupBoxVB.Controls.Add(this.label12);
            this.m_groupBoxVB.Location = new System.Drawing.Point(8, 200);
            this.m_groupBoxVB.Name = "m_groupBoxVB";
            this.m_groupBoxVB.Size = new System.Drawing.Size(720, 56);
            this.m_groupBoxVB.TabIndex = 18;
            this.m_groupBoxVB.TabStop = false;
            // 
            // vb_Info
            // 
            this.vb_Info.Location = new System.Drawing.Point(120, 24);
            this.vb_Info.Name = "vb_Info";
            this.vb_Info.Size = new System.Drawing.Size(56, 24);
            this.vb_Info.TabIndex = 6;
            this.vb_Info.Text = "Info";
            // 
            // vb_Debug
            // 
            this.vb_Debug.Location = new System.Drawing.Point(176, 24);
            this.vb_Debug.Name = "vb_Debug";
            this.vb_Debug.Size = new System.Drawing.Size(56, 24);
            this.vb_Debug.TabIndex = 7;
            this.vb_Debug.Text = "Debug";
            // 
            // vb_Warn
            // 
            this.vb_Warn.Location = new System.Drawing.Point(240, 24);
            this.vb_Warn.Name = "vb_Warn";
            this.vb_Warn.Size = new System.Drawing.Size(56, 24);
            this.vb_Warn.TabIndex = 8;
            this.vb_Warn.Text = "Warn";
            // 
            // vb_None
            // 
            this.vb_None.Location = new System.Drawing.Point(304, 24);
            this.vb_None.Name = "vb_None";
            this.vb_None.Size = new System.Drawing.Size(56, 24);
            this.vb_None.TabIndex = 13;
            this.vb_None.Text = "None";
            // 
            // VaultBox
            // 
            this.VaultBox.Location = new System.Drawing.Point(8, 24);
            this.VaultBox.Name = "VaultBox";
            this.VaultBox.Size = new System.Drawing.Size(100, 23);
            this.VaultBox.TabIndex = 1;
            this.VaultBox.Text = "Vault Box";
            // 
            // m_textBoxVBFileName
            // 
            this.m_textBoxVBFileName.Location = new System.Drawing.Point(408, 24);
            this.m_textBoxVBFileName.Name = "m_textBoxVBFileName";
            this.m_textBoxVBFileName.Size = new System.Drawing.Size(192, 20);
            this.m_textBoxVBFileName.TabIndex = 19;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(376, 24);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(32, 23);
            this.label6.TabIndex = 21;
            this.label6.Text = "File";
            // 
            // m_numericUpDownVB
            // 
            this.m_numericUpDownVB.Location = new System.Drawing.Point(672, 24);
            this.m_numericUpDownVB.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_numericUpDownVB.Name = "m_numericUpDownVB";
            this.m_numericUpDownVB.Size = new System.Drawing.Size(40, 20);
            this.m_numericUpDownVB.TabIndex = 23;
            this.m_numericUpDownVB.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(616, 24);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(56, 23);
            this.label12.TabIndex = 24;
            this.label12.Text = "Size MB";
            // 
            // Cancel
            // 
            this.Cancel.Location = new System.Drawing.Point(360, 482);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(75, 23);
            this.Cancel.TabIndex = 19;
            this.Cancel.Text = "Cancel";
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // OK
            // 
            this.OK.Location = new System.Drawing.Point(272, 482);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(75, 23);
            this.OK.TabIndex = 18;
            this.OK.Text = "OK";
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // m_groupBoxAuth
            // 
            this.m_groupBoxAuth.Controls.Add(this.Auth);
            this.m_groupBoxAuth.Controls.Add(this.auth_None);
            this.m_groupBoxAuth.Controls.Add(this.auth_Info);
            this.m_groupBoxAuth.Controls.Add(this.auth_Debug);
            this.m_groupBoxAuth.Controls.Add(this.auth_Warn);
            this.m_groupBoxAuth.Controls.Add(this.m_textBoxAuthFileName);
            this.m_groupBoxAuth.Controls.Add(this.AuthFileLabel);
            this.m_groupBoxAuth.Controls.Add(this.AuthSizeLabel);
            this.m_groupBoxAuth.Controls.Add(this.m_numericUpDownAuth);
            this.m_groupBoxAuth.Location = new System.Drawing.Point(8, 328);
            this.m_groupBoxAuth.Name = "m_groupBoxAuth";
            this.m_groupBoxAuth.Size = new System.Drawing.Size(720, 64);
            this.m_groupBoxAuth.TabIndex = 20;
            this.m_groupBoxAuth.TabStop = false;
            // 
            // Auth
            // 
            this.Auth.Location = new System.Drawing.Point(8, 24);
            this.Auth.Name = "Auth";
            this.Auth.Size = new System.Drawing.Size(100, 32);
            this.Auth.TabIndex = 2;
            this.Auth.Text = "Authentication Manager";
            // 
            // auth_None
            // 
            this.auth_None.Location = new System.Drawing.Point(304, 24);
            this.auth_None.Name = "auth_None";
            this.auth_None.Size = new System.Drawing.Size(56, 24);
            this.auth_None.TabIndex = 14;
            this.auth_None.Text = "None";
            // 
            // auth_Info
            // 
            this.auth_Info.Location = new System.Drawing.Point(120, 24);
            this.auth_Info.Name = "auth_Info";
            this.auth_Info.Size = new System.Drawing.Size(56, 24);
            this.auth_Info.TabIndex = 9;
            this.auth_Info.Text = "Info";
            // 
            // auth_Debug
            // 
            this.auth_Debug.Location = new System.Drawing.Point(176, 24);
            this.auth_Debug.Name = "auth_Debug";
            this.auth_Debug.Size = new System.Drawing.Size(56, 24);
            this.auth_Debug.TabIndex = 10;
            this.auth_Debug.Text = "Debug";
            // 
            // auth_Warn
            // 
            this.auth_Warn.Location = new System.Drawing.Point(240, 24);
            this.auth_Warn.Name = "auth_Warn";
            this.auth_Warn.Size = new System.Drawing.Size(56, 24);
            this.auth_Warn.TabIndex = 11;
            this.auth_Warn.Text = "Warn";
            // 
            // m_textBoxAuthFileName
            // 
            this.m_textBoxAuthFileName.Location = new System.Drawing.Point(408, 24);
            this.m_textBoxAuthFileName.Name = "m_textBoxAuthFileName";
            this.m_textBoxAuthFileName.Size = new System.Drawing.Size(192, 20);
            this.m_textBoxAuthFileName.TabIndex = 21;
            // 
            // AuthFileLabel
            // 
            this.AuthFileLabel.Location = new System.Drawing.Point(376, 24);
            this.AuthFileLabel.Name = "AuthFileLabel";
            this.AuthFileLabel.Size = new System.Drawing.Size(32, 23);
            this.AuthFileLabel.TabIndex = 22;
            this.AuthFileLabel.Text = "File";
            // 
            // AuthSizeLabel
            // 
            this.AuthSizeLabel.Location = new System.Drawing.Point(616, 24);
            this.AuthSizeLabel.Name = "AuthSizeLabel";
            this.AuthSizeLabel.Size = new System.Drawing.Size(56, 23);
            this.AuthSizeLabel.TabIndex = 26;
            this.AuthSizeLabel.Text = "Size MB";
            // 
            // m_numericUpDownAuth
            // 
            this.m_numericUpDownAuth.Location = new System.Drawing.Point(672, 24);
            this.m_numericUpDownAuth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_numericUpDownAuth.Name = "m_numericUpDownAuth";
            this.m_numericUpDownAuth.Size = new System.Drawing.Size(40, 20);
            this.m_numericUpDownAuth.TabIndex = 25;
            this.m_numericUpDownAuth.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // m_groupBoxHarvest
            // 
            this.m_groupBoxHarvest.Controls.Add(this.Harvest);
            this.m_groupBoxHarvest.Controls.Add(this.harvest_None);
            this.m_groupBoxHarvest.Controls.Add(this.harvest_Info);
            this.m_groupBoxHarvest.Controls.Add(this.harvest_Debug);
            this.m_groupBoxHarvest.Controls.Add(this.harvest_Warn);
            this.m_groupBoxHarvest.Controls.Add(this.m_textBoxHarvestFileName);
            this.m_groupBoxHarvest.Controls.Add(this.label15);
            this.m_groupBoxHarvest.Controls.Add(this.label16);
            this.m_groupBoxHarvest.Controls.Add(this.m_numericUpDownHarvest);
            this.m_groupBoxHarvest.Location = new System.Drawing.Point(8, 398);
            this.m_groupBoxHarvest.Name = "m_groupBoxHarvest";
            this.m_groupBoxHarvest.Size = new System.Drawing.Size(720, 56);
            this.m_groupBoxHarvest.TabIndex = 27;
            this.m_groupBoxHarvest.TabStop = false;
            // 
            // Harvest
            // 
            this.Harvest.Location = new System.Drawing.Point(8, 24);
            this.Harvest.Name = "Harvest";
            this.Harvest.Size = new System.Drawing.Size(107, 23);
            this.Harvest.TabIndex = 2;
            this.Harvest.Text = "HarvesterTaskHost";
            // 
            // harvest_None
            // 
            this.harvest_None.Location = new System.Drawing.Point(304, 24);
            this.harvest_None.Name = "harvest_None";
            this.harvest_None.Size = new System.Drawing.Size(56, 24);
            this.harvest_None.TabIndex = 14;
            this.harvest_None.Text = "None";
            // 
            // harvest_Info
            // 
            this.harvest_Info.Location = new System.Drawing.Point(121, 24);
            this.harvest_Info.Name = "harvest_Info";
            this.harvest_Info.Size = new System.Drawing.Size(56, 24);
            this.harvest_Info.TabIndex = 9;
            this.harvest_Info.Text = "Info";
            // 
            // harvest_Debug
            // 
            this.harvest_Debug.Location = new System.Drawing.Point(176, 24);
            this.harvest_Debug.Name = "harvest_Debug";
            this.harvest_Debug.Size = new System.Drawing.Size(56, 24);
            this.harvest_Debug.TabIndex = 10;
            this.harvest_Debug.Text = "Debug";
            // 
            // harvest_Warn
            // 
            this.harvest_Warn.Location = new System.Drawing.Point(240, 24);
            this.harvest_Warn.Name = "harvest_Warn";
            this.harvest_Warn.Size = new System.Drawing.Size(56, 24);
            this.harvest_Warn.TabIndex = 11;
            this.harvest_Warn.Text = "Warn";
            // 
            // m_textBoxHarvestFileName
            // 
            this.m_textBoxHarvestFileName.Location = new System.Drawing.Point(408, 24);
            this.m_textBoxHarvestFileName.Name = "m_textBoxHarvestFileName";
            this.m_textBoxHarvestFileName.Size = new System.Drawing.Size(192, 20);
            this.m_textBoxHarvestFileName.TabIndex = 21;
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(376, 24);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(32, 23);
            this.label15.TabIndex = 22;
            this.label15.Text = "File";
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(616, 24);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(56, 23);
            this.label16.TabIndex = 26;
            this.label16.Text = "Size MB";
            // 
            // m_numericUpDownHarvest
            // 
            this.m_numericUpDownHarvest.Location = new System.Drawing.Point(672, 24);
            this.m_numericUpDownHarvest.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_numericUpDownHarvest.Name = "m_numericUpDownHarvest";
            this.m_numericUpDownHarvest.Size = new System.Drawing.Size(40, 20);
            this.m_numericUpDownHarvest.TabIndex = 25;
            this.m_numericUpDownHarvest.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // LoggingManager
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(739, 527);
            this.Controls.Add(this.m_groupBoxHarvest);
            this.Controls.Add(this.m_groupBoxAuth);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.m_groupBoxVALDERA);
            this.Controls.Add(this.m_groupBoxRM);
            this.Controls.Add(this.m_groupBoxSM);
            this.Controls.Add(this.m_groupBoxTans);
            this.Controls.Add(this.m_groupBoxVB);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "LoggingManager";
            this.Text = "LoggingManager";
            this.m_groupBoxVALDERA.ResumeLayout(false);
            this.m_groupBoxVALDERA.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownVALDERA)).EndInit();
            this.m_groupBoxRM.ResumeLayout(false);
            this.m_groupBoxRM.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownRM)).EndInit();
            this.m_groupBoxSM.ResumeLayout(false);
            this.m_groupBoxSM.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownSM)).EndInit();
            this.m_groupBoxTans.ResumeLayout(false);
            this.m_groupBoxTans.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownTrans)).EndInit();
            this.m_groupBoxVB.ResumeLayout(false);
            this.m_groupBoxVB.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownVB)).EndInit();
            this.m_groupBoxAuth.ResumeLayout(false);
            this.m_groupBoxAuth.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownAuth)).EndInit();
            this.m_groupBoxHarvest.ResumeLayout(false);
            this.m_groupBoxHarvest.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericUpDownHarvest)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Values 0 to 3, one for each radio button in a service group.
		/// </summary>
		public enum Levels
		{
			NONE = 0,
			INFO = 1,
			WARN = 2,
			DEBUG = 3
		}

		/// <summary>
		/// Binds one service's controls to its config file path: the config is loaded on
		/// construction and saved through CleanFile and SetLoggingValues.
		/// </summary>
		private class LogInfo
		{
			/// <summary>
			/// The button arrays must be ordered None, Info, Warn, Debug so these enum values work
			/// as indices.
			/// </summary>
			private const int NONE = (int) Levels.NONE;
			private const int INFO = (int) Levels.INFO;
			private const int WARN = (int) Levels.WARN;
			private const int DEBUG = (int) Levels.DEBUG;

			/// <summary>
			/// Config path from the registry, or null when the key or the value is missing. While
			/// it is null, reading, deleting and writing are all skipped for this service.
			/// </summary>
			private string m_fileName;
			private RadioButton[] m_buttons;

			private string m_shortName;
			private GroupBox m_groupBox;
			private TextBox m_textBoxFileName;
			private NumericUpDown m_numericFileSize;

			public LogInfo(string key, string shortName, GroupBox groupBox, RadioButton[] buttons, TextBox textBoxFileName, NumericUpDown numericFileSize)
			{
			    // OpenSubKey opens the key read-only and returns null when the key is absent. In
			    // that case every service is disabled and shows None.
			    var hKey = Registry.LocalMachine.OpenSubKey(string.Format(@"SOFTWARE\{0}\{1}\Logging", TELLERA.Components.Utils.Brander.GetBrandCompanyName(), TELLERA.Components.Utils.Brander.GetBrandProductName()));
				// The finally block closes the registry key even when reading the config throws.
				try
				{
					// The registry value named by key holds the path of the service's config file.
					// A missing value disables the group box.
					m_fileName = hKey != null ? (string) hKey.GetValue(key) : null;
					m_shortName = shortName;
					m_groupBox = groupBox;
					m_buttons = buttons;
					m_textBoxFileName = textBoxFileName;
					m_numericFileSize = numericFileSize;

					// All four buttons are cleared so that GetLoggingValues leaves exactly one
					// selected.
					m_buttons[NONE].Checked = false;
					m_buttons[INFO].Checked = false;
					m_buttons[WARN].Checked = false;
					m_buttons[DEBUG].Checked = false;

					GetLoggingValues();
					if (m_fileName == null)
					{
						// A disabled group box also disables its child controls, so the user
						// cannot edit a service that has no config path. Its None button stays
						// checked.
						m_groupBox.Enabled = false;
					}
				}
				finally
				{
					if (hKey != null)
					{
						hKey.Close();
					}
				}
			}

			/// <summary>
			/// Deletes the file at the current path. A null path or a file that does not exist
			/// leaves everything as it is.
			/// </summary>
			public void CleanFile()
			{
				if (m_fileName != null && File.Exists(m_fileName))
				{
					File.Delete(m_fileName);
				}
			}

			/// <summary>
			/// Starts at 1 to match the Minimum of the size controls.
			/// </summary>
			private int m_logFileSize = 1;
			/// <summary>
			/// The path last read from the config, with backslashes halved. Saving takes its value
			/// from the text box instead.
			/// </summary>
			private string m_logFileName;

			/// <summary>
			/// Fills the controls from the config XML. Without a config file, only None is checked,
			/// and the path and size controls keep their designer values (empty and 1).
			/// </summary>
			private void GetLoggingValues()
			{
				// The group box stays enabled when the path is set but the file is missing, so a
				// level can still be chosen and saved from the template.
				if (m_fileName == null || !File.Exists(m_fileName))
				{
					m_buttons[NONE].Checked = true;
					return;
				}

				var xmlDocument = XmlUtils.LoadXml(m_fileName);
				// The value attribute of a level element under root. For example, a value of DEBUG
				// checks the Debug button.
				var currentLevel = XmlUtils.GetXPathValue(xmlDocument, "//root//level/@value");

				// Comparisons are case-sensitive under the current culture, so "debug" does not
				// match DEBUG.
				switch (string.Compare(currentLevel,  "DEBUG", StringComparison.CurrentCulture))
				{
					case 0: m_buttons[DEBUG].Checked = true;
					break;

					default: switch (string.Compare(currentLevel, "INFO", StringComparison.CurrentCulture))
					{
						case 0:	m_buttons[INFO].Checked = true;
						break;

						default:switch (string.Compare(currentLevel, "WARN", StringComparison.CurrentCulture))
						{
							// Values that reach the next switch select None in both branches.
							// Anything not matched above shows as None.
							case 0: case 1: m_buttons[WARN].Checked = true;
							break;

							default: switch (string.Compare(currentLevel, "NONE", StringComparison.CurrentCulture))
							{
								case -1: m_buttons[NONE].Checked = true;
								break;

								default:m_buttons[NONE].Checked = true;
								break;
							}
							break;
						}
						break;
					}
					break;
				}

				// Reads the value attribute of the param named File.
				m_logFileName = XmlUtils.GetXPathValue(xmlDocument, @"//param[@name = 'File']/@value");
				// The config stores doubled backslashes. They are halved for display and doubled
				// again on save: "C:\\logs\\sm.log" shows as "C:\logs\sm.log".
				m_logFileName = m_logFileName.Replace(@"\\", @"\");
				// The text box is what gets saved, so edits made there replace the stored path.
				m_textBoxFileName.Text = m_logFileName;

				var maxSize = XmlUtils.GetXPathValue(xmlDocument, "//param[@name = 'MaximumFileSize']/@value");
				// Expects a whole number followed by "MB", e.g. "10MB" gives 10. Without "MB",
				// IndexOf returns -1 and Substring throws.
				m_logFileSize = int.Parse( maxSize.Substring( 0, maxSize.IndexOf("MB")));
				// NumericUpDown throws if the value is below the Minimum of 1. The Maximum is
				// raised when the stored size is larger.
				m_numericFileSize.Maximum = Math.Max(m_numericFileSize.Maximum, m_logFileSize);
				m_numericFileSize.Value = m_logFileSize;
			}

			/// <summary>
			/// Gathers the level, path and size from the controls and passes them to SetFileValues.
			/// When m_fileName is null, SetFileValues returns at once.
			/// </summary>
			public void SetLoggingValues()
			{
				if (m_fileName != null)
				{
					// Every occurrence of "config" in the path becomes "template", folders
					// included: "C:\svc\sm_config.xml" becomes "C:\svc\sm_template.xml". From here
					// on m_fileName holds the template path.
					m_fileName = m_fileName.Replace("config", "template");
				}

				string currentLevel = null;
				// The first checked button wins. If none is checked, levelText is null, and
				// String.Replace with null removes "@LEVEL@" from the line.
				if( m_buttons[INFO].Checked )
				{
					currentLevel = "INFO";
				}
				else if( m_buttons[DEBUG].Checked )
				{
					currentLevel = "DEBUG";
				}
				else if( m_buttons[WARN].Checked )
				{
					currentLevel = "WARN";
				}
				else if( m_buttons[NONE].Checked )
				{
					currentLevel = "NONE";
				}

				// The size is written back in the same "10MB" form that GetLoggingValues parses.
				SetFileValues(currentLevel, m_textBoxFileName.Text.Replace(@"\", @"\\") , m_numericFileSize.Value.ToString() + "MB");
			}

			public void SetFileValues(string levelText, string fileText, string fileSizeText)
			{
				if (m_fileName == null)
				{
					return;
				}

				// Both streams start as null, so the finally block closes only the ones that were
				// opened.
				StreamReader reader = null;
				StreamWriter writer = null;
				try
				{
					reader = new StreamReader(m_fileName);
					// Output goes to the template path with "template" turned back into "config".
					// Reading and writing therefore use different files.
					writer = new StreamWriter(m_fileName.Replace("template", "config"));
					string inputLine;
					while ((inputLine = reader.ReadLine()) != null)
					{
						// Only the first matching token, in the order LEVEL, FILE, SIZE, is
						// replaced on a line. A later token on the same line stays as it is.
						if (inputLine.IndexOf("@LEVEL@") != -1)
						{
							// Replace changes every @LEVEL@ on this line, not just the first.
							inputLine = inputLine.Replace("@LEVEL@", levelText);
						}
						else if (inputLine.IndexOf("@FILE@") != -1)
						{
							inputLine = inputLine.Replace("@FILE@", fileText);
						}
						else if (inputLine.IndexOf("@SIZE@") != -1)
						{
							inputLine = inputLine.Replace("@SIZE@", fileSizeText);
						}
						// Every line is written whether or not it was changed, so the config keeps
						// the template's layout.
						writer.WriteLine(inputLine);
					}
				}
				finally
				{
					if (reader != null)
					{
						reader.Close();
					}
					// Closing the writer flushes its buffered output; until then the config may be
					// incomplete on disk.
					if (writer != null)
					{
						writer.Close();
					}
				}
			}
		}
	}
}
