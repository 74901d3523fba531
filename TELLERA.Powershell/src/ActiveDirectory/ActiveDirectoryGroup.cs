/*
 * Holds the values of one Active Directory group as settable properties, on top of the
 * DynamicResult field inherited from BaseCmdletResult. Category, scope and authentication type use
 * the same enum types that ActiveDirectoryPowershellHelper's converters return, so string values
 * read from cmdlet output can be mapped onto them.
 */
using System.Management.Automation;

namespace TELLERA.Powershell.ActiveDirectory
{
    public class ActiveDirectoryGroup : BaseCmdletResult
    {
        public string DistinguishedName { get; set; }
        public ActiveDirectoryGroupCategory GroupCategory { get; set; }
        public ActiveDirectoryGroupScope GroupScope { get; set; }
        public string Name { get; set; }
        public string ObjectClass { get; set; }
        public string ObjectGuid { get; set; }
        public string SamAccountName { get; set; }
        public string SID { get; set; }
        public ActiveDirectoryAuthenticationType AuthType { get; set; }
        public PSCredential Credential { get; set; }
        public string Description { get; set; }
        public string HomePage { get; set; }
        public string ManagedBy { get; set; }
        public string Path { get; set; }
    }
}
