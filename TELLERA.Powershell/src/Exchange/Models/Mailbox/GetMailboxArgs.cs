/*
 * Holds mailbox lookup parameters and requires a non-empty Identity at construction. Anr, Filter,
 * SortBy and the rest stay null until set.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TELLERA.Powershell.Exchange.Models.Mailbox
{
    public class GetMailboxArgs : ExchangeBaseArgs
    {
        public GetMailboxArgs(string identity)
        {
            if(string.IsNullOrEmpty(identity))
            {
                throw new System.ArgumentException("identity cannot be null or empty");
            }
            Identity = identity;

        }
        public string Anr { get; set; }
        public string DomainController { get; set; }
        public string Filter { get; set; }
        /// <summary>
        /// This has a public setter, so the constructor's non-empty check does not cover later
        /// assignments.
        /// </summary>
        public string Identity { get; set; }
        public string OrganizationalUnit { get; set; }
        public string SortBy { get; set; }
    }
}
