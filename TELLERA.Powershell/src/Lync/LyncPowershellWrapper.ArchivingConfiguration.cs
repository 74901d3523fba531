/*
 * Runs Get-CsArchivingConfiguration through the inherited cmdlet executor on a caller-supplied
 * runspace pool, then turns each returned object into a LyncArchivingConfigurationInfo that keeps
 * the raw result next to the copied fields.
 */
using TELLERA.Powershell.Lync;
using log4net;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TELLERA.Powershell.Lync
{
    public partial class LyncPowershellWrapper : CmdletExecutor
    {
        /// <summary>
        /// Returns one entry per object the cmdlet yields, in that order; the pool is only passed
        /// through, never opened or disposed here.
        /// </summary>
        public List<LyncArchivingConfigurationInfo> GetCsArchivingConfiguration(RunspacePool runspacePool)
        {
            _logger.Debug("Enter GetCsArchivingConfiguration");

            var archivingConfigs = new List<LyncArchivingConfigurationInfo>();

            foreach (dynamic result in base.ExecuteCmdlet(runspacePool, "Get-CsArchivingConfiguration", null, null, true))
            {
                // EnableArchiving is stored as its string form and a null EnableExchangeArchiving
                // becomes false; other properties are copied as returned.
                var item = new LyncArchivingConfigurationInfo()
                {
                    ArchiveDuplicateMessages = result.ArchiveDuplicateMessages,
                    CachePurgingInterval = result.CachePurgingInterval,
                    EnableArchiving = result.EnableArchiving.ToString(),
                    EnablePurging = result.EnablePurging,
                    Identity = result.Identity,
                    KeepArchivingDataForDays = result.KeepArchivingDataForDays,
                    PurgeExportedArchivesOnly = result.PurgeExportedArchivesOnly,
                    BlockOnArchiveFailure = result.BlockOnArchiveFailure,
                    DynamicResult = result,
                    EnableExchangeArchiving = (result.EnableExchangeArchiving == null) ? false : result.EnableExchangeArchiving
                };
                archivingConfigs.Add(item);
            }

            // If the cmdlet yields nothing, this logs zero and returns an empty list, not null.
            _logger.Info($"Found {archivingConfigs.Count} Lync archiving configurations");
            return archivingConfigs;
        }
    }
}
