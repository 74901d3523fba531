/*
 * Holds the parameters for creating a distribution group. Name is fixed at construction and must
 * be non-empty, while the optional strings stay null until set.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TELLERA.Powershell.Exchange.Models.DistributionList
{
    public class NewDistributionGroupArgs : ExchangeBaseArgs
    {
        public NewDistributionGroupArgs(string name)
        {
            if(string.IsNullOrEmpty(name))
            {
                throw new System.ArgumentException("name cannot be null or empty");
            }
            Name = name;
        }
        /// <summary>
        /// The private setter keeps the validated name unchanged for the object's lifetime, since
        /// only the constructor assigns it.
        /// </summary>
        public string Name { get; private set; }
        public string Alias { get; set; }
        public string ArbitrationMailbox { get; set; }
        public string DisplayName { get; set; }
        public string DomainController { get; set; }
        public string SamAccountName { get; set; }
        public string PrimarySmtpAddress { get; set; }
        public string OrganizationalUnit { get; set; }
        public string ManagedBy { get; set; }
    }
}
