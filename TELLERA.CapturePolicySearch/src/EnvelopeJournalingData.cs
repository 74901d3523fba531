using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TELLERA.CapturePolicySearch
{
    /// <summary>
    /// Stores journaling related information that is read from Exchange environment
    /// </summary>
    public class EnvelopeJournalingData
    {
        #region Private members

        private readonly ILog m_logger = LogManager.GetLogger(typeof(EnvelopeJournalingData));
        /// <summary>
        /// The comparer decides which rules count as duplicates, so two rule objects that it
        /// considers equal are stored only once.
        /// </summary>
        private HashSet<ExchangeJournalRule> m_journalRuleSet = new HashSet<ExchangeJournalRule>(new ExchangeJournalRule.JournalRuleComparer());

        #endregion Private members

        #region Public methods

        public HashSet<ExchangeJournalRule> JournalRuleSet
        {
            get { return m_journalRuleSet; }
        }

        /// <summary>
        /// Is true if journal rules with Ex2007 specified, that are enabled for all users
        /// exist in the journal rule set
        /// </summary>
        public bool IsEnvelopeJournalingEnabledForAllExchange2007Users
        {
            get; protected set;
        }

        /// <summary>
        /// Is true if journal rules with Ex2010/2013 specified, that are enabled for all users
        /// exist in the journal rule set
        /// </summary>
        public bool IsEnvelopeJournalingEnabledForAllExchange2010And2013Users
        {
            get; protected set;
        }

        /// <summary>
        /// Is true if journal rules are enabled for all users in the environment
        /// </summary>
        public bool IsEnvelopeJournalingEnabledForAllUsers
        {
            get; protected set;
        }

        /// <summary>
        /// Add a journal rule that is currently in effect
        /// </summary>
        /// <param name="rule"></param>
        public bool AddJournalRule(ExchangeJournalRule rule)
        {
            // Returns false and keeps the existing entry when the comparer finds an equal rule
            // already in the set.
            return m_journalRuleSet.Add(rule);
        }

        /// <summary>
        /// Check if there is a journal rule that is set per Exchange server environment.
        /// Behaviour differs for Exchange 2003, Exchange 2007, Exchange 2010, and combinations of these
        /// </summary>
        /// <param name="exchangeEnvironment">Exchange server environment type</param>
        public void ResolveJournalRulesWithEnabledForAllUsers(ExchangeEnvironment exchangeEnvironment, ExchangeVersions exchangeVersions)
        {
            //No journal rule is queired for Exchange 2003 and should not happen here anyways as
            //AddJournalRule is not called for Exchange 2003.
            if (exchangeEnvironment == ExchangeEnvironment.Exchange2003Only)
            {
                m_logger.Warn("Not applicable for Exchange 2003 only environment.");
                // Execution still continues into the loop. Because rules are not added for
                // Exchange 2003, the set is expected to be empty, and no flag changes.
                IsEnvelopeJournalingEnabledForAllUsers = false;
            }

            // The flags are never set back to false in this loop, so one rule can set the Exchange
            // 2007 flag and a later rule the 2010/2013 flag. The combined check then succeeds on
            // whichever rule completes the pair. If no rule qualifies,
            // IsEnvelopeJournalingEnabledForAllUsers keeps its current value, which is false on a
            // new instance.
            foreach (ExchangeJournalRule journalRule in m_journalRuleSet)
            {
                //Skip journal rules that are not enabled for all users and are not enabled
                if (!journalRule.EnabledForAllUsers)
                {
                    // Rules not enabled for all users never affect any flag, whatever their
                    // version.
                    continue;
                }

                if (exchangeEnvironment == ExchangeEnvironment.MixedExchangeEnvironmentWithExchange2007AndAboveOnly)
                {
                    if (journalRule.JournalRuleExchangeVersion == JournalRuleExchangeVersion.Exchange2007or2010)
                    {
                        IsEnvelopeJournalingEnabledForAllExchange2007Users = true;
                    }
                    else if (journalRule.JournalRuleExchangeVersion == JournalRuleExchangeVersion.Exchange2010or2013)
                    {
                        IsEnvelopeJournalingEnabledForAllExchange2010And2013Users = true;
                    }

                    // This is true only after both versions have been seen, possibly in different
                    // iterations. Until then the loop goes on to the next rule.
                    if (IsEnvelopeJournalingEnabledForAllExchange2007Users && IsEnvelopeJournalingEnabledForAllExchange2010And2013Users)
                    {
                        m_logger.Info("Found journal rules that are enabled for all users in both Exchange 2007 and 2010/2013 servers");
                        IsEnvelopeJournalingEnabledForAllUsers = true;
                        return;
                    }
                }
                else if (exchangeEnvironment == ExchangeEnvironment.MixedExchangeEnvironmentWithExchange2003)
                {
                    //Need to check whether journal rule is an Exchange 2010 or 2013 specific rule if we have this combination. Why do we need special handling, because on a mixed environment, in the presence of Ex2007 servers, we would look for all journal rules per 2007. 

                    bool isExchange2007Installed = ExchangeVersionInEnvironment.HasExchangeVersion(exchangeVersions, ExchangeVersions.Exchange2007);
                    bool isExchange2010Installed = ExchangeVersionInEnvironment.HasExchangeVersion(exchangeVersions, ExchangeVersions.Exchange2010);


                    // A rule's version counts only when that server version is actually installed.
                    // For example, an Exchange2007or2010 rule is ignored when no Exchange 2007
                    // server is present.
                    if (isExchange2007Installed && journalRule.JournalRuleExchangeVersion == JournalRuleExchangeVersion.Exchange2007or2010)
                    {
                        IsEnvelopeJournalingEnabledForAllExchange2007Users = true;
                    }
                    else if (isExchange2010Installed && journalRule.JournalRuleExchangeVersion == JournalRuleExchangeVersion.Exchange2010or2013)
                    {
                        IsEnvelopeJournalingEnabledForAllExchange2010And2013Users = true;
                    }

                    // Both versions are installed here, so both flags are needed before all users
                    // count as covered.
                    if (isExchange2007Installed && IsEnvelopeJournalingEnabledForAllExchange2007Users)
                    {
                        if (isExchange2010Installed && IsEnvelopeJournalingEnabledForAllExchange2010And2013Users)
                        {
                            m_logger.Info("Mixed Environment with both Exchange 2007 and 2010, found journal rules that are enabled for all users in both Exchange 2007 and 2010 servers");
                            IsEnvelopeJournalingEnabledForAllUsers = true;
                            return;
                        }
                    }
                    // With only Exchange 2007 installed, the 2010/2013 flag cannot have been set,
                    // because line 120 requires Exchange 2010. So the 2007 flag alone is enough.
                    if (isExchange2007Installed && IsEnvelopeJournalingEnabledForAllExchange2007Users && (!isExchange2010Installed && !IsEnvelopeJournalingEnabledForAllExchange2010And2013Users))
                    {
                        m_logger.Info("Mixed Environment with Exchange 2007, found journal rule that is enabled for all users in Exchange 2007 servers");
                        IsEnvelopeJournalingEnabledForAllUsers = true;
                        return;
                    }
                    else if ((!isExchange2007Installed && !IsEnvelopeJournalingEnabledForAllExchange2007Users) && isExchange2010Installed && IsEnvelopeJournalingEnabledForAllExchange2010And2013Users)
                    {
                        m_logger.Info("Mixed Environment with Exchange 2010, found journal rule that is enabled for all users in Exchange 2010 servers");
                        IsEnvelopeJournalingEnabledForAllUsers = true;
                        return;
                    }
                }
                else if (exchangeEnvironment == ExchangeEnvironment.Exchange2007Only)
                {
                    // In an Exchange 2007 only environment, the first enabled Exchange2007or2010
                    // rule settles the result. Rules of other versions are silently passed over.
                    if (journalRule.JournalRuleExchangeVersion == JournalRuleExchangeVersion.Exchange2007or2010)
                    {
                        IsEnvelopeJournalingEnabledForAllExchange2007Users = true;
                        m_logger.Info("Found a journal rule that is enabled for all users in Exchange 2007 environment");
                        IsEnvelopeJournalingEnabledForAllUsers = true;
                        return;
                    }
                }
                else if (exchangeEnvironment == ExchangeEnvironment.MixedExchangeEnvironmentWithExchange2010AndAboveOnly ||                  
                    exchangeEnvironment == ExchangeEnvironment.Exchange2010Only ||
                    exchangeEnvironment == ExchangeEnvironment.Exchange2013Only)
                {
                    // In Exchange 2010/2013 environments, the first enabled Exchange2010or2013
                    // rule settles the result.
                    if (journalRule.JournalRuleExchangeVersion == JournalRuleExchangeVersion.Exchange2010or2013)
                    {
                        IsEnvelopeJournalingEnabledForAllExchange2010And2013Users = true;
                        m_logger.Info("Found a journal rule that is enabled for all users in Exchange 2010 and/or 2013 environment");
                        IsEnvelopeJournalingEnabledForAllUsers = true;
                        return;
                    }
                    else
                    {
                        // The rule is logged and skipped, and the loop continues with the
                        // remaining rules.
                        m_logger.Error($"Found a non Exchange 2010 or 2013 journal rule, in Exchange 2010 and/or 2013 environment. Journal rule: {journalRule.Name} is ignored.");
                    }
                }
                else
                {
                    // This is reached only for a rule enabled for all users. An unknown
                    // environment with no such rule exits the loop without this warning.
                    m_logger.Warn("Unknown Exchange servers combination in environment to check whether journaling is enabled for all users.");
                    IsEnvelopeJournalingEnabledForAllUsers = false;
                    return;
                }
            }
        }
        #endregion Public methods
    }
}
