/*
 * Holds the parameters for removing a mail contact: a required non-empty Identity, an optional
 * DomainController, and Confirm set to false.
 */
using System.Management.Automation.Runspaces;
namespace TELLERA.Powershell.Exchange.Models.MailContact
{
    public class RemoveMailContactArgs : ExchangeBaseArgs
    {
        public RemoveMailContactArgs(string identity)
        {
            if(string.IsNullOrEmpty(identity))
            {
                throw new System.ArgumentException("identity cannot be null or empty");
            }
            Identity = identity;
            // This is set even though false is already the bool default, and the private setter
            // keeps callers from changing it.
            Confirm = false;
        }
        public string Identity { get; private set; }
        public bool Confirm { get; private set; }
        public string DomainController { get; set; }
    }
}
