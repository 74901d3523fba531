/*
 * Edits the server setting of an E2KDirectoryProviderConfig, offering either a drop-down of global
 * catalog servers found in Active Directory or a plain text box. When the base class hands in a
 * config, OnSetConfig first queries the directory, and that query decides through m_useCombo which
 * of the two controls is shown and filled. OnGetConfig later reads the same control back into the
 * config. The Advanced button opens E2KAdvancedSettingsForm for the port, result limit and trees,
 * and writes them into the config on OK. Tree lists are stored as one lowercase,
 * semicolon-separated string built by ParseTreeArray, and are filled from the directory when the
 * config holds none.
 */
using System;
using System.Web;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Collections;
using System.ComponentModel;
using System.Security.Authentication;
using log4net;

namespace TELLERA.Components.Synchronization.Directory.Exchange 
{
    public class E2KConfigEditor : TELLERA.Components.Synchronization.ProviderConfigEditor
    {
        private System.Windows.Forms.Label serverNameLabel;
        private System.Windows.Forms.TextBox serverNameTextBox;
        private System.Windows.Forms.Button button_Advanced;
        private System.Windows.Forms.ComboBox combo_GCList;
        private System.Windows.Forms.Label label_GCList;
 
        /// <summary>
        /// Set only by FindGlobalCatalogServers: true when at least one global catalog was found,
        /// and left unchanged when the search throws.
        /// </summary>
        bool m_useCombo = false;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public E2KConfigEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called by base class to set properties
        /// </summary>
        /// <param name="providerConfig"></param>
        protected override void OnSetConfig(TELLERA.Components.Synchronization.ProviderConfig providerConfig)
        {
            E2KDirectoryProviderConfig config = providerConfig as E2KDirectoryProviderConfig;
            // Must run before m_useCombo is read, because this search is what sets it.
            System.Collections.IList servers = this.FindGlobalCatalogServers();
            if (m_useCombo)
            {
                foreach (String strName in servers)
                {
                    // Names are lowercased so that the lookup of the saved server below matches
                    // regardless of case.
                    combo_GCList.Items.Add(strName.ToLower());
                }
                // A server string of one character or fewer is treated as unset and the first
                // found server is selected; index 0 exists because the combo is used only when the
                // list is non-empty.
                if (config.Server != null && config.Server.Length > 1)
                {
                    combo_GCList.SelectedItem = config.Server.ToLower();
                    // Selecting a value that is not in the list leaves SelectedItem null, so the
                    // saved server is added and selected, which keeps it from being lost.
                    if (combo_GCList.SelectedItem == null)
                    {
                        String strSetting = config.Server.ToLower();
                        combo_GCList.Items.Add(strSetting);
                        combo_GCList.SelectedItem = strSetting;
                    }
                }
                else
                {
                    combo_GCList.SelectedIndex = 0;
                }	
                this.EnableGCList();
            }
            else
            {
                serverNameTextBox.Text = config.Server;
                this.DisableGCList();
            }
        }

        /// <summary>
        /// Called by base class to get properties
        /// </summary>
        /// <param name="providerConfig"></param>
        /// <returns></returns>
        protected override TELLERA.Components.Synchronization.ProviderConfig OnGetConfig(TELLERA.Components.Synchronization.ProviderConfig providerConfig)
        {
            E2KDirectoryProviderConfig config = providerConfig as E2KDirectoryProviderConfig;
            if (m_useCombo)
            {
                // Reads Text rather than SelectedItem, so a name typed into the combo is saved as
                // well.
                string server = combo_GCList.Text; 
                config.Server = server;
            }
            else 
            {
                config.Server = serverNameTextBox.Text;
            }	

            // A missing tree string, or one shorter than two characters, is replaced by all trees
            // reported by the directory.
            if (config.TreeString == null || config.TreeString.Length < 2)
            {
                config.TreeString = ParseTreeArray(E2KAdvancedSettingsForm.GetTreesFromGC());
            }

            return config;
        }

        /// <summary>
        /// Joins tree names lowercased with ';' and skips repeats. For ["A", "b", "a"] the loop
        /// builds "a;b;", because the separator is added before the last name turns out to be a
        /// repeat; the trailing ';' is then removed, giving "a;b". An empty array gives an empty
        /// string.
        /// </summary>
        private string ParseTreeArray(String[] trees)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(trees.Length * 50);
            int i = 0;
            int len = trees.Length;
            ArrayList NT4List = new ArrayList();

            for (i = 0; i < len; ++i)
            {
                String strDomain = trees[i].ToLower();
                if (!NT4List.Contains(strDomain))
                {
                    builder.Append(strDomain);
                    if (i < len - 1)
                    {
                        builder.Append(";");
                    }
                    NT4List.Add(strDomain);
                }
            }
            string strAll = builder.ToString();
            if (strAll.EndsWith(";", System.StringComparison.CurrentCulture))
                return builder.Remove(builder.Length - 1, 1).ToString();
            else
                return builder.ToString();
        }

        private void DisableGCList()
        {
            this.serverNameTextBox.Visible = true;
            this.serverNameLabel.Visible = true;
            this.combo_GCList.Visible = false;
            this.label_GCList.Visible = false;
        }

        private void EnableGCList()
        {
            this.serverNameTextBox.Visible = false;
            this.serverNameLabel.Visible = false;
            this.combo_GCList.Visible = true;
            this.label_GCList.Visible = true;
        }

