/*
 * Lets the user edit a provider config's list of servers, each a server name, a database instance
 * and a database name. OnSetConfig fills the list view from the config, and the Add and Remove
 * buttons change both the list view rows and the config's BesServers list. When the instance or
 * database combo box gains focus after the field before it has changed, the server name is checked
 * and a dialog fills that combo box. Verify opens each listed database, reads a version from its
 * central push server, and reports all rows in one message box.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using TELLERA.Components.Utils;

namespace TELLERA.Components.Synchronization.BB
{
    public class BESProviderConfigEditor : ProviderConfigEditor
    {
        private System.Windows.Forms.Label l_databaseName;
        private System.Windows.Forms.Label l_databaseInstanceName;
        private System.Windows.Forms.Label l_serverName;
        private System.Windows.Forms.TextBox tb_serverName;
        private System.Windows.Forms.ColumnHeader dbInstanceNameHeader;
        private System.Windows.Forms.ColumnHeader serverNameHeader;
        private System.Windows.Forms.ListView lv_besServers;
        private System.Windows.Forms.ColumnHeader DatabaseNameHeader;
        private System.Windows.Forms.Button b_removeButton;
        private System.Windows.Forms.Button b_addButton;
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Button b_verify;
        private System.Windows.Forms.ComboBox cb_databaseInstance;
        private System.Windows.Forms.ComboBox cb_databaseName;
        /// <summary>
        /// Set whenever the server text box changes and cleared when the instance combo box gains
        /// focus, so instance names are fetched again only after the server text has changed since
        /// the last visit.
        /// </summary>
        private bool m_serverTextChanged;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Set when the instance combo box text changes and cleared when the database combo box
        /// gains focus, so database names are fetched again only after the instance changes.
        /// </summary>
        private bool m_instanceTextChanged;
        /// <summary>
        /// Constructor - initialize the Editor form. 
        /// </summary>
        public BESProviderConfigEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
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

        private void InitializeComponent()
        {
            this.l_databaseName = new System.Windows.Forms.Label();
            this.l_databaseInstanceName = new System.Windows.Forms.Label();
            this.l_serverName = new System.Windows.Forms.Label();
            this.tb_serverName = new System.Windows.Forms.TextBox();
            this.dbInstanceNameHeader = new System.Windows.Forms.ColumnHeader();
            this.serverNameHeader = new System.Windows.Forms.ColumnHeader();
            this.lv_besServers = new System.Windows.Forms.ListView();
            this.DatabaseNameHeader = new System.Windows.Forms.ColumnHeader();
            this.b_removeButton = new System.Windows.Forms.Button();
            this.b_addButton = new System.Windows.Forms.Button();
            this.b_verify = new System.Windows.Forms.Button();
            this.cb_databaseInstance = new System.Windows.Forms.ComboBox();
            this.cb_databaseName = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();
            // 
            // l_databaseName
            // 
            this.l_databaseName.Location = new System.Drawing.Point(280, 184);
            this.l_databaseName.Name = "l_databaseName";
            this.l_databaseName.TabIndex = 19;
            this.l_databaseName.Text = "Database";
            this.l_databaseName.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // l_databaseInstanceName
            // 
            this.l_databaseInstanceName.Location = new System.Drawing.Point(160, 184);
            this.l_databaseInstanceName.Name = "l_databaseInstanceName";
            this.l_databaseInstanceName.TabIndex = 18;
            this.l_databaseInstanceName.Text = "Database Instance";
            this.l_databaseInstanceName.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // l_serverName
            // 
            this.l_serverName.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.l_serverName.Location = new System.Drawing.Point(8, 184);
            this.l_serverName.Name = "l_serverName";
            this.l_serverName.TabIndex = 17;
            this.l_serverName.Text = "Server Name";
            this.l_serverName.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // tb_serverName
            // 
            this.tb_serverName.Location = new System.Drawing.Point(8, 208);
            this.tb_serverName.Name = "tb_serverName";
            this.tb_serverName.Size = new System.Drawing.Size(144, 20);
            this.tb_serverName.TabIndex = 1;
            this.tb_serverName.Text = "";
            this.tb_serverName.TextChanged += new System.EventHandler(this.OnServerTextChanged);
            // 
            // dbInstanceNameHeader
            // 
            this.dbInstanceNameHeader.Text = "Database Instance Name";
            this.dbInstanceNameHeader.Width = 158;
            // 
            // serverNameHeader
            // 
            this.serverNameHeader.Text = "Server Name";
            this.serverNameHeader.Width = 128;
            // 
            // lv_besServers
            // 
            this.lv_besServers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                             this.serverNameHeader,
                                                                                             this.dbInstanceNameHeader,
                                                                                             this.DatabaseNameHeader});
            this.lv_besServers.FullRowSelect = true;
            this.lv_besServers.GridLines = true;
            this.lv_besServers.Location = new System.Drawing.Point(8, 8);
            this.lv_besServers.MultiSelect = false;
            this.lv_besServers.Name = "lv_besServers";
            this.lv_besServers.Size = new System.Drawing.Size(544, 136);
            this.lv_besServers.TabIndex = 7;
            this.lv_besServers.View = System.Windows.Forms.View.Details;
            // 
            // DatabaseNameHeader
            // 
            this.DatabaseNameHeader.Text = "Database Name";
            this.DatabaseNameHeader.Width = 142;
            // 
            // b_removeButton
            // 
            this.b_removeButton.Location = new System.Drawing.Point(480, 208);
            this.b_removeButton.Name = "b_removeButton";
            this.b_removeButton.TabIndex = 5;
            this.b_removeButton.Text = "Remove";
            this.b_removeButton.Click += new System.EventHandler(this.RemoveButton_Click);
            // 
            // b_addButton
            // 
            this.b_addButton.Location = new System.Drawing.Point(400, 208);
            this.b_addButton.Name = "b_addButton";
            this.b_addButton.TabIndex = 4;
            this.b_addButton.Text = "Add";
            this.b_addButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // b_verify
            // 
            this.b_verify.Location = new System.Drawing.Point(408, 152);
            this.b_verify.Name = "b_verify";
            this.b_verify.Size = new System.Drawing.Size(136, 23);
            this.b_verify.TabIndex = 6;
            this.b_verify.Text = "Verify Configuration";
            this.b_verify.Click += new System.EventHandler(this.VerifyButton_Click);
            // 
            // cb_databaseInstance
            // 
            this.cb_databaseInstance.Location = new System.Drawing.Point(160, 208);
            this.cb_databaseInstance.Name = "cb_databaseInstance";
            this.cb_databaseInstance.Size = new System.Drawing.Size(112, 21);
            this.cb_databaseInstance.TabIndex = 2;
            this.cb_databaseInstance.TextChanged += new System.EventHandler(this.OnInstanceTextChanged);
            this.cb_databaseInstance.Enter += new System.EventHandler(this.OnInstanceEnterFocus);
            // 
            // cb_databaseName
            // 
            this.cb_databaseName.Location = new System.Drawing.Point(280, 208);
            this.cb_databaseName.Name = "cb_databaseName";
            this.cb_databaseName.Size = new System.Drawing.Size(112, 21);
            this.cb_databaseName.TabIndex = 3;
            this.cb_databaseName.Enter += new System.EventHandler(this.OnDatabaseEnterFocus);
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(0, 176);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(552, 8);
            this.groupBox1.TabIndex = 20;
            this.groupBox1.TabStop = false;
            // 
            // BESProviderConfigEditor
            // 
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cb_databaseName);
            this.Controls.Add(this.cb_databaseInstance);
            this.Controls.Add(this.b_verify);
            this.Controls.Add(this.l_databaseName);
            this.Controls.Add(this.l_databaseInstanceName);
            this.Controls.Add(this.l_serverName);
            this.Controls.Add(this.tb_serverName);
            this.Controls.Add(this.lv_besServers);
            this.Controls.Add(this.b_removeButton);
            this.Controls.Add(this.b_addButton);
            this.Name = "BESProviderConfigEditor";
            this.Size = new System.Drawing.Size(560, 240);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Returns the raw text box contents, without the space trimming that AddButton_Click
        /// applies.
        /// </summary>
        public string GetServerName()
        {
            return tb_serverName.Text;
        }

        /// <summary>
        /// Returns the combo box's live Items collection, so changes made through it show up in the
        /// drop-down at once.
        /// </summary>
        public ComboBox.ObjectCollection DbInstanceNames
        {
            get 
            {
                return cb_databaseInstance.Items;
            }
        }

        protected override void OnSetConfig(ProviderConfig providerConfig)
        {
            BESProviderConfig besProviderConfig = (BESProviderConfig)providerConfig;
            // Each loaded entry becomes one row whose three columns, in order, are server, display
            // instance and database name, matching the column headers.
            IList <BesConfig> besConfigs = besProviderConfig.LoadConfiguredBesServers();

			ArrayList items = new ArrayList(besConfigs.Count);

			// Load up the BES Server information in the config.
            foreach(BesConfig config in besConfigs)
            {
                string[] values = new string[3];
                values[0] = config.serverName;
                values[1] = config.displayInstanceName;
                values[2] = config.dbName;
                ListViewItem item = new ListViewItem(values);
                items.Add(item);
            }
            // The rows are gathered first so that the list view is cleared and refilled in one
            // AddRange, which replaces any rows from an earlier call.
            ListViewItem [] itemsArray = new ListViewItem[items.Count];
            items.CopyTo(itemsArray);
            lv_besServers.Items.Clear();
            lv_besServers.Items.AddRange(itemsArray);
        }

        /// <summary>
        /// The config is returned unchanged because the Add and Remove handlers already edit its
        /// BesServers list directly.
        /// </summary>
        protected override ProviderConfig OnGetConfig(ProviderConfig providerConfig)
        {
            BESProviderConfig besProviderConfig = (BESProviderConfig)providerConfig;
            return besProviderConfig;
        }

        private void RemoveButton_Click(object sender, System.EventArgs e)
        {
            BESProviderConfig besProviderConfig = (BESProviderConfig)ProviderConfig;
			// MultiSelect is false, so at most one index is selected. The same index is removed
			// from the rows and from BesServers, which relies on both lists being in the same
			// order.
			foreach(int i in lv_besServers.SelectedIndices)
			{
				lv_besServers.Items.RemoveAt(i);
                besProviderConfig.BesServers.RemoveAt(i);
			}
        }

        private void AddButton_Click(object sender, System.EventArgs e)
        {
            //
            // First perform some integrity checks
            //
            string serverName;
            string instanceName;
            string databaseName;
            string s = this.tb_serverName.Text;
            // Only space characters are trimmed; tabs and other whitespace stay in the values.
            char[] charsToTrim = { ' ' };
            serverName = s.Trim(charsToTrim);
            // downstream code checks for null instance names
            s = this.cb_databaseInstance.Text;
            instanceName = s.Trim(charsToTrim);
            s = this.cb_databaseName.Text;
            databaseName = s.Trim(charsToTrim);

            // The instance may be empty; only the server and database names are required.
            if ((serverName.Length == 0) ||
                (databaseName.Length == 0))
            {
                MessageBox.Show(this,"The Server Name and Database Name must not be empty", this.Text);
                return;
            }

            //
            // Verify that the server name is valid
            //
            bool serverIsValid = ValidateServerName();
            // ValidateServerName checks the untrimmed text box text and shows its own error box,
            // so this method just stops.
            if (!serverIsValid)
            {
                return;
            }

            //
            // Verifiy that the BES server hasn't been previously added
            // note that the server, database names are within the subitems
            string[] itemString = new string[3];
            itemString[0] = serverName;
            itemString[1] = instanceName;
            itemString[2] = databaseName;
            ListViewItem newItem = new ListViewItem(itemString);
            
            // All three columns must match exactly, with case-sensitive comparison, for a row to
            // count as a duplicate. For example, "srv1" and "SRV1" with the same instance and
            // database are both accepted.
            foreach( ListViewItem oldItem in this.lv_besServers.Items)
            {
                if (oldItem.SubItems[0].Text.Equals(newItem.SubItems[0].Text) &&
                    oldItem.SubItems[1].Text.Equals(newItem.SubItems[1].Text) &&
                    oldItem.SubItems[2].Text.Equals(newItem.SubItems[2].Text))
                {
                    MessageBox.Show(this, "The BES Server already exists", this.Text);
                    return;
                }
            }
            //
            // Everything's still kosher
            // add a new config to the provider config
            //
            BESProviderConfig besProviderConfig = (BESProviderConfig)ProviderConfig;
            // The "<Default>" choice is stored in the config as a null instance, but the row keeps
            // the "<Default>" text; VerifyButton_Click maps that text back to null the same way.
            string displayInstance =
                instanceName.Equals("<Default>") ? null : instanceName;

            BesConfig newConfig = new BesConfig(serverName, displayInstance, databaseName);
            besProviderConfig.BesServers.Add(newConfig);

			lv_besServers.Items.Add(newItem);
            // Clearing the text box raises TextChanged and sets m_serverTextChanged, so the next
            // visit to the instance box fetches instances again. Setting the instance text to ""
            // likewise sets m_instanceTextChanged if the text had been non-empty.
            tb_serverName.Clear();
            cb_databaseInstance.Items.Clear();
            cb_databaseInstance.Text = "";
            cb_databaseName.Items.Clear();
            cb_databaseName.Text = "";
		}

        private void VerifyButton_Click(object sender, System.EventArgs e)
        {
            // With no rows, no database is opened and only a warning is shown.
            if (lv_besServers.Items.Count == 0)
            {
                MessageBox.Show("You must specify at least one BES Database.", "Validation Results", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            string msg = "";
            // Starts true and is ANDed with each row's result, so a single database that fails to
            // open turns the final icon from Information to Warning.
            bool validConn = true;
            foreach (ListViewItem item in lv_besServers.Items)
            {
                string serverName = item.SubItems[0].Text;
                string instanceName = item.SubItems[1].Text.Equals("<Default>") ? null : item.SubItems[1].Text;
                string dbName = item.SubItems[2].Text;
                BESDatabase db = null;
                db = BESDatabase.CreateDatabase(serverName, instanceName, dbName);

                try
                {
                    // A null db marks the row invalid, but the loop goes on so that every row is
                    // reported.
                    validConn = validConn && db != null;

				    // Get the MDS version from the Console.
				    string mdsVersion = null;
                    if (db != null)
                    {
                        IList<BESServer> bes = db.GetServers();
                        BESServer centralPushServer = BESSyncProvider.GetCentralPushServer(bes);
                        if (centralPushServer != null)
						{
                            mdsVersion = centralPushServer.MdsVersion;
						}
                    }
				    
                    // Each row adds one line, e.g. server "srv1", instance "inst1" and database
                    // "db1" give "VALID:   srv1/inst1 db1 " plus the version if one was found.
                    // Invalid rows have no version, since mdsVersion stays null.
                    msg += db != null ? "VALID:   " : "INVALID: ";
                    msg += serverName;
                    msg += (!String.IsNullOrEmpty(instanceName)) ? "/" + instanceName : "";
                    msg += " ";
                    msg += dbName;
                    msg += " ";
                    msg += mdsVersion == null ? "" : mdsVersion;
				    msg += "\n";
                }
                finally
                {
                    // Runs even if GetServers or the push-server lookup throws, so an opened
                    // database is still disposed.
                    if (db != null)
                    {
                        db.Dispose();
                    }
                }
            }
            MessageBox.Show(msg, "Validation Results", MessageBoxButtons.OK, validConn ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        private void OnServerTextChanged(object sender, System.EventArgs e)
        {
            m_serverTextChanged = true;
        }
        private void OnInstanceTextChanged(object sender, System.EventArgs e)
        {
            m_instanceTextChanged = true;
        }
        /// <summary>
        /// The database list is cleared and fetched again only if the instance text changed. The
        /// flag is cleared in every case, so an invalid server name is reported once and not on
        /// each later focus until the instance changes again.
        /// </summary>
        private void OnDatabaseEnterFocus(object sender, System.EventArgs e)
        {
            if (m_instanceTextChanged)
            {
                cb_databaseName.Items.Clear();
                bool serverIsValid = ValidateServerName();
                if (serverIsValid)
                {
                    // The dialog is given the combo box itself to fill, along with the untrimmed
                    // server and instance text.
                    PopulateComboBox dialog = new PopulateDBNamesDlg(tb_serverName.Text,
                        cb_databaseInstance.Text, this.cb_databaseName, "Populating Database Names");
                    dialog.ShowDialog(this);
                }
            }
            m_instanceTextChanged = false;
        }

        /// <summary>
        /// Same pattern as OnDatabaseEnterFocus, one step earlier: a changed server name clears the
        /// instance list and, if the name is valid, fills it again through a modal dialog.
        /// </summary>
        private void OnInstanceEnterFocus(object sender, System.EventArgs e)
        {
            if (m_serverTextChanged)
            {
                cb_databaseInstance.Items.Clear();
                bool serverIsValid = ValidateServerName();
                if (serverIsValid)
                {
                    PopulateComboBox dialog = new PopulateInstanceNames(
                        tb_serverName.Text,this.cb_databaseInstance, "Populating Database Instances");
                    dialog.ShowDialog(this);
                }
            }
            m_serverTextChanged = false;
        }

        /// <summary>
        /// Validate the server name.
        /// </summary>
        private bool ValidateServerName()
        {
            // Only allow client provided servername
            bool result = StringUtils.ValidateHostWithPort(tb_serverName.Text);
            // The error box is shown here, so callers only need to stop when false is returned.
            if (!result)
            {
                MessageBox.Show("Invalid server name:  " + tb_serverName.Text, "Error", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return result;
        }            
    }
} // namespace TELLERA.Components.Synchronization.BB
