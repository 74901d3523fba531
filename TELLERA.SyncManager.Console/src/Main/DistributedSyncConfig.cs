/*
 * A WinForms control that lets an operator split the servers found by the directory sync provider
 * into included and excluded lists for distributed mailbox sync. The constructor loads the
 * distributed sync settings. OnLoad reads the provider's topology, fills the two lists from text
 * files in the distributed directory, and leaves every other server in the all-servers list.
 * Buttons move the selected entries between lists, and Save writes the lists back one address per
 * line. Nothing loads or saves unless DistributedSync is 1, and the excluded list is shown, moved
 * and saved only on a primary node.
 */
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Datacenter.Services;
using TELLERA.SyncManager.Core;
using TELLERA.SyncManager.Mailbox;
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TELLERA.SyncManager.Console.Main
{
    public class DistributedSyncConfig : UserControl
    {
        /// <summary>
        /// Loaded once in the constructor; its DistributedSync, isPrimary and DistributedDirectory
        /// values drive both loading and saving.
        /// </summary>
        private DistributedMailboxSyncData m_syncData;
        /// <summary>
        /// Set only in OnLoad and false until then, so the exclude buttons and the excluded save
        /// depend on OnLoad having run.
        /// </summary>
        private bool m_isPrimary;

        public DistributedSyncConfig()
        {
            InitializeComponent();
            m_syncData = ApplicationState.LoadDistributedSync();
        }

        public void Save()
        {
            // Same guard as OnLoad; when sync is not distributed the lists were never filled, so
            // saving would write empty files.
            if (m_syncData.DistributedSync != 1)
            {
                s_log.Info("Sync not distributed. Not saving data.");
                return;
            }

            SaveFile(MailboxWorkManager.INCLUDE_FILE_NAME, _includedServersListBox);

            // On a non-primary node the excluded list is hidden and its file is left untouched.
            if(m_isPrimary)
            {
                SaveFile(MailboxWorkManager.EXCLUDE_FILE_NAME, _excludedServersListBox);
            }
        }

        #region Events

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            // The original cursor is restored in finally, which also covers the early return
            // below.
            Cursor cursor = Cursor;
            try
            {
                Cursor = Cursors.WaitCursor;

                // Cleared before the mode check, so all three lists are empty even when
                // distributed sync is off.
                _allServersListBox.Items.Clear();
                _includedServersListBox.Items.Clear();
                _excludedServersListBox.Items.Clear();

                if (m_syncData.DistributedSync != 1)
                {
                    s_log.Info("Sync not distributed. Not loading data.");
                    return;
                }

                m_isPrimary = (m_syncData.isPrimary == 1);
                if (!m_isPrimary)
                {
                    _excludedServersLabel.Visible = false;
                    _excludedServersListBox.Visible = false;
                    _addExcludedButton.Visible = false;
                    _removeExcludedButton.Visible = false;
                    // Stretches the included list to the full height of the all-servers list,
                    // filling the space of the hidden excluded controls.
                    _includedServersListBox.Height = _allServersListBox.Height;
                }

                // Get server list
                IProviderManager manager = ApplicationState.getInstance().componentContext.synchronizationComponent.ProviderManager;

                ITaskManager itm = ApplicationState.getInstance().SyncManagerClient.TaskManager;
                // The task with DirectoryTaskId supplies the provider ID that selects the
                // directory sync provider.
                TaskDesc taskDesc = itm.Tasks[ApplicationState.getInstance().DirectoryTaskId];
                IDirectorySyncProvider provider = (IDirectorySyncProvider)manager.GetProvider(taskDesc.ProviderID);
                List<string> allServers = new List<string>();
                // The as-cast yields null when the provider is not disposable, and using skips
                // disposal of a null resource.
                using (provider as IDisposable)
                {
                    TopologyData topology = provider.GetTopology();
                    foreach (Server server in topology.Servers)
                    {
                        // Lowercased to match file entries, which LoadFile lowercases and trims;
                        // the Contains check in LoadSettings is case-sensitive.
                        allServers.Add(server.networkAddress.ToLower());
                    }
                }

                // Load all settings
                LoadSettings(MailboxWorkManager.INCLUDE_FILE_NAME, _includedServersListBox, allServers);
                // A server named in both files shows in both lists and is removed from allServers
                // either way.
                LoadSettings(MailboxWorkManager.EXCLUDE_FILE_NAME, _excludedServersListBox, allServers);

                // Populate discovered servers
                allServers.Sort();
                // Sorted after both loads, so it holds only servers named in neither file.
                _allServersListBox.Items.AddRange(allServers.ToArray());
            }
            finally
            {
                Cursor = cursor;
            }
        }

        /// <summary>
        /// Example: allServers {a, b, c} and file lines "B " and "d" give the control b and d, and
        /// allServers becomes {a, c}. An entry missing from the topology, like d, still appears.
        /// </summary>
        private void LoadSettings(string fileName, ListBox control, List <string>allServers)
        {
            List<string> settings = LoadFile(Path.Combine(m_syncData.DistributedDirectory, fileName));
            if (settings.Count > 0)
            {
                settings.Sort();
                control.Items.AddRange(settings.ToArray());
                allServers.RemoveAll(target => settings.Contains(target));
            }
        }

        private List<string> LoadFile(string fileName)
        {
            // A missing file counts as an empty list, leaving allServers unchanged.
            if(!File.Exists(fileName))
            {
                return new List<string>();
            }
            string[] fileLines = File.ReadAllLines(fileName);
            var returnList = new List<string>(fileLines.Length);

            foreach (string line in fileLines)
            {
                // Blank lines become empty strings and are kept.
                returnList.Add(line.ToLower().Trim());
            }
            return returnList;
        }

        private void SaveFile(string fileName, ListBox control)
        {
            // Extract items from list
            List<string> items = new List<string>(control.Items.Count);
            foreach (var item in control.Items)
            {
                // Only strings are ever added to these list boxes, so the cast yields the address
                // text.
                items.Add(item as string);
            }

            // Ensure directory exists
            if (!Directory.Exists(m_syncData.DistributedDirectory))
            {
                Directory.CreateDirectory(m_syncData.DistributedDirectory);
            }

            // Write to specified file
            File.WriteAllLines(Path.Combine(m_syncData.DistributedDirectory, fileName), items.ToArray());
        }

        /// <summary>
        /// Moves the selected items from the source list box to the target list box, while sorting the result
        /// </summary>
        /// <param name="selectedListBox">Source of the items to move (user selects this)</param>
        /// <param name="targetListBox">Target to move the items into</param>
        private void MoveSelectedItems(ListBox selectedListBox, ListBox targetListBox)
        {
            // The selection is copied first because removing items below changes SelectedItems.
            ArrayList selectedItems = new ArrayList();
            foreach (object itemObject in selectedListBox.SelectedItems)
            {
                selectedItems.Add(itemObject);
            }
            if (selectedItems.Count == 0)
            {
                return;
            }
            targetListBox.Items.AddRange(selectedItems.ToArray());
            // The whole target list is re-sorted, so moved items merge into order rather than
            // being appended.
            ArrayList sortedList = new ArrayList(targetListBox.Items);
            sortedList.Sort();
            targetListBox.Items.Clear();
            targetListBox.Items.AddRange(sortedList.ToArray());
            // Remove deletes the first equal item from the source, one per moved entry.
            foreach (object item in selectedItems)
            {
                selectedListBox.Items.Remove(item);
            }
        }

        private void AddIncludedButtonClick(object sender, EventArgs e)
        {
            MoveSelectedItems(_allServersListBox, _includedServersListBox);
        }

        private void RemoveIncludedButtonClick(object sender, EventArgs e)
        {
            MoveSelectedItems(_includedServersListBox, _allServersListBox);
        }

        private void AddExcludedButtonClick(object sender, EventArgs e)
        {
            // Hiding the buttons is backed by this check, so non-primary nodes cannot change the
            // excluded list.
            if(!m_isPrimary) return;
            MoveSelectedItems(_allServersListBox, _excludedServersListBox);
        }

        private void RemoveExcludedButtonClick(object sender, EventArgs e)
        {
            if (!m_isPrimary) return;
            MoveSelectedItems(_excludedServersListBox, _allServersListBox);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._allServersListBox = new System.Windows.Forms.ListBox();
            this._includedServersListBox = new System.Windows.Forms.ListBox();
            this._excludedServersListBox = new System.Windows.Forms.ListBox();
            this._serverListLabel = new System.Windows.Forms.Label();
            this._includedServersLabel = new System.Windows.Forms.Label();
            this._excludedServersLabel = new System.Windows.Forms.Label();
            this._addIncludedButton = new System.Windows.Forms.Button();
            this._addExcludedButton = new System.Windows.Forms.Button();
            this._removeExcludedButton = new System.Windows.Forms.Button();
            this._removedIncludedButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _allServersListBox
            // 
            this._allServersListBox.FormattingEnabled = true;
            this._allServersListBox.Location = new System.Drawing.Point(0, 24);
            this._allServersListBox.Name = "_allServersListBox";
            this._allServersListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this._allServersListBox.Size = new System.Drawing.Size(262, 238);
            this._allServersListBox.TabIndex = 0;
            // 
            // _includedServersListBox
            // 
            this._includedServersListBox.FormattingEnabled = true;
            this._includedServersListBox.Location = new System.Drawing.Point(360, 24);
            this._includedServersListBox.Name = "_includedServersListBox";
            this._includedServersListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this._includedServersListBox.Size = new System.Drawing.Size(250, 95);
            this._includedServersListBox.TabIndex = 1;
            // 
            // _excludedServersListBox
            // 
            this._excludedServersListBox.FormattingEnabled = true;
            this._excludedServersListBox.Location = new System.Drawing.Point(360, 155);
            this._excludedServersListBox.Name = "_excludedServersListBox";
            this._excludedServersListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this._excludedServersListBox.Size = new System.Drawing.Size(250, 108);
            this._excludedServersListBox.TabIndex = 2;
            // 
            // _serverListLabel
            // 
            this._serverListLabel.AutoSize = true;
            this._serverListLabel.Location = new System.Drawing.Point(3, 6);
            this._serverListLabel.Name = "_serverListLabel";
            this._serverListLabel.Size = new System.Drawing.Size(57, 13);
            this._serverListLabel.TabIndex = 3;
            this._serverListLabel.Text = "Server List";
            // 
            // _includedServersLabel
            // 
            this._includedServersLabel.AutoSize = true;
            this._includedServersLabel.Location = new System.Drawing.Point(357, 6);
            this._includedServersLabel.Name = "_includedServersLabel";
            this._includedServersLabel.Size = new System.Drawing.Size(87, 13);
            this._includedServersLabel.TabIndex = 4;
            this._includedServersLabel.Text = "Included Servers";
            // 
            // _excludedServersLabel
            // 
            this._excludedServersLabel.AutoSize = true;
            this._excludedServersLabel.Location = new System.Drawing.Point(357, 137);
            this._excludedServersLabel.Name = "_excludedServersLabel";
            this._excludedServersLabel.Size = new System.Drawing.Size(90, 13);
            this._excludedServersLabel.TabIndex = 5;
            this._excludedServersLabel.Text = "Excluded Servers";
            // 
            // _addIncludedButton
            // 
            this._addIncludedButton.Location = new System.Drawing.Point(268, 40);
            this._addIncludedButton.Name = "_addIncludedButton";
            this._addIncludedButton.Size = new System.Drawing.Size(86, 23);
            this._addIncludedButton.TabIndex = 6;
            this._addIncludedButton.Text = "Add >>";
            this._addIncludedButton.UseVisualStyleBackColor = true;
            this._addIncludedButton.Click += new System.EventHandler(this.AddIncludedButtonClick);
            // 
            // _addExcludedButton
            // 
            this._addExcludedButton.Location = new System.Drawing.Point(268, 196);
            this._addExcludedButton.Name = "_addExcludedButton";
            this._addExcludedButton.Size = new System.Drawing.Size(86, 23);
            this._addExcludedButton.TabIndex = 7;
            this._addExcludedButton.Text = "Add >>";
            this._addExcludedButton.UseVisualStyleBackColor = true;
            this._addExcludedButton.Click += new System.EventHandler(this.AddExcludedButtonClick);
            // 
            // _removeExcludedButton
            // 
            this._removeExcludedButton.Location = new System.Drawing.Point(268, 225);
            this._removeExcludedButton.Name = "_removeExcludedButton";
            this._removeExcludedButton.Size = new System.Drawing.Size(86, 23);
            this._removeExcludedButton.TabIndex = 8;
            this._removeExcludedButton.Text = "<< Remove";
            this._removeExcludedButton.UseVisualStyleBackColor = true;
            this._removeExcludedButton.Click += new System.EventHandler(this.RemoveExcludedButtonClick);
            // 
            // _removedIncludedButton
            // 
            this._removedIncludedButton.Location = new System.Drawing.Point(268, 67);
            this._removedIncludedButton.Name = "_removedIncludedButton";
            this._removedIncludedButton.Size = new System.Drawing.Size(86, 23);
            this._removedIncludedButton.TabIndex = 9;
            this._removedIncludedButton.Text = "<< Remove";
            this._removedIncludedButton.UseVisualStyleBackColor = true;
            this._removedIncludedButton.Click += new System.EventHandler(this.RemoveIncludedButtonClick);
            // 
            // DistributedSyncConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._removedIncludedButton);
            this.Controls.Add(this._removeExcludedButton);
            this.Controls.Add(this._addExcludedButton);
            this.Controls.Add(this._addIncludedButton);
            this.Controls.Add(this._excludedServersLabel);
            this.Controls.Add(this._includedServersLabel);
            this.Controls.Add(this._serverListLabel);
            this.Controls.Add(this._excludedServersListBox);
            this.Controls.Add(this._includedServersListBox);
            this.Controls.Add(this._allServersListBox);
            this.Name = "DistributedSyncConfig";
            this.Size = new System.Drawing.Size(613, 263);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private ListBox _allServersListBox;
        private ListBox _includedServersListBox;
        private ListBox _excludedServersListBox;
        private Label _serverListLabel;
        private Label _includedServersLabel;
        private Label _excludedServersLabel;
        private Button _addIncludedButton;
        private Button _addExcludedButton;
        private Button _removeExcludedButton;
        private Button _removedIncludedButton;

        /// <summary>
        /// Shared logger that records why Save or OnLoad skipped their work.
        /// </summary>
        private static ILog s_log = LogManager.GetLogger(typeof(DistributedSyncConfig));
    }
}