        private System.Collections.ArrayList FindGlobalCatalogServers()
        {
            System.Collections.ArrayList globalCatalog = new System.Collections.ArrayList(10);
            try
            {
                // Connect to the GC to retrieve the forest root information.
                String ldapbase = "GC://rootDSE";
                // rootDSE on the global catalog supplies the host name and the configuration
                // naming context used to build the next path.
                System.DirectoryServices.DirectoryEntry directory = new System.DirectoryServices.DirectoryEntry(ldapbase);

                // Reconnect to the domain to enumerate DCs in the forest.
                ldapbase = "LDAP://" + directory.Properties["dnsHostName"][0] + ":0/" + directory.Properties["configurationNamingContext"][0];
                directory = new System.DirectoryServices.DirectoryEntry(ldapbase);

                directory.AuthenticationType = System.DirectoryServices.AuthenticationTypes.Secure | 
                    System.DirectoryServices.AuthenticationTypes.Delegation |
                    System.DirectoryServices.AuthenticationTypes.ServerBind;

                string filter = "(&(objectCategory=nTDSDSA)(options:1.2.840.113556.1.4.803:=1))";// only return GC servers

                DirectorySearcher dsr = new DirectorySearcher(
                    directory, filter, new string[] { "distinguishedName" });

                SearchResultCollection results = dsr.FindAll();

                foreach (SearchResult sr in results)
                {
                    // Each match is a directory service settings object; its parent carries the
                    // dnsHostName values that are collected.
                    DirectoryEntry result = sr.GetDirectoryEntry();

                    // add the dns host name for this global catalog server to
                    // the domain collection for the domain entry
                    foreach (object server in result.Parent.Properties["dnsHostName"])
                    {
                        globalCatalog.Add(server);	// save the GC servers as well					
                    }
                }

                // If we found some GCs, use the combo box. Otherwise use edit control
                if (globalCatalog.Count > 0)
                {
                    m_useCombo = true;
                }
                else 
                {
                    m_useCombo = false;
                }
            }
            catch(System.Exception)
            {

            }
            // On any failure, such as an unreachable directory, this returns whatever names were
            // gathered before the exception, and m_useCombo keeps its previous value.
            return globalCatalog;
        }

        /// <summary> 
        /// Clean up any resources being used.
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

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.serverNameLabel = new System.Windows.Forms.Label();
            this.serverNameTextBox = new System.Windows.Forms.TextBox();
            this.button_Advanced = new System.Windows.Forms.Button();
            this.combo_GCList = new System.Windows.Forms.ComboBox();
            this.label_GCList = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // serverNameLabel
            // 
            this.serverNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.serverNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.serverNameLabel.Location = new System.Drawing.Point(3, 0);
            this.serverNameLabel.Name = "serverNameLabel";
            this.serverNameLabel.Size = new System.Drawing.Size(272, 20);
            this.serverNameLabel.TabIndex = 0;
            this.serverNameLabel.Text = "AD Server:";
            this.serverNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // serverNameTextBox
            // 
            this.serverNameTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.serverNameTextBox.Location = new System.Drawing.Point(3, 25);
            this.serverNameTextBox.Name = "serverNameTextBox";
            this.serverNameTextBox.Size = new System.Drawing.Size(274, 20);
            this.serverNameTextBox.TabIndex = 1;
            // 
            // button_Advanced
            // 
            this.button_Advanced.Location = new System.Drawing.Point(184, 51);
            this.button_Advanced.Name = "button_Advanced";
            this.button_Advanced.Size = new System.Drawing.Size(96, 23);
            this.button_Advanced.TabIndex = 3;
            this.button_Advanced.Text = "Advanced ...";
            this.button_Advanced.Click += new System.EventHandler(this.button_Advanced_Click);
            // 
            // combo_GCList
            // 
            this.combo_GCList.Location = new System.Drawing.Point(3, 26);
            this.combo_GCList.Name = "combo_GCList";
            this.combo_GCList.Size = new System.Drawing.Size(277, 21);
            this.combo_GCList.TabIndex = 2;
            // 
            // label_GCList
            // 
            this.label_GCList.BackColor = System.Drawing.Color.Transparent;
            this.label_GCList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label_GCList.Location = new System.Drawing.Point(3, 3);
            this.label_GCList.Name = "label_GCList";
            this.label_GCList.Size = new System.Drawing.Size(272, 20);
            this.label_GCList.TabIndex = 0;
            this.label_GCList.Text = "Global Catalog Server:";
            this.label_GCList.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // E2KConfigEditor
            // 
            this.Controls.Add(this.button_Advanced);
            this.Controls.Add(this.combo_GCList);
            this.Controls.Add(this.label_GCList);
            this.Controls.Add(this.serverNameLabel);
            this.Controls.Add(this.serverNameTextBox);
            this.Name = "E2KConfigEditor";
            this.Size = new System.Drawing.Size(280, 87);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private void button_Advanced_Click(object sender, System.EventArgs e)
        {
            // The dialog's accepted values are written straight into this config object.
            E2KDirectoryProviderConfig config = ProviderConfig as E2KDirectoryProviderConfig;

            E2KAdvancedSettingsForm dlg = new E2KAdvancedSettingsForm();

            dlg.Port = config.Port;
            dlg.MaxResults = config.MaxResults;
            // Setting the trees after construction replaces the list the dialog fetched from the
            // directory in its constructor.
            dlg.DomainTrees = config.Trees;

            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                config.Port = dlg.Port;
                config.MaxResults = dlg.MaxResults;
                // Accepting the dialog turns UseGCQuery off and stores the edited trees in the
                // joined lowercase form.
                config.UseGCQuery = false;
                config.TreeString = ParseTreeArray( dlg.DomainTrees);
            }
        }
    }
}
