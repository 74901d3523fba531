using TELLERA.Powershell.Lync;
using TELLERA.Powershell;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using TELLERA.LyncArchive.Common;

namespace TELLERA.LyncArchive
{
    /// <summary>
    /// Builds the set of lower-cased primary SMTP addresses whose messages archive to Exchange,
    /// using the server's PowerShell cmdlets and Active Directory data.
    /// </summary>
    public class ExchangeLyncArchivingUsers
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ExchangeLyncArchivingUsers));
        private LyncPowershellWrapper _lyncPowershell = new LyncPowershellWrapper();

        /// <summary>
        /// Matches user objects that have any value in msExchUserHoldPolicies.
        /// </summary>
        private const string LdapFilterForUsersOnInPlaceHoldPolicy = "(&(objectCategory=person)(objectClass=user)(msExchUserHoldPolicies=*))";

        public HashSet<string> GetExchangeUsersEnabledForLyncArchiving()
        {
            List<LyncUserInfo> lyncEnabledUsers = new List<LyncUserInfo>();
            List<LyncUserInfo> csUsersUninitialized = new List<LyncUserInfo>();
            List<LyncUserInfo> csUsersArchivingToExchange = new List<LyncUserInfo>();

            HashSet<string> instanceOfPrimarySmtpEmailAddressOnInPlaceHoldPolicy = new HashSet<string>();
            HashSet<string> exchangeUsersToProcess = new HashSet<string>();
            LyncArchivingConfigurationHelper lyncArchivingHelper = new LyncArchivingConfigurationHelper();

            _logger.Info("Going to query Exchange Lync archiving enabled users");
            // One pool is opened once and shared by every query below. The using block disposes it
            // on every return path, including the early return.
            using (RunspacePool runspacePool = LocalRunspaceCreator.CreateRunspacePoolForLync())
            {
                //Open the RunspacePool, this is a one time operation for all methods used during this function.
                //This is a lot cheaper then opening and closing the RunspacePool for each child method
                runspacePool.Open();

                //Get the Lync server archiving configurations
                List<LyncArchivingConfigurationInfo> exchangeArchivingConfigurations = lyncArchivingHelper.GetExchangeLyncArchivingConfigurations(runspacePool);
                if (exchangeArchivingConfigurations.Count <= 0)
                {
                    _logger.Info("There is no Lync archiving configuration in which the EnableExchangeArchiving is enabled. This means that there is no user being enabled for Exchange Lync archiving.");
                    // Returns an empty set when no configuration sends archives to Exchange. No
                    // user query is run in that case.
                    return exchangeUsersToProcess;
                }

                //Get all Lync enabled users
                List<LyncUserInfo> allLyncEnabledUsers = _lyncPowershell.GetLyncEnabledUsers(runspacePool);
                lyncEnabledUsers = allLyncEnabledUsers;

                //Check to see if Lync archiving has been enabled for Exchange archiving globally
                if (!lyncArchivingHelper.HasGlobalLyncArchivingConfiguration(exchangeArchivingConfigurations))
                {
                    //If Global Lync archiving configuration has not been setup, need to filter the users based on 
                    //RegistrarPools (that are in the LyncArchiving policy Identity properties, either in Global, Site or Registrar scopes)
                    _logger.Info("A Global Lync archiving configuration is NOT enabled for Exchange archiving, going to filter the users based on Exchange enabled - Lync registrar pool(s).");

                    //Get the list of RegistrarPools (FQDN) that are scoped by the Lync archiving configurations where EnableExchangeArchiving is enabled.
                    //Get REgistrar pools from Get-CsAchiveConfiguration policies, these polices can be either Global, Site or Registrar levels. 
                    //Get-CsAchiveConfiguration returns all policies no matter which "Level" that the policy applies
                    HashSet<string> registrarPools = lyncArchivingHelper.GetRegistrarPoolsInArchivingConfigurations(runspacePool, exchangeArchivingConfigurations);
                    _logger.Info("Found " + registrarPools.Count + " Lync registrar pool(s) that scoped by Exchange enabled-Lync archiving configuration(s).");

                    //Find all users that belong to these Registrar Pools 
                    _logger.Info("Going to identify users that belong to the Lync registrar pool(s) scoped by Exchange enabled-Lync archiving configuration(s).");
                    lyncEnabledUsers = GetUsersBelongToRegistrarPool(registrarPools, allLyncEnabledUsers);
                    _logger.Info("Determined that there are " + lyncEnabledUsers.Count + " user(s) in Lync registrar pool(s) that scoped by Exchange enabled-Lync archiving configuration(s).");
                }
                else
                {
                    //Since there is Global Lync archiving configuration enabled, just further filter which users are enabled for Lync
                    _logger.Info("A Global Lync archiving configuration is enabled for Exchange archiving, will further filter Lync enabled users.");
                }

                //Processing Lync enabled user to find those that are configured for Lync archiving to Exchange.
                GroupLyncEnabledUsers(lyncEnabledUsers, out csUsersUninitialized, out csUsersArchivingToExchange);

                //Get all user's primary smtp email addresses for users that Lync has configured ExchangeArchivingToExchange
                exchangeUsersToProcess = GetUsersArchivingToExchange(runspacePool, csUsersArchivingToExchange);

                //Find those users with ExchangeArchivingPolicy has in-place hold enabled, need to separate out processing
                instanceOfPrimarySmtpEmailAddressOnInPlaceHoldPolicy = GetUsersOnInPlaceHoldPolicy(runspacePool, csUsersUninitialized);
            }

            _logger.Debug("Going to perform a union between Users that are enabled for Exchange archiving: " + exchangeUsersToProcess.Count + " with Users that are on Exchange In-place Hold policy: " + instanceOfPrimarySmtpEmailAddressOnInPlaceHoldPolicy.Count);
            // Both sets hold lower-cased addresses, so the union removes users found both ways.
            exchangeUsersToProcess.UnionWith(instanceOfPrimarySmtpEmailAddressOnInPlaceHoldPolicy);

            _logger.Info("There are " + exchangeUsersToProcess.Count + " user(s) that were identified as Exchange Lync archiving enabled.");
            return exchangeUsersToProcess;
        }

        /// <summary>
        /// Splits users by ExchangeArchivingPolicy. Only ArchivingToExchange and Uninitialized
        /// users are kept; NoArchiving and UseLyncArchivingPolicy users are only counted for the
        /// log.
        /// </summary>
        private void GroupLyncEnabledUsers(List<LyncUserInfo> lyncEnabledUsers, out List<LyncUserInfo> csUsersUninitialized, out List<LyncUserInfo> csUsersArchivingToExchange)
        {
            csUsersUninitialized = new List<LyncUserInfo>();
            csUsersArchivingToExchange = new List<LyncUserInfo>();

            int cntCsUsersNoArchiving = 0;
            int cntCsUsersUseLyncArchivingPolicy = 0;

            foreach (var lyncUser in lyncEnabledUsers)
            {
                if (lyncUser.ExchangeArchivingPolicyEnum == ExchangeArchivingPolicyEnum.ArchivingToExchange)
                {
                    csUsersArchivingToExchange.Add(lyncUser);
                }
                else if (lyncUser.ExchangeArchivingPolicyEnum == ExchangeArchivingPolicyEnum.Uninitialized)
                {
                    csUsersUninitialized.Add(lyncUser);
                }
                else if (lyncUser.ExchangeArchivingPolicyEnum == ExchangeArchivingPolicyEnum.NoArchiving)
                {
                    cntCsUsersNoArchiving++;
                }
                else if (lyncUser.ExchangeArchivingPolicyEnum == ExchangeArchivingPolicyEnum.UseLyncArchivingPolicy)
                {
                    cntCsUsersUseLyncArchivingPolicy++;
                }
            }
            _logger.Info("Out of " + lyncEnabledUsers.Count + " Lync enabled users, there are " +
                "\r\n\t" + csUsersUninitialized.Count + " user(s) with ExchangeArchivingPolicy set to Uninitialized, " +
                "\r\n\t" + csUsersArchivingToExchange.Count + " user(s) with ExchangeArchivingPolicy set to ArchivingToExchange, " +
                "\r\n\t" + cntCsUsersUseLyncArchivingPolicy + " user(s) with ExchangeArchivingPolicy set to UseLyncArchivingPolicy, " +
                "\r\n\t" + cntCsUsersNoArchiving + " user(s) with ExchangeArchivingPolicy set to NoArchiving");
        }

        /// <summary>
        /// Get users with ExchangeArchivingPolicy has been assigned explicitly to ArchivingToExchange.
        /// </summary>
        /// <param name="runspacePool">RunspacePool must already been opened.</param>
        /// <param name="csUsersArchivingToExchange"></param>
        /// <returns>Primary SMTP Email Addresses in lower case</returns>
        private HashSet<string> GetUsersArchivingToExchange(RunspacePool runspacePool, List<LyncUserInfo> csUsersArchivingToExchange)
        {
            HashSet<string> usersEnabledForArchivingToExchange = new HashSet<string>();
            _logger.Debug("Going to query primary smtp email address using Get-CsADUser for " + csUsersArchivingToExchange.Count + " user(s).");

            LyncADUserInfo adUserInfo;
            string primarySmtpEmailAddress;
            foreach (var csUser in csUsersArchivingToExchange)
            {
                // Makes one cmdlet call per user, so time grows with the number of users.
                adUserInfo = _lyncPowershell.GetLyncADUserInfo(runspacePool, csUser.Identity);
                primarySmtpEmailAddress = adUserInfo.PrimarySmtpEmailAddress.Trim().ToLower();
                // Users without an address are logged and left out rather than failing the whole
                // run.
                if (!string.IsNullOrEmpty(primarySmtpEmailAddress))
                {
                    usersEnabledForArchivingToExchange.Add(primarySmtpEmailAddress);
                }
                else
                {
                    _logger.Error("User display name: " + adUserInfo.DisplayName + " is enabled for Exchange Lync archiving, however, the user does not have primary smtp email address. The user will not be processed.");
                }
            }

            _logger.Debug("Completed querying primary smtp email address using Get-CsADUser for " + usersEnabledForArchivingToExchange.Count + " user(s).");

            return usersEnabledForArchivingToExchange;
        }

        /// <summary>
        /// If there are users in csUsersUninitialized that are also on In-Place Hold policy, need to identify them as well.
        /// </summary>
        /// <param name="runspacePool">RunspacePool must already been opened.</param>
        /// <param name="csUsersUninitialized">Users with ExchangeArchivingPolicy has not been set</param>
        /// <returns>Primary SMTP Email Addresses in lower case</returns>
        private HashSet<string> GetUsersOnInPlaceHoldPolicy(RunspacePool runspacePool, List<LyncUserInfo> csUsersUninitialized)
        {
            HashSet<string> instanceOfPrimarySmtpEmailAddressOnInPlaceHoldPolicy = new HashSet<string>();

            _logger.Info("Going to check " + csUsersUninitialized.Count + " user(s) (that have ExchangeArchivingPolicy set to Uninitialized) to see if any of them have In-Place Hold policies enabled.");

            List<LyncADUserInfo> usersOnInPlaceHoldPolicy = _lyncPowershell.GetLyncADUsers(runspacePool, LdapFilterForUsersOnInPlaceHoldPolicy);

            _logger.Info("Found " + usersOnInPlaceHoldPolicy.Count + " user(s) that have In-Place Hold policy enabled, going to cross check against users with ExchangeArchivingPolicy set to Uninitialize");

            string uOnIPHDistinguishedName;
            foreach (LyncADUserInfo uOnIPH in usersOnInPlaceHoldPolicy)
            {
                // Matching compares the Active Directory distinguished name with the server's user
                // Identity, both trimmed and case-insensitive. The cost is holds times users.
                uOnIPHDistinguishedName = uOnIPH.DistinguishedName.Trim().ToLower();

                foreach (LyncUserInfo csU in csUsersUninitialized)
                {
                    if (csU.Identity.Trim().ToLower().Equals(uOnIPHDistinguishedName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        instanceOfPrimarySmtpEmailAddressOnInPlaceHoldPolicy.Add(uOnIPH.PrimarySmtpEmailAddress.Trim().ToLower());
                        // Stops at the first match, since a single match is enough to add the
                        // address.
                        break;
                    }
                }
            }

            _logger.Info("Out of " + csUsersUninitialized.Count + " user(s) that have ExchangeArchivingPolicy set to Uninitialized, there are " + instanceOfPrimarySmtpEmailAddressOnInPlaceHoldPolicy.Count + " user(s) that also have In-Place Hold policies enabled on them.");

            return instanceOfPrimarySmtpEmailAddressOnInPlaceHoldPolicy;
        }

        /// <summary>
        /// Keeps users whose trimmed, lower-cased registrar pool is in the set. The set must have
        /// been built with the same normalisation, as GetRegistrarPoolsInArchivingConfigurations
        /// does.
        /// </summary>
        private List<LyncUserInfo> GetUsersBelongToRegistrarPool(HashSet<string> registrarPools, List<LyncUserInfo> lyncEnabledUsers)
        {
            List<LyncUserInfo> usersWithRegistrarPoolsInGlobalArchivingConfiguration = new List<LyncUserInfo>();

            foreach (LyncUserInfo lyncEnabledUser in lyncEnabledUsers)
            {
                if (registrarPools.Contains(lyncEnabledUser.RegistrarPool.Trim().ToLower()))
                {
                    usersWithRegistrarPoolsInGlobalArchivingConfiguration.Add(lyncEnabledUser);
                }
            }

            return usersWithRegistrarPoolsInGlobalArchivingConfiguration;
        }
    }
}
