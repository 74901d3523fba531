/*
 * Holds optional lookup parameters for mail contacts. There is no constructor, so every property
 * starts null and callers set only what they need.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;
namespace TELLERA.Powershell.Exchange.Models.MailContact
{
    public class GetMailContactArgs : ExchangeBaseArgs
    {
        public string Anr { get; set; }
        public string DomainController { get; set; }
        public string Filter { get; set; }
        public string Identity { get; set; }
        public string OrganizationalUnit { get; set; }
        public string SortBy { get; set; }
    }
}
