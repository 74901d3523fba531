/*
 * Runs Lync management cmdlets through a runspace pool and maps each dynamic result object onto a
 * typed info object, keeping the raw object in DynamicResult. GetCsService is the shared core: the
 * three database lookups call it with a role filter, then take the part of each Identity after its
 * first colon as the database host or name. An identity without the expected role prefix, or with
 * nothing after the colon, is logged as an error and skipped instead of ending the call. Each call
 * builds and returns a new list or dictionary.
 */
using TELLERA.Powershell.Lync;
using log4net;
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TELLERA.Powershell.Lync
{
    /// <summary>
    /// Wrapper for Lync Powershell cmdlets
    /// </summary>
    public partial class LyncPowershellWrapper : CmdletExecutor
    {
        /// <summary>
        /// Gets the Lync Archiving Policy list
        /// </summary>
        /// <param name="runspacePool"></param>
        /// <returns></returns>
        public List<LyncArchivingPolicyInfo> GetCsArchivingPolicy(RunspacePool runspacePool)
        {
            _logger.Debug("Enter GetCsArchivingPolicy");
            List<LyncArchivingPolicyInfo> pocos = new List<LyncArchivingPolicyInfo>();
            // No parameters are passed, so every policy the cmdlet returns is mapped. Properties
            // are read through dynamic binding at runtime, and DynamicResult keeps the whole
            // object so callers can reach fields not copied here.
            foreach (dynamic dynamicObject in ExecuteCmdlet(runspacePool, "Get-CsArchivingPolicy"))
            {
                LyncArchivingPolicyInfo poco = new LyncArchivingPolicyInfo
                {
                    Identity = dynamicObject.Identity,
                    Description = dynamicObject.Description,
                    ArchiveExternal = dynamicObject.ArchiveExternal,
                    ArchiveInternal = dynamicObject.ArchiveInternal,
                    DynamicResult = dynamicObject
                };
                pocos.Add(poco);
            }

            // The count is logged at Info level, unlike the Debug-level entry message.
            _logger.Info($"Found {pocos.Count} Lync archiving policies");

            return pocos;
        }

        /// <summary>
        /// Gets the Lync CS Service list
        /// </summary>
        /// <param name="runspacePool"></param>
        /// <param name="serverRole">Optional parameter to filter by service role</param>
        /// <returns></returns>
        public List<LyncServiceInfo> GetCsService(RunspacePool runspacePool, LyncCSServiceServerRoleParameter serverRole = LyncCSServiceServerRoleParameter.All)
        {
            _logger.Debug($"Enter GetCsService for server role: {serverRole}");
            // For All this stays null, so no filter switch is added to the cmdlet call.
            Dictionary<string, object> parameters = null;
            if (serverRole != LyncCSServiceServerRoleParameter.All)
            {
                parameters = new Dictionary<string, object>();
                // The enum member's name becomes the parameter name with value true. For example,
                // ArchivingDatabase runs Get-CsService with -ArchivingDatabase set to true, so the
                // enum names must match the cmdlet's switch names.
                parameters.Add( serverRole.ToString(), true);
            }

            List<LyncServiceInfo> pocos = new List<LyncServiceInfo>();
            // Each returned object becomes one LyncServiceInfo, in the order the cmdlet yields
            // them.
            foreach (dynamic dynamicObject in ExecuteCmdlet(runspacePool, "Get-CsService", parameters))
            {
                LyncServiceInfo poco = new LyncServiceInfo
                {
                    Identity = dynamicObject.Identity,
                    DependentServiceList = dynamicObject.DependentServiceList,
                    PoolFqdn = dynamicObject.PoolFqdn,
                    Role = dynamicObject.Role,
                    ServiceId = dynamicObject.ServiceId,
                    SiteId = dynamicObject.SiteId,
                    SqlInstanceName = dynamicObject.SqlInstanceName,
                    DynamicResult = dynamicObject
                };

                pocos.Add(poco);
            }

            _logger.Debug($"Exit GetCsService for server role: {serverRole}");
            return pocos;
        }

        /// <summary>
        /// Gets the Lync Archiving Database identities
        /// </summary>
        /// <param name="runspacePool"></param>
        /// <returns>For example:  If identity in CSService is "ArchivingDatabase:LYNCSQLSERVER.CONTOSO.COM"; the returned list will include the database name, e.g., "LYNCSQLSERVER.CONTOSO.COM"</returns>
        public List<string> GetLyncArchivingDatabaseIdentities(RunspacePool runspacePool)
        {
            List<string> archivingDatabases = new List<string>();
            string identity;
            int nSeparatorIndex = -1;
            string databaseIdentity;

            // Asks the service list for archiving database entries only; the prefix check below
            // still screens each identity.
            List<LyncServiceInfo> lyncServices = GetCsService(runspacePool, LyncCSServiceServerRoleParameter.ArchivingDatabase);
            foreach (LyncServiceInfo info in lyncServices)
            {
                identity = info.Identity;
                // The prefix match ignores case, so "archivingdatabase:HOST" is accepted as well.
                if (! identity.StartsWith(ArchivingDatabase, StringComparison.InvariantCultureIgnoreCase))
                {
                    _logger.Error($"Unable to get the ArchivingDatabase via Get-CsService, since the Identity does not start with ArchivingDatabase. Identity: {identity}");
                    continue;
                }
                // Only the first colon counts. In "ArchivingDatabase:SQLHOST" the colon is at
                // index 17, and the substring from 18 is "SQLHOST".
                nSeparatorIndex = identity.IndexOf(':');
                // Rejects identities with no colon, and identities whose colon is the last
                // character, which would leave an empty host.
                if (nSeparatorIndex < 0 || nSeparatorIndex + 1 >= identity.Length)
                {
                    _logger.Error($"Unable to parse the ArchivingDatabase from the Identity. Identity: {identity}");
                    continue;
                }

                // Everything after the first colon is kept, including any later colons.
                databaseIdentity = identity.Substring(nSeparatorIndex +1);
                archivingDatabases.Add(databaseIdentity);
            }

            return archivingDatabases;
        }

        /// <summary>
        /// Gets the Lync Archiving Database SqlInstance names
        /// </summary>
        /// <param name="runspacePool"></param>
        /// <returns>For example:  If identity in CSService is "ArchivingDatabase:LYNCSQLSERVER.CONTOSO.COM" and SqlInstanceName is MSSQL$LYNCLOCAL; the returned list will include the instance name, e.g., "LYNCSQLSERVER.CONTOSO.COM\MSSQL$LYNCLOCAL"</returns>
        public List<string> GetLyncArchivingDatabaseInstances(RunspacePool runspacePool)
        {
            List<string> archivingDatabases = new List<string>();
            string identity;
            int nSeparatorIndex = -1;
            string databaseIdentity;

            // Filtering and parsing match GetLyncArchivingDatabaseIdentities; the only difference
            // is that the instance name is appended.
            List<LyncServiceInfo> lyncServices = GetCsService(runspacePool, LyncCSServiceServerRoleParameter.ArchivingDatabase);
            foreach (LyncServiceInfo info in lyncServices)
            {
                identity = info.Identity;
                if (!identity.StartsWith(ArchivingDatabase, StringComparison.InvariantCultureIgnoreCase))
                {
                    _logger.Error($"Unable to get the ArchivingDatabase via Get-CsService, since the Identity does not start with ArchivingDatabase. Identity: {identity}");
                    continue;
                }
                nSeparatorIndex = identity.IndexOf(':');
                if (nSeparatorIndex < 0 || nSeparatorIndex + 1 >= identity.Length)
                {
                    _logger.Error($"Unable to parse the ArchivingDatabase from the Identity. Identity: {identity}");
                    continue;
                }

                // SqlInstanceName is not checked here. If it is null, concatenation treats it as
                // empty and the entry becomes "SQLHOST\" with a trailing backslash.
                databaseIdentity = identity.Substring(nSeparatorIndex + 1);
                // E.g., LYNCSQLSERVER.CONTOSO.COM\MSSQL$LYNCLOCAL
                archivingDatabases.Add(databaseIdentity + "\\" + info.SqlInstanceName);
            }

            return archivingDatabases;
        }

        /// <summary>
        /// Gets the Lync PersistentChat Database names and their SqlInstances
        /// </summary>
        /// <param name="runspacePool"></param>
        /// <returns>Returns a dictionary with key DatabaseName and value SqlInstanceName</returns>
        public Dictionary<string, string> GetLyncPersistentChatDatabases(RunspacePool runspacePool)
        {
            Dictionary<string, string> pcDatabases = new Dictionary<string, string>();
            string identity;
            int nSeparatorIndex = -1;
            string databaseName;

            // Same retrieval pattern, but filtered to the persistent chat database role and
            // checked against the PersistentChatDatabase prefix.
            List<LyncServiceInfo> lyncServices = GetCsService(runspacePool, LyncCSServiceServerRoleParameter.PersistentChatDatabase);
            foreach (LyncServiceInfo info in lyncServices)
            {
                identity = info.Identity;
                if (!identity.StartsWith(PersistentChatDatabase, StringComparison.InvariantCultureIgnoreCase))
                {
                    _logger.Error($"Unable to get the PersistentChatDatabase via Get-CsService, since the Identity does not start with PersistentChatDatabase. Identity: {identity}");
                    continue;
                }

                // As in the archiving methods, the database name is whatever follows the first
                // colon.
                nSeparatorIndex = identity.IndexOf(':');
                if (nSeparatorIndex < 0 || nSeparatorIndex + 1 >= identity.Length)
                {
                    _logger.Error($"Unable to parse the PersistentChatDatabase from the Identity. Identity: {identity}");
                    continue;
                }

                databaseName = identity.Substring(nSeparatorIndex + 1);
                // An empty name is skipped so it never becomes a dictionary key.
                if (string.IsNullOrEmpty(databaseName))
                {
                    _logger.Error($"PersistentChat database cannot be parsed from the Identity. Identity: {identity}");
                    continue;
                }

                // Unlike GetLyncArchivingDatabaseInstances, an entry without an instance name is
                // skipped, so every value in the result is non-empty.
                if (string.IsNullOrEmpty(info.SqlInstanceName))
                {
                    _logger.Error($"SqlInstanceName is either null or empty for PersistentChat database with identity: {info.Identity}");
                    continue;
                }

                // Dictionary.Add throws ArgumentException if the key already exists. Two services
                // reporting the same database name would therefore end the whole call instead of
                // skipping the second entry. Keys are compared case-sensitively.
                pcDatabases.Add(databaseName, info.SqlInstanceName);
            }

            // The dictionary is empty when no service passes the checks.
            return pcDatabases;
        }
    }
}
