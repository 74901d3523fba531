using System;
using System.Collections.Generic;

namespace TELLERA.CapturePolicySearch
{
    /// <summary>
    /// One Exchange journal rule as read from the organisation (Get-JournalRule).
    /// </summary>
    public class ExchangeJournalRule
    {
        public string Name { get; set; }

        /// <summary>
        /// The journaled user or group address; empty when the rule journals every user.
        /// </summary>
        public string Recipient { get; set; }

        public JournalRuleScope Scope { get; set; }

        public bool Enabled { get; set; }

        public JournalRuleExchangeVersion JournalRuleExchangeVersion { get; set; }

        /// <summary>
        /// An enabled rule with no recipient journals all users.
        /// </summary>
        public bool EnabledForAllUsers
        {
            get { return Enabled && String.IsNullOrEmpty(Recipient); }
        }

        /// <summary>
        /// Rules are equal when their names are equal, ignoring case.
        /// </summary>
        public class JournalRuleComparer : IEqualityComparer<ExchangeJournalRule>
        {
            public bool Equals(ExchangeJournalRule x, ExchangeJournalRule y)
            {
                return String.Equals(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
            }

            public int GetHashCode(ExchangeJournalRule rule)
            {
                return (rule.Name ?? String.Empty).ToLowerInvariant().GetHashCode();
            }
        }
    }
}
