/*
 * Exposes Exchange recipient operations on mailboxes, distribution groups and their members, and
 * mail contacts, as methods that each run one cmdlet on a caller-supplied runspace pool through
 * the inherited ExecuteCmdlet. Some methods build a parameter dictionary from plain values; others
 * take an args object whose GetParameters supplies the map. Plural methods loop over their input
 * and call the singular method once per item, so each item is a separate invocation. The void
 * methods discard the cmdlet's output and report failure only by exception.
 */
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Security;
using TELLERA.Powershell.Exchange.Models;
using TELLERA.Powershell.Exchange.Models.DistributionList;
using TELLERA.Powershell.Exchange.Models.Mailbox;
using log4net;

namespace TELLERA.Powershell.Exchange
{
    public class ExchangePowershellWrapper : CmdletExecutor
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The password reaches the cmdlet as a SecureString object. In the debug log text it is
        /// rendered through ToString, which for SecureString gives its type name, not its content.
        /// </summary>
        public void NewMailBox(RunspacePool runspacePool, string name, string userPrincipalName, SecureString password)
        {
            logger.Debug("Enter New-Mailbox");
            var parameters = new Dictionary<string, object>()
                                 {
                                     {"Name", name},
                                     {"UserPrincipalName", userPrincipalName},
                                     {"Password", password},

                                 };
            ExecuteCmdlet(runspacePool, "New-Mailbox", parameters);
        }

        /// <summary>
        /// Parameters come solely from args.GetParameters(); nothing else is added to the call.
        /// </summary>
        public void NewMailBox(RunspacePool runspacePool, NewMailboxArgs args)
        {
            logger.Debug("Enter New-Mailbox");
            ExecuteCmdlet(runspacePool, args, "New-Mailbox");
        }

        /// <summary>
        /// An exception on one item stops the loop: mailboxes created earlier already exist, and
        /// later ones are not attempted. An empty sequence runs nothing.
        /// </summary>
        public void NewMailBoxes(RunspacePool runspacePool, IEnumerable<NewMailboxArgs> args)
        {
            foreach (var mailboxArgs in args)
            {
                NewMailBox(runspacePool, mailboxArgs);
            }
        }
        /// <summary>
        /// Unlike the string overload below, no Confirm value is added here, so it has to come from
        /// args if it is needed.
        /// </summary>
        public void RemoveMailBox(RunspacePool runspacePool, RemoveMailboxArgs args)
        {
            logger.Debug("Enter Remove-Mailbox");
            ExecuteCmdlet(runspacePool, args, "Remove-Mailbox");
        }
        /// <summary>
        /// Runs RemoveMailBox(args) for each item in order and stops at the first failure.
        /// </summary>
        public void RemoveMailBoxes(RunspacePool runspacePool, IEnumerable<RemoveMailboxArgs> args)
        {
            foreach (var mailboxArgs in args)
            {
                RemoveMailBox(runspacePool, mailboxArgs);
            }
        }
        /// <summary>
        /// Overload resolution on the second argument picks this version for a plain string; it
        /// sends only Identity plus a fixed Confirm value.
        /// </summary>
        public void RemoveMailBox(RunspacePool runspacePool, string identity)
        {
            logger.Debug("Enter Remove-Mailbox");
            var parameters = new Dictionary<string, object>()
                                 {
                                     {"Identity", identity},
                                     {"Confirm", false},
                                 };
            ExecuteCmdlet(runspacePool, "Remove-Mailbox", parameters);
        }
        public void NewDistributionGroup(RunspacePool runspacePool, NewDistributionGroupArgs args)
        {
            logger.Debug("Enter New-DistributionGroup");
            ExecuteCmdlet(runspacePool, args, "New-DistributionGroup");
        }

