/*
 * Holds the parameters for removing a mailbox: a required non-empty Identity, an optional
 * DomainController, and Confirm set to false.
 */
using System.Management.Automation.Runspaces;

namespace TELLERA.Powershell.Exchange.Models.Mailbox
{
    public class RemoveMailboxArgs : ExchangeBaseArgs
    {
        public RemoveMailboxArgs(string identity)
        {
            if(string.IsNullOrEmpty(identity))
            {
                throw new System.ArgumentException("identity cannot be null or empty");
            }
            Identity = identity;
            Confirm = false;
        }
        public string Identity { get; private set; }
        public string DomainController { get; set; }
        /// <summary>
        /// Only the constructor assigns this, so every instance carries false.
        /// </summary>
        public bool Confirm { get; private set; }
    }
}
