/*
 * Lists server computers and sites by running cmdlets on a caller-supplied runspace pool and
 * turning each returned object into a typed info record. Both methods follow one path: run the
 * cmdlet through the inherited executor, copy selected properties from each dynamic result, log
 * the count and return the list.
 */
namespace TELLERA.Powershell.Lync
{
    using TELLERA.Powershell;
    using TELLERA.Powershell.Lync;
    using System.Collections.Generic;
    using System.Management.Automation.Runspaces;

    public partial class LyncPowershellWrapper : CmdletExecutor
    {
        private const string ArchivingDatabase = "ArchivingDatabase";
        private const string PersistentChatDatabase = "PersistentChatDatabase";

        public List<LyncComputerInfo> GetCsComputer(RunspacePool runspacePool)
        {
            _logger.Debug("Enter GetCsComputer");
            List<LyncComputerInfo> results = new List<LyncComputerInfo>();

            // Each result is read as dynamic, so its property names are resolved at run time
            // rather than checked at compile time.
            foreach (dynamic computer in base.ExecuteCmdlet(runspacePool, "Get-CsComputer", null, null, true))
            {
                // The raw object is kept in DynamicResult so callers can reach properties not
                // copied into the typed fields.
                results.Add(new LyncComputerInfo { Fqdn = computer.Fqdn, Identity = computer.Identity, Pool = computer.Pool, DynamicResult = computer });
            }

            // If the cmdlet returns nothing, an empty list is returned, not null.
            _logger.Info("Found " + results.Count + " Lync CS Computer(s)");
            return results;
        }

        public List<LyncSiteInfo> GetCsSite(RunspacePool runspacePool)
        {
            _logger.Debug("Enter GetCsSite");
            List<LyncSiteInfo> results = new List<LyncSiteInfo>();

            foreach (dynamic site in base.ExecuteCmdlet(runspacePool, "Get-CsSite", null, null, true))
            {
                // As with computers, only these site properties are copied, and the whole object
                // is kept alongside them.
                results.Add(new LyncSiteInfo { DefaultPersistentChatPool = site.DefaultPersistentChatPool, Description = site.Description, DisplayName = site.DisplayName, Identity = site.Identity, Pools = site.Pools, Services = site.Services, SiteId = site.SiteId, SiteType = site.SiteType, DynamicResult = site });
            }

            _logger.Info("Found " + results.Count + " Lync CS Site(s)");
            return results;
        }
    }
}
