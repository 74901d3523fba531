/*
 * Holds the parameters for removing a distribution group: a required non-empty Identity, an
 * optional DomainController, and Confirm set to false.
 */
using System.Management.Automation.Runspaces;
namespace TELLERA.Powershell.Exchange.Models.DistributionList
{
    public class RemoveDistributionGroupArgs : ExchangeBaseArgs
    {
        public RemoveDistributionGroupArgs(string identity)
        {
            if(string.IsNullOrEmpty(identity))
            {
                throw new System.ArgumentException("identity cannot be null or empty");
            }
            Identity = identity;
            // Confirm has a private setter, so callers cannot change the false set here.
            Confirm = false;
        }
        public string Identity { get; private set; }
        public bool Confirm { get; private set; }
        public string DomainController { get; set; }
    }
}
