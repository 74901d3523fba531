using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Datacenter;
using Xunit;

namespace Backend.Tests.RedirectorManagerPart
{
    /// <summary>The main form's Refresh, with the Datacenter stand-in and a directory whose topology the test gives.</summary>
    public class RefreshTests
    {
        [Fact]
        public void RefreshListsTheExchange2003ServersByRoutingGroupWithTheirState()
        {
            using (DatacenterStandIn datacenter = new DatacenterStandIn(
                "<Datacenter><Customer id='1' name='Example'><Key value='SYNC-KEY' />" +
                "<Org name='Example'><Server displayName='EX1' e2k='true' sinkEnabled='false' /><Server displayName='EX2' e2k='true' sinkEnabled='true' /></Org>" +
                "</Customer></Datacenter>"))
            {
                File.WriteAllText(Path.Combine(datacenter.DataFolder, "valderas.xml"),
                    "<valderas><Valdera customer='1' name='valdera1' address='127.0.0.1' port='9000' key='VALDERA-KEY' /></valderas>");
                ConfigManager config = ConfigManager.Instance;
                config.SetValue("SYNC_REGISTRATION_COMPONENT", "Registration Key", "SYNC-KEY");
                config.SetValue("SYNC_REGISTRATION_COMPONENT", "Org Name", "Example");
                config.SetValue("VALDERA_COMPONENT", "name", "valdera1");
                config.SetValue("VALDERA_COMPONENT", "port", "9000");
                config.SetValue("VALDERA_COMPONENT", "registrationKey", "OLD-KEY");
                config.SetValue(ConfigManager.REDIRECTOR_MANAGER_COMPONENT, "ShowResults", 0);
                string providers = ProgramRunner.NewFolder();
                File.WriteAllText(Path.Combine(providers, "E2K.xml"),
                    "<providers><definitions><provider><desc sync='directory' system='E2K' class='Directory' name='Exchange Directory' provider='E2K.Directory'/>" +
                    "<impl type='" + typeof(TopologyProvider).AssemblyQualifiedName + "' config='TELLERA.Components.Synchronization.ProviderConfig, TELLERA'/></provider></definitions></providers>");
                config.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", providers);
                ProviderManager providerManager = new ProviderManager();
                providerManager.SaveProviderConfig("E2K.Directory", providerManager.CreateProviderConfig("E2K.Directory"));

                int messages = 0;
                using (Timer closer = new Timer { Interval = 200 })
                using (Form manager = new RedirectorManager.RedirectorManager())
                {
                    // A key the Datacenter does not know is reported once and ends the refresh. The messages are closed; at a
                    // second one the Datacenter learns the key, so that asking again would end.
                    closer.Tick += delegate
                    {
                        foreach (Form message in Application.OpenForms.Cast<Form>().Where(f => f.Text == "VALDERA").ToList())
                        {
                            message.Close();
                            string valderas = Path.Combine(datacenter.DataFolder, "valderas.xml");
                            if (++messages == 2) File.WriteAllText(valderas, File.ReadAllText(valderas).Replace("VALDERA-KEY", "OLD-KEY"));
                        }
                    };
                    closer.Start();
                    MethodInfo refresh = manager.GetType().GetMethod("btn_serverList_Click", BindingFlags.NonPublic | BindingFlags.Instance);
                    refresh.Invoke(manager, null);
                    Assert.Equal(1, messages);
                    Assert.Empty(manager.Controls.OfType<ListView>().Single().Items);

                    config.SetValue("VALDERA_COMPONENT", "registrationKey", "VALDERA-KEY");
                    refresh.Invoke(manager, null);

                    ListView servers = manager.Controls.OfType<ListView>().Single();
                    Assert.Equal(new[]
                    {
                        "First Routing Group",
                        "EX1|E2K3 SP 2|||This server is disabled in the TELLERA back end.",
                        "EX2|E2K3 SP 2|Not Properly Installed||The Redirector Sink is not properly installed or server is down",
                    }, servers.Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)).TrimEnd('|')));
                }
                DatacenterStandIn.ResetDatacenterClients();
            }
        }
    }

    /// <summary>A directory provider whose topology is one routing group of two Exchange 2003 servers and an Exchange 2007 one.</summary>
    public class TopologyProvider : IDirectorySyncProvider
    {
        public ProviderDesc Desc { get; private set; }
        public void Initialize(IProviderManager pm, ProviderDesc desc, ProviderConfig config) { Desc = desc; }
        public string ValidateConfiguration(ProviderConfig config) { return null; }
        public void Dispose() { }

        public TopologyData GetTopology()
        {
            Site site = new Site { displayName = "First Routing Group" };
            foreach (string name in new[] { "EX2", "EX1", "EX3" })
            {
                site.servers.Add(new Server
                {
                    displayName = name, internalName = name, networkAddress = name.ToLower() + ".example",
                    serialNumber = name == "EX3" ? "Version 8.0 (Build 685.24)" : "version 6.5 service pack 2",
                });
            }
            TopologyData topology = new TopologyData();
            topology.routingGroups.Add(site);
            return topology;
        }

        public IUserEnumerable GetUserAccountEnumerable(string[] attributes) { throw new NotSupportedException(); }
        public IUserEnumerable GetUserAccountsByServer(Server server, string[] attributes) { throw new NotSupportedException(); }
        public IDListEnumerable GetDistributionLists(TopologyData topologyData) { throw new NotSupportedException(); }
        public ICustomAccountEnumerable GetCustomAccounts(bool office365Enabled) { throw new NotSupportedException(); }
        public string GetEmailAddress(string primaryKey) { throw new NotSupportedException(); }
        public string GetOrgName() { throw new NotSupportedException(); }
        public TELLERA.Datacenter.Legacy.DirectoryService.AttributeData[] GetUserAttributes() { throw new NotSupportedException(); }
        public UserAccount GetUserAccountBySMTPEmailAddress(string smtpEmailAddress) { throw new NotSupportedException(); }
        public Store GetStore(string mailboxDBName) { throw new NotSupportedException(); }
        public void AddCloudTopology(ref TopologyData td, bool IsOffice365Enabled) { throw new NotSupportedException(); }
        public IUserEnumerable GetOffice365CloudUserAccountEnumerable(string[] attributes, string customLDAPQuery) { throw new NotSupportedException(); }
    }
}
