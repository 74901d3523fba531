using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TELLERA.Components.Config;
using TELLERA.Components.Registration;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Directory.Exchange;
using Xunit;

namespace Backend.Tests.Exchange
{
    /// <summary>The E2K.Directory provider as the core's ProviderManager loads it, reading Active Directory (slapd) over LDAP.</summary>
    public class E2KDirectoryProviderTests
    {
        private const string Config = "cn=Configuration,dc=contoso,dc=local";
        private const string AdminGroup = "cn=First Administrative Group,cn=Contoso," + Config;
        private const string Server = "cn=EX1," + AdminGroup;
        private const string Store = "cn=Mailbox Store (EX1)," + Server;
        private const string Legacy = "/o=Contoso/ou=First Administrative Group";

        private static string Entry(string dn, string objectClass, params string[] values)
        {
            string category = objectClass == "user" ? "person" : objectClass;
            var lines = new List<string> { "dn: " + dn, "objectClass: " + objectClass, "objectClass: extensibleObject",
                "objectCategory: cn=" + category + ",cn=Schema," + Config, "objectCategory: " + category, "distinguishedName: " + dn };
            for (int i = 0; i < values.Length; i += 2) lines.Add(values[i] + ": " + values[i + 1]);
            return string.Join("\n", lines) + "\n\n";
        }

        private static string User(string cn, string nick, string store, string control)
        {
            return Entry("cn=" + cn + ",cn=Users,dc=contoso,dc=local", "user", "displayName", cn, "mailNickname", nick, "sAMAccountName", nick,
                "mail", nick + "@contoso.local", "proxyAddresses", "SMTP:" + nick + "@contoso.local", "proxyAddresses", "smtp:" + nick + "@corp.contoso.local",
                "legacyExchangeDN", Legacy + "/cn=Recipients/cn=" + nick, "homeMDB", store, "userAccountControl", control);
        }

        internal static readonly string Directory =
            "dn: dc=contoso,dc=local\nobjectClass: organization\nobjectClass: dcObject\ndc: contoso\no: contoso\n\n" +
            Entry(Config, "container", "cn", "Configuration") +
            Entry("cn=Contoso," + Config, "msExchOrganizationContainer", "cn", "Contoso") +
            Entry(AdminGroup, "msExchAdminGroup", "name", "First Administrative Group", "legacyExchangeDN", Legacy) +
            Entry("cn=First Routing Group," + AdminGroup, "msExchRoutingGroup", "name", "First Routing Group") +
            Entry(Server, "msExchExchangeServer", "name", "EX1", "legacyExchangeDN", Legacy + "/cn=Configuration/cn=Servers/cn=EX1",
                "msExchHomeRoutingGroup", "cn=First Routing Group," + AdminGroup, "serialNumber", "Version 6.5 (Build 7638.2: Service Pack 2)",
                "networkAddress", "ncacn_ip_tcp:ex1.contoso.local", "heuristics", "4") +
            Entry(Store, "msExchPrivateMDB", "name", "Mailbox Store (EX1)", "msExchOwningServer", Server,
                "legacyExchangeDN", Legacy + "/cn=Configuration/cn=Servers/cn=EX1/cn=Microsoft Private MDB") +
            Entry("cn=Users,dc=contoso,dc=local", "container", "cn", "Users") +
            User("Ann Lee", "ann", Store, "512") +
            User("Bob Ray", "bob", Store, "514") +
            Entry("cn=Carl Berg,cn=Users,dc=contoso,dc=local", "contact", "displayName", "Carl Berg", "mailNickname", "carl", "mail", "carl@example.com",
                "legacyExchangeDN", Legacy + "/cn=Recipients/cn=carl", "proxyAddresses", "SMTP:carl@example.com") +
            Entry("cn=Sales,cn=Users,dc=contoso,dc=local", "group", "displayName", "Sales", "mail", "sales@contoso.local", "mailNickname", "sales",
                "legacyExchangeDN", Legacy + "/cn=Recipients/cn=sales", "groupType", "8",
                "member", "cn=Ann Lee,cn=Users,dc=contoso,dc=local", "member", "cn=Carl Berg,cn=Users,dc=contoso,dc=local");

        [Fact]
        public void TheDirectoryProviderReadsTopologyUsersAndDistributionListsFromActiveDirectory()
        {
            using (var ad = new ActiveDirectoryStandIn("dc=contoso,dc=local", Directory))
            {
                // The install writes the root parameters, the Sync Manager's registration its key.
                TELLERA.Utils.Registry.TELLERARootRegistryParameters.SaveWebservicesUrl("http://127.0.0.1:1/tellera");
                new LocalRegistration { Key = "1.KEY", OrgName = "Contoso" }.Save();
                ConfigManager.Instance.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers"));
                var manager = new ProviderManager();
                var config = (E2KDirectoryProviderConfig)manager.CreateProviderConfig("E2K.Directory");
                config.Server = "127.0.0.1";
                config.Port = ad.Port;
                config.TreeString = "contoso.local";
                Assert.Null(manager.ValidateProviderConfig("E2K.Directory", config));
                Assert.True(manager.SaveProviderConfig("E2K.Directory", config));

                using (var directory = (IDirectorySyncProvider)manager.GetProvider("E2K.Directory"))
                {
                    TopologyData topology = directory.GetTopology();
                    Site adminGroup = topology.adminGroups.Cast<Site>().Single();
                    Server server = adminGroup.servers.Cast<Server>().Single();
                    Assert.Equal(new object[] { server }, topology.routingGroups.Cast<Site>().Single().servers.Cast<object>());
                    Assert.Equal(new[] { "First Administrative Group", "EX1", "ex1.contoso.local", "Mailbox Store (EX1)" },
                        new[] { adminGroup.displayName, server.displayName, server.networkAddress, server.stores.Cast<Store>().Single().displayName });

                    // Bob's account is disabled (userAccountControl 514): his mailbox is not synchronised, he
                    // comes as a custom account, as the contact Carl does.
                    UserAccount ann = directory.GetUserAccountEnumerable(new string[0]).Cast<UserAccount>().Single();
                    Assert.Equal("cn=ann,cn=recipients,ou=first administrative group,o=contoso", ann.SystemID);
                    Assert.Contains("ann@corp.contoso.local", ann.EmailAddresses.Cast<string>());
                    Assert.Equal(new[] { "ex1", (Legacy + "/cn=Configuration/cn=Servers/cn=EX1/cn=Microsoft Private MDB").ToLower() },
                        new[] { ann.HomeServerDisplayName, ann.MailboxLocation });
                    Assert.Equal("Ann Lee", directory.GetUserAccountBySMTPEmailAddress("ann@corp.contoso.local").DisplayName);

                    Assert.Equal(new[] { "Bob Ray", "Carl Berg" }, directory.GetCustomAccounts(false).Cast<UserAccount>().Select(c => c.DisplayName).OrderBy(n => n));
                    DistributionList sales = directory.GetDistributionLists(topology).Cast<DistributionList>().Single();
                    Assert.Equal("sales@contoso.local", sales.EmailAddresses.Cast<string>().Single());
                    Assert.Equal(new[] { "cn=ann lee,cn=users,dc=contoso,dc=local", "cn=carl berg,cn=users,dc=contoso,dc=local" },
                        sales.Members.Select(m => m.DistinguishedName).OrderBy(n => n));
                }
            }
            // The provider's searches made the shared Datacenter clients from the registry: they are made again for later tests.
            DatacenterStandIn.ResetDatacenterClients();
        }
    }
}