        /// <summary>
        /// Logs entry once for the whole batch, while each NewDistributionGroup call logs its own
        /// entry as well.
        /// </summary>
        public void NewDistributionGroups(RunspacePool runspacePool, IEnumerable<NewDistributionGroupArgs> args)
        {
            logger.Debug("Enter New-DistributionGroup");
            foreach (var distributionGroupArgs in args)
            {
                NewDistributionGroup(runspacePool, distributionGroupArgs);
            }
        }
        /// <summary>
        /// Unlike the create methods, this returns the cmdlet output so the caller can inspect it.
        /// </summary>
        public PSDataCollection<PSObject> SetDistributionGroup(RunspacePool runspacePool, SetDistributionGroupArgs args)
        {
            logger.Debug("Enter Set-DistributionGroup");
            return ExecuteCmdlet(runspacePool, args, "Set-DistributionGroup");
        }

        /// <summary>
        /// throwOnNonTerminatingErrors stays at its default, so a lookup that writes an error
        /// record throws instead of returning an empty collection.
        /// </summary>
        public PSDataCollection<PSObject> GetDistributionGroup(RunspacePool runspacePool, GetDistributionGroupArgs args)
        {
            logger.Debug("Enter Get-DistributionGroup");
            return ExecuteCmdlet(runspacePool, args, "Get-DistributionGroup");
        }
        public PSDataCollection<PSObject> RemoveDistributionGroup(RunspacePool runspacePool, RemoveDistributionGroupArgs args)
        {
            logger.Debug("Enter Remove-DistributionGroup");
            return ExecuteCmdlet(runspacePool, args, "Remove-DistributionGroup");
        }
        /// <summary>
        /// Each RemoveDistributionGroup result is dropped here, and a failure partway through
        /// leaves the earlier groups already removed.
        /// </summary>
        public void RemoveDistributionGroups(RunspacePool runspacePool, IEnumerable<RemoveDistributionGroupArgs> args)
        {
            foreach (var distributionGroupArgs in args)
            {
                RemoveDistributionGroup(runspacePool, distributionGroupArgs);
            }
        }
        /// <summary>
        /// Same parameter shape as the string RemoveMailBox: name becomes Identity, and Confirm is
        /// set to false.
        /// </summary>
        public void RemoveDistributionGroup(RunspacePool runspacePool, string name)
        {
            logger.Debug("Enter Remove-DistributionGroup");
            var parameters = new Dictionary<string, object>()
                                 {
                                     {"Identity", name},
                                     {"Confirm", false},
                                 };
            ExecuteCmdlet(runspacePool, "Remove-DistributionGroup", parameters);
        }

        /// <summary>
        /// All the mail contact methods forward an args object; only GetMailContact returns the
        /// output.
        /// </summary>
        public void NewMailContact(RunspacePool runspacePool, Models.MailContact.NewMailContactArgs args)
        {
            logger.Debug("Enter New-MailContact");
            ExecuteCmdlet(runspacePool, args, "New-MailContact");
        }

        public void SetMailContact(RunspacePool runspacePool, Models.MailContact.SetMailContactArgs args)
        {
            logger.Debug("Enter Set-MailContact");
            ExecuteCmdlet(runspacePool, args, "Set-MailContact");
        }

        public void RemoveMailContact(RunspacePool runspacePool, Models.MailContact.RemoveMailContactArgs args)
        {
            logger.Debug("Enter Remove-MailContact");
            ExecuteCmdlet(runspacePool, args, "Remove-MailContact");
        }

        public PSDataCollection<PSObject> GetMailContact(RunspacePool runspacePool, Models.MailContact.GetMailContactArgs args)
        {
            logger.Debug("Enter Get-MailContact");
            return ExecuteCmdlet(runspacePool, args, "Get-MailContact");
        }

        /// <summary>
        /// Runs Set-Mailbox, not a removal cmdlet. EmailAddresses is passed as a dictionary with a
        /// single Remove key holding the address, and EmailAddressPolicyEnabled is set to false in
        /// the same invocation.
        /// </summary>
        public void RemoveEmailAddressFromMailbox(RunspacePool runspacePool, string name, string eMailAddress)
        {
            logger.Debug("Enter RemoveEMailAddressFromMailBox");
            var parameters = new Dictionary<string, object>()
                                 {
                                     {"Identity", name},
                                     {"EmailAddresses", new Dictionary<string,string>()
                                                            {
                                                                {"Remove",eMailAddress}
                                                            }},
                                     {"EmailAddressPolicyEnabled", false},
                                 };
            ExecuteCmdlet(runspacePool, "Set-Mailbox", parameters);
        }

