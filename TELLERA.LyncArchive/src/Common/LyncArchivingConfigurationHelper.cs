/*
 * Works out which Lync archiving configurations apply to Exchange archiving and which registrar
 * pools they cover. GetExchangeLyncArchivingConfigurations fetches every archiving configuration
 * through the PowerShell wrapper. It keeps only those with EnableArchiving not mapped to None and
 * with EnableExchangeArchiving on, and its result is what the other two methods are given by their
 * caller. HasGlobalLyncArchivingConfiguration tells whether one of them is the Global
 * configuration. GetRegistrarPoolsInArchivingConfigurations turns site and registrar scoped
 * identities into a set of lower-case pool FQDNs. Methods taking a RunspacePool need it opened by
 * the caller, and they share this helper's single wrapper instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELLERA.Powershell.Lync;
using System.Management.Automation.Runspaces;
using log4net;
using TELLERA.LyncArchive.Common;

namespace TELLERA.LyncArchive.Common
{
    public class LyncArchivingConfigurationHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ExchangeLyncArchivingUsers));
        /// <summary>
        /// One wrapper per helper instance, used by both PowerShell-backed methods against the
        /// caller's runspace pool.
        /// </summary>
        private LyncPowershellWrapper _lyncPowershell = new LyncPowershellWrapper();

        /// <summary>
        /// Get registrar pools inside the Lync archiving configurations
        /// </summary>
        /// <param name="runspacePool">RunspacePool must already been opened.</param>
        /// <param name="lyncArchivingConfigurations"></param>
        /// <returns></returns>
        public HashSet<string> GetRegistrarPoolsInArchivingConfigurations(RunspacePool runspacePool, List<LyncArchivingConfigurationInfo> lyncArchivingConfigurations)
        {
            // Pools are stored trimmed and lower-case, so the same pool named by several
            // configurations appears once; a Global identity matches neither prefix and adds
            // nothing.
            var registrarPools = new HashSet<string>();
            // Compared against the lowered identity, so for example
            // "Service:Registrar:Pool1.example.com" becomes "pool1.example.com" after trimming,
            // lowering and cutting the 18-character prefix.
            const string registrarScopedPrefix = "service:registrar:";
            const string siteScopedPrefix = "site:";

            // The registrar services are fetched lazily, at most once per call and only if a
            // site-scoped configuration appears, so several sites cost one PowerShell query.
            List<LyncServiceInfo> csServices = new List<LyncServiceInfo>();
            bool hasRetrievedCsServices = false;

            foreach (LyncArchivingConfigurationInfo lyncArchivingConfig in lyncArchivingConfigurations)
            {
                if (lyncArchivingConfig.Identity.ToLower().StartsWith(siteScopedPrefix))
                {
                    //This is site scoped archiving configuration, need to query the CsService to figure out the registrar pool in this site

                    //- https://msdn.microsoft.com/en-us/library/office/hh354266(v=office.16).aspx for some reason get ServiceScope is empty
                    //   - https://social.technet.microsoft.com/Forums/lync/en-US/dabe1d8c-84d4-4d71-84c6-cc8351d18fec/servicescope-property-of-pscustomobject-is-always-empty?forum=lyncmgmtshell

                    if (!hasRetrievedCsServices )
                    {
                        csServices = _lyncPowershell.GetCsService(runspacePool, LyncCSServiceServerRoleParameter.Registrar);

                        hasRetrievedCsServices = true;
                    }

                    foreach (LyncServiceInfo csService in csServices)
                    {
                        // The service's SiteId is compared with the whole identity, "site:" prefix
                        // included and ignoring case, so it only matches a SiteId written in that
                        // same form.
                        if (csService.SiteId.Equals(lyncArchivingConfig.Identity, StringComparison.InvariantCultureIgnoreCase))
                        {
                            var registrarPoolPool = csService.PoolFqdn.Trim().ToLower();
                            // The Contains check keeps the debug line to one per pool; Add alone
                            // would already ignore a duplicate.
                            if (!registrarPools.Contains(registrarPoolPool))
                            {
                                registrarPools.Add(registrarPoolPool);
                                _logger.Debug("Identified that registrar pool: " + registrarPoolPool + " is in Lync archiving configuration Site scope: " + lyncArchivingConfig.Identity);
                            }
                        }
                    }

                }
                else if (lyncArchivingConfig.Identity.ToLower().StartsWith(registrarScopedPrefix))
                {
                    //This is registrar scoped archiving configuration, just parse out the registrar pool name

                    var registrarPoolPool = lyncArchivingConfig.Identity.Trim().ToLower().Substring(registrarScopedPrefix.Length);
                    if (!registrarPools.Contains(registrarPoolPool))
                    {
                        registrarPools.Add(registrarPoolPool);
                        _logger.Debug("Identified that registrar pool: " + registrarPoolPool + " is in Lync archiving configuration Registrar scope: " + lyncArchivingConfig.Identity);
                    }
                }
            }
            // An empty input list, or one holding only a Global configuration, gives an empty set.
            return registrarPools;
        }

        /// <summary>
        /// There are 3 ArchivingScopes possible values:
        ///     Global, Site and Registrar.
        ///     Global has identity = Global
        ///     Site and Registrar has identify = site:SiteName and service:registrat:FQDN
        /// This method checks how the configurations returns if a Global archiving configuration exists (Lync server environment must has been set up archiving to Exchange)
        /// </summary>
        /// <param name="lyncArchivingConfigurations"></param>
        /// <returns></returns>
        public bool HasGlobalLyncArchivingConfiguration(List<LyncArchivingConfigurationInfo> lyncArchivingConfigurations)
        {
            foreach (LyncArchivingConfigurationInfo lyncArchivingConfig in lyncArchivingConfigurations)
            {
                // Case-insensitive exact match on "Global"; "site:" and "service:registrar:"
                // identities never match, and an empty list returns false.
                if (lyncArchivingConfig.Identity.ToLower().Equals("Global", StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public List<LyncArchivingConfigurationInfo> GetExchangeLyncArchivingConfigurations(RunspacePool runspacePool)
        {
            var exchangeArchivingConfigurations = new List<LyncArchivingConfigurationInfo>();
            _logger.Info("Going to find Lync archiving configuration in which the EnableExchangeArchiving is enabled and EnableArchiving is not set to None");
            // Returns configurations of every scope (Global, site and registrar), which are
            // filtered below.
            List<LyncArchivingConfigurationInfo> lyncArchivingConfigs = _lyncPowershell.GetCsArchivingConfiguration(runspacePool);
            _logger.Debug("Found " + lyncArchivingConfigs.Count + " Lync archiving configurations, going to check if any of them have EnableExchangeArchiving set to enabled and EnableArchiving is not set to None");
            foreach (LyncArchivingConfigurationInfo lyncArchivingConfig in lyncArchivingConfigs)
            {
                // Both conditions must hold; the EnableArchiving value is mapped to the enum by
                // LyncPowershellHelper before the comparison.
                if (LyncPowershellHelper.GetEnableArchivingEnum(lyncArchivingConfig.EnableArchiving) != EnableArchivingEnum.None
                    && lyncArchivingConfig.EnableExchangeArchiving)
                {
                    exchangeArchivingConfigurations.Add(lyncArchivingConfig);
                    _logger.Debug("Found Lync archiving configuration in which the EnableExchangeArchiving is enabled and EnableArchiving is not set to None. Detail info: " + lyncArchivingConfig.ToString());
                }
            }
            _logger.Info("Found " + exchangeArchivingConfigurations.Count + " Lync archiving configuration in which the EnableExchangeArchiving is enabled and EnableArchiving is not set to None");
            // Keeps the order returned by PowerShell; when empty,
            // GetExchangeUsersEnabledForLyncArchiving stops and returns no users.
            return exchangeArchivingConfigurations;
        }

    }
}
