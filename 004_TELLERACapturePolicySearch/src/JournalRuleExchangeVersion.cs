namespace TELLERA.CapturePolicySearch
{
    public enum JournalRuleExchangeVersion
    {
        /// <summary>
        /// 2010 and 2013 share one rule kind, separate from 2007.
        /// </summary>
        Exchange2007,
        Exchange2010or2013,
    }
}
