/*
 * Runs the Get-CsPool cmdlet on a caller-supplied runspace pool and turns each returned object
 * into a LyncPoolInfo, keeping the raw result in DynamicResult alongside the selected properties.
 */
namespace TELLERA.Powershell.Lync
{
    #region

    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;

    using TELLERA.Powershell.Lync;
    using TELLERA.Powershell;

    using log4net;

    #endregion

    public partial class LyncPowershellWrapper : CmdletExecutor
    {
        public List<LyncPoolInfo> GetCsPool(RunspacePool runspacePool)
        {
            _logger.Debug("Enter GetCsPool");

            var poolInfos = new List<LyncPoolInfo>();
            // Each result is read as dynamic, so the property names below bind only at run time; a
            // result lacking one fails there, not at compile time.
            foreach (dynamic item in this.ExecuteCmdlet(runspacePool, "Get-CsPool", null, null, true))
            {
                LyncPoolInfo poolInfo = new LyncPoolInfo
                                        {
                                            Identity = item.Identity,
                                            Computers = item.Computers,
                                            DynamicResult = item,
                                            Fqdn = item.Fqdn,
                                            BackupPoolFqdn = item.BackupPoolFqdn,
                                            Services = item.Services,
                                            Site = item.Site
                                        };

                poolInfos.Add(poolInfo);
            }

            // With no pools found, this logs zero and returns an empty list, never null.
            _logger.Info("Found " + poolInfos.Count + " Lync CS Pool(s)");

            return poolInfos;
        }
    }
}
