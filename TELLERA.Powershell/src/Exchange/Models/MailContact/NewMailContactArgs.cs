/*
 * Holds the parameters for creating a mail contact. The name and external email address are
 * required at construction and cannot be changed afterwards, while the other strings are optional
 * and stay null until set.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;
namespace TELLERA.Powershell.Exchange.Models.MailContact
{
    public class NewMailContactArgs : ExchangeBaseArgs
    {
        public NewMailContactArgs(string name, string emailAddress)
        {
            if(string.IsNullOrEmpty(name))
            {
                throw new System.ArgumentException("name cannot be null or empty");
            }
            // Name is checked first, so when both arguments are empty the exception message names
            // name.
            if(string.IsNullOrEmpty(emailAddress))
            {
                throw new System.ArgumentException("emailAddress cannot be null or empty");
            }
            Name = name;
            ExternalEmailAddress = emailAddress;
        }
        public string Name { get; private set; }
        /// <summary>
        /// Callers cannot set this; only the emailAddress constructor argument sets it.
        /// </summary>
        public string ExternalEmailAddress { get; private set; }
        public string Alias { get; set; }
        public string ArbitrationMailbox { get; set; }
        public string DisplayName { get; set; }
        public string DomainController { get; set; }
        public string FirstName { get; set; }
        public string Initials { get; set; }
        public string LastName { get; set; }
        public string OrganizationalUnit { get; set; }
        public string PrimarySmtpAddress { get; set; }
    }
}
