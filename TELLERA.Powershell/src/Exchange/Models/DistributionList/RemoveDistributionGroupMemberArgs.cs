/*
 * Holds the group identity and the member to remove, plus Confirm fixed to false; the constructor
 * sets all three once.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;
namespace TELLERA.Powershell.Exchange.Models.DistributionList
{
    public class RemoveDistributionGroupMemberArgs : ExchangeBaseArgs
    {
        public RemoveDistributionGroupMemberArgs(string identity, string member)
        {
            // No check is made here, so a null or empty identity or member is stored as given.
            Identity = identity;
            Member = member;
            Confirm = false;
        }
        public string Identity { get; private set; }
        public string Member { get; private set; }
        public bool Confirm { get; private set; }
    }
}
