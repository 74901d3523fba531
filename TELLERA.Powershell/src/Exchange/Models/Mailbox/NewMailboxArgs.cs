/*
 * Holds the parameters for creating a mailbox: a required name, a required user principal name,
 * and a password turned into a SecureString once at construction. Callers cannot change any of the
 * three afterwards.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using TELLERA.Components.Utils;
namespace TELLERA.Powershell.Exchange.Models.Mailbox
{
    public class NewMailboxArgs : ExchangeBaseArgs
    {
        public NewMailboxArgs(string name, string userPrincipleName, string password = "<default-password>")
        {
            if(string.IsNullOrEmpty(name))
            {
                throw new System.ArgumentException("name cannot be null or empty");
            }
            if(string.IsNullOrEmpty(userPrincipleName))
            {
                throw new System.ArgumentException("User principle name cannot be null or empty");
            }
            UserPrincipalName = userPrincipleName;
            Name = name;
            // Only the SecureString returned by SecureStringUtil.ToSecureString is kept. Unlike
            // the other two arguments, password is not checked for empty.
            Password = SecureStringUtil.ToSecureString(password);
        }
        public string Name { get; private set; }
        public string UserPrincipalName { get; private set; }
        public SecureString Password { get; private set; }
    }
}