        public void AddDistributionGroupMember(RunspacePool runspacePool, string distributionGroupName, string memberName)
        {
            logger.Debug("Enter Add-DistributionGroupMember");
            var parameters = new Dictionary<string, object>()
                                 {
                                     {"Identity", distributionGroupName},
                                     {"Member", memberName},
                                 };
            ExecuteCmdlet(runspacePool, "Add-DistributionGroupMember", parameters);
        }

        /// <summary>
        /// Adds members one invocation at a time. If one add fails, members already added stay and
        /// the rest are skipped; duplicate names in memberNames produce repeated calls.
        /// </summary>
        public void AddDistributionGroupMembers(RunspacePool runspacePool, string distributionGroupName, IEnumerable<string> memberNames)
        {
            logger.Debug("Enter Add-DistributionGroupMember");
            foreach (var memberName in memberNames)
            {
                AddDistributionGroupMember(runspacePool, distributionGroupName, memberName);
            }
        }

       

        /// <summary>
        /// Sets only ManagedBy. It shares Set-DistributionGroup with HideDistributionGroup and
        /// RemoveEmailFromDistributionGroup, each of which changes different parameters in its own
        /// invocation.
        /// </summary>
        public void SetDistributionGroupOwner(RunspacePool runspacePool, string name, string owner)
        {
            logger.Debug("Enter SetDistributionGroupOwner");
            var parameters = new Dictionary<string, object>()
                                 {
                                     {"Identity", name},
                                     {"ManagedBy", owner},
                                 };
            ExecuteCmdlet(runspacePool, "Set-DistributionGroup", parameters);
        }

        /// <summary>
        /// Sets HiddenFromAddressListsEnabled to true and passes no other property besides
        /// Identity.
        /// </summary>
        public void HideDistributionGroup(RunspacePool runspacePool, string name)
        {
            logger.Debug("Enter HideDistributionGroup");
            var parameters = new Dictionary<string, object>()
                                 {
                                     {"Identity", name},
                                     {"HiddenFromAddressListsEnabled", true},
                                 };
            ExecuteCmdlet(runspacePool, "Set-DistributionGroup", parameters);
        }

        /// <summary>
        /// Mirrors RemoveEmailAddressFromMailbox but targets Set-DistributionGroup, with the same
        /// single-entry Remove dictionary and policy flag.
        /// </summary>
        public void RemoveEmailFromDistributionGroup(RunspacePool runspacePool, string name, string eMailAddress)
        {
            logger.Debug("Enter RemoveEmailFromDistributionGroup");
            var parameters = new Dictionary<string, object>()
                                 {
                                     {"Identity", name},
                                     {"EmailAddresses", new Dictionary<string,string>()
                                                            {
                                                                {"Remove",eMailAddress}
                                                            }},
                                     {"EmailAddressPolicyEnabled", false},
                                 };
            ExecuteCmdlet(runspacePool, "Set-DistributionGroup", parameters);
        }

       

        /// <summary>
        /// Confirm false suppresses the prompt, as in the remove methods above.
        /// </summary>
        public void RemoveDistributionGroupMember(RunspacePool runspacePool, string distributionGroupName, string memberName)
        {
            logger.Debug("Enter Remove-DistributionGroupMember");
            var parameters = new Dictionary<string, object>()
                                 {
                                     {"Identity", distributionGroupName},
                                     {"Member", memberName},
                                     {"Confirm", false},
                                 };
            ExecuteCmdlet(runspacePool, "Remove-DistributionGroupMember", parameters);
        }

        /// <summary>
        /// Differs from the string overload by taking its whole parameter map, including any
        /// Confirm value, from args.
        /// </summary>
        public void RemoveDistributionGroupMember(RunspacePool runspacePool, RemoveDistributionGroupMemberArgs args)
        {
            logger.Debug("Enter Remove-DistributionGroupMember");
            ExecuteCmdlet(runspacePool, args, "Remove-DistributionGroupMember");
        }
         
    }
}
