/*
 * Holds the parameters of a distribution group lookup. A non-empty identity is required at
 * construction, and the other properties stay null until a caller sets them.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TELLERA.Powershell.Exchange.Models.DistributionList
{
    public class GetDistributionGroupArgs : ExchangeBaseArgs
    {
        public GetDistributionGroupArgs(string identity)
        {
            // This check runs only here: Identity has a public setter, so later assignments skip
            // it.
            if(string.IsNullOrEmpty(identity))
            {
                throw new System.ArgumentException("identity cannot be null or empty");
            }
            Identity = identity;
        }
        public string Anr { get; set; }
        public string DomainController { get; set; }
        public string Filter { get; set; }
        public string Identity { get; set; }
        public string Organization { get; set; }
        public string SortBy { get; set; }
    }
}
