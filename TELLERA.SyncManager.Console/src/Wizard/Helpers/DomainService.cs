/*
 * Fills wizard view models with Active Directory data gathered off the UI thread.
 * LoadDomainControllers queries the forest configuration for global catalog servers, adds their
 * host names in lower case and selects the first, with LoadingDCs raised during the work.
 * LoadDomains reads the forest's tree names through ADSI and joins them into one newline-separated
 * string, raising LoadingDomains while it waits.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Text;
using System.Threading.Tasks;
using TELLERA.SyncManager.Console.Wizard.ViewModels;

namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    public class DomainService:IDomainService
    {
        public async Task LoadDomainControllers(UserAccountsRetrievalViewModel model)
        {
            // The old list is cleared before the lookup, so when nothing is found the model ends
            // with an empty list and SelectedServer keeps its previous value.
            model.Servers.Clear();
            model.LoadingDCs = true;

            // The task is created cold and started explicitly; FindGlobalCatalogServers catches
            // its own exceptions, so the await yields a list that may be empty or partial.
            var task = new Task<List<string>>(FindGlobalCatalogServers);
            task.Start();
            var servers = await task;
            
            foreach (var server in servers)
            {
                model.Servers.Add(server.ToLower());
            }

            if (model.Servers.Count > 0)
            {
                model.SelectedServer = model.Servers[0];
            }

            model.LoadingDCs = false;
        }

        /// <summary>
        /// async void: exceptions from the tree lookup, including ADSI failures, are caught
        /// here and leave the tree list empty.
        /// </summary>
        public async void LoadDomains(PortsAndProtocolsViewModel model)
        {
            model.TreeDomains = string.Empty;
            
            var task = Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(1000);
                List<string> list = new List<string>();
                ActiveDs.ADSystemInfo systemInfo = new ActiveDs.ADSystemInfoClass();
                // GetTrees returns an untyped array of tree names, which is copied into a list of
                // strings after the one-second pause above.
                Array treesList = (Array)systemInfo.GetTrees();
                foreach (string domain in treesList )
                {
                    list.Add(domain);
                }
                return list;
            });

            model.LoadingDomains = true;
            List<string> domains;
            try
            {
                domains = await task;
            }
            catch (Exception)
            {
                domains = new List<string>();
            }
            finally
            {
                model.LoadingDomains = false;
            }

            var trees = new StringBuilder();
            foreach (string domain in domains)
            {
                trees.AppendLine(domain);
            }
            // Each name is followed by a line break, so trees "a.local" and "b.local" give two
            // lines; an empty or failed lookup gives an empty string.
            model.TreeDomains = trees.ToString();
        }

        private List<string> FindGlobalCatalogServers()
        {
            var strings = new List<string>();

            try
            {
                //Loop through all global catalog servers in the forest
                const string Root = "GC://rootDSE";
                DirectoryEntry rootDSE = new DirectoryEntry(Root);
                // Points at the configuration partition on the host that answered the rootDSE
                // bind, using its dnsHostName and configurationNamingContext.
                string path = "LDAP://" + rootDSE.Properties["dnsHostName"][0] + ":0/" + rootDSE.Properties["configurationNamingContext"][0];

                DirectoryEntry adRoot = new DirectoryEntry(path);
                adRoot.AuthenticationType = AuthenticationTypes.Secure | AuthenticationTypes.Delegation | AuthenticationTypes.ServerBind;

                // The OID is the LDAP bitwise-AND matching rule, so this selects nTDSDSA objects
                // whose options value has bit 1 set, the flag Active Directory uses to mark a
                // global catalog.
                var filter = "(&(objectCategory=nTDSDSA)(options:1.2.840.113556.1.4.803:=1))";
                var ds = new DirectorySearcher(adRoot, filter, new[] { "distinguishedName" });
                var searchResults = ds.FindAll();
                foreach (SearchResult result in searchResults)
                {
                    var entry = result.GetDirectoryEntry();
                    // An nTDSDSA object sits under its server object, which holds the host name,
                    // so the parent is read instead of the result itself.
                    foreach (var value in entry.Parent.Properties["dnsHostName"])
                    {
                        strings.Add(value.ToString());
                    }
                }
            }
            catch (Exception)
            {
                //do nothing
            }

            // A failure part-way through returns the names gathered before it.
            return strings;
        }
    }
}
