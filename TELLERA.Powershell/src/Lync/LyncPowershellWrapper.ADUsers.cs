/*
 * Runs Get-CsADUser with an LDAP filter through the shared cmdlet executor and turns each returned
 * object into a LyncADUserInfo holding its names, SIP address and an SMTP proxy address. A user
 * whose conversion fails is logged and skipped, so the list can be shorter than the cmdlet output.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using log4net;
using TELLERA.Powershell.Lync;

namespace TELLERA.Powershell.Lync
{
    public partial class LyncPowershellWrapper : CmdletExecutor
    {
        public List<LyncADUserInfo> GetLyncADUsers(RunspacePool runspacePool, string ldapFilter)
        {
            List<LyncADUserInfo> results = new List<LyncADUserInfo>();

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("LdapFilter", ldapFilter);
            foreach (dynamic result in base.ExecuteCmdlet(runspacePool, "Get-CsADUser", parameters))
            {
                try
                {
                    string email = string.Empty;
                    foreach (string address in result.ProxyAddresses)
                    {
                        // ToLower makes the match case-insensitive, so the first address starting
                        // with "SMTP:" or "smtp:" wins.
                        if (address.ToLower().StartsWith("smtp:"))
                        {
                            email = address.Substring(5);
                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(email))
                    {
                        // Throwing sends a user with no SMTP address to the catch below, which
                        // logs it and leaves it out of the results.
                        throw new ApplicationException("Unable to get primary smtp email address for user: " + result.DisplayName);
                    }

                    LyncADUserInfo record = new LyncADUserInfo();
                    record.DisplayName = result.DisplayName;
                    record.DistinguishedName = result.DistinguishedName;
                    record.SipAddress = result.SipAddress;
                    record.PrimarySmtpEmailAddress = email;
                    // Keeps the raw cmdlet object so callers can read properties not copied above.
                    record.DynamicResult = result;
                    results.Add(record);
                }
                catch (Exception ex)
                {
                    _logger.Error("Unable to get Lync AD user information for user: " + result.DisplayName, ex);
                }
            }

            return results;
        }

    }
}
