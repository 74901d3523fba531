/*
 * Lets a user split Lync SQL archiving databases and Exchange servers that support Lync
 * integration into included and excluded lists, and writes the excluded lists to files. The
 * constructor loads a LyncArchiveParameters object into _lap, which holds both exclusion file
 * paths and an advanced flag and is shared by every step. On load, each section reads its
 * exclusion file into the right-hand list. It then asks the live topology for all candidates and
 * puts those not already excluded into the left-hand list. The move buttons shift selected entries
 * between the paired lists, the Advanced dialog edits the flag in _lap, and Save writes both lists
 * and then the parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using log4net;
using TELLERA.Utils.Registry;
using TELLERA.Powershell.Lync;
using System.Collections;
using TELLERA.Powershell;
using System.Management.Automation;
using System.Management.Automation.Remoting;
using System.Management.Automation.Runspaces;
using System.Management.Automation.Language;
using TELLERA.Powershell.Exchange;
using TELLERA.Components;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Directory.Exchange;

namespace TELLERA.Harvester.Console.Main
{
    public class LyncDistributedClientConfigForm : Form
    {
        /// <summary>
        /// Shared by all instances; every error below is logged here as well as shown in a message
        /// box.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(typeof(LyncDistributedClientConfigForm));

        /// <summary>
        /// Caption for every message box this form shows.
        /// </summary>
        private const string _msgBoxCaption = "Lync Distributed Client configuration";

        /// <summary>
        /// Name handed to the provider manager to fetch the directory sync provider that supplies
        /// the topology.
        /// </summary>
        private const string DIRECTORY_PROVIDER = "E2K.Directory";

        /// <summary>
        /// Loaded once in the constructor and edited in memory; the advanced flag only reaches
        /// storage when Save calls SaveConfiguration.
        /// </summary>
        private LyncArchiveParameters _lap;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label _excludedServersLabel;
        private System.Windows.Forms.Label _serverListLabel;
        private System.Windows.Forms.ListBox _excludeLyncSQLArchivingDatabasesListBox;
        private System.Windows.Forms.ListBox _includeLyncSQLArchivingDatabaseListBox;
        private System.Windows.Forms.Button _includeLyncSQLArchivingButton;
        private System.Windows.Forms.Button _excludeLyncSQLArchivingButton;
        private System.Windows.Forms.GroupBox groupBoxLyncSQLArchiving;
        private System.Windows.Forms.Label labelLyncSQLArchivingDescription;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ListBox _excludeExchangeServersListBox;
        private System.Windows.Forms.ListBox _includeExchangeServersListBox;
        private System.Windows.Forms.Label labelExchangeLyncArchivingDescription;
        private System.Windows.Forms.Button buttonAdvance;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button _includeExchangeServerButton;
        private System.Windows.Forms.Button _excludeExchangeServerButton;

        #region Constructor and overrides

        /// <summary>
        /// 'Constructor'
        /// </summary>
        public LyncDistributedClientConfigForm()
        {
            // Must run before anything touches the list boxes, since it creates every control used
            // later.
            InitializeComponent();

            _lap = LyncArchiveParameters.LoadConfiguration();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var defaultCursor = this.Cursor;
            try
            {
                // Both sections query external systems, so the wait cursor shows until they
                // finish; finally restores it even if an exception escapes, though each section
                // catches its own errors.
                this.Cursor = Cursors.WaitCursor;

                InitializeLyncSQLArchivingDatabaseSection();
                InitializeExchangeServerSection();
            }
            finally
            {
                this.Cursor = defaultCursor;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Section: Lync SQL Archiving databases

        /// <summary>
        /// Fills the Lync database pair. The exclusion file is read first so the topology results
        /// can be filtered against it. Entries from both sources are trimmed and lowercased so they
        /// compare equal regardless of case or spacing: a file line " SQL01.Pool " and a topology
        /// value "sql01.pool" both become "sql01.pool", so that database lands only in the excluded
        /// list. Excluded entries not found in the topology still stay listed and are saved back on
        /// Save.
        /// </summary>
        private void InitializeLyncSQLArchivingDatabaseSection()
        {
            try
            {
                //  Enable controls
                this._includeLyncSQLArchivingDatabaseListBox.Enabled = true;
                // Enabling here undoes the disabling done by the catch block if this runs again,
                // and clearing makes a repeated call start fresh rather than append.
                this._excludeLyncSQLArchivingDatabasesListBox.Enabled = true;

                this._includeLyncSQLArchivingDatabaseListBox.Items.Clear();
                this._excludeLyncSQLArchivingDatabasesListBox.Items.Clear();

                var excludeFile = _lap.ExcludeLyncSQLArchivingDatabasesFileName;

                // A missing exclusion file just means nothing is excluded yet; duplicate lines in
                // it each become a separate entry.
                if (File.Exists(excludeFile))
                {
                    foreach (string poolFqdn in File.ReadLines(excludeFile.Trim().ToLower()))
                    {
                        this._excludeLyncSQLArchivingDatabasesListBox.Items.Add(poolFqdn.Trim().ToLower());
                    }
                }

                //  retrieve the Lync SQL archiving database instances of the current Lync topology
                List<string> lyncSQLArchivingDatabases = new List<string>();
                // The pool is opened only for this query and disposed when the using block ends;
                // an exception from opening or querying lands in the catch below.
                using (var runspacePool = LocalRunspaceCreator.CreateRunspacePoolForLync())
                {
                    runspacePool.Open();
                    var wrapper = new LyncPowershellWrapper();
                    lyncSQLArchivingDatabases = wrapper.GetLyncArchivingDatabaseInstances(runspacePool);
                }

                foreach (var lyncSQLArchivingDatabase in lyncSQLArchivingDatabases)
                {
                    // ListBox Contains uses string equality, which is why the value is normalised
                    // the same way as the file lines before the check.
                    if (!this._excludeLyncSQLArchivingDatabasesListBox.Items.Contains(lyncSQLArchivingDatabase.Trim().ToLower()))
                    {
                        this._includeLyncSQLArchivingDatabaseListBox.Items.Add(lyncSQLArchivingDatabase.Trim().ToLower());
                    }
                }
            }
            catch (Exception ex)
            {
                // Entries added before the failure stay visible but disabled, so the user cannot
                // move them; Save still writes whatever the excluded list holds.
                this._includeLyncSQLArchivingDatabaseListBox.Enabled = false;
                this._excludeLyncSQLArchivingDatabasesListBox.Enabled = false;

                string errMsg = "Unable to initialize Lync SQL archiving database section";
                _logger.Error(errMsg, ex);
                System.Windows.Forms.MessageBox.Show(string.Format("{0}.\r\nError: {1}", errMsg, ex.Message), _msgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Exclude moves selected entries from the included list to the excluded one; Include below
        /// does the reverse.
        /// </summary>
        private void ExcludeLyncSQLArchivingButton_Click(object sender, EventArgs e)
        {
            MoveSelectedItems(this._includeLyncSQLArchivingDatabaseListBox, this._excludeLyncSQLArchivingDatabasesListBox);
        }

        private void IncludeLyncSQLArchivingButton_Click(object sender, EventArgs e)
        {
            MoveSelectedItems(this._excludeLyncSQLArchivingDatabasesListBox, this._includeLyncSQLArchivingDatabaseListBox);
        }

        #endregion

        #region Section: Exchange servers with mailbox role and supports Lync integration

        /// <summary>
        /// Same pattern as the Lync section: the exclusion file fills the excluded list, then
        /// servers from GetExchangeServersThatSupportLyncIntegration fill the included list unless
        /// already excluded. File lines are trimmed and lowercased; the returned server entries are
        /// compared and added as they are.
        /// </summary>
        private void InitializeExchangeServerSection()
        {
            try
            {
                //  Enable controls
                this._includeExchangeServersListBox.Enabled = true;
                this._excludeExchangeServersListBox.Enabled = true;

                this._includeExchangeServersListBox.Items.Clear();
                this._excludeExchangeServersListBox.Items.Clear();

                var excludeFilename = _lap.ExcludeExchangeServersFileName;

                if (File.Exists(excludeFilename))
                {
                    foreach (string exchangeServerFqdn in File.ReadLines(excludeFilename.Trim().ToLower()))
                    {
                        this._excludeExchangeServersListBox.Items.Add(exchangeServerFqdn.Trim().ToLower());
                    }
                }

                //  Initialize the list of Exchange servers with mailbox role and supports Lync integration
                var exchangeServersWithMaiboxRole = GetExchangeServersThatSupportLyncIntegration();
                // If GetExchangeServersThatSupportLyncIntegration throws, for example because no
                // provider manager exists, nothing reaches the included list and the catch
                // disables both lists.
                foreach (var exchangeServer in exchangeServersWithMaiboxRole)
                {
                    if (!this._excludeExchangeServersListBox.Items.Contains(exchangeServer))
                    {
                        this._includeExchangeServersListBox.Items.Add(exchangeServer);
                    }
                }
            }
            catch (Exception ex)
            {
                this._includeExchangeServersListBox.Enabled = false;
                this._excludeExchangeServersListBox.Enabled = false;

                string errMsg = "Unable to initialize Exchange server section";
                _logger.Error(errMsg, ex);
                MessageBox.Show(string.Format("{0}.\r\nError: {1}", errMsg, ex.Message), _msgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Both buttons reuse MoveSelectedItems, so selection, sorting and removal work as in the
        /// Lync section.
        /// </summary>
        private void ExcludeExchangeServerButton_Click(object sender, EventArgs e)
        {
            MoveSelectedItems(this._includeExchangeServersListBox, this._excludeExchangeServersListBox);
        }

        private void IncludeExchangeServerButton_Click(object sender, EventArgs e)
        {
            MoveSelectedItems(this._excludeExchangeServersListBox, this._includeExchangeServersListBox);
        }

        #endregion

        #region Lync databases and Exchange servers

        /// <summary>
        /// Runs three independent steps: write the excluded database list, write the excluded
        /// server list, save _lap. A failure in one shows its own error and the next step still
        /// runs, so a bad database path does not stop the server list from being written. Each flag
        /// records its own step's outcome.
        /// </summary>
        private void HandleSave_Click(object sender, System.EventArgs e)
        {
            var defaultCursor = this.Cursor;

            bool saveDatabaseOK = true, saveServerOK = true, saveConfigOK = true;

            //  Save Lync SQL Archiving databases to file
            try
            {
                // An empty path is rejected up front with a message naming the setting, instead of
                // failing later inside Path or File calls.
                if (string.IsNullOrEmpty(this._lap.ExcludeLyncSQLArchivingDatabasesFileName))
                {
                    throw new ApplicationException("ExcludeLyncSQLArchivingDatabasesFileName registry is either null or empty");
                }
                
                var directoryName = Path.GetDirectoryName(this._lap.ExcludeLyncSQLArchivingDatabasesFileName);
                // GetDirectoryName gives an empty string for a bare file name such as
                // "exclude.txt"; then no folder is created and the file is written relative to the
                // current directory.
                if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }

                // Overwrites any existing file, so the saved list is exactly what the excluded
                // list shows now; an empty list leaves an empty file, which on the next load
                // excludes nothing.
                SaveFile(this._lap.ExcludeLyncSQLArchivingDatabasesFileName, this._excludeLyncSQLArchivingDatabasesListBox);
                _logger.Info(string.Format("Saved {0} excluded Lync SQL servers to {1}", this._excludeLyncSQLArchivingDatabasesListBox.Items.Count, this._lap.ExcludeLyncSQLArchivingDatabasesFileName));
            }
            catch(Exception ex)
            {
                string errMsg = "Unable to save the excluded Lync SQL archiving database list to: " + this._lap.ExcludeLyncSQLArchivingDatabasesFileName;
                _logger.Error(errMsg, ex);
                System.Windows.Forms.MessageBox.Show(string.Format("{0}.\r\nError: {1}", errMsg, ex.Message), _msgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);

                saveDatabaseOK = false;
            }
            finally
            {
                this.Cursor = defaultCursor;
            }

            //  Save Exchange servers to file          
            try
            {
                // Same checks as the database step, applied to the Exchange exclusion path.
                if (string.IsNullOrEmpty(this._lap.ExcludeExchangeServersFileName))
                {
                    throw new ApplicationException("ExcludeExchangeServersFileName registry is either null or empty");
                }

                var directoryName = Path.GetDirectoryName(this._lap.ExcludeExchangeServersFileName);
                if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }

                SaveFile(this._lap.ExcludeExchangeServersFileName, this._excludeExchangeServersListBox);
                _logger.Info(string.Format("Saved {0} excluded Exchange servers to {1}", this._excludeExchangeServersListBox.Items.Count, this._lap.ExcludeExchangeServersFileName));
            }
            catch (Exception ex)
            {
                string errMsg = "Unable to save the exclude Exchange servers list to: " + this._lap.ExcludeExchangeServersFileName;
                _logger.Error(errMsg, ex);
                System.Windows.Forms.MessageBox.Show(string.Format("{0}.\r\nError: {1}", errMsg, ex.Message), _msgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);

                saveServerOK = false;
            }
            finally
            {
                this.Cursor = defaultCursor;
            }

            //  Save config
            try
            {
                // Persists _lap, including any flag changed through the Advanced dialog; this runs
                // even if both file writes failed.
                LyncArchiveParameters.SaveConfiguration(this._lap);
                _logger.Info("Saved DisableExchangeLyncEnabledUsersIdentification: " + this._lap.DisableExchangeLyncEnabledUsersIdentification);
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to save LyncArchiveParameters", ex);
                System.Windows.Forms.MessageBox.Show(string.Format("Unable to save LyncArchiveParameters.\r\nError: {0}", ex.Message), _msgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);

                saveConfigOK = false;
            }

            //  show message box if everything goes okay
            if (saveDatabaseOK && saveServerOK && saveConfigOK)
            {
                // Shown only when all three steps succeeded; on any failure the user has already
                // seen the specific error.
                var okMsg = "Successfully save the distributed Lync client settings.";
                MessageBox.Show(okMsg, _msgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        #endregion

        #region Configuration Controls Common Functionalities

        /// <summary>
        /// Moves every selected item from selectedListBox into targetListBox. Selected items are
        /// first copied into tobeMoved because removing from the source while enumerating
        /// SelectedItems would change the collection being read. The target is then rebuilt from a
        /// sorted copy, and each moved item is removed from the source by value. Example: included
        /// holds a, b, c with b and c selected and excluded holds d; excluded becomes b, c, d and
        /// included keeps only a.
        /// </summary>
        private void MoveSelectedItems(ListBox selectedListBox, ListBox targetListBox)
        {
            var tobeMoved = new ArrayList();
            foreach (var selectedItem in selectedListBox.SelectedItems)
            {
                tobeMoved.Add(selectedItem);
            }

            //  return if nothing is to be moved
            if (tobeMoved.Count == 0)
            {
                // Clicking a move button with no selection does nothing.
                return;
            }

            targetListBox.Items.AddRange(tobeMoved.ToArray());
            //  sort the items in target list box       
            var tempArray = new ArrayList(targetListBox.Items);
            // ArrayList.Sort uses the default comparer, which for strings gives culture-aware
            // alphabetical order.
            tempArray.Sort();
            targetListBox.Items.Clear();
            targetListBox.Items.AddRange(tempArray.ToArray());

            foreach (var itemToBeMoved in tobeMoved)
            {
                // Remove deletes the first equal entry for each moved item, so two selected
                // duplicates remove two entries.
                selectedListBox.Items.Remove(itemToBeMoved);
            }            
        }

        /// <summary>
        /// Writes each list item as one line. An item that is not a string becomes null through the
        /// as cast and is written as an empty line.
        /// </summary>
        private void SaveFile(string fullfileName, ListBox control)
        {
            var output = new List<string>(control.Items.Count);
            foreach (var listViewItem in control.Items)
            {
                output.Add(listViewItem as string);
            }

            File.WriteAllLines(fullfileName, output.ToArray());
        }

        /// <summary>
        /// Hands the current flag to LyncExchangeAdvanceForm and copies the choice back only on OK;
        /// Cancel leaves _lap untouched. The change stays in memory until Save calls
        /// SaveConfiguration.
        /// </summary>
        private void ButtonAdvance_Click(object sender, EventArgs e)
        {
            using (var form = new LyncExchangeAdvanceForm())
            {
                form.DisableExchangeLyncEnabledUsersIdentification = this._lap.DisableExchangeLyncEnabledUsersIdentification;

                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    //  Save user's selection in '_lap'
                    this._lap.DisableExchangeLyncEnabledUsersIdentification = form.DisableExchangeLyncEnabledUsersIdentification;

                    form.Close();
                }
            }
        }

        #endregion

        #region Get Exchange server list through Directory Synchronization API

        /// <summary>
        /// A method that will use Directory Sync API to retrieve the list of Exchange servers with mailbox role installed and support Lync integration
        /// </summary>
        public IList GetExchangeServersThatSupportLyncIntegration()
        {
            //  Get directory sync providers
            var providerManager = ApplicationState.GetInstance().GetProviderManager();
            // Thrown rather than returning an empty list, so InitializeExchangeServerSection
            // reports the problem instead of showing no servers.
            if (providerManager == null)
            {
                throw new ApplicationException("ProviderManager is null, unable to continue to query Exchange servers with mailbox role.");
            }

            TopologyData topologyData = null;
            // The cast throws InvalidCastException if the provider registered under
            // DIRECTORY_PROVIDER does not implement IDirectorySyncProvider; the provider is
            // disposed right after GetTopology, and only the returned topologyData is used
            // afterwards.
            using (var directoryProvider = (IDirectorySyncProvider)providerManager.GetProvider(DIRECTORY_PROVIDER))
            {
                topologyData = directoryProvider.GetTopology();
            }

            //  Retrieve the list of Exchange servers that support Lync integration
            var exchangeServers = TELLERA.Components.Synchronization.Directory.Exchange.ExchangeServerADHelper.GetExchangeServersThatSupportLyncIntegration(topologyData);

            // Logging the count separates an empty result from a failure when reading the log.
            _logger.Info(string.Format("Found {0} Exchange server(s) with mailbox role that supports Lync integration", exchangeServers.Count));

            //  Return list
            return exchangeServers;
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout: all four list boxes allow multi-select with Shift and Ctrl and keep
        /// themselves sorted. Save carries DialogResult OK and Cancel carries Cancel, so when the
        /// form is shown modally either button closes it after its Click handlers run, whether or
        /// not a save step failed.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LyncDistributedClientConfigForm));
            this._excludedServersLabel = new System.Windows.Forms.Label();
            this._serverListLabel = new System.Windows.Forms.Label();
            this._excludeLyncSQLArchivingDatabasesListBox = new System.Windows.Forms.ListBox();
            this._includeLyncSQLArchivingDatabaseListBox = new System.Windows.Forms.ListBox();
            this._includeLyncSQLArchivingButton = new System.Windows.Forms.Button();
            this._excludeLyncSQLArchivingButton = new System.Windows.Forms.Button();
            this.groupBoxLyncSQLArchiving = new System.Windows.Forms.GroupBox();
            this.labelLyncSQLArchivingDescription = new System.Windows.Forms.Label();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonAdvance = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._includeExchangeServerButton = new System.Windows.Forms.Button();
            this._excludeExchangeServerButton = new System.Windows.Forms.Button();
            this._excludeExchangeServersListBox = new System.Windows.Forms.ListBox();
            this._includeExchangeServersListBox = new System.Windows.Forms.ListBox();
            this.labelExchangeLyncArchivingDescription = new System.Windows.Forms.Label();
            this.groupBoxLyncSQLArchiving.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _excludedServersLabel
            // 
            this._excludedServersLabel.AutoSize = true;
            this._excludedServersLabel.Location = new System.Drawing.Point(376, 73);
            this._excludedServersLabel.Name = "_excludedServersLabel";
            this._excludedServersLabel.Size = new System.Drawing.Size(206, 13);
            this._excludedServersLabel.TabIndex = 13;
            this._excludedServersLabel.Text = "Excluded Lync SQL Archiving database(s)";
            // 
            // _serverListLabel
            // 
            this._serverListLabel.AutoSize = true;
            this._serverListLabel.Location = new System.Drawing.Point(16, 73);
            this._serverListLabel.Name = "_serverListLabel";
            this._serverListLabel.Size = new System.Drawing.Size(203, 13);
            this._serverListLabel.TabIndex = 12;
            this._serverListLabel.Text = "Included Lync SQL Archiving database(s)";
            // 
            // _excludeLyncSQLArchivingDatabasesListBox
            // 
            this._excludeLyncSQLArchivingDatabasesListBox.FormattingEnabled = true;
            this._excludeLyncSQLArchivingDatabasesListBox.HorizontalScrollbar = true;
            this._excludeLyncSQLArchivingDatabasesListBox.Location = new System.Drawing.Point(379, 89);
            this._excludeLyncSQLArchivingDatabasesListBox.Name = "_excludeLyncSQLArchivingDatabasesListBox";
            this._excludeLyncSQLArchivingDatabasesListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this._excludeLyncSQLArchivingDatabasesListBox.Size = new System.Drawing.Size(262, 186);
            this._excludeLyncSQLArchivingDatabasesListBox.Sorted = true;
            this._excludeLyncSQLArchivingDatabasesListBox.TabIndex = 11;
            // 
            // _includeLyncSQLArchivingDatabaseListBox
            // 
            this._includeLyncSQLArchivingDatabaseListBox.FormattingEnabled = true;
            this._includeLyncSQLArchivingDatabaseListBox.HorizontalScrollbar = true;
            this._includeLyncSQLArchivingDatabaseListBox.Location = new System.Drawing.Point(19, 88);
            this._includeLyncSQLArchivingDatabaseListBox.Name = "_includeLyncSQLArchivingDatabaseListBox";
            this._includeLyncSQLArchivingDatabaseListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this._includeLyncSQLArchivingDatabaseListBox.Size = new System.Drawing.Size(262, 186);
            this._includeLyncSQLArchivingDatabaseListBox.Sorted = true;
            this._includeLyncSQLArchivingDatabaseListBox.TabIndex = 10;
            // 
            // _includeLyncSQLArchivingButton
            // 
            this._includeLyncSQLArchivingButton.Location = new System.Drawing.Point(287, 162);
            this._includeLyncSQLArchivingButton.Name = "_includeLyncSQLArchivingButton";
            this._includeLyncSQLArchivingButton.Size = new System.Drawing.Size(86, 23);
            this._includeLyncSQLArchivingButton.TabIndex = 15;
            this._includeLyncSQLArchivingButton.Text = "<< Include";
            this._includeLyncSQLArchivingButton.UseVisualStyleBackColor = true;
            this._includeLyncSQLArchivingButton.Click += new System.EventHandler(this.IncludeLyncSQLArchivingButton_Click);
            // 
            // _excludeLyncSQLArchivingButton
            // 
            this._excludeLyncSQLArchivingButton.Location = new System.Drawing.Point(287, 122);
            this._excludeLyncSQLArchivingButton.Name = "_excludeLyncSQLArchivingButton";
            this._excludeLyncSQLArchivingButton.Size = new System.Drawing.Size(86, 23);
            this._excludeLyncSQLArchivingButton.TabIndex = 14;
            this._excludeLyncSQLArchivingButton.Text = "Exclude >>";
            this._excludeLyncSQLArchivingButton.UseVisualStyleBackColor = true;
            this._excludeLyncSQLArchivingButton.Click += new System.EventHandler(this.ExcludeLyncSQLArchivingButton_Click);
            // 
            // groupBoxLyncSQLArchiving
            // 
            this.groupBoxLyncSQLArchiving.Controls.Add(this.labelLyncSQLArchivingDescription);
            this.groupBoxLyncSQLArchiving.Controls.Add(this._excludeLyncSQLArchivingDatabasesListBox);
            this.groupBoxLyncSQLArchiving.Controls.Add(this._excludedServersLabel);
            this.groupBoxLyncSQLArchiving.Controls.Add(this._includeLyncSQLArchivingButton);
            this.groupBoxLyncSQLArchiving.Controls.Add(this._includeLyncSQLArchivingDatabaseListBox);
            this.groupBoxLyncSQLArchiving.Controls.Add(this._excludeLyncSQLArchivingButton);
            this.groupBoxLyncSQLArchiving.Controls.Add(this._serverListLabel);
            this.groupBoxLyncSQLArchiving.Location = new System.Drawing.Point(12, 12);
            this.groupBoxLyncSQLArchiving.Name = "groupBoxLyncSQLArchiving";
            this.groupBoxLyncSQLArchiving.Size = new System.Drawing.Size(660, 293);
            this.groupBoxLyncSQLArchiving.TabIndex = 16;
            this.groupBoxLyncSQLArchiving.TabStop = false;
            this.groupBoxLyncSQLArchiving.Text = "Distributed Lync SQL Archiving";
            // 
            // labelLyncSQLArchivingDescription
            // 
            this.labelLyncSQLArchivingDescription.AutoSize = true;
            this.labelLyncSQLArchivingDescription.Location = new System.Drawing.Point(16, 31);
            this.labelLyncSQLArchivingDescription.Name = "labelLyncSQLArchivingDescription";
            this.labelLyncSQLArchivingDescription.Size = new System.Drawing.Size(416, 39);
            this.labelLyncSQLArchivingDescription.TabIndex = 0;
            this.labelLyncSQLArchivingDescription.Text = "By default, all Lync SQL archiving database(s) will be archived.\r\nYou can exclude Lync SQL archiving database(s) from being archived by this machine.\r\n\r\n";
            // 
            // buttonSave
            // 
            this.buttonSave.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonSave.Location = new System.Drawing.Point(260, 643);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.TabIndex = 17;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.HandleSave_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(351, 643);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 18;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.buttonAdvance);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this._includeExchangeServerButton);
            this.groupBox1.Controls.Add(this._excludeExchangeServerButton);
            this.groupBox1.Controls.Add(this._excludeExchangeServersListBox);
            this.groupBox1.Controls.Add(this._includeExchangeServersListBox);
            this.groupBox1.Controls.Add(this.labelExchangeLyncArchivingDescription);
            this.groupBox1.Location = new System.Drawing.Point(12, 311);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(660, 323);
            this.groupBox1.TabIndex = 19;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Distributed Lync Exchange Archiving";
            // 
            // buttonAdvance
            // 
            this.buttonAdvance.Location = new System.Drawing.Point(534, 26);
            this.buttonAdvance.Name = "buttonAdvance";
            this.buttonAdvance.Size = new System.Drawing.Size(114, 26);
            this.buttonAdvance.TabIndex = 20;
            this.buttonAdvance.Text = "Advanced";
            this.buttonAdvance.UseVisualStyleBackColor = true;
            this.buttonAdvance.Click += new System.EventHandler(this.ButtonAdvance_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(376, 107);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(145, 13);
            this.label1.TabIndex = 19;
            this.label1.Text = "Excluded Exchange server(s)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 107);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(142, 13);
            this.label2.TabIndex = 18;
            this.label2.Text = "Included Exchange server(s)";
            // 
            // _includeExchangeServerButton
            // 
            this._includeExchangeServerButton.Location = new System.Drawing.Point(287, 197);
            this._includeExchangeServerButton.Name = "_includeExchangeServerButton";
            this._includeExchangeServerButton.Size = new System.Drawing.Size(86, 23);
            this._includeExchangeServerButton.TabIndex = 17;
            this._includeExchangeServerButton.Text = "<< Include";
            this._includeExchangeServerButton.UseVisualStyleBackColor = true;
            this._includeExchangeServerButton.Click += new System.EventHandler(this.IncludeExchangeServerButton_Click);
            // 
            // _excludeExchangeServerButton
            // 
            this._excludeExchangeServerButton.Location = new System.Drawing.Point(287, 159);
            this._excludeExchangeServerButton.Name = "_excludeExchangeServerButton";
            this._excludeExchangeServerButton.Size = new System.Drawing.Size(86, 23);
            this._excludeExchangeServerButton.TabIndex = 16;
            this._excludeExchangeServerButton.Text = "Exclude >>";
            this._excludeExchangeServerButton.UseVisualStyleBackColor = true;
            this._excludeExchangeServerButton.Click += new System.EventHandler(this.ExcludeExchangeServerButton_Click);
            // 
            // _excludeExchangeServersListBox
            // 
            this._excludeExchangeServersListBox.FormattingEnabled = true;
            this._excludeExchangeServersListBox.HorizontalScrollbar = true;
            this._excludeExchangeServersListBox.Location = new System.Drawing.Point(379, 123);
            this._excludeExchangeServersListBox.Name = "_excludeExchangeServersListBox";
            this._excludeExchangeServersListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this._excludeExchangeServersListBox.Size = new System.Drawing.Size(262, 186);
            this._excludeExchangeServersListBox.Sorted = true;
            this._excludeExchangeServersListBox.TabIndex = 13;
            // 
            // _includeExchangeServersListBox
            // 
            this._includeExchangeServersListBox.FormattingEnabled = true;
            this._includeExchangeServersListBox.HorizontalScrollbar = true;
            this._includeExchangeServersListBox.Location = new System.Drawing.Point(19, 123);
            this._includeExchangeServersListBox.Name = "_includeExchangeServersListBox";
            this._includeExchangeServersListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this._includeExchangeServersListBox.Size = new System.Drawing.Size(262, 186);
            this._includeExchangeServersListBox.Sorted = true;
            this._includeExchangeServersListBox.TabIndex = 12;
            // 
            // labelExchangeLyncArchivingDescription
            // 
            this.labelExchangeLyncArchivingDescription.AutoSize = true;
            this.labelExchangeLyncArchivingDescription.Location = new System.Drawing.Point(16, 26);
            this.labelExchangeLyncArchivingDescription.Name = "labelExchangeLyncArchivingDescription";
            this.labelExchangeLyncArchivingDescription.Size = new System.Drawing.Size(484, 78);
            this.labelExchangeLyncArchivingDescription.TabIndex = 0;
            this.labelExchangeLyncArchivingDescription.Text = resources.GetString("labelExchangeLyncArchivingDescription.Text");
            // 
            // LyncDistributedClientConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(686, 678);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.groupBoxLyncSQLArchiving);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LyncDistributedClientConfigForm";
            this.Text = "Distributed Lync Client Configuration";
            this.groupBoxLyncSQLArchiving.ResumeLayout(false);
            this.groupBoxLyncSQLArchiving.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
             
    }
}
