namespace TELLERA.CapturePolicySearch
{
    public enum JournalRuleExchangeVersion
    {
        /// <summary>
        /// 2010 and 2013 share one rule kind, separate from 2007.
        /// </summary>
        Exchange2007,
        Exchange2010or2013,
        // The name EnvelopeJournalingData uses for the 2007 rule kind.
        Exchange2007or2010 = Exchange2007,
    }
}
