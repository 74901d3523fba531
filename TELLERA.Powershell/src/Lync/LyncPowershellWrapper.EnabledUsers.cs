/*
 * Runs Get-CsUser on the given runspace pool to fetch users homed on a Lync registrar pool, then
 * turns each returned dynamic object into a LyncUserInfo that holds string copies of its fields
 * and the raw object.
 */
using TELLERA.Components;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TELLERA.Powershell.Lync
{
    public partial class LyncPowershellWrapper : CmdletExecutor
    {
        public List<LyncUserInfo> GetLyncEnabledUsers(RunspacePool runspacePool)
        {
			var userInfos = new List<LyncUserInfo>();

			var parameters = new Dictionary<string, object>();
			parameters.Add("OnLyncServer", true);
			// The filter is evaluated by the cmdlet, so users with no registrar pool are never
			// returned.
			parameters.Add("Filter", "RegistrarPool -ne $Null");

			// Each result is dynamic, so property names are bound at run time and a missing
			// property throws then.
			foreach (dynamic user in ExecuteCmdlet(runspacePool, "Get-CsUser", parameters, null, true))
			{
				var userInfo = new LyncUserInfo()
				{
					DisplayName = user.DisplayName,
					DistinguishedName = user.DistinguishedName,
					Enabled = user.Enabled,
					SamAccountName = user.SamAccountName,
					SipAddress = user.SipAddress,
					Identity = user.Identity.ToString()
				};

				// Keeps the raw object so callers can read properties not copied here.
				userInfo.DynamicResult = user;

				if (user.Identity != null)
				{
					userInfo.Identity = user.Identity.ToString();
				}

				// Policy and server properties become strings only when present; otherwise the
				// field keeps its default.
				if (user.ArchivingPolicy != null)
				{
					userInfo.ArchivingPolicy = user.ArchivingPolicy.ToString();
				}

				if (user.HomeServer != null)
				{
					userInfo.HomeServer = user.HomeServer.ToString();
				}

				if (user.ExchangeArchivingPolicy != null)
				{
					userInfo.ExchangeArchivingPolicy = user.ExchangeArchivingPolicy.ToString();
					// The enum is derived from the same policy text that was stored just above.
					userInfo.ExchangeArchivingPolicyEnum = LyncPowershellHelper.GetExchangeArchivingPolicyType(user.ExchangeArchivingPolicy.ToString());
				}

				if (user.RegistrarPool != null)
				{
					userInfo.RegistrarPool = user.RegistrarPool.ToString();
				}

				userInfos.Add(userInfo);
			}

			// Empty when no user matches the filter.
			return userInfos;
		}
    }
}
