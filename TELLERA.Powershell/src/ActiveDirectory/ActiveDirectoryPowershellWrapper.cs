/*
 * Gives each Active Directory group and user operation its own method, which logs entry and runs
 * the matching name from ActiveDirectoryCmdletName through the RunspacePool overload of the
 * inherited ExecuteCmdlet. The caller supplies the pool, a name-to-value parameter map and
 * positional arguments. Either of the last two may be null, in which case nothing is added for it.
 * No method overrides throwOnNonTerminatingErrors, so non-terminating errors throw, and the
 * cmdlet's output objects come back unchanged for the caller to read.
 */
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using log4net;

namespace TELLERA.Powershell.ActiveDirectory
{
    public class ActiveDirectoryPowershellWrapper : CmdletExecutor
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Parameter keys are passed as cmdlet parameter names without a leading dash, so
        /// {"Identity": "g1"} becomes -Identity g1; the returned collection holds the objects
        /// Get-ADGroup writes to output.
        /// </summary>
        public PSDataCollection<PSObject> GetActiveDirectoryGroups(RunspacePool runspacePool, IDictionary<string, object> parameters = null, IList<object> arguments = null)
        {
            _logger.Debug("Enter Get-ADGroup");
            return ExecuteCmdlet(runspacePool, ActiveDirectoryCmdletName.GetGroup, parameters, arguments);
        }

        public PSDataCollection<PSObject> GetActiveDirectoryUsers(RunspacePool runspacePool, IDictionary<string, object> parameters = null, IList<object> arguments = null)
        {
            _logger.Debug("Enter Get-ADUser");
            return ExecuteCmdlet(runspacePool, ActiveDirectoryCmdletName.GetUser,parameters, arguments);
        }

        /// <summary>
        /// Nothing here checks the returned collection, so success shows only as the absence of an
        /// exception.
        /// </summary>
        public PSDataCollection<PSObject> CreateActiveDirectoryUser(RunspacePool runspacePool, IDictionary<string, object> parameters = null, IList<object> arguments = null)
        {
            _logger.Debug("Enter New-ADUser");
            return ExecuteCmdlet(runspacePool, ActiveDirectoryCmdletName.NewUser, parameters, arguments);
        }

        public PSDataCollection<PSObject> CreateActiveDirectoryGroup(RunspacePool runspacePool, IDictionary<string, object> parameters = null, IList<object> arguments = null)
        {
            _logger.Debug("Enter New-ADGroup");
            return ExecuteCmdlet(runspacePool, ActiveDirectoryCmdletName.NewGroup, parameters, arguments);
        }

        /// <summary>
        /// No Confirm parameter is added here; any suppression of a prompt has to come from the
        /// caller's parameters.
        /// </summary>
        public PSDataCollection<PSObject> DeleteActiveDirectoryUser(RunspacePool runspacePool, IDictionary<string, object> parameters = null, IList<object> arguments = null)
        {
            _logger.Debug("Enter Remove-ADUser");
            return ExecuteCmdlet(runspacePool, ActiveDirectoryCmdletName.RemoveUser, parameters, arguments);
        }

        public PSDataCollection<PSObject> DeleteActiveDirectoryGroup(RunspacePool runspacePool, IDictionary<string, object> parameters = null, IList<object> arguments = null)
        {
            _logger.Debug("Enter Remove-ADGroup");
            return ExecuteCmdlet(runspacePool, ActiveDirectoryCmdletName.RemoveGroup, parameters, arguments);
        }
        public PSDataCollection<PSObject> UpdateActiveDirectoryGroup(RunspacePool runspacePool, IDictionary<string, object> parameters = null, IList<object> arguments = null)
        {
            _logger.Debug("Enter Set-ADGroup");
            return ExecuteCmdlet(runspacePool, ActiveDirectoryCmdletName.SetGroup, parameters, arguments);
        }

        public PSDataCollection<PSObject> UpdateActiveDirectoryUser(RunspacePool runspacePool, IDictionary<string, object> parameters = null, IList<object> arguments = null)
        {
            _logger.Debug("Enter Set-ADUser");
            return ExecuteCmdlet(runspacePool, ActiveDirectoryCmdletName.SetUser, parameters, arguments);
        }
    }
}
